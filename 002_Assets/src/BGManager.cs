/*
 * Drives the slot scene's background. It scales the tk2d background sprite to the screen's aspect
 * ratio and, for each screen mode, swaps the sprite and toggles element groups. It also shows
 * transition objects, spawns the effect prefabs configured for each trigger point and controls
 * music volume. Each mode method (Normal, FreeSpin, Bonus, Progressive, DoubleOrNothing) first
 * kills tweens on this component and resets volume through UpdateSounds, so a mode change cancels
 * any fade in progress. MusicVolume is the shared state: the user's mute setting, HOTween fades
 * and the duck coroutine all write it, and its setter pushes the value to the music sources.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;

/// <summary>
/// ExecuteInEditMode makes Update, and so Rescale, also run in the editor, so the sprite scale
/// follows the Game view size while editing.
/// </summary>
[ExecuteInEditMode]
public class BGManager : MonoBehaviour 
{
	
	/// <summary>
	/// Sprite scale at the 4:3 reference ratio; Rescale multiplies x and y by the ratio of the
	/// current aspect to 4:3.
	/// </summary>
	public Vector3 startingScale;
	/// <summary>
	/// Last aspect ratio applied; -1 can never equal a real screen ratio, so the first Rescale
	/// always writes a scale.
	/// </summary>
	private float curRatio = -1.0f;
	
	/// <summary>
	/// When set, slot music plays only during spins: SpinStart plays it and SpinEnd fades it out
	/// and pauses it.
	/// </summary>
	public bool MusicTiedToSpin;
	
	// different sound tracks
	public AudioSource BonusMusic;
	public AudioSource ProgressiveMusic;
	public AudioSource FreeSpinMusic;
	public AudioSource SlotMusic;
	
	/// <summary>
	/// Optional objects activated by the Show methods and all deactivated by HideTransition.
	/// </summary>
	public GameObject FreeSpinTransition;
	public GameObject BonusTransition;
	public GameObject ProgressiveTransition;
	
	/// <summary>
	/// Alternatives to FreeSpinTransition, picked by name for trade dialogs and all hidden by
	/// HideTransition.
	/// </summary>
	public List<GameObject> CustomTransitions;

	// sprite based transition types
	public string MainBGSprite;
	public string BonusBGSprite;
	public string ProgressiveBGSprite;
	public string FreeSpinBGSprite;
	public string DoubleOrNothingBGSprite;
	
	// sounds for the transitions
	public string FreeSpinTransitionSound;
	public string BonusTransitionSound;
	public string ProgressiveTransitionSound;
	
	// animation types in bgSlot animator controller
	public string FreeSpinTransitionType;
	public string BonusTransitionType;
	public string ProgressiveTransitionType;
	public string WinBGAnimation;
	public string BigWinBGAnimation;
	public string ShiftingBGAnimation;
	
	// special bonus prefabs, like the darkened background objects
	public GameObject[] MainSlotElements;
	public GameObject[] FreeSpinSlotElements;
	public GameObject[] BonusElements;
	public GameObject[] ProgressiveElements;
	public GameObject[] DoubleOrNothingElements;
	
	// post slot machine transition prefab lists
	public GameObject[] StartFreeSpinEntranceTransitionPrefabs;
	public GameObject[] MidFreeSpinEntranceTransitionPrefabs;
	public GameObject[] EndFreeSpinEntranceTransitionPrefabs;
	
	public GameObject[] StartBonusEntranceTransitionPrefabs;
	public GameObject[] MidBonusEntranceTransitionPrefabs;
	public GameObject[] EndBonusEntranceTransitionPrefabs;
	
	public GameObject[] StartProgressiveEntranceTransitionPrefabs;
	public GameObject[] MidProgressiveEntranceTransitionPrefabs;
	public GameObject[] EndProgressiveEntranceTransitionPrefabs;
	
	public GameObject[] StartFreeSpinExitTransitionPrefabs;
	public GameObject[] MidFreeSpinExitTransitionPrefabs;
	public GameObject[] EndFreeSpinExitTransitionPrefabs;
	
	public GameObject[] StartBonusExitTransitionPrefabs;
	public GameObject[] MidBonusExitTransitionPrefabs;
	public GameObject[] EndBonusExitTransitionPrefabs;
	
	public GameObject[] StartProgressiveExitTransitionPrefabs;
	public GameObject[] MidProgressiveExitTransitionPrefabs;
	public GameObject[] EndProgressiveExitTransitionPrefabs;
	
	// win prefabs
	public GameObject[] StandardWinPrefabs;
	public GameObject[] BigWinPrefabs;
	public GameObject[] EpicWinPrefabs;
	public GameObject[] MegaWinPrefabs;
	public GameObject[] FiveOfAKindWinPrefabs;
	public GameObject[] AnimationCancelPrefabs;
	
	// anticipation entire screen prefabs
	public GameObject[] AnticipationStartPrefabs;
	public GameObject[] AnticipationFailPrefabs;
	public GameObject[] AnticipationSuccessPrefabs;
	
	// level up prefab
	public GameObject[] LevelUpPrefabs;
	public GameObject[] AchievementCompletePrefabs;
	
		// Use this for initialization
	void Start () 
	{
		Rescale();
		
		// Bonus and progressive music objects start inactive; slot music starts active only when
		// it does not follow spins.
		if(BonusMusic != null)
		{
			BonusMusic.gameObject.SetActive(false);
		}
		if(ProgressiveMusic != null)
		{
			ProgressiveMusic.gameObject.SetActive(false);
		}
		
		SlotMusic.gameObject.SetActive(!MusicTiedToSpin);

		// Applies the saved mute setting to the music sources before any mode method runs.
		UpdateSounds();
	}
	
	void UpdateSounds()
	{
		// Sets volume outright to 0 or 1, overwriting any fade or duck level; the mode and spin
		// methods kill running tweens first so a tween cannot overwrite this on its next step.
		if (UserManager.Instance.User.MuteMusic)
		{
			MusicVolume = 0;
		}
		else
		{
			MusicVolume = 1;
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
		Rescale();
	}

	void Rescale()
	{
		// The local ratio shadows the cached field; an unchanged ratio returns early, so the
		// sprite scale is written only after a resize.
		float curRatio = ((float)Screen.width)/((float)Screen.height);
		if(curRatio == this.curRatio)
		{
			return;
		}
		this.curRatio = curRatio;
		
		float prefRatio = 4.0f/3.0f;

		// Example: at 16:9 the factor is (16/9)/(4/3) = 4/3, so a starting scale of (1, 1, 1)
		// becomes about (1.333, 1.333, 1); at 4:3 the starting scale is kept. z is never scaled.
		Vector3 narrowScale = new Vector3(startingScale.x * curRatio/prefRatio, startingScale.y * curRatio/prefRatio, startingScale.z);
		GetComponent<tk2dSprite>().scale = narrowScale;
	}
	
	public void ShowFreeSpinTransition( TransitionDialog dialog )
	{
		// Trade dialogs activate only the first custom transition whose name contains the dialog's
		// TradeSource; with no match nothing is shown and FreeSpinTransition is not used.
		if ( dialog != null && dialog is TradeDialog )
		{
			foreach ( GameObject obj in CustomTransitions )
			{
				if ( obj.name.Contains(( dialog as TradeDialog ).TradeSource) )
				{
					obj.SetActive(true);
					break;
				}
			}
		}
		else if ( FreeSpinTransition != null )
		{
			FreeSpinTransition.SetActive(true);
			
			// The dialog is passed as PickRewardTransitionDialog, which gives null for any other
			// dialog type.
			if ( FreeSpinTransition.GetComponent<TempleGatesFreespinTransition>() != null )
			{
				FreeSpinTransition.GetComponent<TempleGatesFreespinTransition>().Init(dialog as PickRewardTransitionDialog);
			}
		}
	}
	
	public void ShowBonusTransition(TransitionDialog dialog)
	{
		if (BonusTransition != null)
		{
			BonusTransition.SetActive(true);
		}
	}

	public void ShowProgressiveTransition(TransitionDialog dialog)
	{
		if ( ProgressiveTransition != null )
		{
			ProgressiveTransition.SetActive(true);
		}
	}

	// hide whatever transition is there
	public void HideTransition()
	{
		// Deactivates every transition object regardless of which Show method activated one,
		// including all custom transitions.
		if ( FreeSpinTransition != null )
		{
			FreeSpinTransition.SetActive(false);
		}
		
		if (BonusTransition != null)
		{
			BonusTransition.SetActive(false);
		}

		if (ProgressiveTransition != null)
		{
			ProgressiveTransition.SetActive(false);
		}
		
		foreach ( GameObject obj in CustomTransitions )
		{
			obj.SetActive(false);
		}
	}
	
	/// <summary>
	/// Maps each trigger point to its inspector prefab array and instantiates every non-null prefab
	/// at the prefab's own position and rotation; listName exists only for the null-entry log
	/// message.
	/// </summary>
	public void TriggerEffects( TriggerPoint trigger )
	{
		
		GameObject[] curSet;
		string listName = "Unknown";
		
		switch(trigger)
		{
			case TriggerPoint.StartFreeSpinEntrance:
				curSet = StartFreeSpinEntranceTransitionPrefabs;
				listName = "StartFreeSpinEntrance";
				break;
			
			case TriggerPoint.MidFreeSpinEntrance:
				curSet = MidFreeSpinEntranceTransitionPrefabs;
				listName = "MidFreeSpinEntrance";
				break;
			
			case TriggerPoint.EndFreeSpinEntrance:
				curSet = EndFreeSpinEntranceTransitionPrefabs;
				listName = "EndFreeSpinEntrance";
				break;
				
			case TriggerPoint.StartBonusEntrance:
				curSet = StartBonusEntranceTransitionPrefabs;
				listName = "StartBonusEntrance";
				break;
				
			case TriggerPoint.MidBonusEntrance:
				curSet = MidBonusEntranceTransitionPrefabs;
				listName = "MidBonusEntrance";
				break;
				
			case TriggerPoint.EndBonusEntrance:
				curSet = EndBonusEntranceTransitionPrefabs;
				listName = "EndBonusEntrance";
				break;
				
			case TriggerPoint.StartProgressiveEntrance:
				curSet = StartProgressiveEntranceTransitionPrefabs;
				listName = "StartProgressiveEntrance";
				break;
				
			case TriggerPoint.MidProgressiveEntrance:
				curSet = MidProgressiveEntranceTransitionPrefabs;
				listName = "MidProgressiveEntrance";
				break;
				
			case TriggerPoint.EndProgressiveEntrance:
				curSet = EndProgressiveEntranceTransitionPrefabs;
				listName = "EndProgressiveEntrance";
				break;
				
			case TriggerPoint.StartFreeSpinExit:
				curSet = StartFreeSpinExitTransitionPrefabs;
				listName = "StartFreeSpinExit";
				break;
			
			case TriggerPoint.MidFreeSpinExit:
				curSet = MidFreeSpinExitTransitionPrefabs;
				listName = "MidFreeSpinExit";
				break;
			
			case TriggerPoint.EndFreeSpinExit:
				curSet = EndFreeSpinExitTransitionPrefabs;
				listName = "EndFreeSpinExit";
				break;
				
			case TriggerPoint.StartBonusExit:
				curSet = StartBonusExitTransitionPrefabs;
				listName = "StartBonusExit";
				break;
				
			case TriggerPoint.MidBonusExit:
				curSet = MidBonusExitTransitionPrefabs;
				listName = "MidBonusExit";
				break;
				
			case TriggerPoint.EndBonusExit:
				curSet = EndBonusExitTransitionPrefabs;
				listName = "EndBonusExit";
				break;
				
			case TriggerPoint.StartProgressiveExit:
				curSet = StartProgressiveExitTransitionPrefabs;
				listName = "StartProgressiveExit";
				break;
				
			case TriggerPoint.MidProgressiveExit:
				curSet = MidProgressiveExitTransitionPrefabs;
				listName = "MidProgressiveExit";
				break;
				
			case TriggerPoint.EndProgressiveExit:
				curSet = EndProgressiveExitTransitionPrefabs;
				listName = "EndProgressiveExit";
				break;
				
			case TriggerPoint.StandardWin:
				curSet = StandardWinPrefabs;
				listName = "StandardWin";
				break;
				
			case TriggerPoint.BigWin:
				curSet = BigWinPrefabs;
				listName = "BigWin";
				break;
				
			case TriggerPoint.EpicWin:
				curSet = EpicWinPrefabs;
				listName = "EpicWin";
				break;
				
			case TriggerPoint.MegaWin:
				curSet = MegaWinPrefabs;
				listName = "MegaWin";
				break;
				
			case TriggerPoint.FiveOfAKindWin:
				curSet = FiveOfAKindWinPrefabs;
				listName = "FiveOfAKindWin";
				break;
				
			case TriggerPoint.AnticipationStart:
				curSet = AnticipationStartPrefabs;
				listName = "AnticipationStart";
				break;
				
			case TriggerPoint.AnticipationFail:
				curSet = AnticipationFailPrefabs;
				listName = "AnticipationFail";
				break;
				
			case TriggerPoint.AnticipationSuccess:
				curSet = AnticipationSuccessPrefabs;
				listName = "AnticipationSuccess";
				break;
				
			case TriggerPoint.LevelUp:
				curSet = LevelUpPrefabs;
				listName = "LevelUp";
				break;
				
			case TriggerPoint.AchievementComplete:
				curSet = AchievementCompletePrefabs;
				listName = "AchievementComplete";
				break;
				
			// Trigger points without a case leave curSet null, so nothing is spawned and nothing
			// is logged.
			default:
				curSet = null;
				break;
		}

		if (curSet != null)
		{
			foreach (GameObject prefab in curSet)
			{
				if(prefab != null)
				{
					// Spawned objects are not parented or tracked here; they live on independently
					// of this component.
					GameObject.Instantiate(prefab);
				}
				else
				{
					Debug.Log("TriggerEffects - null prefab in array: " + listName);
				}
				
			}
		}
		
	}

	/// <summary>
	/// Two passes: first every group that does not match type is deactivated, then the matching
	/// group is activated. An object listed in two groups therefore ends active whenever either
	/// group is the target. Each element array must be non-null, since foreach over a null array
	/// throws.
	/// </summary>
	public void ScreenSwitch(ScreenType type)
	{
		if (type != ScreenType.Bonus)
		{
			foreach (var obj in BonusElements)
			{
				obj.SetActive(false);
			}
		}
		
		if (type != ScreenType.Progressive)
		{
			foreach (var obj in ProgressiveElements)
			{
				obj.SetActive(false);
			}
		}

		if ( type != ScreenType.FreeSpinSlot )
		{
			foreach ( var obj in FreeSpinSlotElements )
			{
				obj.SetActive(false);
			}
		}

		if ( type != ScreenType.MainSlot )
		{
			foreach ( var obj in MainSlotElements )
			{
				obj.SetActive(false);
			}
		}

		if ( type != ScreenType.DoubleOrNothing )
		{
			foreach ( var obj in DoubleOrNothingElements )
			{
				obj.SetActive(false);
			}
		}
		
		if ( type == ScreenType.Bonus )
		{
			foreach (var obj in BonusElements)
			{
				obj.SetActive(true);
			}
		}

		if ( type == ScreenType.Progressive )
		{
			foreach ( var obj in ProgressiveElements )
			{
				obj.SetActive( true );
			}
		}

		if ( type == ScreenType.FreeSpinSlot )
		{
			foreach ( var obj in FreeSpinSlotElements )
			{
				obj.SetActive( true );
			}
		}

		if ( type == ScreenType.MainSlot )
		{
			foreach ( var obj in MainSlotElements )
			{
				obj.SetActive( true );
			}
		}

		if ( type == ScreenType.DoubleOrNothing )
		{
			foreach ( var obj in DoubleOrNothingElements )
			{
				obj.SetActive( true );
			}
		}
	}
	
	public void FreeSpin()
	{
		HOTween.Kill(this);
		
		UpdateSounds();
		
		ScreenSwitch(ScreenType.FreeSpinSlot);
		
		// The sprite is swapped only when a sprite name is set; otherwise the current background
		// stays, and the same holds in the other mode methods.
		if (!string.IsNullOrEmpty(FreeSpinBGSprite))
		{
			GetComponent<tk2dSprite>().SetSprite(FreeSpinBGSprite);
		}
	}
	
	public void Normal()
	{
		HOTween.Kill(this);
		
		UpdateSounds();
		
		ScreenSwitch(ScreenType.MainSlot);
		
		if (!string.IsNullOrEmpty(MainBGSprite))
		{
			GetComponent<tk2dSprite>().SetSprite(MainBGSprite);
		}

		// With spin-tied music the main screen starts paused until SpinStart; otherwise slot music
		// resumes playing here.
		if (MusicTiedToSpin)
		{
			SlotMusic.Pause();
		}
		else
		{
			SlotMusic.Play();
		}
	}
	
	public void Bonus()
	{
		HOTween.Kill(this);
		
		UpdateSounds();
		
		ScreenSwitch(ScreenType.Bonus);
		
		if(!string.IsNullOrEmpty(BonusBGSprite))
		{
			GetComponent<tk2dSprite>().SetSprite(BonusBGSprite);
		}
	}
	
	public void Progressive()
	{
		HOTween.Kill(this);
		
		UpdateSounds();
		
		ScreenSwitch(ScreenType.Progressive);
		
		if(!string.IsNullOrEmpty(ProgressiveBGSprite))
		{
			GetComponent<tk2dSprite>().SetSprite(ProgressiveBGSprite);
		}
	}
	
	public void DoubleOrNothing()
	{
		HOTween.Kill(this);
		
		UpdateSounds();

		ScreenSwitch(ScreenType.DoubleOrNothing);
		
		if(!string.IsNullOrEmpty(DoubleOrNothingBGSprite))
		{
			GetComponent<tk2dSprite>().SetSprite(DoubleOrNothingBGSprite);
		}
	}
	
	
	
	public void SpinStart()
	{
		if(MusicTiedToSpin)
		{
			// Kills any SpinEnd fade still running and resets volume, since a completed fade left
			// it at 0; music plays only if its object is active and not already playing.
			HOTween.Kill(this);
			UpdateSounds();
			
			if(SlotMusic.gameObject.activeInHierarchy && !SlotMusic.isPlaying)
			{
				SlotMusic.Play();
			}
		}
	}
	
	public void SpinEnd()
	{
		if(MusicTiedToSpin)
		{
			if(SlotMusic.gameObject.activeInHierarchy && SlotMusic.isPlaying)
			{
				// Fades to 0 over 2 seconds, then pauses the slot music.
				FadeBGAudio(2, 0, () => {SlotMusic.Pause();});
			}
		}
	}
	
	// music volume control for the soundengine
	private float musicVol;
	/// <summary>
	/// HOTween finds this property by the string "MusicVolume" in FadeBGAudio and UnduckBGAudio, so
	/// renaming it breaks those tweens.
	/// </summary>
	public float MusicVolume
	{
		get{
			return musicVol;
		}
		
		set{ 
			musicVol = value;
			// Bonus and progressive sources are optional; free-spin and slot music are assumed
			// assigned.
			if (BonusMusic != null)
			{
				BonusMusic.volume = value;
			}
			if (ProgressiveMusic != null)
			{
				ProgressiveMusic.volume = value;
			}
			FreeSpinMusic.volume = value;
			SlotMusic.volume = value;
		}
	}
	
	/// <summary>
	/// Tweens MusicVolume to target over time seconds and invokes callback on completion. It first
	/// kills other tweens on this component and stops a pending unduck so they cannot pull the
	/// volume back mid-fade. While music is muted it returns at once, so nothing is tweened and the
	/// callback is not called.
	/// </summary>
	public void FadeBGAudio(float time, float target, System.Action callback)
	{
		// if muting music, don't fade
		if (UserManager.Instance.User.MuteMusic)
		{
			return;
		}

		HOTween.Kill(this);
		StopCoroutine("UnduckBGAudio");
		HOTween.To(this, time, new TweenParms().
		           		Prop("MusicVolume", target).
						OnComplete(
						() => {callback.Invoke();}
							)
		);
	}
	
	/// <summary>
	/// Tween from the last unduck, kept so a new duck can cancel it before lowering the volume.
	/// </summary>
	private Tweener duckTween = null;
	/// <summary>
	/// Ducks music to 0.3 for time seconds, then UnduckBGAudio ramps it back over 1 second.
	/// Durations of 3 seconds or less, and muted music, are ignored. A new duck restarts the wait,
	/// so a 5 s duck followed two seconds later by a 4 s duck holds 0.3 until 4 s after the second.
	/// </summary>
	public void DuckBGAudio(float time)
	{
		if (time > 3.0f && !UserManager.Instance.User.MuteMusic)
		{
			if (duckTween != null)
			{
				HOTween.Kill(duckTween);
				duckTween = null;
			}
		
			this.MusicVolume = .3f;
			
			StopCoroutine("UnduckBGAudio");
			// The string form lets StopCoroutine("UnduckBGAudio"), here and in FadeBGAudio, stop
			// it.
			StartCoroutine("UnduckBGAudio", time);
		}
	}
	
	public IEnumerator UnduckBGAudio(float time)
	{
		yield return new WaitForSeconds(time);
				
		// The target is read at unduck time, so a mute set during the wait ramps to 0 instead of
		// 1.
		this.duckTween = HOTween.To(this, 1, "MusicVolume", UserManager.Instance.User.MuteMusic ? 0f : 1f);
	}

	void OnDestroy()
	{
		// Drops every inspector reference held by this component when it is destroyed.
		this.BonusMusic = null;
		this.ProgressiveMusic = null;
		this.FreeSpinMusic = null;
		this.SlotMusic = null;
		
		this.FreeSpinTransition = null;
		this.BonusTransition = null;
		this.ProgressiveTransition = null;
		
		this.CustomTransitions = null;

		// sprite based transition types
		this.MainBGSprite = null;
		this.BonusBGSprite = null;
		this.ProgressiveBGSprite = null;
		this.FreeSpinBGSprite = null;
		this.DoubleOrNothingBGSprite = null;

		// sounds for the transitions
		this.FreeSpinTransitionSound = null;
		this.BonusTransitionSound = null;
		this.ProgressiveTransitionSound = null;

		// animation types in bgSlot animator controller
		this.FreeSpinTransitionType = null;
		this.BonusTransitionType = null;
		this.ProgressiveTransitionType = null;
		this.WinBGAnimation = null;
		this.BigWinBGAnimation = null;
		this.ShiftingBGAnimation = null;

		// special bonus prefabs, like the darkened background objects
		this.MainSlotElements = null;
		this.FreeSpinSlotElements = null;
		this.BonusElements = null;
		this.ProgressiveElements = null;
		this.DoubleOrNothingElements = null;

		// post slot machine transition prefab lists
		this.StartFreeSpinEntranceTransitionPrefabs = null;
		this.MidFreeSpinEntranceTransitionPrefabs = null;
		this.EndFreeSpinEntranceTransitionPrefabs = null;

		this.StartBonusEntranceTransitionPrefabs = null;
		this.MidBonusEntranceTransitionPrefabs = null;
		this.EndBonusEntranceTransitionPrefabs = null;

		this.StartProgressiveEntranceTransitionPrefabs = null;
		this.MidProgressiveEntranceTransitionPrefabs = null;
		this.EndProgressiveEntranceTransitionPrefabs = null;

		this.StartFreeSpinExitTransitionPrefabs = null;
		this.MidFreeSpinExitTransitionPrefabs = null;
		this.EndFreeSpinExitTransitionPrefabs = null;

		this.StartBonusExitTransitionPrefabs = null;
		this.MidBonusExitTransitionPrefabs = null;
		this.EndBonusExitTransitionPrefabs = null;

		this.StartProgressiveExitTransitionPrefabs = null;
		this.MidProgressiveExitTransitionPrefabs = null;
		this.EndProgressiveExitTransitionPrefabs = null;

		// win prefabs
		this.StandardWinPrefabs = null;
		this.BigWinPrefabs = null;
		this.EpicWinPrefabs = null;
		this.MegaWinPrefabs = null;
		this.FiveOfAKindWinPrefabs = null;
		this.AnimationCancelPrefabs = null;

		// anticipation entire screen prefabs
		this.AnticipationStartPrefabs = null;
		this.AnticipationFailPrefabs = null;
		this.AnticipationSuccessPrefabs = null;

		// level up prefab
		this.LevelUpPrefabs = null;
		this.AchievementCompletePrefabs = null;
	}
}
