namespace CutTheBalloon.Scene
{
    using CutTheBalloon.Audio;
    using CutTheBalloon.UI;
    using CutTheBalloon.UI.CustomButton;

    using PrimeFramework.Audio;
    using PrimeFramework.DI;


    using TMPro;
    using UniRx;
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>  
    /// メイン画面内の設定シーン
    /// </summary>
    public class SettingScene : SceneBase
    {
        #region MonoBehaviour Members
        #endregion
    }
}
