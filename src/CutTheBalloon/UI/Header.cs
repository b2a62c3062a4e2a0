/*
 * After each scene load, shows and hides header items by their position in three inspector lists.
 * In a menu scene, only the first right item is shown and the last bottom item is hidden. Home
 * also hides every left item and the first bottom item. StageSelect shows left item 3, Shop shows
 * left item 2, and any other menu scene shows left item 0. Shop and other menu scenes also show
 * the first bottom item. In a stage scene, left items 0 and 1 and both bottom items are shown.
 * Scenes in neither name list leave the header as it was.
 */
#region

using System.Linq;
using System.Collections.Generic;
using CutTheBalloon.Scene.Argument;
using PrimeFramework.DI;
using PrimeFramework.Procedure.Scene;
using UniRx;
using UnityEngine;

#endregion

// ReSharper disable once CheckNamespace

namespace CutTheBalloon.UI
{
    public class Header : MonoBehaviour
    {
        [SerializeField] private List<GameObject> _leftContents;
        [SerializeField] private List<GameObject> _rightContents;
        [SerializeField] private List<GameObject> _bottomCenterContents;
        void Start()
        {
            
            this.GetManager<SceneFlow>().NavigationService.SceneLoadingSequence.DoAfter.AsObservable
                .Subscribe(argument =>
                {
                    if(SceneInfo.SceneNames.Contains(argument.AfterScene))
                    {
                    // IndexOf returns the first match, so the same object listed twice follows the
                    // rule for its first position.
                    _rightContents.ForEach(content => content.SetActive(_rightContents.IndexOf(content) == 0));
                    // Last() and First() throw if the bottom list is empty.
                    _bottomCenterContents.Last().SetActive(false);
                    switch (SceneInfo.ToScene(argument.AfterScene))
                    {
                        case SceneInfo.SceneEnum.CutTheBalloon_Scenes_Home:
                            _leftContents.ForEach(button => button.SetActive(false));
                            _bottomCenterContents.First().SetActive(false);
                            break;
                        case SceneInfo.SceneEnum.CutTheBalloon_Scenes_StageSelect:
                            _leftContents.ForEach(button => button.SetActive(_leftContents.IndexOf(button) == 3));
                            break;
                        case SceneInfo.SceneEnum.CutTheBalloon_Scenes_Shop:
                            _leftContents.ForEach(button => button.SetActive(_leftContents.IndexOf(button) == 2));
                            _bottomCenterContents.First().SetActive(true);
                            break;
                        default:
                            _leftContents.ForEach(button => button.SetActive(_leftContents.IndexOf(button) == 0));
                            _bottomCenterContents.First().SetActive(true);
                            break;
                    }
                    }else if(SceneInfo.StageNames.Contains(argument.AfterScene)){
                        var stageArugment = argument.Argument as StageArgument;
                        _leftContents.ForEach(button => button.SetActive(_leftContents.IndexOf(button) == 0 || _leftContents.IndexOf(button) == 1));
                    // Right item 1, the only one shown here, appears only while the stage argument
                    // reports no hint used. Without a StageArgument the right items keep their
                    // previous state.
                    if(stageArugment != null) _rightContents.ForEach(content => content.SetActive(_rightContents.IndexOf(content) == 1 && !stageArugment.UseHint));
                        _bottomCenterContents.First().SetActive(true);
                        _bottomCenterContents.Last().SetActive(true);
                    }
                })
                .AddTo(this);
        }
    }
}
