/*
 * Drives a featured-machine card in the carousel. Populate takes a bundle description and sets the
 * image, level lock, download icon, border tint, tags and description. It also records whether the
 * machine is progressive. Press, release and click events from the UI item show a short touch
 * effect, and then either flip a locked card or pass the bundle to OnClick. FixedUpdate keeps the
 * three jackpot texts of a progressive machine in step with the user's jackpot values. Shine plays
 * a timed effect when the card is active.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Logic to displaying a card in the Featured Machine carousel - see the Bundle property for
/// more description on what that is.
/// </summary>
public class LobbyCard : DownloadableLobbyCard
{
	/// <summary>
	/// Mesh for the area of the card that the user can click on to select the machine.
	/// </summary>
	public tk2dUIItem Button;

	/// <summary>
	/// Sprite for the image that will be displayed on the card to represent the machine.
	/// </summary>
	public tk2dSprite Image;

	/// <summary>
	/// A tintable sprite of a border surrounding the machine image;
	/// </summary>
	public tk2dBaseSprite TintableBorder;

	/// <summary>
	/// Game object that contains a mesh that will display a lock indicating that the user does not have enough levels to play the associated machine.
	/// </summary>
	public GameObject LockIcon;

	/// <summary>
	/// Text mesh for displaying the level that the user must reach to be above in order to access the machine.
	/// </summary>
	public tk2dTextMesh LevelText;

	/// <summary>
	/// Game object that contains a mesh that will display an icon indicating that the user will have to download the bundles associated with the machine.
	/// </summary>
	public GameObject RemoteDownloadIcon;

	/// <summary>
	/// Text mesh for displaying the mini jackpot value - only used when the associated machine is a progressive jackpot.
	/// </summary>
	public tk2dTextMesh MiniJackpotText;

	/// <summary>
	/// Text mesh for displaying the major jackpot value - only used when the associated machine is a progressive jackpot.
	/// </summary>
	public tk2dTextMesh MajorJackpotText;

	/// <summary>
	/// Text mesh for displaying the grand jackpot value - only used when the associated machine is a progressive jackpot.
	/// </summary>
	public tk2dTextMesh GrandJackpotText;

	/// <summary>
	/// Game object that contains a mesh that will display the words HIGH ROLLER to indicate that the machine is for high stakes players.
	/// </summary>
	public GameObject HighRollerTag;

	/// <summary>
	/// Game object that contains a mesh that will display the word NEW to indicate that the machine is new.
	/// </summary>
	public GameObject NewTag;

	/// <summary>
	/// Game object that contains a mesh that will display the word PROGRESSIVE to indicate that the machine has a jackpot.
	/// </summary>
	public GameObject ProgressiveTag;

	/// <summary>
	/// Game object that contains a mesh that will display the word FEATURED to indicate that the machine is in rotation as a featured machine.
	/// </summary>
	public GameObject FeaturedTag;

	/// <summary>
	/// Text mesh for displaying the description of the machine.
	/// </summary>
	public tk2dTextMesh DescriptionText;

	/// <summary>
	/// Text mesh that displays the level that the user must reach to be above to access the machine.
	/// </summary>
	public tk2dTextMesh AlternativeLevelUnlockText;

	/// <summary>
	/// True if the card should flip around when locked and the user clicks on it - this allows the user to see the lock key on the back.
	/// </summary>
	public bool FlipIfLocked;

	/// <summary>
	/// The sound that will be played if the card is locked and the user clicks on the card.
	/// </summary>
	public AudioClip LockedSound;

	/// <summary>
	/// The effect that will play on the card when the user clicks on the card (regardless of whether it is locked).
	/// </summary>
	public GameObject SelectVFXPrefab;

	/// <summary>
	/// The animating shining effect that will invoked when the user goes to the lobby after acquiring the machine.
	/// </summary>
	public GameObject ShineVFX;

	/// <summary>
	/// What is the amount of time that the card should stay flipped over when the user clicks on it.
	/// </summary>
	public float StayFlippedSeconds = 4;

	/// <summary>
	/// The name of the machine to be displayed on a card that displays coming soon instead of a machine.
	/// </summary>
	public static string ComingSoonCard = "ComingSoon";

	/// <summary>
	/// Gets the configuration for the card - this is what stores the name of the machine,
	/// and the level required to access the machine.
	/// </summary>
	public Engine.BundleDescription Bundle { get; private set; }

	/// <summary>
	/// Gets or sets a bit to be invoked when the user clicks on the card.
	/// </summary>
	public Action<Engine.BundleDescription> OnClick { get; set; }

	/// <summary>
	/// Gets or sets a bool indicating this card represents a progressive jackpot machine.
	/// </summary>
	private bool IsProgressive { get; set; }

	/// <summary>
	/// Gets or sets a bool indicating this card represents a high roller machine.
	/// </summary>
	private bool IsHighRoller { get; set; }

	/// <summary>
	/// Gets or sets a bool indiciating whether the card is currently flipped to reveal the lock (if it is locked).
	/// </summary>
	private bool IsFlipped { get; set; }

	/// <summary>
	/// Reference to the instance of the visual effect being played in the card if the user clicked on it
	/// (for example: the dust cloud that appears when the user touches the card, and then disappears when they
	/// release the touch).
	/// </summary>
	private GameObject SelectVFXInstance { get; set; }

	#region MonoBehaviour

	private void Start()
	{
		if (ShineVFX != null)
		{
			// The shine effect starts hidden and is shown only by Shine.
			ShineVFX.SetActive(false);
		}

		tk2dUIItem uiItem = GetComponent<tk2dUIItem>();
		if (uiItem != null)
		{
			uiItem.OnDown += OnDown;
			uiItem.OnUp += OnUp;
			uiItem.OnClick += OnClickInternal;
		}
	}
	#endregion MonoBehaviour

	#region Callbacks

	/// <summary>
	/// On release, the touch effect is kept for one more second before it is destroyed.
	/// </summary>
	private void OnUp()
	{
		if (SelectVFXInstance == null)
		{
			return;
		}

		StartCoroutine(DelayedDestroy());
	}

	private IEnumerator DelayedDestroy()
	{
		GameObject instance = SelectVFXInstance;
		yield return new WaitForSeconds(1);
		// The instance may have been destroyed during the wait, so it is checked again before
		// Destroy.
		if (instance == null)
		{
			yield break;
		}
		Destroy(instance);
	}

	private void OnDown()
	{
		if (SelectVFXPrefab == null)
		{
			return;
		}

		// A new press replaces any effect still alive from the previous press, so only one
		// instance exists per card.
		if (SelectVFXInstance != null)
		{
			Destroy(SelectVFXInstance);
		}

		// The effect is parented to the card at local origin so that it follows the card while the
		// carousel scrolls.
		SelectVFXInstance = Instantiate(SelectVFXPrefab) as GameObject;
		SelectVFXInstance.transform.parent = transform;
		SelectVFXInstance.transform.localPosition = Vector3.zero;
	}

	private void OnClickInternal()
	{
		// A locked card never calls OnClick. It can only flip to show its back, and only when
		// FlipIfLocked is set.
		if (CanShowLock())
		{
			if (FlipIfLocked)
			{
				if (!IsFlipped)
				{
					if (LockedSound != null)
					{
						SlotsAudioManager.Instance.Play(LockedSound);
					}

					// IsFlipped stays true for the whole sequence: 0.2 s out, StayFlippedSeconds
					// held, and 0.2 s back. With the default of 4 seconds, clicks are ignored for
					// about 4.4 s, so the rotations cannot stack.
					IsFlipped = true;
					// Both rotations are relative (true), turning +180 and then -180 around Y, so
					// the card returns to its starting rotation.
					Holoville.HOTween.HOTween.To(gameObject.transform, 0.2f, new Holoville.HOTween.TweenParms()
						.Prop("rotation", new Vector3(0, 180, 0), true)
						.OnComplete((t) => 
							{
								Holoville.HOTween.HOTween.To(gameObject.transform, 0.2f, new Holoville.HOTween.TweenParms()
									.Delay(StayFlippedSeconds)
									.Prop("rotation", new Vector3(0, -180, 0), true)
									.OnComplete((t2) => { IsFlipped = false; }));
							}));
				}
			}
		}
		else
		{
			if (OnClick != null)
			{
				OnClick(this.Bundle);
			}
		}
	}

	#endregion Callbacks

	/// <summary>
	/// Sets up this card to represent the machines bundle.
	/// </summary>
	/// <param name="bundle">bundle details.</param>
	public void Populate(Engine.BundleDescription bundle)
	{
		if (bundle == null)
		{
			// A null bundle hides the whole card and leaves Bundle unchanged.
			gameObject.SetActive(false);
			return;
		}

		this.Bundle = bundle;

		if (Image != null)
		{
			Image.gameObject.SetActive(bundle != null);

			if (bundle != null)
			{
				// Images that were downloaded remotely are taken from the remote lobby card map,
				// otherwise the sprite of the same name is used.
				if (Util.RemoteLobbyCardMap.ContainsKey(bundle.Name))
				{
					// A name found in the remote map uses the downloaded texture. If the stored
					// texture is null, the image keeps its current sprite.
					Texture2D tex = Util.RemoteLobbyCardMap[bundle.Name];
					if (tex != null)
					{
						Tk2dUtil.SwitchToTexture(Image, tex);
					}
				}
				else
				{
					// Otherwise the name must match a sprite in the image's own collection.
					Image.SetSprite(bundle.Name);
				}
			}
		}

		if (bundle != null)
		{
			if (LevelText != null)
			{
				LevelText.text = this.Bundle.Level.ToString();
			}

			if (LockIcon != null)
			{
				// CanShowLock reads Bundle, so Bundle must be assigned before this point.
				LockIcon.SetActive(CanShowLock());
			}

			if (RemoteDownloadIcon != null)
			{
				// The download icon appears only for an unlocked machine whose LoadType is
				// "remote" (any letter case) and whose bundle version is not yet in Unity's cache.
				RemoteDownloadIcon.SetActive(!CanShowLock() && bundle.LoadType.ToLower() == "remote" && !IsMachineCached());
			}

			if (TintableBorder != null)
			{
				List<Engine.LobbyCardColor> cardColors = UserManager.Instance.User.LastBundleConfig.LobbyCardColors;
				if (cardColors != null)
				{
					Engine.LobbyCardColor color = cardColors.FirstOrDefault(c => c.MachineName == bundle.Name);
					if (color != null)
					{
						// Color takes components from 0 to 1, so the Percent values are used as
						// fractions. For example, 0.5 gives half intensity.
						TintableBorder.color = new Color(color.RedPercent, color.GreenPercent, color.BluePercent, color.AlphaPercent);
					}
				}
			}

			if (AlternativeLevelUnlockText != null)
			{
				AlternativeLevelUnlockText.text = this.Bundle.Level.ToString();
			}

			this.MachineName = Bundle.Name;
			this.IsProgressive = GameLogic.IsMachineProgressive(bundle.Name);
			this.IsHighRoller = GameLogic.IsHighRoller(bundle.Name);

			// Populate only ever turns the progressive and high-roller tags on. Their off state
			// comes from the prefab.
			if (ProgressiveTag != null && IsProgressive)
			{
				ProgressiveTag.SetActive(true);
			}
			
			if (HighRollerTag != null && IsHighRoller)
			{
				HighRollerTag.SetActive(true);
			}

			if (DescriptionText != null)
			{
				// Progressive machines always hide the description, as do descriptions that are
				// empty or start with "#".
				if (string.IsNullOrEmpty(bundle.Description) || bundle.Description.StartsWith("#") || IsProgressive)
				{
					DescriptionText.gameObject.SetActive(false);
				}
				else
				{
					string desc = bundle.Description;

					// A leading "NEW!" (4 characters) or "FEATURED!" (9 characters) is turned into
					// its tag and removed from the text. For example, "NEW!Big wins" shows the NEW
					// tag and the text "Big wins".
					if (desc.StartsWith("NEW!"))
					{
						if (NewTag != null) NewTag.SetActive(true);
						desc = desc.Substring(4);
					}
					else if (desc.StartsWith("FEATURED!"))
					{
						if (FeaturedTag != null) FeaturedTag.SetActive(true);
						desc = desc.Substring(9);
					}

					DescriptionText.text = desc;
				}
			}
		}

		// The jackpot texts are cleared here. For progressive machines, FixedUpdate refills them
		// on the next fixed step.
		if (GrandJackpotText != null && MajorJackpotText != null && MiniJackpotText != null)
		{
			GrandJackpotText.text = string.Empty;
			MajorJackpotText.text = string.Empty;
			MiniJackpotText.text = string.Empty;
		}
	}

	/// <summary>
	/// Displays some animation to indicate to the user that the machine was recently granted to them.
	/// </summary>
	public void Shine()
	{
		if (ShineVFX == null)
		{
			return;
		}

        if (gameObject.activeInHierarchy)
        {
		    // StartCoroutine cannot run on an inactive object, so Shine does nothing while the
		    // card is hidden.
		    StartCoroutine(BeginShine());
        }
	}

	/// <summary>
	/// Actually displays the shining particle effects.
	/// </summary>
	/// <returns>effects.</returns>
	private IEnumerator BeginShine()
	{
		// The effect is visible for three seconds and then hidden again.
		this.ShineVFX.SetActive(true);
		yield return new WaitForSeconds(3);
		this.ShineVFX.SetActive(false);
	}

	/// <summary>
	/// When the jackpot value animations are wound down, ensure that the displayed values match the
	/// actual jackpot.
	/// </summary>
	private void FixedUpdate()
	{
		// This polls the user's jackpot values on every fixed step, so the texts follow any change
		// without an event. The n0 format adds group separators and no decimals, so 1234567 shows
		// as "1,234,567" in the current culture.
		if (IsProgressive && Bundle != null)
		{
			Engine.User user = UserManager.Instance.User;

			if (MiniJackpotText != null)
			{
				MiniJackpotText.text = string.Format("{0:n0}", user.GetJackpot(Bundle.Name, "MiniJackpot"));
			}
			if (MajorJackpotText != null)
			{
				MajorJackpotText.text = string.Format("{0:n0}", user.GetJackpot(Bundle.Name, "MajorJackpot"));
			}
			if (GrandJackpotText != null)
			{
				GrandJackpotText.text = string.Format("{0:n0}", user.GetJackpot(Bundle.Name, "GrandJackpot"));
			}
		}
	}

	/// <summary>
	/// Determines if the lock and level unlock should be shown.
	/// </summary>
	/// <returns>true if the level of the user is below the required level to access the machine (has to be at-or-above to access).</returns>
	private bool CanShowLock()
	{
		if (Bundle == null)
		{
			return false;
		}

		// The coming-soon card is never locked, whatever level it carries.
		if (Bundle.Name == "ComingSoon")
		{
			return false;
		}

		// A machine is locked while the user's level is below the bundle's level. For example, a
		// user at level 5 is locked out of a level 6 machine and can play it at level 6.
		return UserManager.Instance.User.Level.LevelNum < Bundle.Level;
	}

	/// <summary>
	/// Determines if the machine has been cached in the current customer browser.
	/// </summary>
	/// <returns>if the machine is cached.</returns>
	private bool IsMachineCached()
	{
		string url = AssetBundleManager.GetBundleUrl(Bundle);
		// The check needs both the bundle URL and its version, so a cached older version counts as
		// not cached.
		return Caching.IsVersionCached(url, Bundle.Version);
	}
}
