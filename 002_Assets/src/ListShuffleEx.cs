using UnityEngine;
using System;
using System.Collections.Generic;

public static class ListShuffleEx {
    public static void Shuffle<T>(this IList<T> list) {
        System.Random rng = new System.Random();
        var n = list.Count;
        while (n > 1) {
            n--;
            var k = rng.Next(n + 1);
            var value = list[k];
            list[k] = list[n];
            list[n] = value;
        }
    }
}
