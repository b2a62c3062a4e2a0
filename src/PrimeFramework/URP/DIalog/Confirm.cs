using System;
using PrimeFramework.URP.Screen;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace PrimeFramework.URP.DIalog
{
    /// <summary>
    /// A dialog frame: title, body and an OK button; closing it closes its screen.
    /// </summary>
    public interface IConfirm
    {
        GameObject GameObject { get; }
        TMP_Text Title { get; }
        TMP_Text Body { get; }
        Button OkButton { get; }

        /// <summary>Cold: closes the screen, emits once and completes when it is gone.</summary>
        IObservable<Unit> CloseAsObservable { get; }

        /// <summary>Disposed with the screen.</summary>
        CompositeDisposable CompositeDisposable { get; }
    }

    /// <summary>
    /// The presenter of the confirm and notice screens.
    /// </summary>
    public class ConfirmScreenPresenter : ScreenPresenterBase, IConfirm
    {
        [SerializeField] private TMP_Text _title;
        [SerializeField] private TMP_Text _body;
        [SerializeField] private Button _okButton;

        public GameObject GameObject => gameObject;
        public TMP_Text Title => _title;
        public TMP_Text Body => _body;
        public Button OkButton => _okButton;
        public CompositeDisposable CompositeDisposable { get; } = new CompositeDisposable();
        IObservable<Unit> IConfirm.CloseAsObservable => CloseAsObservable();

        protected override void OnDestroy()
        {
            base.OnDestroy();
            CompositeDisposable.Dispose();
        }
    }
}
