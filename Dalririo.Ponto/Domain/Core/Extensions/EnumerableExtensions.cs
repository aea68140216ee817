/*
 * Removes duplicates by key, keeping one element per key.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dalririo.Ponto.Domain.Core.Extensions
{
    public static class EnumerableExtensions
    {
        public static IEnumerable<T> GroupByFirst<T, TKey>(this IEnumerable<T> enumerable, Func<T, TKey> expression)
        {
            // LINQ GroupBy keeps groups in first-appearance order, so each key's earliest element
            // survives; execution is deferred.
            return enumerable.GroupBy(expression).Select(e => e.First());
        }
    }
}
