using PrimeFramework.Event;
using PrimeFramework.Procedure;
using UniRx;

namespace PrimeFramework.URP.Window
{
    /// <summary>
    /// The hooks of one window.
    /// </summary>
    public class WindowEvent
    {
        public WindowTrigger WindowTrigger { get; } = new WindowTrigger();
    }

    /// <summary>
    /// OnOpen runs when the window opens (its screens open after it); OnScreenAllDestroyed is
    /// published when the last screen of the window is destroyed while the window stays.
    /// </summary>
    public class WindowTrigger
    {
        internal readonly Sequence<WindowPresenterBase, WindowPresenterBase> Open =
            new Sequence<WindowPresenterBase, WindowPresenterBase>();

        public IReadOnlySequence<WindowPresenterBase, WindowPresenterBase> OnOpen => Open;
        public EventBus<Unit> OnScreenAllDestroyed { get; } = new EventBus<Unit>();
    }
}
