using System;
using System.Collections.Generic;

namespace PrimeFramework.Extensions
{
    /// <summary>
    /// List-style helpers for any sequence.
    /// </summary>
    public static class EnumerableExtensions
    {
        /// <summary>Runs action on each item in order.</summary>
        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (var item in source) action(item);
        }
    }
}
