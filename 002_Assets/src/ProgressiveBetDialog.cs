/*
 * Lets the player pick a bet for a progressive-jackpot machine. Init stores the amounts, hides
 * buttons whose amount is zero or less and labels the rest. Start then gives each button a
 * ProgressiveBetButtonLogic that holds its amount. A click calls NotifyBetSelected, which reports
 * the bet and closes the dialog. FixedUpdate keeps the three jackpot labels current.
 */
using Engine;
using System;
using UnityEngine;

public class ProgressiveBetDialog : DialogView
{
    public tk2dUIItem[] BetButtons;
    public tk2dTextMesh Description;
    public tk2dTextMesh MiniJackpot;
    public tk2dTextMesh MajorJackpot;
    public tk2dTextMesh GrandJackpot;

    public event System.Action<double> OnBetSelected;

    protected double[] BetAmounts;
    protected ProgressiveBetButtonLogic[] BetButtonHandlers;
    protected string MachineName;
    
    void Start()
    {
        // The handlers copy BetAmounts at this point, so Init must already have run and supplied
        // at least as many amounts as there are buttons. Later Init calls relabel the buttons but
        // do not change the amounts they report.
        BetButtonHandlers = new ProgressiveBetButtonLogic[BetButtons.Length];

        for (int i = 0; i < BetButtons.Length; i++)
        {
            tk2dUIItem button = BetButtons[i];
            BetButtonHandlers[i] = new ProgressiveBetButtonLogic(this, BetAmounts[i]);
            button.OnClick += BetButtonHandlers[i].OnClick;
        }        
    }

    public void NotifyBetSelected(double betAmount)
    {
        if (OnBetSelected != null)
        {
            OnBetSelected(betAmount);
        }

        Close();
    }

    public void Init(string machineName, double[] betAmounts, double qualifyingBet, Action<double> onBetSelected)
    {
        // Subscribes with +=, so each Init call adds another callback rather than replacing the
        // previous one.
        OnBetSelected += onBetSelected;
        BetAmounts = betAmounts;
        MachineName = machineName;

        for (int i = 0; i < BetButtons.Length; i++)
        {   
            tk2dUIItem button = BetButtons[i];
            if (betAmounts[i] <= 0)
            {
                button.gameObject.SetActive(false);
            }
            else
            {
                button.gameObject.SetActive(true);
                button.GetComponentInChildren<tk2dTextMesh>().text = string.Format("{0:n0}", betAmounts[i]);
            }
        }

        Description.text = "Bet " + string.Format("{0:n0}", qualifyingBet) + " or more to qualify for the jackpot!";
    }

    void FixedUpdate()
    {
        User user = UserManager.Instance.User;

        // These labels are re-read every physics step; a machine with no stored jackpot shows 0.
        MiniJackpot.text = string.Format("{0:n0}", user.GetJackpot(MachineName, "MiniJackpot", 0d));
        MajorJackpot.text = string.Format("{0:n0}", user.GetJackpot(MachineName, "MajorJackpot", 0d));
        GrandJackpot.text = string.Format("{0:n0}", user.GetJackpot(MachineName, "GrandJackpot", 0d));
    }
}

/// <summary>
/// Binds one bet amount to one button, because the button's OnClick takes a parameterless handler.
/// </summary>
public class ProgressiveBetButtonLogic
{
    protected ProgressiveBetDialog Dialog;
    protected double BetAmount;

    public ProgressiveBetButtonLogic(ProgressiveBetDialog dialog, double betAmount)
    {
        Dialog = dialog;
        BetAmount = betAmount;
    }

    public void OnClick()
    {
        Dialog.NotifyBetSelected(BetAmount);
    }
}
