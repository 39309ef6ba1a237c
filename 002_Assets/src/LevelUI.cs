/*
 * Drives an experience bar. Setting Exp looks up the level and fraction through GameConfig, clips
 * the bar sprites to that fraction, sizes the glow and rewrites the level, next-threshold and exp
 * texts. StartAnimation tweens Exp toward a new value with HOTween, fading the bright and glow
 * overlays in through BarAlpha and out again once no exp tween is pending, as counted by
 * animating.
 */
using Holoville.HOTween;
using UnityEngine;

public class LevelUI : MonoBehaviour {
    public tk2dTextMesh LevelDisplay;
    public tk2dTextMesh NextLevel;
    public tk2dClippedSprite LevelBar;
    public tk2dClippedSprite LevelBrightBar;
    public tk2dSlicedSprite LevelGlowBar;

    public GameObject Diamonds;
    public tk2dTextMesh LevelText;

    public string MaxLevelText { get; set; }

    /// <summary>
    /// Number of exp tweens started and not yet completed; the fade-out starts only when it drops
    /// back to zero, and ClearAnimations forces it to zero.
    /// </summary>
    private int animating = 0;

    /// <summary>
    /// The pending fade-out tween, killed when a new animation starts so it cannot hide the
    /// overlays mid-growth.
    /// </summary>
    private Tweener existingExpGrow = null;

    void Start() {
        LevelBrightBar.gameObject.SetActive(false);
        LevelGlowBar.gameObject.SetActive(false);
        BarAlpha = 0;
    }

    public void ClearAnimations() {
        animating = 0;
        BarAlpha = 0;
    }

    public void StartAnimation(double newExp, float delay) {
        if (newExp == Exp) {
            return;
        }

        LevelBrightBar.gameObject.SetActive(true);
        LevelGlowBar.gameObject.SetActive(true);

        if (existingExpGrow != null) {
            HOTween.Kill(existingExpGrow);
            existingExpGrow = null;
        }

        // Fades the overlays in over 0.2 s after the caller's delay and plays the collect sound
        // when that fade begins.
        HOTween.To(this, 0.2f, new TweenParms()
                .Delay(delay + 0.2f)
                .Prop("BarAlpha", 1f)
                .OnStart(delegate() {
                    SlotsAudioManager.Instance.Play(Resources.Load("Audio/Diamonds_Collect") as AudioClip, 0.4f, 0f, -1f);
                }));
            
        // Exp above the highest level's requirement is capped, so the bar never animates past max
        // level.
        Engine.Level MaxLevel = Engine.GameConfig.Instance.HighestLevel();
        if (newExp > MaxLevel.RequiredExp) {
            newExp = MaxLevel.RequiredExp;
        }

        // After capping, the target can equal the current Exp; then only the fade-out runs, and
        // only if no other exp tween is pending.
        if (newExp != Exp) {
            animating++;
            HOTween.To(this, 1, new TweenParms()
                       .Delay(delay + 0.2f)
                       .Prop("Exp", new Holoville.HOTween.Plugins.Core.PlugDouble(newExp))
                       .OnComplete(delegate() {
                Exp = newExp;
                if (animating > 0) {
                    animating--;
                }
                // When several StartAnimation calls overlap, only the last one to complete
                // refreshes the text and starts the 0.7 s fade-out.
                if (animating == 0) {
                    FinalizeExp();

                    existingExpGrow = HOTween.To(this, 0.7f, new TweenParms()
                            .Prop("BarAlpha", 0f)
                            .OnComplete(delegate() {
                        LevelBrightBar.gameObject.SetActive(false);
                        LevelGlowBar.gameObject.SetActive(false);
                        existingExpGrow = null;
                    }));
                }
            }));
        } else if (animating == 0) {
            FinalizeExp();

            existingExpGrow = HOTween.To(this, 0.7f, new TweenParms()
                    .Prop("BarAlpha", 0f)
                    .Delay(delay + 0.2f)
                    .OnComplete(delegate() {
                LevelBrightBar.gameObject.SetActive(false);
                LevelGlowBar.gameObject.SetActive(false);
                existingExpGrow = null;
            }));
        }
    }

    float barAlpha;
    public float BarAlpha {
        get {
            return barAlpha;
        }
        set {
            barAlpha = value;
            if (LevelGlowBar != null) {
                LevelGlowBar.color = new Color(1, 1, 1, value);
            }
            if (LevelBrightBar != null) {
                LevelBrightBar.color = new Color(1, 1, 1, value);
            }
        }
    }

    double exp = 0;
    public double Exp {
        get {
            return exp;
        }
        set {
            this.exp = value;
            Engine.LevelWithPercentage l = Engine.GameConfig.Instance.CalculateLevelForExp(value);
            // The next level is looked up by number; it is null at the top level, which leaves the
            // max-level text in place.
            Engine.Level nl = Engine.GameConfig.Instance.Levels.Find(delegate(Engine.Level l2) {
                        return l2.LevelNum == l.Level.LevelNum + 1;
                    });

            float percent = l.Percent;

            LevelBar.ClipRect = new Rect(0, 0, percent, 1);

            LevelBrightBar.ClipRect = new Rect(0, 0, percent, 1);

            // Glow width runs from 20 at 0% to 226 at 100%; for example 50% gives 20 + 103 = 123.
            float glowWidth = 20 + 206 * percent;
            // hack for small bars close to the end of the machine that would otherwise get very small.
            if (glowWidth < 20) {
                glowWidth = 20;
            }

            LevelGlowBar.dimensions = new Vector2(glowWidth, 57);

            if (LevelDisplay != null) {
                // Above one billion the approximate flag is passed to CreditFormat.
                bool approximate = exp > 1000000000;
                LevelDisplay.text = Util.CreditFormat(exp, false, approximate, Util.DecimalFormat.NoDecimals);
                LevelDisplay.Commit();
            }
            string levelText = (MaxLevelText == null) ? "MAX LEVEL!" : MaxLevelText;
            if (nl != null) {
                levelText = "Next: " + Util.CreditFormat(nl.RequiredExp, true, true, Util.DecimalFormat.NoDecimals);
            }
            if (NextLevel != null) {
                NextLevel.text = levelText;
                NextLevel.Commit();
            }
            LevelText.text = l.Level.LevelNum.ToString();
        }
    }

    /// <summary>
    /// Rewrites only the exp text from the stored value; the bars and level texts stay as last set
    /// through Exp.
    /// </summary>
    public void FinalizeExp() {
        if (LevelDisplay != null) {
            bool approximate = exp > 1000000000;
            LevelDisplay.text = Util.CreditFormat(exp, false, approximate, Util.DecimalFormat.NoDecimals);
            LevelDisplay.Commit();
        }
    }
}
