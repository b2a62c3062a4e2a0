namespace CutTheBalloon.Scene
{
    using UnityEngine;

    /// <summary>  
    /// 選択シーンの基礎クラス
    /// </summary>
    public class SelectSceneBase : SceneBase
    {
        #region Field
        #region Serialize Field
        /// <summary>
        /// シーン選択時のアイテムの親オブジェクト
        /// </summary>
        [SerializeField]
        protected RectTransform _contentsParent = null;

        #endregion
        #endregion
    }
}
