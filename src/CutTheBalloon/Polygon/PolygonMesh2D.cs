/*
 * Caches the sibling PolygonCollider2D and MeshFilter for subclasses. The required-component
 * attributes ensure both exist, and ExecuteInEditMode lets Start run in the editor as well as in
 * play mode.
 */
using UnityEngine;

namespace CutTheBalloon.Polygon
{
    [RequireComponent(typeof(PolygonCollider2D))]
    [RequireComponent(typeof(MeshRenderer))]
    [RequireComponent(typeof(MeshFilter))]
    [ExecuteInEditMode]
    public class PolygonMesh2D : MonoBehaviour
    {
        protected PolygonCollider2D polygon;
        protected MeshFilter meshFilter;
        int pathIndex;
        public float zPosition;

        /// <summary>
        /// Fills the protected fields, so they stay null until Start has run on this object.
        /// </summary>
        void Start()
        {
            this.polygon = base.gameObject.GetComponent<PolygonCollider2D>();
            this.meshFilter = base.gameObject.GetComponent<MeshFilter>();
        }
    }
}
