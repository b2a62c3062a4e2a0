/*
 * Read-only pair holding a generated rope's holder object and its link transforms. GenerateRope
 * stores one per rope it builds.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CutTheBalloon.Rope
{
    /// <summary>
    /// チェインホルダー
    /// </summary>
    public class ChainHolder
    {
        public ChainHolder(GameObject parentHolder, List<Transform> chainList)
        {
            ParentHolder = parentHolder;
            // The list is kept by reference.
            ChainList = chainList;
        }

        /// <summary>
        /// ザ・ロープ
        /// </summary>
        public GameObject ParentHolder { get; }

        /// <summary>
        /// 鎖たち
        /// </summary>
        public List<Transform> ChainList { get; }
    }
}
