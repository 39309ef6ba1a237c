/*
 * Plays the big-win celebration: a title sprite drops onto the screen while the winning-amount
 * text pulses and flashes, with audio picked from per-tier clip lists. FireBigWin records a stat,
 * stores the tier, the duration and the hit callback, then starts the BigWinAnimation coroutine by
 * name. For Mega and Epic wins the coroutine escalates through the titles, replacing Big with Mega
 * and then Epic at timed intervals, while a credit roll-up loop plays. At the end it flashes the
 * text once more and clears the last title. The flash comes from tweening the WinningTextFlash
 * property, which writes a shader float on the text's material.
 */
using UnityEngine;

using Holoville.HOTween;
using System.Collections;
using System.Collections.Generic;
using System;

public class BigWin : MonoBehaviour
{
    public tk2dSprite Big;
    public tk2dSprite Epic;
    public tk2dSprite Mega;
    public tk2dSprite FiveOfAKind;

    public tk2dTextMesh WinningText;

    public List<AudioClip> BigAudio;
    public List<AudioClip> MegaAudio;
    public List<AudioClip> EpicAudio;
    public List<AudioClip> FiveOfAKindAudio;

    /// <summary>
    /// Set by FireBigWin. The coroutine and ClearSprites read it to choose which titles drop and
    /// which one gets cleared.
    /// </summary>
    public BigWinType WinType;
    /// <summary>
    /// Total length of the celebration in seconds; the coroutine splits it between the tiers.
    /// </summary>
    public float AnimTime;

    public GameObject BigWinExplosion;

    private float winningTextFlash;

    public event System.Action OnShakeScreen;
    public event System.Action<float> OnMusicPlayed;

    /// <summary>
    /// Passed to every title drop and invoked at each impact, so an Epic win calls it three times:
    /// once each for Big, Mega and Epic.
    /// </summary>
    private Action ActionOnHit;

    /// <summary>
    /// Drops a title from y = 450 to y = 330 over 0.25 s while fading it in. At 0.25 s, the impact,
    /// three things happen: the text scales to 25 and back to 20, the flash rises to 0.5 and falls
    /// to 0, and actionOnHit fires.
    /// </summary>
    public void DropSpriteAndFlashNumbers(tk2dSprite toDrop, Action actionOnHit)
    {
        toDrop.gameObject.SetActive(true);
        toDrop.color = new Color(1, 1, 1, 0);
        toDrop.transform.localScale = new Vector3(1, 1, 1);
        toDrop.transform.localPosition = new Vector3(0, 450, 0);

        Sequence winSequence = new Sequence();

        winSequence.Insert(0.25f, HOTween.To(WinningText, 0.125f, new TweenParms().Prop("scale", new Vector3(25, 25, 25)).Ease(EaseType.EaseOutQuad)));
        winSequence.Insert(0.375f, HOTween.To(WinningText, 0.25f, new TweenParms().Prop("scale", new Vector3(20, 20, 20)).Ease(EaseType.EaseInQuad)));

        winSequence.Insert(0, HOTween.To(toDrop.transform, 0.25f, new TweenParms().Prop("localPosition", new Vector3(0, 330, 0)).Ease(EaseType.Linear)));
        winSequence.Insert(0, HOTween.To(toDrop, 0.25f, new TweenParms().Prop("color", Color.white).Ease(EaseType.Linear)));

        // HOTween finds WinningTextFlash by this name string, so renaming the property breaks
        // these tweens.
        winSequence.Insert(0.25f, HOTween.To(this, 0.125f, new TweenParms().Prop("WinningTextFlash", 0.5f).Ease(EaseType.EaseOutQuad)));
        winSequence.Insert(0.375f, HOTween.To(this, 0.25f, new TweenParms().Prop("WinningTextFlash", 0).Ease(EaseType.EaseInQuad)));

        if (actionOnHit != null)
        {
            winSequence.InsertCallback(0.25f, () => { actionOnHit(); } );
        }
        winSequence.Play();
    }


    /// <summary>
    /// Fades the title out, shrinks it to 0.1 and slides it toward (120, 50) over 0.5 s. The sprite
    /// is deactivated when the fade completes.
    /// </summary>
    public void ClearSprite(tk2dSprite toClear)
    {
        HOTween.To(toClear, 0.5f, new TweenParms().Prop("color", new Color(1, 1, 1, 0)).OnComplete(() => { toClear.gameObject.SetActive(false); }));
        HOTween.To(toClear.transform, 0.5f, new TweenParms().Prop("localScale", new Vector3(0.1f, 0.1f, 0.1f)));
        HOTween.To(toClear.transform, 0.5f, new TweenParms().Prop("localPosition", new Vector3(120, 50, 0)));
    }

    public float WinningTextFlash
    {
        get
        {
            return winningTextFlash;
        }
        set
        {
            winningTextFlash = value;

            // Reading material gives this renderer its own material instance, so _Amount changes
            // only this text.
            WinningText.GetComponent<Renderer>().material.SetFloat("_Amount", value);
        }
    }

    public event Action OnAnimationHit;

