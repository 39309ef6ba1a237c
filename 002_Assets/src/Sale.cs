/*
 * Immutable description of one sale: key, optional experiment gate, discount, minimum level, run
 * length, cooldown and package lists, all fixed at construction.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Sale
{
    public Sale(string key, string experiment, float percentDiscount, int minLevel, TimeSpan duration, TimeSpan cooldown, List<List<SalePackage>> packages)
    {
        this.Key = key;
        this.Experiment = experiment;
        this.PercentageDiscount = percentDiscount;
        this.MinimumLevel = minLevel;
        this.Duration = duration;
        this.Cooldown = cooldown;
        this.Packages = packages;
    }

    public string Key { get; private set; }
    public string Experiment { get; private set; }
    public float PercentageDiscount { get; private set; }
    public int MinimumLevel { get; private set; }
    public TimeSpan Duration { get; private set; }
    public TimeSpan Cooldown { get; private set; }
    /// <summary>
    /// The constructor stores the given list itself, not a copy.
    /// </summary>
    public List<List<SalePackage>> Packages { get; private set; }
}
