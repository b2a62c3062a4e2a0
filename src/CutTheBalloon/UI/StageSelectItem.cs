/*
 * A selectable stage entry. It shows a stage's title, icon and earned stars, and it greys itself
 * out and stops responding when the stage is not both enabled and unlocked. On click it records
 * the stage as selected and moves to the stage's scene. Stages arrive through StageProperty, and
 * each one assigned redraws the item. The click handler reads StageProperty.Value at the moment of
 * the click, so it always uses the latest stage. Both subscriptions are made in Start on fields
 * inherited from SelectItemBase.
 */
using CutTheBalloon.Audio;
using CutTheBalloon.Database;
using CutTheBalloon.Scene.Argument;
using PrimeFramework.Audio;
using PrimeFramework.DI;
using PrimeFramework.Procedure.Scene;
using PrimeFramework.Semantic;
using UniRx;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace CutTheBalloon.UI
{
    public class StageSelectItem : SelectItemBase
    {
        [SerializeField] private TripleStars _tripleStars = null;
        public readonly ReactiveProperty<Database.Stage> StageProperty = new ReactiveProperty<Database.Stage>(null);

        private void Start()
        {
            // Scene Transition
            this._onClickButtonAsObservable.Subscribe(_ =>
            {
                // The selected-stage update is subscribed and not awaited, so the navigation below
                // starts in the same click without waiting for the record to be saved.
                PrimeFramework.Semantic.Database<UserDatabase>.Instance.StageRecord.UpdateSelectedStageAsObservable(StageProperty.Value).Subscribe();
                var arg = new StageArgument(StageProperty.Value, StageProperty.Value.IsFreeHint);
                this.GetManager<SceneFlow>().NavigationService.Navigator.MoveNavigate
                    .NavigateAsyncAsObservable(StageProperty.Value.StagePath, arg).Subscribe();
            });
            
            this.StageProperty.Subscribe(stage =>
            {
                this._txtTitle.text = stage.Text;
                this._imgContents.sprite = Resources.Load<Sprite>(stage.IconPath);

                var enable = stage.IsEnable;
                var unlock = UnlockManager.IsUnlockedStage(stage);
                var isUnlock = enable && unlock;
                
                var score = PrimeFramework.Semantic.Database<UserDatabase>.Instance.StageRecord.StageData.LastSelectedStageScoreData(stage);
                // With no score record the stars show 0. Forcing the notification makes
                // TripleStars redraw even when the score equals its current value.
                this._tripleStars.StarsProperty.SetValueAndForceNotify(score?.Score ?? 0);

                if (isUnlock == false)
                {
                    _contentsFrame.color = Color.gray;
                    _btnContents.interactable = false;
                }
            });
        }
    }
}