    public void FireBigWin(float time, BigWinType type, Action actionOnHit)
    {
        switch(type)
        {
            case BigWinType.BigWin:
                StatsManager.Instance.AppendHeartbeatStatsData("BigWin", string.Empty, 1);
                break;
            case BigWinType.MegaWin:
                StatsManager.Instance.AppendHeartbeatStatsData("MegaWin", string.Empty, 1);
                break;
            case BigWinType.EpicWin:
                StatsManager.Instance.AppendHeartbeatStatsData("EpicWin", string.Empty, 1);
                break;
            case BigWinType.FiveOfAKind:
                StatsManager.Instance.AppendHeartbeatStatsData("5OfAKind", string.Empty, 1);
                break;
        }
        WinType = type;
        AnimTime = time;
        ActionOnHit = actionOnHit;
		// Started by string name so that CancelBigWin's StopCoroutine("BigWinAnimation") can stop
		// it; Unity stops coroutines by name only if they were started by name.
		StartCoroutine("BigWinAnimation");
    }

    public IEnumerator BigWinAnimation()
    {
        float timePassed = 0;
        float travelTime = 0.25f;

        // Resets all four titles to opaque and hidden, clearing any left over from an earlier run.
        List<tk2dSprite> sprites = new List<tk2dSprite> { Big, Epic, Mega, FiveOfAKind };
        foreach (tk2dSprite sprite in sprites)
        {
            sprite.color = new Color(1, 1, 1, 1);
            sprite.gameObject.SetActive(false);
        }
   
        if (WinType == BigWinType.FiveOfAKind)
        {
            SlotsAudioManager.Instance.PlayFromSet(FiveOfAKindAudio);
            DropSpriteAndFlashNumbers(FiveOfAKind, ActionOnHit);
        }
        else
        {
            DropSpriteAndFlashNumbers(Big, ActionOnHit);
            SlotsAudioManager.Instance.PlayFromSet(BigAudio);

            if (WinType == BigWinType.MegaWin || WinType == BigWinType.EpicWin)
            {
                AudioClip rollup = Resources.Load("Audio/CreditRoll_MusicLoop") as AudioClip;
                // Plays the roll-up loop with AnimTime - 1 as the last argument and forwards the
                // returned length to OnMusicPlayed listeners.
                float length = SlotsAudioManager.Instance.Play(rollup, 1, 0, AnimTime - 1);
                if (OnMusicPlayed != null)
                {
                    OnMusicPlayed(length);
                }
                // Time until the next tier. For a Mega win with AnimTime 6 this is 6 / 2 - 0.5 =
                // 2.5 s. For Epic each step is AnimTime / 3 - 0.5.
                float baseTime = 0;

                if (WinType == BigWinType.MegaWin)
                {
                    baseTime = AnimTime / 2 - travelTime * 2;
                }
                else
                {
                    baseTime = AnimTime / 3 - travelTime * 2;
                }
                yield return new WaitForSeconds(baseTime);

                timePassed += baseTime;

                // Big is cleared and Mega dropped for both Mega and Epic wins; Epic then continues
                // below.
                ClearSprite(Big);
                DropSpriteAndFlashNumbers(Mega, ActionOnHit);
                SlotsAudioManager.Instance.PlayFromSet(MegaAudio);
            }
 
            if (WinType == BigWinType.EpicWin)
            {
                float baseTime = AnimTime / 3 - travelTime * 2;

                yield return new WaitForSeconds(baseTime);

                timePassed += baseTime;

                ClearSprite(Mega);
                DropSpriteAndFlashNumbers(Epic, ActionOnHit);
                SlotsAudioManager.Instance.PlayFromSet(EpicAudio);
            }
        }
        
        // Reserves 0.5 s for the final flash and 0.5 s for the clear tween, so the run ends at
        // AnimTime. For Epic with AnimTime 9, two steps of 9 / 3 - 0.5 = 2.5 s make timePassed 5,
        // so this waits 9 - 1 - 5 = 3 s.
        yield return new WaitForSeconds(AnimTime - 0.5f - 0.5f - timePassed);
 
        Sequence winSequence = new Sequence();
        winSequence.Insert(0, HOTween.To(this, 0.125f, new TweenParms().Prop("WinningTextFlash", 0.5f).Ease(EaseType.EaseOutQuad)));
        winSequence.Insert(0.125f, HOTween.To(this, 0.25f, new TweenParms().Prop("WinningTextFlash", 0).Ease(EaseType.EaseInQuad)));
        winSequence.Play();
        yield return new WaitForSeconds(0.5f);

        ClearSprites();
    }

    /// <summary>
    /// Clears only the title last dropped for WinType, since the earlier tiers were cleared as the
    /// animation escalated.
    /// </summary>
    public void ClearSprites()
    {
        switch (WinType)
        {
            case BigWinType.FiveOfAKind:
                ClearSprite(FiveOfAKind);
                break;
            case BigWinType.BigWin:
                ClearSprite(Big);
                break;
            case BigWinType.MegaWin:
                ClearSprite(Mega);
                break;
            case BigWinType.EpicWin:
                ClearSprite(Epic);
                break;
        }
    }

    public void RaiseShake()
    {
        if (OnShakeScreen != null)
        {
			OnShakeScreen();
        }
    }

	/// <summary>
	/// Stops the coroutine and immediately hides all four titles with their opacity restored,
	/// skipping the clear tween.
	/// </summary>
	public void CancelBigWin() {
		StopCoroutine("BigWinAnimation");
		foreach (tk2dSprite sprite in new List<tk2dSprite> { Big, Epic, Mega, FiveOfAKind }) {
			sprite.color = new Color(1, 1, 1, 1);
			sprite.gameObject.SetActive(false);
		}
	}
}
