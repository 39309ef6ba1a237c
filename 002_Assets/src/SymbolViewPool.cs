/*
 * Keeps one lazily created pool of inactive SymbolView objects for reuse. ReleaseSymbolView resets
 * a view and queues it, GetSymbolView reactivates a queued view or instantiates the given prefab,
 * and FlushAvailable destroys every queued view. The pool also holds an ExpValue number and raises
 * ExpValueChanged whenever ChangeExpValue sets it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SymbolViewPool {
    private static SymbolViewPool instance = null;
    private Queue<SymbolView> Available;
    public double ExpValue;

    private SymbolViewPool()
    {
        Available = new Queue<SymbolView>();
    }

    public static SymbolViewPool Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new SymbolViewPool();
            }

            return instance;
        }
    }

    /// <summary>
    /// A queued view is returned whatever prefab is passed; the prefab is only used when the queue
    /// is empty.
    /// </summary>
    public SymbolView GetSymbolView(SymbolView symbolViewPrefab)
    {
        if (Available.Count > 0)
        {
            SymbolView symView = Available.Dequeue();

            // Views destroyed while queued compare equal to null in Unity, so they are skipped and
            // the next one is tried.
            if (symView == null)
            {
                return this.GetSymbolView(symbolViewPrefab);
            }

            symView.gameObject.SetActive(true);
            return symView;
        }

        GameObject GO = (GameObject) GameObject.Instantiate(symbolViewPrefab.gameObject, Vector3.zero, Quaternion.identity);
        
        return (GO != null) ? GO.GetComponent<SymbolView>() : null;
    }

    public void FlushAvailable()
    {
        if (this.Available != null)
        {
            while (this.Available.Count > 0)
            {
                var view = this.Available.Dequeue();

                if (view != null)
                {
                    GameObject.Destroy(view.gameObject);
                }
            }

            this.Available.Clear();
        }
    }

    public void ReleaseSymbolView(SymbolView view)
    {
        view.transform.parent = null;
        view.transform.position = Vector3.zero;
        view.transform.rotation = Quaternion.identity;

        view.transform.localPosition = Vector3.zero;
        view.transform.localRotation = Quaternion.identity;

        // Resets the reel and sticky positions to -1 and clears the symbol data, so a reused view
        // carries nothing over from its last use.
        view.CurrentReelIndex = -1;
        view.CurrentStickyPos = -1;

        view.gameObject.SetActive(false);

        view.SetParts(0, 0, 0);
        view.SetSwappedParts(0, 0, 0);
        view.SwappedSymbol = null;
        view.Symbol = null;
        view.SymbolBGName = null;

        this.Available.Enqueue(view);
    }

    public void ChangeExpValue(double value)
    {
        this.ExpValue = value;
        if (ExpValueChanged != null)
        {
            ExpValueChanged();
        }
    }
    public event Action ExpValueChanged;
}
