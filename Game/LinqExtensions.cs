/*
 * Adds three enumerable helpers: the position of the first match, every subset of a sequence, and
 * a component-wise sum of vectors.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public static class LinqExtensions {
    public static int FindIndex<T>(this IEnumerable<T> items, Func<T, bool> predicate) {
        if (items == null) throw new ArgumentNullException("items");
        if (predicate == null) throw new ArgumentNullException("predicate");

        int retVal = 0;
        foreach (var item in items) {
            if (predicate(item)) return retVal;
            retVal++;
        }
        // No item matched, which includes an empty sequence.
        return -1;
    }

    public static IEnumerable<IEnumerable<T>> GetPowerSet<T>(this IEnumerable<T> items) {
        var list = items.ToList();
        // Each mask m from 0 to 2^n - 1 picks the items whose bit is set, so three items give
        // eight subsets, the first one empty.
        return from m in Enumerable.Range(0, 1 << (list.Count))
                select 
                    from i in Enumerable.Range(0, list.Count)
                    where (m & (1 << i)) != 0
                    select list[i];
    }

    public static Vector2 Sum(this IEnumerable<Vector2> items) {
        Vector2 total = Vector2.zero;
        foreach(Vector2 v in items) 
            total += v;
        return total;
    }
}
