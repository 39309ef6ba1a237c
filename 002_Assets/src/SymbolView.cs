/*
 * Drives the look of one reel cell: a symbol sprite, a background sprite, a grant icon, a flair
 * sprite and two text labels. Setting Symbol or SwappedSymbol picks art from ArtSet, and a swapped
 * symbol takes precedence over the base one. CalculateClipping places and crops the sprites from
 * the cell's local y within the reel, and shows or hides the text. Dimming and flashing go through
 * ShaderAmount and BGShaderAmount, which HOTween tweens by property name and whose setters swap
 * shaders on tracked per-renderer material instances. ClearAnimation stops both the recorded
 * sequences and the tweens that target this view.
 */
using Engine;
using Holoville.HOTween;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SymbolView : MonoBehaviour, ISymbolView
{
    public static bool DEBUG_MODE = false;

    public GameObject SymbolImage;
    public GameObject SymbolBG;
    public tk2dClippedSprite GrantIcon;
    public GameObject SymbolFlair;
    public Vector2 ReelSize;
    public int CurrentReelIndex;
    public int CurrentStickyPos = -1;
    public tk2dTextMesh PrimaryText;
    public tk2dTextMesh SecondaryText;
    public float PrimaryTextY;
    public float SecondaryTextY;
    public string DebugSymbolName = string.Empty;
    public string DebugSwappedSymbolName = string.Empty;
    public bool DebugSwapOnLoad = false;
    public int TotalParts = 0;
    public int SubPart = 0;
    public int DimensionSize = 0;
    public int SwappedTotalParts = 0;
    public int SwappedSubPart = 0;
    public int SwappedDimensionSize = 0;
    /// <summary>
    /// ClearAnimation kills every unfinished sequence in this list and then empties it.
    /// </summary>
    public List<IHOTweenComponent> RunningSequences = new List<IHOTweenComponent>();
    Sequence seq;
    public AnimationCurve PopCurve = new AnimationCurve();
    private Symbol symbol = null;
    private Vector3 size;
    private Symbol swappedSymbol;
    private Resource resourceGrantIcon;
    public bool ShouldShowText = false;
    private bool clearSwappedSymbol = false;

    /// <summary>
    /// Backing values for the shader setters: exactly 1 means the default shader, below 1 the dim
    /// shader, above 1 the flash shader.
    /// </summary>
    private float shaderAmount = 1f;
	private float bgShaderAmount = 1f;

    private string symbolBGName;

    /// <summary>
    /// Material instances last read from each renderer; a replaced instance is destroyed so only
    /// one is kept per renderer, and OnDestroy frees both.
    /// </summary>
    private Material currentSymbolMat = null;
    private Material currentBGMat = null;

    /// <summary>
    /// Shader type last applied, which lets SetShader and SetBGShader skip work when the type is
    /// unchanged.
    /// </summary>
    private SymbolShader CurrentSymbolShader = SymbolShader.Default;
    private SymbolShader CurrentBGSymbolShader = SymbolShader.Default;

    /// <summary>
    /// Collection that supplies the "Black" sprite shown when there is no symbol or no background.
    /// </summary>
    public tk2dSpriteCollectionData NullSet;

    private double expValue;

	private void Start()
	{
		// Subscribe first, then pull the current value once, so the label is correct before the
		// first change event.
		SymbolViewPool.Instance.ExpValueChanged += Instance_ExpValueChanged;
		Instance_ExpValueChanged();
	}

	private void Awake()
	{
	}

	private void OnDestroy()
	{
		// Matches the subscription made in Start, then destroys the tracked material instances and
		// clears the renderer references.
		SymbolViewPool.Instance.ExpValueChanged -= Instance_ExpValueChanged;

        if(currentSymbolMat != null)
        {
            Destroy(currentSymbolMat);
            currentSymbolMat = null;
        }
        SymbolImage.GetComponent<Renderer>().material = null;

        if(currentBGMat != null)
        {
            Destroy(currentBGMat);
            currentBGMat = null;
        }
        SymbolBG.GetComponent<Renderer>().material = null;

		ArtSet = null;
	}

	private void Instance_ExpValueChanged ()
	{
		ExpValue = SymbolViewPool.Instance.ExpValue;
	}

	public void StopSymbolEffect(string effect)
	{
        ClearAnimation();
        Reset();
	}

	private void ClearAnimation()
	{	
		// Kills the tweens whose target is this view, such as the ShaderAmount and BGShaderAmount
		// tweens started by the show methods.
		HOTween.GetTweenersByTarget(this, true).ForEach(t => t.Kill());

        if (SymbolImage.gameObject.GetComponent<tk2dSpriteAnimator>() != null)
        {
            // Removing the animator added by Animate lets the sprite set by the symbol setters
            // show again.
            Radical.RemoveComponent(SymbolImage.gameObject, typeof(tk2dSpriteAnimator));
        }

		foreach(IHOTweenComponent ito in RunningSequences)
		{
			if (!ito.isComplete) { ito.Kill();}
		}
		RunningSequences.Clear();

        Vector3 pos = SymbolImage.transform.localPosition;
        pos.z = -0.1f;
        SymbolImage.transform.localPosition = pos;

        SymbolImage.transform.localRotation =  Quaternion.identity;

        // Self-assignment re-runs the setter, which puts back the art that a flip or clip
        // replaced; the swapped symbol wins when one is set.
        if(SwappedSymbol != null)
        {
            SwappedSymbol = SwappedSymbol;
        }
        else
        {
            Symbol = Symbol;
        }
	}

    public void ShowNotMatch(bool payline = true)
    {
        //Force shaders
        ShaderAmount = ShaderAmount;
        BGShaderAmount = BGShaderAmount;
        ClearAnimation();

        Vector3 pos = SymbolImage.transform.localPosition;
        pos.z = 0f;
        SymbolImage.transform.localPosition = pos;

        // The false argument makes the target absolute, so the background fades to 0.3 from
        // whatever value it has now.
        HOTween.To(this, 0.5f, new TweenParms().Prop("BGShaderAmount", 0.3f, false));

        //Allow exp to stay flashed
        if(payline && ((SwappedSymbol != null && SwappedSymbol.Name == "Exp") || (SwappedSymbol == null && Symbol.Name == "Exp")))
        {
            // An "Exp" symbol on a payline returns to 1 (the default shader) while every other
            // case dims to 0.3; with payline false even "Exp" dims.
            HOTween.To(this, 0.5f, new TweenParms().Prop("ShaderAmount", 1f, false));
        }
        else
        {
            HOTween.To(this, 0.5f, new TweenParms().Prop("ShaderAmount", 0.3f, false));
        }
    }

    /// <summary>
    /// Dims the background and brings the symbol to 1. For the flash levels it then adds two quick
    /// white pulses, delayed by offset × 0.1 s, so offset 3 pulses 0.3 s after offset 0. For the
    /// animation levels, a swapped symbol's MatchAnimation plays as a clip when the library has
    /// that name, and otherwise goes to DisplaySymbolEffect.
    /// </summary>
    public void ShowMatch(tk2dSpriteAnimation animationLibrary, FocusLevel focusLevel, int offset = 0)
    {
        ClearAnimation();

        //Force shaders
        ShaderAmount = ShaderAmount;
        BGShaderAmount = BGShaderAmount;

        Vector3 pos = SymbolImage.transform.localPosition;
        pos.z = -5f;
        SymbolImage.transform.localPosition = pos;

        HOTween.To(this, 0.5f, new TweenParms().Prop("BGShaderAmount", 0.3f, false));

		seq = new Sequence();

        if(focusLevel == FocusLevel.Bright || focusLevel == FocusLevel.Animation)
        {
            //Flat
            //Instantly show highlight
            seq.Append(HOTween.To(this, .05f, new TweenParms().Prop("ShaderAmount", 1, false)));
        }
        else if(focusLevel == FocusLevel.Flash || focusLevel == FocusLevel.FlashAnimation)
        {
            //Flash

            //Instantly show highlight
            //Pause
            seq.Append(HOTween.To(this, .05f, new TweenParms().Prop("ShaderAmount", 1, false)));
            seq.AppendInterval(offset * 0.1f);

            //Flash in 
            seq.Append(HOTween.To(this, .05f, new TweenParms().Prop("ShaderAmount", 1.5, false)));
            seq.Append(HOTween.To(this, .15f, new TweenParms().Prop("ShaderAmount", 1, false)));

            //Pause
            seq.AppendInterval(.05f);

            //Flashin again
            seq.Append(HOTween.To(this, .05f, new TweenParms().Prop("ShaderAmount", 1.5, false)));
            seq.Append(HOTween.To(this, .15f, new TweenParms().Prop("ShaderAmount", 1, false)));

        }

        seq.Play();
        // Recorded so ClearAnimation can kill the sequence if a new state arrives before it ends.
        RunningSequences.Add(seq);

        if(SwappedSymbol != null && !string.IsNullOrEmpty(SwappedSymbol.MatchAnimation))
        {
            //This is custom matchAnimation, check all match Animations to be safe
            if(focusLevel == FocusLevel.Animation || focusLevel == FocusLevel.FlashAnimation)
            {
                // Clip names are checked against the library, so a missing clip falls back to
                // DisplaySymbolEffect instead of being played.
                bool animationExists = false;
                if (animationLibrary != null)
                {
                    foreach(var clip in animationLibrary.clips)
                    {
                        if (clip.name == swappedSymbol.MatchAnimation)
                        {
                            animationExists = true;
                            break;
                        }
                    }
                }
                if (animationExists)
                {
                    Animate(animationLibrary, SwappedSymbol.MatchAnimation);
                }
                else
                {
                    DisplaySymbolEffect(SwappedSymbol.MatchAnimation, 1f);
                }
            }
        }
    }

    public void ShowFlair()
    {
        //Pick a random spot at the top corner to fly in
        SymbolFlair.transform.localPosition = new Vector3(UnityEngine.Random.Range(size.x * 1.0f/4f, size.x * 3.0f/4f), UnityEngine.Random.Range(-size.y/4, -size.y/2), -0.1f);

        // Builds its own sequence: show the flair, turn it a relative quarter turn while doubling
        // its scale over 0.2 s, turn another quarter back to unit scale over 0.3 s, then hide it.
        Sequence seq = new Sequence();

        seq.AppendCallback(() =>
        {
            SymbolFlair.SetActive(true);
        });

        seq.Append(HOTween.To(SymbolFlair.transform, 0.2f, 
            new TweenParms().Prop("rotation", Quaternion.Euler(0,0,90), true)
                            .Prop("localScale", new Vector3(2,2,2))
                            .Ease(EaseType.Linear)));

        seq.Append(HOTween.To(SymbolFlair.transform, 0.3f, 
            new TweenParms().Prop("rotation", Quaternion.Euler(0,0,90), true)
                            .Prop("localScale", new Vector3(1,1,1))
                            .Ease(EaseType.Linear)));

        seq.AppendCallback(() =>
        {
            SymbolFlair.SetActive(false);
        });

        RunningSequences.Add(seq);
        seq.Play();
    }


    public Vector3 Pos
    {
        get { return SymbolImage.transform.localPosition; }
        set { SymbolImage.transform.localPosition = value; }
    }

    /// <summary>
    /// Returns both layers to the default shader and amount 1, and puts the symbol at its resting z
    /// of -0.1.
    /// </summary>
    public void Reset()
    {
        //Reset 
        SetBGShader(SymbolShader.Default);
        SetShader(SymbolShader.Default);

        ShaderAmount = 1f;
		BGShaderAmount = 1f;

        Vector3 pos = SymbolImage.transform.localPosition;
        pos.z = -0.1f;
        SymbolImage.transform.localPosition = pos;

        SymbolFlair.SetActive(false);
    }

    public void Flash()
    {
        // Brightens both layers to 2 (flash shader, _Amount 1) over 0.2 s, then eases them back to
        // 1 over 0.5 s, ending on the default shader.
        HOTween.To(this, 0.2f, new TweenParms().Prop("BGShaderAmount", 2)
                                                .Prop("ShaderAmount", 2)
                                                .OnComplete(() => {
			HOTween.To(this, 0.5f, new TweenParms().Prop("BGShaderAmount", 1)
                                                    .Prop("ShaderAmount", 1));
                                                }));
    }

    public void FlashAction(System.Action action)
    {
		HOTween.To(this, 0.2f, new TweenParms().Prop("BGShaderAmount", 2)
												.Prop("ShaderAmount", 2f)
												.OnComplete(() => {
													// The action runs at the brightest point. The
													// recorded type is already Flash, so SetShader needs
													// force to reach the current material, and setting 2
													// rewrites _Amount before the fade back.
													action();
		                                            SetShader(SymbolShader.Flash, true);
		                                            ShaderAmount = 2;
                                                    HOTween.To(this, 0.5f, new TweenParms().Prop("BGShaderAmount", 1)
                                                                                            .Prop("ShaderAmount", 1));
                                                }));
    }

    /// <summary>
    /// Reuses or adds an animator on the symbol image and plays the named clip. It then tracks the
    /// renderer's current material, destroying the earlier instance if it differs.
    /// </summary>
    public void Animate(tk2dSpriteAnimation AnimationLibrary, string animationName)
    {
        tk2dSpriteAnimator baseAnimator = SymbolImage.gameObject.GetComponent<tk2dSpriteAnimator>();
        if(baseAnimator == null)
        {
            baseAnimator = SymbolImage.gameObject.AddComponent<tk2dSpriteAnimator>();
        }
        else
        {
			baseAnimator.Stop();
        }

        baseAnimator.Library = AnimationLibrary;

        baseAnimator.Play(animationName);

        Material newMat = SymbolImage.GetComponent<Renderer>().material;
        if(currentSymbolMat != null && currentSymbolMat != newMat)
        {
            Destroy(currentSymbolMat);
            currentSymbolMat = null;
        }
        currentSymbolMat = newMat;

        HOTween.To(this, 0.5f, new TweenParms().Prop("BGShaderAmount", 0.3f, false));
    }

    public void AnticipationAnimate()
    {
        Flash();
    }

    /// <summary>
    /// Example: 0.3 selects the dim shader with _Amount 0.3, and 1.5 selects the flash shader with
    /// _Amount 0.5. Exactly 1 restores the default shader without writing _Amount. Assigning the
    /// current value writes _Amount to the current material again.
    /// </summary>
    public float ShaderAmount
	{
		get { return shaderAmount; }
		set
		{
			shaderAmount = value;
            if(shaderAmount == 1f)
			{
				SetShader(SymbolShader.Default);
			}
			else if(shaderAmount < 1f)
			{
				SetShader(SymbolShader.Dim);
				currentSymbolMat.SetFloat("_Amount", value);
			}
			else
			{
				SetShader(SymbolShader.Flash);
				currentSymbolMat.SetFloat("_Amount", value - 1);
			}
		}
	}
	/// <summary>
	/// Uses the same value-to-shader mapping as ShaderAmount, applied to the background material.
	/// </summary>
	public float BGShaderAmount
	{
		get { return bgShaderAmount; }
		set
		{
			bgShaderAmount = value;
			if(bgShaderAmount == 1f)
			{
                SetBGShader(SymbolShader.Default);
			}
			else if(bgShaderAmount < 1f)
			{
                SetBGShader(SymbolShader.Dim);
				currentBGMat.SetFloat("_Amount", value);
			}
			else
			{
                SetBGShader(SymbolShader.Flash);
				currentBGMat.SetFloat("_Amount", value - 1);
			}
		}
	}

	/// <summary>
	/// "pop" (any case) moves the image by a relative z of -100 along PopCurve. Any other name
	/// starts a looping flip about y. The flip turns by the angle between the image's negated world
	/// position (y dropped) and the x axis, swaps to "symbol_back" if the collection has it, and
	/// turns 180 more. It then applies the swapped art, turns the rest and pauses 1 s. For a 90
	/// degree angle and duration 1, the three turns take 0.25 s, 0.5 s and 0.25 s.
	/// </summary>
	public void DisplaySymbolEffect(string effect, float duration)
	{
		if(effect.ToLower() == "pop")
        {
			Sequence seq = new Sequence();

			seq.Append(HOTween.To(SymbolImage.transform, duration, new TweenParms().Prop("localPosition", new Vector3(0,0,-100), true).Ease(PopCurve)));

			seq.Play();
			RunningSequences.Add(seq);

            HOTween.To(this, 0.5f, new TweenParms().Prop("BGShaderAmount", 0.3f, false));
		}
        else
        {
            Vector3 pos = SymbolImage.transform.localPosition;
            pos.z = -5f;
            SymbolImage.transform.localPosition = pos;

            // Loops(-1) repeats the flip without end; ClearAnimation stops it through
            // RunningSequences.
            Sequence seq = new Sequence(new SequenceParms().Loops(-1));

            Vector3 display = -(SymbolImage.transform.position);
            display.y = 0;

            float angleFromCenter = Vector3.Angle(display, new Vector3(1,0,0));

            seq.Append(HOTween.To(SymbolImage.transform, angleFromCenter/360f * duration, new TweenParms().Prop("localRotation", new Vector3(0, angleFromCenter, 0), true).Ease(EaseType.Linear)));

            seq.AppendCallback(() =>
            {
                tk2dClippedSprite sprite = SymbolImage.GetComponent<tk2dClippedSprite>();
                if(sprite != null)
                {
                    if(sprite.Collection.GetSpriteIdByName("symbol_back") != -1)
                    {
                        sprite.SetSprite(ArtSet, "symbol_back");
                    }
                }
            });

            seq.Append(HOTween.To(SymbolImage.transform, 0.5f * duration, new TweenParms().Prop("localRotation", new Vector3(0, 180, 0), true).Ease(EaseType.Linear)));
            seq.AppendCallback(() =>
            {
                // Assigning the swapped symbol mid-flip replaces the back sprite with the swapped
                // art.
                SwappedSymbol = swappedSymbol;
            });

            seq.Append(HOTween.To(SymbolImage.transform, (180-angleFromCenter)/360f * duration, new TweenParms().Prop("localRotation", new Vector3(0, 180 - angleFromCenter, 0), true).Ease(EaseType.Linear)));
            
            seq.AppendInterval(1f);
            seq.Play();
            RunningSequences.Add(seq);

            HOTween.To(this, 0.5f, new TweenParms().Prop("BGShaderAmount", 0.3f, false));
        }
	}

    /// <summary>
    /// While a swapped symbol is set, this setter only records the base symbol and the sprite keeps
    /// the swapped art. A null symbol shows "Black" from NullSet. Text is shown only for "Exp".
    /// </summary>
    public Symbol Symbol
    {
        get { return symbol;  }
        set 
        {
            if(DebugSwapOnLoad)
            {
                Debug.Log("Setting symbol to: " + swappedSymbol);
            }
            symbol = value;
            if(swappedSymbol == null)
            {
                tk2dClippedSprite sprite = SymbolImage.GetComponent<tk2dClippedSprite>();
                if(symbol == null)
                {
                    sprite.SetSprite(NullSet, "Black");
                }
                else
                {
                    sprite.SetSprite(ArtSet, symbol.ArtAsset);
                    // Reading Renderer.material after SetSprite yields the renderer's own
                    // instance; an earlier tracked instance that differs is destroyed so instances
                    // do not pile up.
                    Material newMat = SymbolImage.GetComponent<Renderer>().material;
                    if(currentSymbolMat != null && newMat != currentSymbolMat)
                    {
                        Destroy(currentSymbolMat);
                        currentSymbolMat = null;
                    }
                    currentSymbolMat = newMat;

                    ShouldShowText = symbol.Name == "Exp";
                }
            }
            if(symbol != null)
            {
                DebugSymbolName = symbol.Name;
            }
            else
            {
                DebugSymbolName = string.Empty;
            }
        }
    }

    /// <summary>
    /// The swapped part values are used while a swapped symbol is set. Both part setters recompute
    /// clipping at once.
    /// </summary>
    public void SetSwappedParts(int subPart, int totalParts, int dimensionSize = 0)
    {
        SwappedSubPart = subPart;
        SwappedTotalParts = totalParts;
        SwappedDimensionSize = dimensionSize;

        CalculateClipping();
    }

    public void SetParts(int subPart, int totalParts, int dimensionSize = 0)
    {
        SubPart = subPart;
        TotalParts = totalParts;
        DimensionSize = dimensionSize;

        CalculateClipping();
    }

    /// <summary>
    /// Children are laid out around the cell center at (width/2, -height/2), so the cell's origin
    /// is its top-left corner and down is negative y.
    /// </summary>
    public Vector3 Size
    {
        get { return size; }
        set
        {
            size = value;

            SymbolImage.transform.localPosition = new Vector3(size.x/2, -size.y/2, -0.02f);
            SymbolBG.transform.localPosition = new Vector3(size.x/2, -size.y/2, 0.1f);
            SymbolFlair.transform.localPosition = new Vector3(size.x * 3f/4f, -size.y/4, -0.1f);
            PrimaryText.transform.localPosition = new Vector3(size.x/2, -size.y/2 - PrimaryTextY, -0.2f);
            SecondaryText.transform.localPosition = new Vector3(size.x/2, -size.y/2 - SecondaryTextY, -0.2f);
            GrantIcon.transform.localPosition = new Vector3(size.x/2, -size.y/2, -0.2f);
        }
    }

    /// <summary>
    /// Null falls back to re-applying the base symbol's art. Otherwise the swapped art replaces the
    /// base art and the pending-clear flag is reset.
    /// </summary>
    public Symbol SwappedSymbol
    {
        get { return swappedSymbol; }
        set
        {
            if(DebugSwapOnLoad)
            {
                Debug.Log("Setting swapped to: " + swappedSymbol);
            }
            swappedSymbol = value;
            if(value == null)
            {
                Symbol = symbol;
                DebugSwappedSymbolName = string.Empty;
            }
            else
            {
                DebugSwappedSymbolName = swappedSymbol.Name;
                tk2dClippedSprite sprite = SymbolImage.GetComponent<tk2dClippedSprite>();
                sprite.SetSprite(ArtSet, swappedSymbol.ArtAsset);
                Material newMat = SymbolImage.GetComponent<Renderer>().material;
                if(currentSymbolMat != null && newMat != currentSymbolMat)
                {
                    Destroy(currentSymbolMat);
                    currentSymbolMat = null;
                }
                currentSymbolMat = newMat;
                clearSwappedSymbol = false;

                ShouldShowText = swappedSymbol.Name == "Exp";
            }
        }
    }

    /// <summary>
    /// The sprite name is the resource name plus "GrantIcon", looked up in ArtSet.
    /// </summary>
    public Resource ResourceGrantIcon
    {
        get { return resourceGrantIcon; }
        set
        {
            resourceGrantIcon = value;
            if(resourceGrantIcon == null)
            {
                GrantIcon.gameObject.SetActive(false);
            }
            else
            {
                GrantIcon.gameObject.SetActive(true);
                GrantIcon.SetSprite(ArtSet, resourceGrantIcon.Name + "GrantIcon");
            }
        }
    }


	private void ToggleText(bool visible)
	{
        PrimaryText.gameObject.SetActive(visible);
        SecondaryText.gameObject.SetActive(visible);
	}

    public void MarkSwappedSymbolForClear()
    {
        clearSwappedSymbol = true;
    }

    /// <summary>
    /// Assigning the current name returns early; an empty name hides the background and sets it to
    /// "Black".
    /// </summary>
    public string SymbolBGName
    {
        set 
        {
            if(symbolBGName == value)
            {
                return;
            }
            if (string.IsNullOrEmpty(value))
            {
                SymbolBG.SetActive(false);
                tk2dClippedSprite sprite = SymbolBG.GetComponent<tk2dClippedSprite>();
                sprite.SetSprite(NullSet, "Black");
                Material newMat = SymbolBG.GetComponent<Renderer>().material;
                if(currentBGMat != null && newMat != currentBGMat)
                {
                    Destroy(currentBGMat);
                    currentBGMat = null;
                }
                currentBGMat = newMat;
            }
            else
            {   
                SymbolBG.SetActive(true);
                tk2dClippedSprite sprite = SymbolBG.GetComponent<tk2dClippedSprite>();
                sprite.SetSprite(ArtSet, value);
                Material newMat = SymbolBG.GetComponent<Renderer>().material;
                if(currentBGMat != null && newMat != currentBGMat)
                {
                    Destroy(currentBGMat);
                    currentBGMat = null;
                }
                currentBGMat = newMat;
            }
            symbolBGName = value;
        }
    }

    /// <summary>
    /// Works from this cell's local y within the reel. Above Size.y, or at or below -ReelSize.y,
    /// all layers are hidden. Otherwise it picks the crop region for multi-cell parts, places the
    /// image, crops any overhang at the top or bottom, and then toggles the text.
    /// </summary>
    public void CalculateClipping()
	{	
		//Visibility
		if(transform.localPosition.y > Size.y || transform.localPosition.y <= -ReelSize.y)
		{
			SymbolImage.SetActive(false);
			SymbolBG.SetActive(false);
			GrantIcon.gameObject.SetActive(false);
		}
		else
		{
			SymbolImage.SetActive(true);
			SymbolBG.SetActive(true);
			if(resourceGrantIcon != null)
			{
				GrantIcon.gameObject.SetActive(true);
			}

            Rect cut;
            Rect uv;

            float width = 1;
            float height = 1;
            float offsetX = 0;
            float offsetY = 0;

            int parts;
            int pos;
            int dimensionSize;
            if(swappedSymbol != null)
            {
                parts = SwappedTotalParts;
                pos = SwappedSubPart;
                dimensionSize = SwappedDimensionSize;
            }
            else
            {
                parts = TotalParts;
                pos = SubPart;
                dimensionSize = DimensionSize;
            }

            // Parts apply only when both values are non-zero, and pos is 1-based. Strip example:
            // parts 3 and pos 2 give height 1/3, offsetY 1/3 and image y = size.y × 0.5 - size.y ×
            // 1 = -0.5 size.y.
            if(parts != 0 && pos != 0)
            {
                //there are parts
                
                if(dimensionSize == 0)
                {
                    height = 1f/(parts);
                    offsetY = 1 - (height * pos);

                    SymbolImage.transform.localPosition = new Vector3(size.x/2, size.y * (parts/2f - 1) - size.y * (parts - pos), 0);
                }
                else
                {

                    // Grid example: dimensionSize 2 and pos 3 give newPos 2, row 1 and column 0.
                    // Width and height are 0.5, offsetX 0.5 and offsetY 0.5, and the even branch
                    // places the image at x 0, y -size.y.
                    float newPos = (pos - 1);

                    int row = (int)newPos / dimensionSize;
                    int column = (int)newPos % dimensionSize;

                    width = 1f/dimensionSize;
                    height = width;

                    offsetX = width * row;
                    offsetY = 1 - height * (column + 1);

                    float newX = 0;
                    float newY = 0;

                    //Center the middle
                    if(dimensionSize % 2 == 0)
                    {
                        newX = (row - dimensionSize/2) * -size.x;
                        newY = (column - dimensionSize/2) * size.y;
                    }
                    else
                    {
                        newX = size.x/2 + (row - dimensionSize/2) * -size.x;
                        newY = -size.y/2 + (column - dimensionSize/2) * size.y;
                    }

                    SymbolImage.transform.localPosition = new Vector3(newX, newY,0);
                }
            }
            else
            {
	            SymbolImage.transform.localPosition = new Vector3(size.x/2, -size.y/2, 0);
            }

            bool requiresFlashCalculation = false;
			// Overhang above the top: with y at a quarter of Size.y, three quarters of the part's
			// height stays in the crop, and the background and icon use the same fraction.
			if(transform.localPosition.y >= 0) //TOP
			{
				cut = new Rect(offsetX, offsetY, width, (1 - transform.localPosition.y/Size.y) * height);
				uv = new Rect(0,0, 1, 1 - transform.localPosition.y/Size.y);
                requiresFlashCalculation = true;
			}
			else if(transform.localPosition.y < -ReelSize.y + Size.y) //BOTTOM
			{
				// Overhang past the bottom: ReelSize.y 300 and Size.y 100 put the threshold at
				// -200. At y -250 the percent is 0.5, so the crop starts at offsetY + 0.5 × height
				// and keeps 0.5 × height.
				float percent = -((transform.localPosition.y - (-ReelSize.y + Size.y))/Size.y);
				cut = new Rect(offsetX, offsetY + percent * height, width, (1 - percent) * height);
				uv = new Rect(0, -((transform.localPosition.y - (-ReelSize.y + Size.y))/Size.y), 1, 1);
                requiresFlashCalculation = true;
			}
			else
			{
                cut = new Rect(offsetX, offsetY, width, 1 * height);
                uv = new Rect(0,0, 1, 1);
			}

            SymbolImage.GetComponent<tk2dClippedSprite>().ClipRect = cut;
            SymbolBG.GetComponent<tk2dClippedSprite>().ClipRect = uv;
            GrantIcon.ClipRect = uv;

            // When the cell is cropped while flashing, the flash shader is forced onto the current
            // material and _Amount is written again.
            if(CurrentSymbolShader == SymbolShader.Flash && requiresFlashCalculation)
            {
                SetShader(SymbolShader.Flash, true);
			    ShaderAmount = ShaderAmount;
            }
		}

        //Text
        if (ShouldShowText)
        {
            // Text is shown only inside a margin of a third of Size.y at each end; with the
            // numbers above it hides below about -233.3 or above about 33.3.
            if (transform.localPosition.y < -ReelSize.y + Size.y - (Size.y/3f) || transform.localPosition.y > Size.y/3f)
            {
                ToggleText(false);
            }
            else
            {
                ToggleText(true);
            }
        }
        else
        {
            ToggleText(false);
        }
	}

    /// <summary>
    /// force reapplies the shader even when the recorded type matches; the shaders are looked up by
    /// name at runtime with Shader.Find.
    /// </summary>
    public void SetShader(SymbolShader symbolShaderType, bool force = false)
    {
        if (CurrentSymbolShader == symbolShaderType && !force)
        {
            return;
        }

        Material newMat = SymbolImage.GetComponent<Renderer>().material;

        switch (symbolShaderType)
        {
            case SymbolShader.Default:
                newMat.shader = Shader.Find("tk2d/BlendVertexColor");
                break;
            case SymbolShader.Dim:
                newMat.shader = Shader.Find("Custom/tk2d/DimBlendVertexColor");
                break;
            case SymbolShader.Flash:
                newMat.shader = Shader.Find("Custom/tk2d/WhiteFlashBlendVertexColor");
                break;
        }

        CurrentSymbolShader = symbolShaderType;

        if(currentSymbolMat != null && newMat != currentSymbolMat)
        {
            Destroy(currentSymbolMat);
            currentSymbolMat = null;
        }
        currentSymbolMat = newMat;
    }

    /// <summary>
    /// Same as SetShader for the background renderer, but with no force option, so an unchanged
    /// type always returns early.
    /// </summary>
    public void SetBGShader(SymbolShader bgShaderType)
    {
        if(CurrentBGSymbolShader == bgShaderType)
        {
            return;
        }

        Material newMat = SymbolBG.GetComponent<Renderer>().material;

        switch(bgShaderType)
        {
            case SymbolShader.Default:
                newMat.shader = Shader.Find("tk2d/BlendVertexColor");
                break;
            case SymbolShader.Dim:
                newMat.shader = Shader.Find("Custom/tk2d/DimBlendVertexColor");
                break;
            case SymbolShader.Flash:
                newMat.shader = Shader.Find("Custom/tk2d/WhiteFlashBlendVertexColor");
                break;
        }

        CurrentBGSymbolShader = bgShaderType;

        if(currentBGMat != null && newMat != currentBGMat)
        {
            Destroy(currentBGMat);
            currentBGMat = null;
        }
        currentBGMat = newMat;
    }

	public tk2dSpriteCollectionData ArtSet
	{
		get;
        set;
	}

	/// <summary>
	/// Setting the value also reformats PrimaryText and commits its mesh so the new number shows.
	/// </summary>
	public double ExpValue
	{
		get { return expValue; }
		set 
		{ 
			expValue = value;
            PrimaryText.text = Util.CreditFormat(value, false, false, Util.DecimalFormat.OptionalDecimals);
            PrimaryText.Commit();
		}
	}
}
