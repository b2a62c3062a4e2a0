/*
 * Shows the stars earned against the most that can be earned, as "earned/total". The total is
 * computed once in Start. The earned sum is polled every second, and the text is rewritten only
 * when that sum changes.
 */
using CutTheBalloon.Database;
using System;
using System.Linq;
using TMPro;
using UniRx;
using UnityEngine;

namespace CutTheBalloon.UI
{
    /// <summary>
    /// 獲得した星の数値をテキストに表示するクラス
    /// </summary>
    public class TextStarsValue : MonoBehaviour
    {
        [SerializeField] private TMP_Text _txtStarsValue = null;

        private void Start()
        {
            // Counts 3 stars for each enabled stage in enabled worlds. For example, enabled worlds
            // with 5 and 4 enabled stages give 27.
            var total = PrimeFramework.Semantic.Database<UserDatabase>.Instance.Stage.World.Sum(w => w.IsEnable ? w.Stage.Sum(s => s.IsEnable ? 3 : 0) : 0);
            Observable.Interval(TimeSpan.FromSeconds(1.0f))
                .Select(_ => PrimeFramework.Semantic.Database<UserDatabase>.Instance.StageRecord.StageData.ScoreDatas.Sum(s => s.Score))
                .DistinctUntilChanged()
                .Subscribe(score =>
                {
                    this._txtStarsValue.text = $"{score:##,##0}/{total:##,##0}";
                })
                .AddTo(this);
        }
    }
}
