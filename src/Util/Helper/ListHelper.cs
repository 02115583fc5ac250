/*
 * Shuffles a list in place with the Fisher–Yates method, using Unity's random generator.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class ListHelper
{
    public static void Shuffle<T>(this IList<T> list)
    {
        int n = list.Count;
        while (n > 1)
        {
            n--;
            // The int overload of Range excludes its upper bound, so k lies in 0..n and the
            // element at n may stay put. With three items, n=2 picks k from 0..2, then n=1 picks
            // from 0..1.
            int k = UnityEngine.Random.Range(0, n + 1);
            if (n == k) continue;
            T value = list[k];
            list[k] = list[n];
            list[n] = value;
        }
    }
}
