/*
 * Runs a twelve-slice prize wheel. Start builds the symbols and 48 rim lights. Each frame, Update
 * steps a state machine (Idle, Starting, Spinning, Ending) that moves Rotation, refreshes the
 * prize display from the reported slice, and animates the lights and the ticking arrow. Callers
 * get the spin button through OnSpinClick, then call StartSpin, which winds up into a
 * constant-speed spin. Later they call StopAtReward, which eases the wheel onto a random slot
 * holding the requested reward and plays its win effect. HOTween drives Rotation and ArrowRotation
 * through their property names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Engine.Config;

public class LobbyWheel : MonoBehaviour
{
    /// <summary>
    /// Serializable so the clips can be set in the Inspector; PegHit plays on each divider tick and
    /// the other four on the matching win in StopAtReward.
    /// </summary>
    [Serializable]
    public class WheelSound
    {
        public AudioClip PegHit;
        public AudioClip CreditReward;
        public AudioClip XPReward;
        public AudioClip ExtraSpinReward;
        public AudioClip BonusGame;
    }

    /// <summary>
    /// Idle flashes the lights and skips the arrow, Starting runs the wind-up tween, Spinning turns
    /// the wheel in Update, and Ending runs the stopping tween with a light chase.
    /// </summary>
    private enum SpinState
    {
        Idle, Starting, Spinning, Ending
    }

    private const float TwoPI = 2 * Mathf.PI;
    private const float HalfPI = Mathf.PI / 2;
    private const int NumSymbols = 12;
    /// <summary>
    /// Spin speed in radians per second; Update subtracts Speed times the frame time from Rotation.
    /// </summary>
    private const float MaxSpeed = 4.0f;
    /// <summary>
    /// Width of one of the twelve slices; slice i spans i * DividerRads up to (i + 1) *
    /// DividerRads.
    /// </summary>
    private const float DividerRads = 0.5235f;
    /// <summary>
    /// Half a slice, so a symbol at i * DividerRads + SymbolRads sits in the middle of slice i.
    /// </summary>
    private const float SymbolRads = 0.2617f;
    private const float LightRads = 0.1308f;
    /// <summary>
    /// Reference angle for the reported slice: GetWinSpotIndex looks for the slice containing
    /// WinningRotationPosition minus Rotation, and StopAtReward inverts that.
    /// </summary>
    private const float WinningRotationPosition = 6.0202003f;
    /// <summary>
    /// Largest step UpdateArrow samples within one frame's movement, so a fast frame is split into
    /// several checks.
    /// </summary>
    private const float PegSizeRadians = 0.10470001f;
    /// <summary>
    /// Bounds of the random extra angle StopAtReward adds to its target; GetWinSpotIndex adds the
    /// same value back, so the reported slice is unaffected.
    /// </summary>
    private const float WinningRotationOffsetMin = 0.0655f;
    private const float WinningRotationOffsetMax = 0.4635f;
    private const float LightRadius = 21;
    private const float ArrowRotationSpeed = 0.01f;
    /// <summary>
    /// Peak pointer tilt in radians, about twenty degrees.
    /// </summary>
    private const float MaxArrowRotation = 0.34906584f;

    public LobbyWheelSymbol SymbolPrefab;
    public tk2dSprite WheelLightPrefab;

    public GameObject SymbolHolder;
    public GameObject RimLightHolder;

    public tk2dSprite WheelImage;
    public tk2dSprite WheelRim;

    public tk2dUIItem SpinButton;
    public tk2dUIItem SpinAlternateButton;
    public tk2dSprite PrizeResultDisplay;
    public tk2dTextMesh SpinWheelAmountText;
    public tk2dTextMesh PrizeAmountText;

    public GameObject ArrowPointer;

    public tk2dUIItem BackToLobbyButton;
    public CreditView CreditView;
    public DooberEmitter CreditEmitter;
    public DooberEmitter DiamondEmitter;
    public WheelSound Sound;

    public GameObject CreditWinPrefab;
    public GameObject ExpWinPrefab;
    public GameObject BonusWinPrefab;
    public GameObject SpinWinPrefab;

    /// <summary>
    /// Radius at which GetPosition places the symbols.
    /// </summary>
    private static readonly float SymbolDistance = 14.5f;
    /// <summary>
    /// Picks the symbol layout and text format: false parents symbols to WheelImage so they turn
    /// with it, true keeps them separate and repositions them in the Rotation setter.
    /// </summary>
    private static bool RotatingSymbols = false;

    /// <summary>
    /// Reward on each slice, indexed like Symbols; Start and GetWinSpotIndex index it up to
    /// NumSymbols - 1, so it must keep twelve entries.
    /// </summary>
    private static WheelRewardType[] WheelOrder =
    {
        WheelRewardType.SmallCredit,
        WheelRewardType.LargeCredit,
        WheelRewardType.SmallCredit,
        WheelRewardType.MediumCredit,
        WheelRewardType.MediumCredit,
        WheelRewardType.SmallCredit,
        WheelRewardType.MassiveCredit,
        WheelRewardType.MediumCredit,
        WheelRewardType.LargeCredit,
        WheelRewardType.MediumCredit,
        WheelRewardType.SmallCredit,
        WheelRewardType.LargeCredit,
    };

    /// <summary>
    /// Angle behind Rotation; StartSpin and StopAtReward write it directly to add whole turns
    /// without touching the image or LastRotationDelta.
    /// </summary>
    private float RotationInRadians;

    private SpinState State
    {
        get; set;
    }

    private List<LobbyWheelSymbol> Symbols
    {
        get; set;
    }

    private List<tk2dSprite> WheelLights
    {
        get; set;
    }

    /// <summary>
    /// Set by UpdatePayouts and null until then, in which case Start hides the amount texts.
    /// </summary>
    private Dictionary<WheelRewardType, double> PayoutMap
    {
        get; set;
    }

    public float Speed
    {
        get; set;
    }

    private float ArrowRotationRads
    {
        get;set;
    }

    /// <summary>
    /// Old rotation minus new from the last Rotation write; positive while the wheel turns in its
    /// spinning direction.
    /// </summary>
    private float LastRotationDelta
    {
        get; set;
    }

    /// <summary>
    /// Chosen by StopAtReward and reset by StartSpin; GetWinSpotIndex adds it so the prize shown
    /// while stopping matches the final stop.
    /// </summary>
    private float WinRotationOffset
    {
        get;set;
    }

    private float PegFloat
    {
        get; set;
    }

    private int PegIndex
    {
        get; set;
    }

    private float PegDecimal
    {
        get; set;
    }

    /// <summary>
    /// Last divider that ticked, already reduced modulo NumSymbols; stops the same divider from
    /// ticking on consecutive frames.
    /// </summary>
    private int LastPegIndex = -1;

    /// <summary>
    /// Raised by both spin buttons; the wheel does not start by itself, so the handler has to call
    /// StartSpin.
    /// </summary>
    public Action<LobbyWheel> OnSpinClick
    {
        get; set;
    }

    // Use this for initialization
    void Start ()
    {
        // Without a prefab or holder nothing is built, and Symbols and WheelLights stay null.
        if (SymbolPrefab == null || SymbolHolder == null)
        {
            return;
        }

        if (PrizeResultDisplay != null)
        {
            PrizeResultDisplay.gameObject.SetActive(false);
        }

        State = SpinState.Idle;
        Speed = MaxSpeed;
        Symbols = new List<LobbyWheelSymbol>();

        for (int i = 0; i < NumSymbols; i++)
        {
            LobbyWheelSymbol symbol = Instantiate(SymbolPrefab);
            symbol.transform.parent = SymbolHolder.transform;
            // Centers symbol i in its slice; for i = 2 this is 2 * 0.5235 + 0.2617 = 1.3087
            // radians.
            symbol.OffsetRadians = i * DividerRads + SymbolRads;
            symbol.Index = i;

            symbol.Sprite.SetSprite(GetSpriteNameForReward(WheelOrder[i]));

            // Amounts exist here only if UpdatePayouts ran before Start; otherwise the text stays
            // hidden until UpdatePayouts shows it. ExtraSpin never gets an amount.
            if (PayoutMap != null && PayoutMap.ContainsKey(WheelOrder[i]) && WheelOrder[i] != WheelRewardType.FreeSpin)
            {
                if(RotatingSymbols)
                {
                    symbol.Text.text = Util.CreditFormat(PayoutMap[WheelOrder[i]], true, false, Util.DecimalFormat.OptionalDecimals);
                }
                else
                {
                    symbol.Text.text = string.Format("{0:N0}", PayoutMap[WheelOrder[i]]);
                }
            }
            else
            {
                symbol.Text.gameObject.SetActive(false);
            }

            // RotationInRadians is still zero here, so each symbol sits at its plain offset.
            symbol.transform.localPosition = GetPosition(symbol.OffsetRadians);

            if(!RotatingSymbols)
            {
                // Turn the symbol to its own angle, then reparent it under the wheel image so the
                // image's rotation carries it.
                symbol.transform.localRotation = Quaternion.AngleAxis(symbol.OffsetRadians * Mathf.Rad2Deg, Vector3.forward);
                symbol.transform.parent = WheelImage.transform;
            }

            Symbols.Add(symbol);
        }

        WheelLights = new List<tk2dSprite>();
        // Builds 48 lights, four per slice, spaced 2π / 48 ≈ 0.1309 radians apart at LightRadius.
        for (int i = 0; i < NumSymbols * 4; i++)
        {
            WheelLights.Add(CreateWheelLight(i * (TwoPI / (NumSymbols * 4))));

            //Turn off something lights
            if (i < 4 || i > 44)
            {
                // Lights 0 to 3 and 45 to 47 are deactivated, yet SetLight still swaps their
                // sprites.
                WheelLights[WheelLights.Count - 1].gameObject.SetActive(false);
            }
        }

        // Shows the reward at the starting angle before any spin.
        SetPrizeDisplay(GetRewardAtCurrentPosition());

        SpinButton.OnClick += SpinButton_OnClick;

        if(SpinAlternateButton != null)
        {
            SpinAlternateButton.OnClick += SpinButton_OnClick;
        }
    }

    // Update is called once per frame
    void Update ()
    {
        switch (State)
        {
            case SpinState.Spinning:
                // Decreasing Rotation is the spin direction; at 4 rad/s and 60 fps a frame moves
                // about 0.067 radians, which also becomes LastRotationDelta for the arrow.
                Rotation -= Speed * Time.deltaTime;
                SetPrizeDisplay(GetRewardAtCurrentPosition());
                break;
            case SpinState.Ending:
                int[] lights = new int[6];

                for(int i = 0; i < 3; i++)
                {
                    // Three lights 120 degrees apart follow the wheel; at Rotation = π they are (π
                    // / 2π) * 48 = 24, then 40 and 56, each with its next neighbour.
                    int light = (int)((RotationInRadians + i * (TwoPI / 3)) / TwoPI * WheelLights.Count);
                    lights[i * 2] = light;
                    lights[i * 2 + 1] = light + 1;
                }

                // Rotation can exceed 2π while stopping and light + 1 can pass the end, so indexes
                // are folded back; 56 becomes 8.
                lights = lights.Select(i => i % WheelLights.Count).ToArray();

                UpdateLights(lights);
                SetPrizeDisplay(GetRewardAtCurrentPosition());
                break;
            case SpinState.Starting:
                SetPrizeDisplay(GetRewardAtCurrentPosition());
                break;
            case SpinState.Idle:
                // Parity of whole seconds since level load, so odd and even lights swap once a
                // second.
                int toggle = (int)Time.timeSinceLevelLoad % 2;

                for (int i = 0; i < WheelLights.Count; i++)
                {
                    SetLight(i, i % 2 == toggle);
                }
                break;
        }

        // Called in every state; UpdateArrow itself returns early when Idle.
        UpdateArrow();
    }

    /// <summary>
    /// Ticks the pointer when the wheel passes a divider. It splits the last frame's movement into
    /// steps no larger than PegSizeRadians and tests each sampled angle for lying in the first
    /// tenth of a slice.
    /// </summary>
    private void UpdateArrow()
    {
        if(State == SpinState.Idle)
        {
            return;
        }

        // No tick while the wheel stands still or moves backward, as in the pull-back at the start
        // of StartSpin's EaseInBack tween.
        if(LastRotationDelta <= 0)
        {
            return;
        }

        bool flag = false;
        // A delta of 0.25 radians gives Ceil(0.25 / 0.1047) = 3 samples, 0.0833 apart.
        int numIterations = (int)Mathf.Ceil(LastRotationDelta / PegSizeRadians);
        if(numIterations < 1)
        {
            numIterations = 1;
        }

        float step = LastRotationDelta / numIterations;
        for (int i = 0; i < numIterations; ++i)
        {
            // With Rotation 1.06, PegFloat is 1.06 / 0.5235 = 2.025, so PegIndex is 2 and
            // PegDecimal 0.025, which counts as a hit.
            PegFloat = (Rotation - i * step) / DividerRads;
            PegIndex = (int)PegFloat;
            PegDecimal = PegFloat - PegIndex;

            if (PegDecimal < 0.1f)
            {
                flag = true;
                break;
            }
        }

        if(flag)
        {
            // Rotation can span several turns while stopping, so divider 14 folds to 2.
            PegIndex = PegIndex % NumSymbols;
            if (LastPegIndex == PegIndex)
            {
                return;
            }
            LastPegIndex = PegIndex;

            SlotsAudioManager.Instance.Play(Sound.PegHit, 1, 0, -1);
            
            float duration = 0.05f;

            // A slower wheel gets a longer swing: a delta of 0.01 adds 0.06, for a 0.11 second
            // rise.
            if(LastRotationDelta < 0.03f)
            {
                duration += (0.03f - LastRotationDelta) * 3;
            }

            Holoville.HOTween.Sequence sequence = new Holoville.HOTween.Sequence();
            // HOTween finds ArrowRotation by name, so renaming that property stops the tick; the
            // pointer swings out to MaxArrowRotation and returns to zero over 0.1 second.
            sequence.Append(Holoville.HOTween.HOTween.To(this, duration, new Holoville.HOTween.TweenParms().Prop("ArrowRotation", MaxArrowRotation).Ease(Holoville.HOTween.EaseType.Linear)));
            sequence.Append(Holoville.HOTween.HOTween.To(this, 0.1f, new Holoville.HOTween.TweenParms().Prop("ArrowRotation", 0).Ease(Holoville.HOTween.EaseType.Linear)));
            sequence.Play();
        }
    }

    /// <summary>
    /// Public so HOTween can set it; the setter turns ArrowPointer to the stored angle.
    /// </summary>
    public float ArrowRotation
    {
        get
        {
            return ArrowRotationRads;
        }
        set
        {
            ArrowRotationRads = value;
            ArrowPointer.transform.localRotation = Quaternion.AngleAxis(ArrowRotationRads * Mathf.Rad2Deg, Vector3.forward);
        }
    }

    /// <summary>
    /// Keeps the map even before Start so Start can fill the texts. Afterwards it rewrites and
    /// shows the text of every slice whose reward is in the map. Slices missing from the map keep
    /// their old text and visibility.
    /// </summary>
    public void UpdatePayouts(Dictionary<WheelRewardType, double> payoutMap)
    {
        PayoutMap = payoutMap;

        if(Symbols == null || Symbols.Count <= 0)
        {
            return;
        }

        for (int i = 0; i < WheelOrder.Length; ++i)
        {
            if (payoutMap.ContainsKey(WheelOrder[i]) && WheelOrder[i] != WheelRewardType.FreeSpin)
            {
                if (RotatingSymbols)
                {
                    Symbols[i].Text.text = Util.CreditFormat(PayoutMap[WheelOrder[i]], true, false, Util.DecimalFormat.OptionalDecimals);
                }
                else
                {
                    Symbols[i].Text.text = string.Format("{0:N0}", PayoutMap[WheelOrder[i]]);
                }

                Symbols[i].Text.gameObject.SetActive(true);
            }
        }
    }

    public bool IsStarting
    {
        get
        {
            return State == SpinState.Starting; ;
        }
    }

    public bool IsIdle
    {
        get
        {
            return State == SpinState.Idle; ;
        }
    }

	/// <summary>
	/// Set by Update and by HOTween through the name Rotation. It records the change for the arrow,
	/// lifts values at or below zero by one turn, and turns the wheel image. One 2π step only
	/// covers values above -2π, so tween targets are kept at or above zero.
	/// </summary>
	public float Rotation
	{
        get
        {
            return RotationInRadians;
        }
        set
        {
            // Taken before the wrap, so crossing zero still gives a small positive delta.
            LastRotationDelta = RotationInRadians - value;

            RotationInRadians = value;
            if (RotationInRadians <= 0)
            {
                RotationInRadians += TwoPI;
            }

            WheelImage.transform.localRotation = Quaternion.AngleAxis(RotationInRadians * Mathf.Rad2Deg, Vector3.forward);

            if (RotatingSymbols)
            {
                // Only in rotating mode; otherwise the symbols are children of WheelImage and move
                // with it.
                for (int i = 0; i < Symbols.Count; i++)
                {
                    Symbols[i].transform.localPosition = GetPosition(Symbols[i].OffsetRadians);
                }
            }
        }
	}

    /// <summary>
    /// Turns on exactly the listed indexes and turns every other light off; an empty array turns
    /// them all off.
    /// </summary>
    private void UpdateLights(int[] onLights)
    {
        bool on = false;

        for (int i = 0; i < WheelLights.Count; i++)
        {
            on = onLights.IndexOf(i) >= 0;
            SetLight(i, on);
        }
    }

    private void SetLight(int index, bool on)
    {
        // Folds an out-of-range index back onto the ring.
        index = index % WheelLights.Count;

        if(on)
        {
            WheelLights[index].SetSprite("RC_edge_light_on");
        }
        else
        {
            WheelLights[index].SetSprite("RC_edge_light_off");
        }
    }

    private void SpinButton_OnClick()
    {
        if(OnSpinClick != null)
        {
            OnSpinClick(this);
        }
    }

    /// <summary>
    /// Point on the SymbolDistance circle at the wheel angle plus the offset; with rotation 0 and
    /// offset π / 2 it is about (0, 14.5, 0).
    /// </summary>
    private Vector3 GetPosition(float radianOffset)
    {
        return new Vector3(SymbolDistance * Mathf.Cos(RotationInRadians + radianOffset),
            SymbolDistance * Mathf.Sin(RotationInRadians + radianOffset));
    }

    /// <summary>
    /// Types not listed here return null, and callers pass that on to SetSprite.
    /// </summary>
    private string GetSpriteNameForReward(WheelRewardType rewardType)
    {
        switch (rewardType)
        {
            case WheelRewardType.SmallCredit:
            case WheelRewardType.MediumCredit:
            case WheelRewardType.LargeCredit:
            case WheelRewardType.MassiveCredit:
                return "RC_coin_large";
            case WheelRewardType.BonusGame:
                return "RC_unlock_large";
            case WheelRewardType.PlayerXP:
            case WheelRewardType.PlayerXP2:
                return "RC_Diamond_Large";
            case WheelRewardType.FreeSpin:
                return "RC_respin";
        }

        return null;
    }

    /// <summary>
    /// Places a light on the LightRadius circle at -0.1 on z; offset 0 gives (21, 0, -0.1).
    /// </summary>
    private tk2dSprite CreateWheelLight(float radianOffset)
    {
        tk2dSprite sprite = Instantiate(WheelLightPrefab);
        sprite.transform.parent = RimLightHolder.transform;
        sprite.transform.localPosition = new Vector3(LightRadius * Mathf.Cos(radianOffset),
            LightRadius * Mathf.Sin(radianOffset), -0.1f);

        return sprite;
    }

    /// <summary>
    /// Tweens Rotation back a quarter turn with EaseInBack, so the wheel pulls back briefly before
    /// speeding up. On completion it switches to Spinning, where Update keeps the speed constant.
    /// It also clears the rim lights and hides the prize display.
    /// </summary>
    public void StartSpin()
    {
        State = SpinState.Starting;
        WinRotationOffset = 0;

        // A quarter turn at Speed / π takes π² / (2 * Speed), about 1.23 seconds at the default 4.
        float duration = HalfPI / (Speed / Mathf.PI);
        float endRotation = RotationInRadians - HalfPI;

        // Adding a full turn leaves the image unchanged and keeps the target non-negative; a start
        // of 0.5 becomes 6.78, with target 5.21.
        if (endRotation < 0)
        {
            RotationInRadians += TwoPI;
            endRotation = RotationInRadians - HalfPI;
        }

        Holoville.HOTween.HOTween.To(this, duration,
            new Holoville.HOTween.TweenParms()
                    .Prop("Rotation", endRotation)
                    .Ease(Holoville.HOTween.EaseType.EaseInBack)
                    .OnComplete((t) =>
                    {
                        State = SpinState.Spinning;
                    }
            ));

        UpdateLights(new int[] { });

        if (PrizeResultDisplay != null)
        {
            PrizeResultDisplay.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Eases the wheel onto a randomly chosen slot holding rewardType, then plays that reward's
    /// effect and sound and shows it. For spot 6 the symbol offset is 3.3827, so an extra 0.2 gives
    /// target 6.0202 - 3.3827 + 0.2 = 2.8375. GetWinSpotIndex then yields 6.0202 - 2.8375 + 0.2 =
    /// 3.3827, inside slice 6.
    /// </summary>
    public void StopAtReward(WheelRewardType rewardType)
    {
        int[] winSpots = Enumerable.Range(0, WheelOrder.Count())
                            .Where(i => WheelOrder[i] == rewardType).ToArray();

        // WheelOrder holds only Coin1 to Coin4, so any other type ends here and the wheel stays in
        // its current state.
        if(winSpots.Count() == 0)
        {
            Debug.LogError("Reward type " + rewardType + " not found on the wheel.");
            return;
        }

        // The integer Range excludes its upper bound, so each matching slot is equally likely;
        // Coin1 picks among slots 0, 2, 5 and 10.
        int spotIndex = UnityEngine.Random.Range(0, winSpots.Count());
        int spot = winSpots[spotIndex];

        float symbolRadianOffset = Symbols[spot].OffsetRadians;
        float endRotation = WinningRotationPosition - symbolRadianOffset;
        WinRotationOffset = UnityEngine.Random.Range(WinningRotationOffsetMin, WinningRotationOffsetMax);
        endRotation += WinRotationOffset;

        if(endRotation < 0)
        {
            endRotation += TwoPI;
        }

        State = SpinState.Ending;

        // Two whole turns added without a visible jump, so the tween starts well above the target
        // and the wheel keeps turning the same way as it slows.
        RotationInRadians += 2 * TwoPI;

        while (RotationInRadians < endRotation)
        {
            RotationInRadians += TwoPI;
        }

        // A larger start angle gives a longer stop: 12.5 radians at Speed 4 takes 12.5 * (π / 2) /
        // 4 ≈ 4.9 seconds.
        float duration = RotationInRadians / (Speed / HalfPI);

        Holoville.HOTween.HOTween.To(this, duration,
            new Holoville.HOTween.TweenParms()
                    .Prop("Rotation", endRotation)
                    .Ease(Holoville.HOTween.EaseType.EaseOutQuad)
                    .OnComplete((t) =>
                    {
                        // Switching to Idle here makes Update resume the alternating light flash
                        // while the prize is shown.
                        State = SpinState.Idle;

                        if (IsCreditReward(rewardType) && CreditEmitter != null)
                        {
                            Instantiate(CreditWinPrefab, CreditEmitter.transform.position, Quaternion.identity);
                            SlotsAudioManager.Instance.Play(Sound.CreditReward, 1, 0, -1);
                        }
                        else if(IsXPReward(rewardType) && DiamondEmitter != null)
                        {
                            Instantiate(ExpWinPrefab, CreditEmitter.transform.position, Quaternion.identity);
                            SlotsAudioManager.Instance.Play(Sound.XPReward, 1, 0, -1);
                        }
                        else if (rewardType == WheelRewardType.FreeSpin)
                        {
                            Instantiate(SpinWinPrefab, CreditEmitter.transform.position, Quaternion.identity);
                            SlotsAudioManager.Instance.Play(Sound.ExtraSpinReward, 1, 0, -1);
                        }
                        else if (rewardType == WheelRewardType.BonusGame)
                        {
                            Instantiate(BonusWinPrefab, CreditEmitter.transform.position, Quaternion.identity);
                            SlotsAudioManager.Instance.Play(Sound.BonusGame, 1, 0, -1);
                        }

                        SetPrizeDisplay(rewardType);
                    }
            ));
    }

    /// <summary>
    /// Shows the reward's sprite and, if the map has the reward, its formatted amount; otherwise
    /// the amount text keeps its last value.
    /// </summary>
    private void SetPrizeDisplay(WheelRewardType rewardType)
    {
        if (PrizeResultDisplay == null)
        {
            return;
        }

        PrizeResultDisplay.SetSprite(GetSpriteNameForReward(rewardType));
        PrizeResultDisplay.gameObject.SetActive(true);

        if (PrizeAmountText != null && PayoutMap != null && PayoutMap.ContainsKey(rewardType))
        {
            PrizeAmountText.text = Util.CreditFormat(PayoutMap[rewardType], true, false, Util.DecimalFormat.OptionalDecimals);
        }
    }

    private bool IsCreditReward(WheelRewardType rewardType)
    {
        switch(rewardType)
        {
            case WheelRewardType.SmallCredit:
            case WheelRewardType.MediumCredit:
            case WheelRewardType.LargeCredit:
            case WheelRewardType.MassiveCredit:
                return true;
        }

        return false;
    }

    private bool IsXPReward(WheelRewardType rewardType)
    {
        switch (rewardType)
        {
            case WheelRewardType.PlayerXP:
            case WheelRewardType.PlayerXP2:
                return true;
        }

        return false;
    }

    private WheelRewardType GetRewardAtCurrentPosition()
    {
        return WheelOrder[GetWinSpotIndex()];
    }

    /// <summary>
    /// Measures from WinningRotationPosition, adds WinRotationOffset and finds the containing
    /// slice. With Rotation 2.0 and no offset the angle is 4.02, which lies between 7 * 0.5235 =
    /// 3.66 and 8 * 0.5235 = 4.19, so the result is slice 7.
    /// </summary>
    private int GetWinSpotIndex()
    {
        float rotationRads = WinningRotationPosition - Rotation;

        // Pick Spot
        rotationRads += WinRotationOffset;

        // Raises negative angles by whole turns; angles are never reduced from above.
        while (rotationRads < 0)
        {
            rotationRads += TwoPI;
        }
        
        float potentialSpotStartRads = 0;
        float potentialSpotEndRads = 0;
        for (int i = 0; i < NumSymbols; i++)
        {
            potentialSpotStartRads = (i * DividerRads);
            potentialSpotEndRads = ((i + 1) * DividerRads);

            if (rotationRads >= potentialSpotStartRads && rotationRads < potentialSpotEndRads)
            {
                return i;
            }
        }
        // Reached when the angle is at or beyond 12 * DividerRads = 6.282, which is then reported
        // as slice 0.
        return 0;
    }

    /// <summary>
    /// Uses the default double formatting.
    /// </summary>
    public void SetWheelSpinCount(double amount)
    {
        if (SpinWheelAmountText != null)
        {
            SpinWheelAmountText.text = amount.ToString();
        }
    }
}
