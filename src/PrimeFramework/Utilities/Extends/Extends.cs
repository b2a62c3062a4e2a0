using System.Collections.Generic;
using UnityEngine;

namespace PrimeFramework.Utilities.Extends
{
    /// <summary>
    /// Sequences with their positions.
    /// </summary>
    public static class EnumerableExtends
    {
        /// <summary>Each item paired with its index: (item, 0), (item, 1), ...</summary>
        public static IEnumerable<(T, int)> Indexed<T>(this IEnumerable<T> source)
        {
            var index = 0;
            foreach (var item in source) yield return (item, index++);
        }
    }

    /// <summary>
    /// Numbers, colours, layer masks and transforms.
    /// </summary>
    public static class ValueExtends
    {
        /// <summary>The nearest int.</summary>
        public static int ToInt(this float self) => Mathf.RoundToInt(self);

        /// <summary>The colour with alpha a.</summary>
        public static Color ChangeA(this Color self, float a) => new Color(self.r, self.g, self.b, a);

        /// <summary>True when the layer's bit is set in the mask.</summary>
        public static bool Contains(this LayerMask self, int layer) => layer >= 0 && layer < 32 && (self.value & (1 << layer)) != 0;

        public static void AddLocalPositionX(this Transform self, float x) => self.localPosition += new Vector3(x, 0f, 0f);

        public static void AddLocalPositionY(this Transform self, float y) => self.localPosition += new Vector3(0f, y, 0f);
    }
}
