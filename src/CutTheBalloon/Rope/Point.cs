/*
 * Serializable settings for one rope: its far end, link prefab, material, width, total mass, and
 * the anchor pairs AddRope copies onto the two distance joints.
 */
using System;
using UnityEngine;

namespace CutTheBalloon.Rope
{
    [Serializable]
    public class Point
    {
        public Transform ConnectPoint;
        public Material Material;
        public GameObject ChainPrefab;
        public float Width = 0.1f;
        /// <summary>
        /// As an auto-property it is not serialized by Unity, so it stays false unless set in code.
        /// </summary>
        public bool MakeRopeCollision { get; set; }
        public float RopeMass = 1f;
        public Vector2 SelfAnchor = new Vector2();
        public Vector2 SelfAnchorOffset = new Vector2();
        public Vector2 Anchor = new Vector2();
        public Vector2 AnchorOffset = new Vector2();
    }
}
