using PrimeFramework.DI;
using UniRx;

namespace PrimeFramework.URP.Window
{
    /// <summary>
    /// A window that raises the input-guard overlay behind it from its opening until it is gone,
    /// so only windows sorted above the overlay take the pointer.
    /// </summary>
    public class ModalWindow : WindowPresenterBase
    {
        private InputGuard.InputGuard _inputGuard;
        private string GuardKey => $"ModalWindow{GetInstanceID()}";

        protected override void Awake()
        {
            base.Awake();
            WindowEvent.WindowTrigger.OnOpen.Do.Recieve(_ => Observable.ReturnUnit().Do(__ =>
            {
                _inputGuard = this.GetManager<InputGuard.InputGuard>();
                _inputGuard.OverlayGuard.GuardService.Guard(GuardKey);
            })).AddTo(this);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // The manager may already be gone when everything is torn down.
            if (_inputGuard != null) _inputGuard.OverlayGuard.GuardService.Unguard(GuardKey);
        }
    }
}
