using System;
using System.Collections.Generic;

public static class IListExtensions
{
    /// <summary>
    /// Fisher–Yates shuffle: each position i is swapped with a random index in [i, count), which
    /// gives each permutation with equal chance.
    /// </summary>
    public static void Shuffle<T>(this IList<T> ts, Random _rnd)
    {
        var count = ts.Count;
        var last = count - 1;
        for (var i = 0; i < last; ++i)
        {
            var r = _rnd.Next(i, count);
            var tmp = ts[i];
            ts[i] = ts[r];
            ts[r] = tmp;
        }
    }
}
