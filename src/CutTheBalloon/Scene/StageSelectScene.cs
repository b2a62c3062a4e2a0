namespace CutTheBalloon.Scene
{
    using CutTheBalloon.UI;
    using CutTheBalloon.Database;
    using PrimeFramework.DI;
    using PrimeFramework.Procedure.Scene;
    using PrimeFramework.Semantic;
    using System.Linq;
    using TMPro;
    using UniRx;
    using UnityEngine;
    using UnityEngine.UI;
    using CutTheBalloon.Audio;
    using PrimeFramework.Audio;
    using UnityEngine.SceneManagement;

    /// <summary>  
    /// ステージセレクトシーン
    /// </summary>
    public class StageSelectScene : SelectSceneBase
    {
        #region Field
        #region Serialize Field
        /// <summary>
        /// ステージセレクトシーンで使用されるアイテムのプレハブ
        /// </summary>
        [SerializeField]
        private StageSelectItem _itemPrefab = null;

        /// <summary>
        /// 次のワールドへ進むボタン
        /// </summary>
        [SerializeField]
        private Button _btnNextStage = null;

        /// <summary>
        /// ボタンに付随するテキスト
        /// </summary>
        [SerializeField]
        private TMP_Text _txtNextStage = null;

        /// <summary>
        /// ボタンに付随するイメージ
        /// </summary>
        [SerializeField]
        private Image _imgArrow = null;
        #endregion
        #endregion

        #region NonPublic Members
        /// <summary>
        /// 初期化処理
        /// </summary>
        private void Start()
        {
            // Opening without a World argument falls back to the first world in the database.
            var world = this.GetManager<SceneFlow>().NavigationService.LatestArgument as World;
            world = world ?? Database<UserDatabase>.Instance.Stage.World.First();

            // One item per stage, in the world's stage order.
            world.Stage.ForEach(stage =>
            {
                var item = Instantiate(this._itemPrefab, this._contentsParent);
                item.StageProperty.SetValueAndForceNotify(stage);
            });

            var worlds = Database<UserDatabase>.Instance.Stage.World;
            // The next world is the current one's successor in the list; the last world has none,
            // which reads as not enabled. Clicking reloads this same scene additively with that
            // world as its argument. The new instance picks the world up above.
            var nextWorld = worlds.ElementAtOrDefault(worlds.IndexOf(world) + 1);
            var isNextEnable = nextWorld != null && nextWorld.IsEnable;
            //--ボタンのインタラクティブ
            this._btnNextStage.interactable = isNextEnable;

            //--ボタンのテキスト変更
            this._txtNextStage.text = isNextEnable ? "NEXT\nSTAGE" : "COMMING\nSOON";

            //--ボタンのアイコン変更
            this._imgArrow.gameObject.SetActive(isNextEnable);

            //--ボタンが押されたら
            this._btnNextStage.OnClickAsObservable().Subscribe(_ =>
            {
                // タッチ音を再生
                this.GetManager<Sound>().SePlayer.Play(SourceType.Se.OK);

                //--シーンを遷移
                this
                .GetManager<SceneFlow>()
                .NavigationService
                .Navigator
                .MoveNavigate
                .NavigateAsyncAsObservable(SceneInfo.SceneName(SceneInfo.SceneEnum.CutTheBalloon_Scenes_StageSelect), nextWorld,LoadSceneMode.Additive).Subscribe();
            });
        }
        #endregion
    }
}
