/*
 * Base for a clickable list item: holds the button, image and title text, and gives subclasses the
 * button's click stream with the OK sound effect attached.
 */
using System;
using CutTheBalloon.Audio;
using PrimeFramework.Audio;
using PrimeFramework.DI;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

namespace CutTheBalloon.UI
{
    public class ItemBase : MonoBehaviour
    {
        [SerializeField] protected Button _btnContents;
        [SerializeField] protected Image _imgContents;
        [SerializeField] protected TMP_Text _txtTitle;

        public string TitleText
        {
            set { _txtTitle.text = value; }
        }

        /// <summary>
        /// Each access builds a new stream, and the sound plays inside Do, so it plays once per
        /// subscriber per click and only while something is subscribed.
        /// </summary>
        protected IObservable<Unit> _onClickButtonAsObservable =>
            _btnContents.OnClickAsObservable().Do(_ =>
            {
                this.GetManager<Sound>().SePlayer.Play(SourceType.Se.OK);
            });
    }
}
