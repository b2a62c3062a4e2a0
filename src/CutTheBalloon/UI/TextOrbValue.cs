/*
 * Keeps a TMP text in step with the user's orb count, shown after sprite 0 at size 36, for as long
 * as this object lives.
 */
using PrimeFramework.Semantic;
using System;
using TMPro;
using UniRx;
using UnityEngine;

namespace CutTheBalloon.UI
{
    /// <summary>
    /// Orbs数値をテキストに表示するクラス
    /// </summary>
    public class TextOrbValue : MonoBehaviour
    {

        [SerializeField] private TMP_Text _txtOrbsValue = null;

        private void Start()
        {
            PrimeFramework.Semantic.Database<Database.UserDatabase>.Instance
                .UserRecord.OrbAsObservable
                .Subscribe(orb =>
                {
                    // The "##,##0" format groups thousands and still prints 0 for zero, so 12345
                    // becomes "12,345".
                    this._txtOrbsValue.text = $"<size=36><sprite=0></size>×{orb:##,##0}";
                })
                .AddTo(this);
        }
    }
}
