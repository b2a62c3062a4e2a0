/// <summary>
/// このファイルはiPhoneの振動を制御するための実装です。
/// </summary>
namespace TapticPlugin
{
    using UnityEngine;

    /// <summary>
    /// Taptic制御用クラス
    /// </summary>
    public static class TapticManager
    {
        /// <summary>
        /// Each public method forwards to a private method of the same role, casting enum feedback
        /// values to int. As written, those private methods have empty bodies, so calls have no
        /// effect and IsSupport always returns false.
        /// </summary>
        public static void Notification(NotificationFeedback feedback)
        {
            _unityTapticNotification((int)feedback);
        }

        public static void Impact(ImpactFeedback feedback)
        {
            _unityTapticImpact((int)feedback);
        }

        public static void Selection()
        {
            _unityTapticSelection();
        }

        public static bool IsSupport()
        {
            return _unityTapticIsSupport();
        }

        private static void _unityTapticNotification(int type)
        {
        }

        private static void _unityTapticSelection()
        {
        }

        private static void _unityTapticImpact(int style)
        {
        }

        private static bool _unityTapticIsSupport()
        {
            return false;
        }
    }
}
