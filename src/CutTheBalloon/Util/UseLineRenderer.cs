using System.Collections.Generic;
using UnityEngine;

namespace CutTheBalloon.Util
{
    /// <summary>
    /// Draws a rope's links as lines, one line per unbroken chunk: the first on this object, later ones on
    /// objects of their own that go with this one.
    /// </summary>
    public class UseLineRenderer : MonoBehaviour
    {
        private readonly List<List<Transform>> _chunks = new List<List<Transform>>();
        private readonly List<LineRenderer> _lines = new List<LineRenderer>();
        private Material _material;
        private float _width;

        /// <summary>The lines, one per chunk, top chunk first.</summary>
        public IReadOnlyList<LineRenderer> Lines => _lines;

        /// <summary>Starts one line through the links in order.</summary>
        public void Init(List<Transform> links, Material material, float width)
        {
            _material = material;
            _width = width;
            _chunks.Add(new List<Transform>(links));
            _lines.Add(AddLine(gameObject, material));
            LateUpdate();
        }

        /// <summary>
        /// Breaks the line above the link named linkName: that link and the ones after it get a line of their
        /// own, with its own copy of the material when newMaterialPerChunk. Nothing happens when the link
        /// already starts a chunk or is not in this rope.
        /// </summary>
        public void Split(string linkName, bool newMaterialPerChunk)
        {
            foreach (var chunk in _chunks)
            {
                var at = chunk.FindIndex(link => link && link.name == linkName);
                if (at < 0) continue;
                if (at == 0) return;
                _chunks.Add(chunk.GetRange(at, chunk.Count - at));
                chunk.RemoveRange(at, chunk.Count - at);
                var owner = new GameObject(name + " Chunk " + (_chunks.Count - 1));
                _lines.Add(AddLine(owner, newMaterialPerChunk && _material ? new Material(_material) : _material));
                LateUpdate();
                return;
            }
        }

        private LineRenderer AddLine(GameObject owner, Material material)
        {
            var line = owner.GetComponent<LineRenderer>() ?? owner.AddComponent<LineRenderer>();
            line.sharedMaterial = material;
            line.startWidth = line.endWidth = _width;
            line.useWorldSpace = true;
            return line;
        }

        private void LateUpdate()
        {
            for (var i = 0; i < _chunks.Count; i++)
            {
                if (!_lines[i]) continue;
                _chunks[i].RemoveAll(link => !link);
                _lines[i].positionCount = _chunks[i].Count;
                for (var k = 0; k < _chunks[i].Count; k++) _lines[i].SetPosition(k, _chunks[i][k].position);
            }
        }

        private void OnDestroy()
        {
            for (var i = 1; i < _lines.Count; i++)
                if (_lines[i]) Destroy(_lines[i].gameObject);
        }
    }
}
