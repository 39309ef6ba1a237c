/*
 * Runs a pick-one choice screen. Init stores the dialog data and resets every button. The first
 * click on any button dims the others, shows the picked value on the chosen one, plays a coin
 * sound, and three seconds later tells the dialog it is complete.
 */
using System.Collections.Generic;
using UnityEngine;
using Assets.SlotMachineLogic;

public class TempleGatesFreespinTransition : MonoBehaviour
{
    public  tk2dUIItem[] OptionButtons;

    private List<GameObject> TempAssets;
    private bool done = false;
    private PickRewardTransitionDialog Data;

    // Use this for initialization
    void Start ()
    {
        foreach (var b in OptionButtons)
        {
            // Copying into curButton gives each click handler its own button instead of a shared
            // loop variable.
            var curButton = b;
            b.OnClick += () =>
            {
                this.Clicked(curButton);
            };
        }
    }

    public void Init(PickRewardTransitionDialog data)
    {
        this.Data = data;
        this.done = false;
        this.TempAssets = new List<GameObject>();
        foreach (var b in this.OptionButtons)
        {
            b.GetComponentInChildren<tk2dSprite>().color = new Color(1, 1, 1, 1);
            b.transform.GetChild(0).gameObject.SetActive(false);
        }
    }

    private void Clicked(tk2dUIItem button)
    {
        // done blocks every later click until Init resets it, so the reveal and the completion
        // happen once per Init.
        if (!done)
        {
            foreach (var b in this.OptionButtons)
            {
                if (b != button)
                {
                    b.GetComponentInChildren<tk2dSprite>().color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
                }
            }

            button.GetComponentInChildren<tk2dSprite>().color = new Color(1, 1, 1, 1);
            button.transform.GetChild(0).gameObject.SetActive(true);
            button.GetComponentInChildren<tk2dTextMesh>().text = this.Data.PickedValue;
            button.GetComponentInChildren<tk2dTextMesh>().Commit();

            SlotsAudioManager.Instance.PlaySound("GetCoin", SlotLoader.LatestMachine);
            this.Invoke("RaiseComplete", 3);
            done = true;
        }
    }

    private void RaiseComplete()
    {
        this.Data.RaiseComplete();
    }
}
