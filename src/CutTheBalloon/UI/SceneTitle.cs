/*
 * Keeps a header's icon and title in step with navigation: at Start it applies the navigation
 * service's latest scene, then reapplies on each LoadAfter notification. Scene names found in the
 * scene list load an icon sprite from Resources by file name and pick a title per scene. Any other
 * name is handled as a stage, showing the stage number from the latest StageArgument.
 */
using System.Linq;
using CutTheBalloon.Database;
using CutTheBalloon.Scene.Argument;
using PrimeFramework.DI;
using PrimeFramework.Procedure.Scene;
using PrimeFramework.Utilities.Scene;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace CutTheBalloon.UI
{
    public class SceneTitle : MonoBehaviour
    {
        [SerializeField] private Image _imgIcon;
        [SerializeField] private TMP_Text _txtTitle;

        private void SetSceneTitle(string sceneName)
        {
            // Names outside the scene list fall through to the else branch, which checks for a
            // StageArgument instead.
            if (SceneInfo.SceneNames.Contains(sceneName))
            {
                var scene = SceneInfo.ToScene(sceneName);
                var name = SceneUtility.FileName(SceneInfo.SceneName(scene));
                // The path is built from the scene's file name, e.g. a file name of Shop gives
                // Sprites/SceneIcons/Shop; when no sprite loads, the icon is hidden rather than
                // shown empty.
                var sprite = Resources.Load<Sprite>($"Sprites/SceneIcons/{name:G}");

                if (sprite != null)
                {
                    _imgIcon.gameObject.SetActive(true);
                    _imgIcon.sprite = sprite;
                }
                else
                {
                    _imgIcon.gameObject.SetActive(false);
                }

                switch (scene)
                {
                    case SceneInfo.SceneEnum.CutTheBalloon_Scenes_Settings:
                    case SceneInfo.SceneEnum.CutTheBalloon_Scenes_Shop:
                    case SceneInfo.SceneEnum.CutTheBalloon_Scenes_WorldSelect:
                    case SceneInfo.SceneEnum.CutTheBalloon_Scenes_Result:
                        _txtTitle.gameObject.SetActive(true);
                        _txtTitle.text = $"{name:G}".ToUpper();
                        break;
                    case SceneInfo.SceneEnum.CutTheBalloon_Scenes_StageSelect:
                        // Without a World argument the title falls back to the first world, as the
                        // stage select scene itself does.
                        var world = this.GetManager<SceneFlow>().NavigationService.LatestArgument as World ?? UserDatabase.Instance.Stage.World.First();
                        _txtTitle.gameObject.SetActive(true);
                        _txtTitle.text = $"{world.Id}".ToUpper();
                        break;
                    // Any other listed scene keeps its icon but hides the title text.
                    default:
                        _txtTitle.gameObject.SetActive(false);
                        break;
                }
            }
            else
            {
                // Without a StageArgument nothing changes, so icon and text keep whatever the
                // previous scene set.
                var argument = this.GetManager<SceneFlow>().NavigationService.LatestArgument as StageArgument;

                if (argument != null)
                {
                    _txtTitle.gameObject.SetActive(true);
                    _imgIcon.gameObject.SetActive(false);
                    // Stage.Text is appended with no separator, e.g. a Text of 3 yields STAGE3.
                    _txtTitle.text = $"STAGE{argument.Stage.Text}";
                }
            }
        }

        private void Start()
        {
            // Sets the title at once from the latest scene; the subscription below then follows
            // later loads and is ended by AddTo when this object is destroyed.
            SetSceneTitle(this.GetManager<SceneFlow>().NavigationService.LatestScene);

            this.GetManager<SceneFlow>().NavigationService.LoadAfter.AsObservable
                .Subscribe(argument =>
                {
                    SetSceneTitle(argument.AfterScene);
                })
                .AddTo(this);
        }
    }
}
