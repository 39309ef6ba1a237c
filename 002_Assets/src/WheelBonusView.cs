/*
 * Runs the wheel bonus screen: it loads a wheel config, builds the bonus and state machines, and
 * drives a track of step cells from a queue of precomputed results. InitSteps fills the cells and
 * aims the spinner at the first result; each finished spin calls SpinComplete, which moves the
 * marker, then StepsComplete banks that cell's value and aims at the next result. The last queued
 * result pays nothing and ends the round through DeathComplete; visiting every cell ends it
 * through Complete. Both paths show the total and then raise OnComplete.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;
using Holoville.HOTween.Plugins.Core;
using System.Collections.Generic;
using System.IO;
using Engine;

public class WheelBonusView : BonusView, IBonusView, IView
{
    public WheelSpinner Spinner;
    public WheelBonusStep[] Steps;
    public GameObject StartStep;
    public tk2dTextMesh WinningText;

    WheelConfig Config;
    WheelBonusMachine Machine;

    double WinSoFar;

    int StepsSoFar;

    bool done;

    Queue<WheelResult> Results;
    List<WheelPosition> Positions;
    double Bet;

    public event System.Action OnComplete;

    void Start()
	{
        TextAsset configAsset;
        int wheelBV = UserManager.Instance.GetExperiment("E3");
        // Experiment values 1 and 3 load the config stored under the name with a "_b" suffix,
        // others the base name; either comes from the latest loader's bundle when one exists, else
        // from Resources.
        if (wheelBV == 1 || wheelBV == 3)
        {
            if (SlotLoader.LatestLoader != null)
            {
                configAsset = SlotLoader.LatestLoader.Bundle.LoadAsset(ConfigName + "_b") as TextAsset;
            } else
            {
                configAsset = Resources.Load(ConfigName + "_b") as TextAsset;
            }
        } else
        {
            if (SlotLoader.LatestLoader != null)
            {
                configAsset = SlotLoader.LatestLoader.Bundle.LoadAsset(ConfigName) as TextAsset;
            } else
            {
                configAsset = Resources.Load(ConfigName) as TextAsset;
            }
        }

        Stream configStream = new MemoryStream(configAsset.bytes);
		Config = new WheelConfig(configStream);
		Machine = new WheelBonusMachine(Config);

        StateMachine = new BonusStateMachine(Machine, UserManager.Instance.User, this, GameLogic);

        Spinner.OnSpinComplete += SpinComplete;
    }

    public void InitSteps(Queue<WheelResult> results, List<WheelPosition> positions, double bet)
    {
        Results = results;
        Positions = positions;
        Bet = bet;

        done = false;

        int i = 0;
        foreach (WheelBonusStep step in Steps)
        {
            // positions must hold at least Steps.Length entries; each cell shows its reward scaled
            // by the bet.
            step.Init(positions[i].Reward * Bet);

            i++;
        }

        StartStep.SetActive(true);

        WinSoFar = 0;
        StepsSoFar = 0;

        WinningText.text = string.Empty;
        WinningText.Commit();

        // All nine numbers count as good at the start, since no cell has been used yet.
        Spinner.SetDestination(results.Peek().Steps, new List<int>() { 1, 2, 3, 4, 5, 6, 7, 8, 9 });
        Spinner.UpdateValues();

        Spinner.DragModeEnabled = true;

        // -1 means the marker sits on StartStep, before the first cell.
        CurrentPos = -1;
    }

    public void Reset()
    {
        foreach (WheelBonusStep b in Steps)
        {
            b.Reset();
        }

        WinningText.text = string.Empty;
        WinningText.Commit();

        Spinner.SpinDoinker.SetActive(true);

        Spinner.Reset();
    }

    public void SpinComplete()
    {
        WheelResult result = Results.Dequeue();

        double winning = result.Winning * Bet;
        // The final result in the queue is the losing one, so its win is dropped.
        if (Results.Count == 0)
        {
            winning = 0;
        }

        AnimateToPos(result.Steps, winning);
    }

    int CurrentPos = -1;

    public void AnimateToPos(int deltaSteps, double winning)
    {
        if (CurrentPos >= 0)
        {
            Steps[CurrentPos].SetEmpty();
        } else
        {
            StartStep.SetActive(false);
        }

        // Example: with 12 cells, CurrentPos 10 and deltaSteps 3, the marker flashes cells 11, 0
        // and 1 at 0, 0.25 and 0.5 s, and only cell 1 stays lit.
        for (int i = 0; i < deltaSteps; i++)
        {
            CurrentPos++;
            CurrentPos = CurrentPos % Steps.Length;

            Steps[CurrentPos].FlashStep(i * 0.25f, i == deltaSteps - 1);
        }

        // The follow-up runs deltaSteps * 0.25 s later; WinSoFar grows only on non-final results.
        if (Results.Count == 0)
        {
            Invoke("DeathComplete", (deltaSteps * 0.25f));
        }
        else
        {
            WinSoFar += winning;
            Invoke("StepsComplete", (deltaSteps * 0.25f));
        }
    }

    public void StepsComplete()
    {
        Steps[CurrentPos].Available = false;

        Spinner.DragModeEnabled = true;
        Spinner.SpinDoinker.SetActive(true);

        // Collects offsets 1..9 whose landing cell is still available so the spinner colours those
        // numbers good; Peek has a result here because this path only runs while results remain.
        List<int> best = new List<int>();
        for (int i = 1; i < 10; i++)
        {
            if (Steps[(CurrentPos + i) % Steps.Length].Available)
            {
                best.Add(i);
            }
        }
        Spinner.SetDestination(Results.Peek().Steps, best);

        Steps[CurrentPos].FlyValueTo(WinningText.transform.position);
        // Counts the shown total up to WinSoFar after a 1 s delay, matching the value's 1 s
        // flight; HOTween drives the property by name.
        HOTween.To(this, 1f, new TweenParms().Prop("DisplayedWinnings", new PlugDouble(WinSoFar)).Delay(1f));

        StepsSoFar++;
        if (StepsSoFar == Steps.Length)
        {
            Complete();
        }
    }

    double displayedWinnings;
    public double DisplayedWinnings
    {
        get
        {
            return displayedWinnings;
        }
        set
        {
            displayedWinnings = value;
            WinningText.text = Util.CreditFormat(value, false, false, Util.DecimalFormat.OptionalDecimals);
            WinningText.Commit();
        }
    }

    public void DeathComplete()
    {
        StartCoroutine(CompletionAnimation(true));
    }

    public void Complete()
    {
        StartCoroutine(CompletionAnimation(false));
    }

    public IEnumerator CompletionAnimation(bool death)
    {
        if (death)
        {
            SlotsAudioManager.Instance.PlaySound("GetFail", MachineName, 1f, 0f);
            // A loss adds the fail sound and a 2 s pause before the dialog.
            yield return new WaitForSeconds(2f);
        }
            

        GameLogic.DisplayFreeSpinDialog(WinSoFar);

        yield return new WaitForSeconds(3f);

        RaiseComplete();
    }

    private void RaiseComplete()
    {
        if (OnComplete != null)
        {
            OnComplete();
        }
    }
}
