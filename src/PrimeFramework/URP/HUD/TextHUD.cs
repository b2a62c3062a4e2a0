/*
 * Mirrors a reactive string onto a TextMeshPro text, a uGUI Text, or both, whichever are assigned.
 */
using System;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace PrimeFramework.URP.HUD
{
    public class TextHUD : HUD
    {
        [SerializeField] private TMP_Text _tmpText;
        [SerializeField] private Text _uguiText;
        public readonly StringReactiveProperty TextProperty = new StringReactiveProperty();

        private void Start()
        {
            // Throws if neither text component is assigned in the inspector.
            if (_tmpText == null && _uguiText == null) throw new Exception("error");

            // The property emits its current value on subscribe, so text set before Start still
            // shows.
            TextProperty.Subscribe(
                text =>
                {
                    if (_tmpText != null)
                        _tmpText.text = text;

                    if (_uguiText != null)
                        _uguiText.text = text;
                }
            );
        }
    }
}
