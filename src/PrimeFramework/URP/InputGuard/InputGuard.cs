using System.Collections.Generic;
using PrimeFramework.DI;
using UnityEngine;
using UnityEngine.UI;

namespace PrimeFramework.URP.InputGuard
{
    /// <summary>
    /// Blocks the pointer with an overlay canvas while any key is guarded. Controls under a
    /// canvas sorted above the overlay (a window opened over it) stay reachable.
    /// </summary>
    public class InputGuard : BaseManager
    {
        public const int OverlaySortingOrder = 100;

        public OverlayGuardService OverlayGuard { get; private set; }

        protected override void InstallBindings(ModuleInject inject)
        {
            base.InstallBindings(inject);
            var overlay = new GameObject("OverlayCanvas", typeof(RectTransform), typeof(Canvas), typeof(Image));
            overlay.transform.SetParent(transform, false);
            overlay.GetComponent<Canvas>().sortingOrder = OverlaySortingOrder;
            overlay.GetComponent<Image>().color = new Color(0f, 0f, 0f, 0f);
            overlay.SetActive(false);
            OverlayGuard = new OverlayGuardService(overlay);
            Selectable.IsBlocked = OverlayGuard.Blocks;
        }
    }

    /// <summary>
    /// The overlay canvas (holding an Image) and the keys that keep it up.
    /// </summary>
    public class OverlayGuardService
    {
        public OverlayGuardService(GameObject overlayCanvas)
        {
            OverlayCanvas = overlayCanvas;
            GuardService = new GuardService(guarded => OverlayCanvas.SetActive(guarded));
        }

        public GameObject OverlayCanvas { get; }
        public GuardService GuardService { get; }

        /// <summary>
        /// Whether the active overlay takes the pointer from the control: its canvas (the nearest
        /// one sorting on its own, else the root one) is not sorted above the overlay.
        /// </summary>
        internal bool Blocks(Selectable selectable)
        {
            if (OverlayCanvas == null || !OverlayCanvas.activeInHierarchy) return false;
            Canvas canvas = null;
            foreach (var parent in selectable.GetComponentsInParent<Canvas>(true))
            {
                canvas = parent;
                if (parent.overrideSorting) break;
            }

            return canvas == null || canvas.sortingOrder <= OverlayCanvas.GetComponent<Canvas>().sortingOrder;
        }
    }

    /// <summary>
    /// Guard keys: guarded while any key is held.
    /// </summary>
    public class GuardService
    {
        private readonly HashSet<string> _keys = new HashSet<string>();
        private readonly System.Action<bool> _changed;

        internal GuardService(System.Action<bool> changed)
        {
            _changed = changed;
        }

        public bool IsGuarded => _keys.Count > 0;

        public void Guard(string key)
        {
            _keys.Add(key);
            _changed(IsGuarded);
        }

        public void Unguard(string key)
        {
            _keys.Remove(key);
            _changed(IsGuarded);
        }
    }
}
