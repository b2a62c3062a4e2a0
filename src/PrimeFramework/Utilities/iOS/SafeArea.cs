using UnityEngine;

namespace PrimeFramework.Utilities.iOS
{
    /// <summary>
    /// iOSのセーフエリアを取得するためのUtility.
    /// </summary>
    public static class SafeArea
    {
        /// <summary>
        /// セーフエリアのサイズを取得します.
        /// </summary>
        public static Rect Rect => Screen.safeArea;
    }
}
