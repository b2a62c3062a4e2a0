/*
 * Reads one typed line at a time and answers with text: Run splits the line on spaces and picks an
 * action by the first word. Button and toggle presses find components by object name across every
 * loaded scene through Live. Taps and swipes drive a simulated mouse and touch through Pointer.
 * Show lists the labels and on/off states of live objects. Every action that changes the game
 * waits at least one frame through Host.Wait, so the next command sees its effect.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using CutTheBalloon.Rope;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// The typed commands, one a line, each answered with text.
    /// </summary>
    public static class Commands
    {
        public static string Run(string line)
        {
            // Empty entries are dropped, so runs of spaces never make blank words; a blank or
            // all-space line gets an empty answer just below.
            var words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) return "";
            // Numbers are parsed with the invariant culture, so "1.5" reads as one and a half
            // whatever the device locale. A missing word or a non-number throws instead of
            // answering.
            float F(int i) => float.Parse(words[i], CultureInfo.InvariantCulture);
            switch (words[0])
            {
                case "show":
                    return Show();
                case "click":
                    // Buttons and toggles both go through Press; the lambda's bool says whether
                    // that component took the click.
                    return Press<Button>(words[1], b => b.Click());
                case "toggle":
                    return Press<Toggle>(words[1], t => t.Click());
                case "tap":
                    // A tap is a press and then a release at the same point, each held for one
                    // frame by Pointer.
                    Pointer(new Vector3(F(1), F(2)), true);
                    Pointer(new Vector3(F(1), F(2)), false);
                    return "ok";
                case "swipe":
                    var from = new Vector3(F(1), F(2));
                    var to = new Vector3(F(3), F(4));
                    Pointer(from, true);
                    // The drag passes ten evenly spaced points with the pointer held. For a swipe
                    // from (0,0) to (100,0), i = 1..10 gives x = 10, 20 … 100, so the last held
                    // point equals the release point.
                    for (var i = 1; i <= 10; i++) Pointer(Vector3.Lerp(from, to, i / 10f), true);
                    Pointer(to, false);
                    return "ok";
                case "move":
                    // The name may hold spaces (a link such as "RopeLink 3"): the last two words are X and Y.
                    var name = string.Join(" ", words.Skip(1).Take(words.Length - 3));
                    // With "move RopeLink 3 5 7" there are five words, so the name is "RopeLink 3"
                    // and X, Y are 5 and 7. Only the first live object with exactly that name
                    // moves.
                    var target = Live().FirstOrDefault(g => g.name == name);
                    if (target == null) return $"no {name}";
                    // The object's own z is kept, so only its place in the plane changes.
                    target.transform.position = new Vector3(F(words.Length - 2), F(words.Length - 1), target.transform.position.z);
                    Host.Wait(Host.FrameTime);
                    return "ok";
                case "wait":
                    Host.Wait(F(1));
                    return "ok";
                default:
                    // An unknown first word is answered with text, not an exception.
                    return $"unknown command: {words[0]}";
            }
        }

        /// <summary>
        /// Active objects of every loaded scene, parents first.
        /// </summary>
        public static IEnumerable<GameObject> Live()
        {
            // Scenes are walked in SceneManager order and each root's transforms depth-first,
            // which lists a parent before its children. GetComponentsInChildren without
            // includeInactive leaves out inactive objects.
            return Enumerable.Range(0, SceneManager.sceneCount).Select(SceneManager.GetSceneAt)
                .SelectMany(s => s.GetRootGameObjects())
                .SelectMany(r => r.GetComponentsInChildren<Transform>()).Select(t => t.gameObject);
        }

        private static string Press<T>(string name, Func<T, bool> press) where T : Component
        {
            // Every T on an object with that name is collected, so duplicate names all count.
            var found = Live().Select(g => g.GetComponent<T>()).Where(c => c != null && c.name == name).ToList();
            if (found.Count == 0) return $"no {typeof(T).Name.ToLower()} {name}";
            // Any stops at the first component that takes the press, so with duplicate names the
            // later ones are not pressed once one succeeds.
            var pressed = found.Any(press);
            Host.Wait(Host.FrameTime);
            return pressed ? $"{name} pressed" : $"{name} does not take the press";
        }

        /// <summary>
        /// Presses as a phone's touch does: one touch, and the mouse button 0 it simulates.
        /// </summary>
        private static void Pointer(Vector3 screenPoint, bool down)
        {
            // The mouse state and the touch list are set together, so code reading either input
            // sees the same press; a release leaves an empty touch list.
            Input.SetMouse(screenPoint, down);
            Input.SetTouches(down ? new[] { new Touch { position = screenPoint } } : new Touch[0]);
            Host.Wait(Host.FrameTime);
        }

        private static string Show()
        {
            var text = new StringBuilder();
            var scenes = Enumerable.Range(0, SceneManager.sceneCount).Select(SceneManager.GetSceneAt);
            // The active scene is marked in the scene list.
            text.AppendLine("scenes: " + string.Join(", ", scenes.Select(s => s == SceneManager.GetActiveScene() ? s.name + " (active)" : s.name)));
            foreach (var go in Live())
            {
                var parts = new List<string>();
                // Legacy Text wins over TMP text when an object has both.
                var label = go.GetComponent<Text>()?.text ?? go.GetComponent<TMP_Text>()?.text;
                if (label != null) parts.Add($"\"{label}\"");
                var toggle = go.GetComponent<Toggle>();
                if (toggle != null) parts.Add(toggle.isOn ? "[on]" : "[off]");
                var button = go.GetComponent<Button>();
                // Buttons are listed only while CanClick reports them clickable.
                if (button != null && button.CanClick()) parts.Add("[button]");
                // Gimmick states no other command shows: a dryer's wind, a breakable link's hold.
                var effector = go.GetComponent<AreaEffector2D>();
                if (effector != null) parts.Add(effector.enabled ? "[on]" : "[off]");
                // A hinge is reported only on an object that also carries Breakable, so ordinary
                // joints stay out of the listing.
                var link = go.GetComponent<Breakable>() ? go.GetComponent<HingeJoint2D>() : null;
                if (link != null) parts.Add(link.enabled ? "[on]" : "[off]");
                // Any MonoBehaviour whose type name ends in Window marks the object.
                if (go.GetComponents<MonoBehaviour>().Any(c => c.GetType().Name.EndsWith("Window"))) parts.Add("[window]");
                // Objects with nothing to report are skipped.
                if (parts.Count > 0) text.AppendLine($"  {go.scene.name}: {go.name} {string.Join(" ", parts)}");
            }

            // TrimEnd drops the last line break, so the answer does not end in a blank line.
            return text.ToString().TrimEnd();
        }
    }
}
