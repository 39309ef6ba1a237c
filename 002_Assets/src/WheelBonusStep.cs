/*
 * Shows one cell of the wheel bonus track: a credit value, two bracket sprites used as a
 * highlight, a skull marker and a sliced background sprite. The owning view calls Init to fill the
 * value, FlashStep while the marker passes, FlyValueTo when the value is collected, SetEmpty when
 * the marker leaves, and Reset between rounds. Available is the flag the view reads to tell which
 * cells can still pay out.
 */
using UnityEngine;
using Holoville.HOTween;

public class WheelBonusStep : MonoBehaviour
{
    public tk2dSprite LeftBracket;
    public tk2dSprite RightBracket;
    public tk2dTextMesh Value;
    public GameObject Skull;
    public bool Available;

    /// <summary>
    /// Holds the background sprite name captured on the first Reset, so later Resets can undo the
    /// empty sprite set by FlyValueTo; empty means not yet captured.
    /// </summary>
    private string normalSprite = string.Empty;
    private Vector3 startingValuePos;

    // Use this for initialization
    void Start()
    {
        LeftBracket.gameObject.SetActive(false);
        RightBracket.gameObject.SetActive(false);

        // Cached so Init and Reset can put the value text back in its slot after FlyValueTo has
        // moved it.
        startingValuePos = Value.transform.localPosition;
    }

    public void Reset()
    {
        Value.text = string.Empty;
        Value.Commit();

        LeftBracket.gameObject.SetActive(false);
        RightBracket.gameObject.SetActive(false);

        Value.transform.localPosition = startingValuePos;
        Value.gameObject.SetActive(true);

        if (string.IsNullOrEmpty(normalSprite))
        {
            normalSprite = GetComponent<tk2dSlicedSprite>().CurrentSprite.name;
        } else
        {
            GetComponent<tk2dSlicedSprite>().SetSprite(normalSprite);
        }

        Skull.SetActive(false);
    }

    public void Init(double value)
    {
        Value.text = Util.CreditFormat(value, false, false, Util.DecimalFormat.OptionalDecimals);
        Value.Commit();

        LeftBracket.gameObject.SetActive(false);
        RightBracket.gameObject.SetActive(false);

        Value.transform.localPosition = startingValuePos;
        Value.gameObject.SetActive(true);

        Available = true;
    }

    /// <summary>
    /// Brackets fade in over 0.125 s after the delay, with a tick sound; unless final, they fade
    /// out again 0.25 s after the delay, so with delays 0.25 s apart each cell blinks once and only
    /// the last stays lit.
    /// </summary>
    public void FlashStep(float delay, bool final)
    {
        LeftBracket.gameObject.SetActive(true);
        RightBracket.gameObject.SetActive(true);

        LeftBracket.color = new Color(1f, 1f, 1f, 0f);
        RightBracket.color = new Color(1f, 1f, 1f, 0f);

        var seq = new Holoville.HOTween.Sequence();
        seq.InsertCallback(delay, () => { SlotsAudioManager.Instance.PlaySound("CreditRollSingle", SlotLoader.LatestMachine, 1f, 0f); });
        seq.Insert(delay, HOTween.To(LeftBracket, 0.125f, new TweenParms().Prop("color", new Color(1f, 1f, 1f, 1f))));
        seq.Insert(delay, HOTween.To(RightBracket, 0.125f, new TweenParms().Prop("color", new Color(1f, 1f, 1f, 1f))));
        if (!final)
        {
            seq.Insert(delay + 0.25f, HOTween.To(LeftBracket, 0.125f, new TweenParms().Prop("color", new Color(1f, 1f, 1f, 0f))));
            seq.Insert(delay + 0.25f, HOTween.To(RightBracket, 0.125f, new TweenParms().Prop("color", new Color(1f, 1f, 1f, 0f))));
        }
        seq.Play();
    }

    public void FlyValueTo(Vector3 pos)
    {
        GetComponent<tk2dSlicedSprite>().SetSprite("bonus_pyramid_empty");

        SlotsAudioManager.Instance.PlaySound("CardSuccess", SlotLoader.LatestMachine, 1f, 0f);

        // Moves in world space over 1 s, then hides the text; Init or Reset restore its position
        // and visibility.
        HOTween.To(Value.transform, 1f, new TweenParms().Prop("position", pos).OnComplete(() =>
        {
            Value.gameObject.SetActive(false);
        }));
    }

    public void SetEmpty(bool leaveValue = false)
    {
        LeftBracket.gameObject.SetActive(false);
        RightBracket.gameObject.SetActive(false);

        // With leaveValue the cell only loses its highlight; otherwise the value is hidden and the
        // skull shown.
        if (!leaveValue)
        {
            Value.gameObject.SetActive(false);
            Skull.SetActive(true);
        }
    }
}
