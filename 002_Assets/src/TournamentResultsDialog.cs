/*
 * Shows the user's final tournament place and counts the prize up from zero; closing refreshes the
 * credit display before the dialog closes.
 */
using Engine;
using Holoville.HOTween;
using UnityEngine;

public class TournamentResultsDialog : DialogView
{
    public tk2dTextMesh RankValue;
    public tk2dTextMesh PrizeValue;
    public tk2dUIItem CloseButton;

    private float prizeRewardValue;
    public float PrizeRewardValue
    {
        get { return prizeRewardValue; }
        set
        {
            prizeRewardValue = value;
            PrizeValue.text = "+" + Util.CreditFormat(prizeRewardValue, false, false, Util.DecimalFormat.NoDecimals);
            PrizeValue.Commit();
        }
    }

    private void Start()
    {
        CloseButton.OnClick += OnClose;
    }

    private void Update()
    {
    }

    public void Init(int place, double reward)
    {
        RankValue.text = (place + 1).Ordinal();

        PrizeValue.text = "+0";
        // SpeedBased turns the duration into a speed of reward units per second, so counting up
        // from 0 takes about one second for any reward.
        HOTween.To(this, (float)reward, new TweenParms().Prop("PrizeRewardValue", (float)reward).SpeedBased());
    }

    public void OnClose()
    {
        UILogic UIL = (UILogic)FindObjectOfType(typeof(UILogic));
        UIL.UpdateCredits(UserManager.Instance.User.Credits, false);
        Close();
    }
}
