/*
 * Shop entry whose button and artwork follow two reactive properties: EnableProperty sets whether
 * the button can be clicked, and IndexProperty picks the icon sprite and shows a HOT ribbon for
 * one index. Price and title text are pushed in from outside.
 */
using System;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace CutTheBalloon.UI
{
    public class ShopItem : ItemBase
    {
        [SerializeField] private Image _imgRibbon;
        [SerializeField] private TMP_Text _txtRibbon;
        [SerializeField] private TMP_Text _txtPrice;

        /// <summary>
        /// Values set before Start still take effect, because subscribing to a ReactiveProperty
        /// delivers its current value first.
        /// </summary>
        public readonly IntReactiveProperty IndexProperty = new IntReactiveProperty();
        /// <summary>
        /// Starts false, so the button stays non-interactable until enabled.
        /// </summary>
        public readonly ReactiveProperty<bool> EnableProperty = new ReactiveProperty<bool>(false);

        private void Start()
        {
            EnableProperty.Subscribe(isEnable =>
            {
                this._btnContents.interactable = isEnable;
            });

            IndexProperty.Subscribe(index =>
            {
                _imgContents.sprite = Resources.Load<Sprite>($"Sprites/ShopItems/IconShopItem_{index}");
                // Index 4 alone gets the ribbon; e.g. index 2 loads IconShopItem_2 and hides it.
                _imgRibbon.gameObject.SetActive(index == 4);
                if (index == 4)
                {
                    _txtRibbon.text = "HOT";
                }
            });
        }

        public IObservable<Unit> OnClickAsObservable => this._onClickButtonAsObservable;

        public string PriceText
        {
            set { _txtPrice.text = value; }
        }
    }
}
