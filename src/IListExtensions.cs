/*
 * In-place Fisher–Yates shuffle. Next(i, count) picks from i to count-1, so an item may stay where
 * it is. Lists of zero or one item are left unchanged.
 */
using System;
using System.Collections.Generic;

public static class IListExtensions
{
    public static void Shuffle<T>(this IList<T> _list, Random _rnd)
    {
        var count = _list.Count;
        var last = count - 1;
        for (var i = 0; i < last; ++i)
        {
            var r = _rnd.Next(i, count);
            var tmp = _list[i];
            _list[i] = _list[r];
            _list[r] = tmp;
        }
    }
}
