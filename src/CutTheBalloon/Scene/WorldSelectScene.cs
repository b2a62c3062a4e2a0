/*
 * Creates one WorldSelectItem under _contentsParent for each world in the user database's stage
 * data, in list order, and gives each item its world. An empty world list leaves the content
 * empty.
 */
namespace CutTheBalloon.Scene
{
    using CutTheBalloon.UI;
    using CutTheBalloon.Database;
    using PrimeFramework.Semantic;
    using UniRx;
    using UnityEngine;

    /// <summary>  
    /// ワールドセレクトシーン
    /// </summary>
    public class WorldSelectScene : SelectSceneBase
    {
        #region Field
        #region Serialize Field
        /// <summary>
        /// ワールドセレクトシーンで使用されるアイテムのプレハブ
        /// </summary>
        [SerializeField]
        private WorldSelectItem _itemPrefab = null;
        #endregion
        #endregion

        #region NonPublic Members
        /// <summary>
        /// 初期化処理
        /// </summary>
        private void Start()
        {
            Database<UserDatabase>.Instance.Stage.World.ForEach(world =>
            {
                var item = Instantiate(this._itemPrefab, this._contentsParent);
                // ForceNotify makes the item react even if the world equals its property's current
                // value.
                item.WorldProperty.SetValueAndForceNotify(world);
            });
        }
        #endregion
    }
}
