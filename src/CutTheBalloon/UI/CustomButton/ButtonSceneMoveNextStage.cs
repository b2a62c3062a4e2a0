/*
 * Sets up the next-stage button from the stage just played. Start does nothing unless the latest
 * navigation argument is a StageArgument. It finds the world that contains the played stage and
 * works out the next stage from the stage's numeric text. If that world and stage exist and are
 * enabled, the button stores the next stage as selected and navigates there on click. Users with
 * ads removed go there directly; others first get a frequency-capped interstitial ad. In any other
 * case the title becomes a yellow "Comming Soon!!!" notice and the button is disabled.
 */
#region

using PrimeFramework.Ads;
using CutTheBalloon.Audio;
using CutTheBalloon.Database;
using CutTheBalloon.Scene.Argument;
using PrimeFramework.Audio;
using PrimeFramework.DI;
using PrimeFramework.Procedure.Scene;
using PrimeFramework.Semantic;
using System.Linq;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using PrimeFrameworkExternal.Purchase;

#endregion

// ReSharper disable once CheckNamespace
namespace CutTheBalloon.UI.CustomButton
{
    public class ButtonSceneMoveNextStage : MonoBehaviour
    {
        /// <summary>
        /// The cap key and interval are passed to the ad manager, which decides when the
        /// interstitial may appear.
        /// </summary>
        private static readonly FrequencyCap NextStageFrequencyCap = new FrequencyCap
        {
            Key = "NextStageInterstitialAd", Intarval = 5
        }; 
        [SerializeField] private Button _btnContents;
        [SerializeField] private TMP_Text _txtTitle;
        private void Start()
        {
            var stageArgument =
                this.GetManager<SceneFlow>().NavigationService.LatestArgument as StageArgument;
            if (stageArgument == null) return;
            var worlds = UserDatabase.Instance.Stage.World;
            // The world is matched by StagePath, since the argument holds only the stage.
            var sameWorldHerePlayed = worlds.Find(w => w.Stage.Exists(s => s.StagePath == stageArgument.Stage.StagePath));
            World world;
            Database.Stage nextPlayStage;
            // The stage text must parse as an int, or int.Parse throws. For example, "10" gives 10
            // % 10 = 0, so the played stage ends its world and the next world's first stage
            // follows. "7" gives index 7, the eighth entry of the same world.
            if (int.Parse(stageArgument.Stage.Text) % 10 == 0)
            {
                // After the last world there is no next world, which reads as locked.
                world = worlds.ElementAtOrDefault(worlds.IndexOf(sameWorldHerePlayed) + 1);
                nextPlayStage = world?.Stage.First();
            }
            else
            {
                world = sameWorldHerePlayed;
                // This relies on each world listing its stages in order from index 0. Text "17"
                // gives index 7 in the same way.
                nextPlayStage = sameWorldHerePlayed.Stage[int.Parse(stageArgument.Stage.Text) % 10];
            }
            // A missing or locked world or stage turns the button into a disabled notice.
            if (world != null && world.IsEnable && nextPlayStage.IsEnable)
            {
                // The next stage is stored as selected as soon as the button is live, before any
                // click.
                UserDatabase.Instance.StageRecord.UpdateSelectedStageAsObservable(nextPlayStage).Subscribe();
                _btnContents = _btnContents ? _btnContents : GetComponent<Button>();
                _btnContents.OnClickAsObservable()
                    .Do(_ =>
                    {
                        this.GetManager<Sound>().SePlayer.Play(SourceType.Se.OK);
                    })
                    .Subscribe(_ =>
                    {
                        // Ad-free users skip the interstitial and navigate right away.
                        if (this.GetManager<PurchaseManager>().IsAdRemoved)
                            this.GetManager<SceneFlow>().NavigationService.Navigator.MoveNavigate
                                .NavigateAsyncAsObservable(
                                    nextPlayStage.StagePath,
                                    new StageArgument(nextPlayStage, nextPlayStage.IsFreeHint, 3)
                                ).Subscribe();
                        else
                            this.GetManager<AdManager>().ShowInterstitialAsObservable(NextStageFrequencyCap)
                                .CatchIgnore((System.Exception ex) =>{
                                 // After the error is logged the ad stream completes normally.
                                 // Concat therefore still navigates, and navigation starts only
                                 // after the ad observable completes.
                                 Debug.LogException(ex);
                                })
                                .Concat(this.GetManager<SceneFlow>().NavigationService.Navigator.MoveNavigate
                                .NavigateAsyncAsObservable(
                                    nextPlayStage.StagePath,
                                    new StageArgument(nextPlayStage, nextPlayStage.IsFreeHint, 3)
                                )).Subscribe();
                    })
                    .AddTo(this);
            }
            else
            {
                _txtTitle.text = "Comming Soon!!!";
                _txtTitle.color = Color.yellow;
                _btnContents.interactable = false;
            }
        }
    }
}
