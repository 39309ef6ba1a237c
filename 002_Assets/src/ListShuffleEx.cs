/*
 * Shuffles a list in place with Fisher–Yates: from the end down, each slot swaps with a random
 * index at or below it, drawn from one shared, locked Random.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public static class ListShuffleEx {
    private static readonly System.Random SharedRng = new System.Random();

    public static void Shuffle<T>(this IList<T> list) {
        System.Random rng = SharedRng;
        var n = list.Count;
        while (n > 1) {
            n--;
            int k;
            lock (rng) { k = rng.Next(n + 1); }
            var value = list[k];
            list[k] = list[n];
            list[n] = value;
        }
    }
}
