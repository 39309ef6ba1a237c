/*
 * Produces random display names of the form "First Last." from two comma-separated text resources,
 * FirstNames and LastNames. The lists load on first use and stay in static fields for the rest of
 * the session. Each generator reloads both lists if its own list is null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

class NameGenerator
{
    public static List<string> FirstNames;
    public static List<string> LastNames;


    public static void LoadNames()
    {

        FirstNames = new List<string>();
        LastNames = new List<string>();

        var firstTextFile = Resources.Load("FirstNames") as TextAsset;

        string fileText = firstTextFile.text;
        // Pieces are kept exactly as split, so whitespace around a comma becomes part of a name.
        string[] split = fileText.Split(',');


        foreach (string s in split)
        {
            FirstNames.Add(s);
        }

        var lastTextFile = Resources.Load("LastNames") as TextAsset;

        fileText = lastTextFile.text;
        split = fileText.Split(',');


        foreach (string s in split)
        {
            LastNames.Add(s);
        }
    }

    public static string GenerateName()
    {
        if (FirstNames == null || LastNames == null)
        {
            LoadNames();
        }

        return GenerateFirst() + " " + GenerateLast() + ".";
    }

    public static string GenerateFirst()
    {
        if (FirstNames == null)
        {
            LoadNames();
        }
        
        int gen = UnityEngine.Random.Range(0, FirstNames.Count);

        return FirstNames[gen];
    }

    public static string GenerateLast()
    {
        if (LastNames == null)
        {
            LoadNames();
        }

        int gen = UnityEngine.Random.Range(0, LastNames.Count);

        return LastNames[gen];
    }
}
