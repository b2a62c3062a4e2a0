namespace CutTheBalloon.Scene
{
    using UnityEngine;

    /// <summary>  
    /// シーンの基礎クラス
    /// </summary>
    /// <remarks>
    /// シーン切り替えの処理で使用している
    /// </remarks>
    public class SceneBase : MonoBehaviour
    {

    }
}
