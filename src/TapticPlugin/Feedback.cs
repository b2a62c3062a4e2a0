namespace TapticPlugin
{
    /// <summary>
    /// The kinds of notification feedback the taptic engine gives.
    /// </summary>
    public enum NotificationFeedback
    {
        Success,
        Warning,
        Error
    }

    /// <summary>
    /// The strengths of impact feedback.
    /// </summary>
    public enum ImpactFeedback
    {
        Light,
        Medium,
        Heavy
    }
}
