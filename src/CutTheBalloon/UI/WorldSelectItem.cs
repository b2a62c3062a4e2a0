/*
 * A world entry in the world selection list. For an enabled world it shows the title and the stars
 * earned out of three per stage. It shows the first stage's icon when the world is unlocked, and
 * it greys out and stops responding when it is locked. A disabled world hides the whole item. A
 * click loads the stage-select scene additively and passes the current World as the scene
 * argument.
 */
using System.Linq;
using PrimeFramework.Audio;
using PrimeFramework.Audio.Config;
using PrimeFramework.DI;
using PrimeFramework.Procedure.Scene;
using PrimeFramework.Semantic;
using UniRx;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace CutTheBalloon.UI
{
    public class WorldSelectItem : SelectItemBase
    {
        [SerializeField] private TMPro.TMP_Text _txtStarCount = null;
        public readonly ReactiveProperty<Database.World> WorldProperty = new ReactiveProperty<Database.World>(null);
       
        
        private void Start()
        {
            // Scene Transition
            this._onClickButtonAsObservable.Subscribe(_ =>
            {                
                // WorldProperty.Value is read when the click happens, so the argument is always
                // the world assigned most recently.
                this.GetManager<SceneFlow>().NavigationService.Navigator.MoveNavigate
                    .NavigateAsyncAsObservable(SceneInfo.SceneName(SceneInfo.SceneEnum.CutTheBalloon_Scenes_StageSelect)
                        , this.WorldProperty.Value
                        , LoadSceneMode.Additive)
                    .Subscribe();
            });

            this.WorldProperty.Subscribe(world =>
            {
                if (world.IsEnable)
                {
                    this._txtTitle.text = world.Text;

                    var unlock = UnlockManager.IsUnlockedWorld(world);
                    this._btnContents.interactable = unlock;

                    if (unlock)
                    {
                        // Needs at least one stage, because First throws on an empty list.
                        this._imgContents.sprite = Resources.Load<Sprite>(world.Stage.First().IconPath);
                    }
                    else
                    {
                        this._contentsFrame.color = Color.gray;
                    }
                    
                    // Scores are matched to this world by stage path. The maximum counts every
                    // stage of the world. For example, a 3-stage world scored 3 and 2, with one
                    // stage never played, shows "5 / 9".
                    var stagePaths = world.Stage.Select(s => s.StagePath);
                    var scores = PrimeFramework.Semantic.Database<Database.UserDatabase>.Instance.StageRecord.StageData.ScoreDatas
                        .FindAll(score => stagePaths.Contains(score.StagePath));

                    var totalScore = scores.Sum(score => score.Score);
                    this._txtStarCount.text = $"{totalScore} / {world.Stage.Count * 3}";
                }

                // This runs for every assigned world, so a disabled one both skips the updates
                // above and hides the item.
                this.gameObject.SetActive(world.IsEnable);
            });
        }

    }
}
