/*
 * Runs the lobby scene. On start it keeps a single LoadTarget, maps cached card textures and
 * starts a coroutine chain: lobby bundle download, then the per-user mod file, cross-promo config,
 * ad hooks and multi-promo image preloads. Picking a machine goes through TransitionToSlot. Remote
 * machines are downloaded first while the card shows progress, and the others load the Slot scene
 * at once, with LoadTarget carrying the machine name, load type and high-roller flag. Incentives
 * are collected on start and on each resume from pause, with sounds when credits are granted.
 * Subclasses supply the scroll area and override the promo and user-mod display hooks.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Engine;
using Holoville.HOTween;

public abstract class LobbyBaseBehaviour : MonoBehaviour
{
	public tk2dSpriteCollectionData LocalLobbyCardSprites;
	public tk2dUIItem ScrollLeftButton;
	public tk2dUIItem ScrollRightButton;
	public abstract tk2dUIScrollableArea BaseScrollArea {get;}
	/// <summary>
	/// Scroll fraction moved per button click, for example Value 0.3 becomes 0.2 on a left click or
	/// 0.4 on a right click, tweened over half a second.
	/// </summary>
	public float ScrollButtonInterval = .1f;

	/// <summary>
	/// Raised only when a downloaded user mod executes and carries a non-empty message.
	/// </summary>
	public event System.Action ReloadLobby;

	/// <summary>
	/// Holds the machine name, load type and high-roller flag that LoadSlot writes just before the
	/// Slot scene loads.
	/// </summary>
	protected LoadTarget LoadTarget;

	private Tweener scrollTween;

	protected CrossPromoConfig crossPromoConfig = new CrossPromoConfig();

	private RemoteAssetManager AssetManager = new RemoteAssetManager();

	// Use this for initialization
	public virtual void Start ()
	{
		StatsManager.Instance.QuickEvent("Lobby_Started");
		Application.targetFrameRate = 60;
		Screen.sleepTimeout = SleepTimeout.SystemSetting;

		// Keeps exactly one LoadTarget: the one found first, or a new one if none exists. Every
		// other instance in the scene is destroyed.
		LoadTarget = GameObject.FindObjectOfType<LoadTarget>();

		if(LoadTarget == null)
		{
			GameObject newLoadTargetGO = new GameObject("LoadTarget");
			LoadTarget = newLoadTargetGO.AddComponent<LoadTarget>();
		}

		UnityEngine.Object[] foundObjs = GameObject.FindObjectsOfType(typeof(LoadTarget));
		foreach(UnityEngine.Object foundObj in foundObjs)
		{
			if(foundObj != LoadTarget)
			{
				GameObject.Destroy(((LoadTarget)foundObj).gameObject);
			}
		}

		//This should be moved out of here.
		if(GameStateMachine.Instance.CurrentState is InitLoadingGameState ||
		   GameStateMachine.Instance.CurrentState is LobbyGameState)
			GameStateMachine.Instance.TransitionTo(new LobbyGameState());

		// Runs before the network updates start, so previously saved card textures are already in
		// RemoteLobbyCardMap.
		LoadCachedLobbyCards();

		StartCoroutine(DoNetworkUpdates());
		CheckIncentives();
		IncentiveManager.Instance.FlushAndCreateNoonIncentive();
		AdManager.Instance.PreloadAds();

		AssetBundleManager.Instance.OnLoadError += OnAssetBundleLoadError;

		StatsManager.Instance.QuickEvent("Lobby_StartCompleted");

		ScrollLeftButton.OnClick += ScrollLeftButton_OnClick;
		ScrollRightButton.OnClick += ScrollRightButton_OnClick;

		UpdateScrollButtonVisibility();
	}

	public virtual void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			Application.Quit();
		}
	}

	/// <summary>
	/// Both buttons are hidden on every call, so the tween callbacks that call this after a scroll
	/// also leave them hidden.
	/// </summary>
	private void UpdateScrollButtonVisibility()
	{
		ScrollLeftButton.gameObject.SetActive(false);
		ScrollRightButton.gameObject.SetActive(false);
	}

	private void LoadCachedLobbyCards()
	{
	    var bundleConfig = UserManager.Instance.User.LastBundleConfig;
		// With no bundle config from an earlier session, or no local sprite collection, no cached
		// card is mapped.
		if(bundleConfig == null)
			return;

		if(LocalLobbyCardSprites == null)
		{
			return;
		}

		foreach(var machine in bundleConfig.Bundles)
		{
			// Names already mapped are skipped, so repeated calls do not reload textures.
			if(Util.RemoteLobbyCardMap.ContainsKey(machine.Name))
				continue;

			//Does this sprite exist in the local lobby sprite collection?  
			//If so do nothing.  We'll load that texture later.
			if(LocalLobbyCardSprites.GetSpriteIdByName(machine.Name, -1) != -1)
			{
				continue;
			}

			// A cached card is expected as "<machine name>.png" in the persistent data folder.
			var filePath = Path.Combine(Application.persistentDataPath, machine.Name + ".png");

			if(File.Exists(filePath))
			{
				//create a new local texture and assign it to the sprite object
				Texture2D localTexture = new Texture2D(2,2,TextureFormat.ARGB4444, false);
				// The 2x2 texture is only a starting buffer that LoadImage resizes. If decoding
				// fails, the name stays unmapped.
				if(	localTexture.LoadImage(File.ReadAllBytes(filePath)))
				{
					Util.RemoteLobbyCardMap[machine.Name] = localTexture;
				}
			}
		}
	}

	private void ScrollLeftButton_OnClick()
	{
		Sequence moveCardSequence = new Sequence();
		// The target is not clamped here, so Value can go below the area's range.
		moveCardSequence.Append(HOTween.To(BaseScrollArea, .5f, new TweenParms().Prop("Value", BaseScrollArea.Value - ScrollButtonInterval)));
		moveCardSequence.AppendCallback(() => {UpdateScrollButtonVisibility();});

		moveCardSequence.Play();
	}

	private void ScrollRightButton_OnClick()
	{
		Sequence moveCardSequence = new Sequence();
		moveCardSequence.Append(HOTween.To(BaseScrollArea, .5f, new TweenParms().Prop("Value", BaseScrollArea.Value + ScrollButtonInterval)));
		moveCardSequence.AppendCallback(() => {UpdateScrollButtonVisibility();});

		moveCardSequence.Play();
	}

	void OnDestroy()
	{
		AssetBundleManager.Instance.OnLoadError -= OnAssetBundleLoadError;
	}

	void OnApplicationQuit()
	{
		Debug.Log("Lobby Session End Quit");
		StatsManager.Instance.SessionEnd();
	}

	void OnApplicationPause(bool pauseStatus)
	{
		// Pausing ends the stats session. Resuming clears the notification id, collects incentives
		// earned while away and starts a new session.
		if (pauseStatus)
		{
			Debug.Log("Lobby Session End Pause");
			StatsManager.Instance.SessionEnd();
		}
		else
		{
			Debug.Log("Lobby Session Start Pause");
			Debug.Log("NOTIF ID: " + ELANManager.GetNotifID());
			ELANManager.ClearNotifID();
			CheckIncentives();
			StatsManager.Instance.SessionStart();
		}
	}

	public virtual void ShowPromoImage(CrossPromotion promo, Texture2D texture)
	{

	}

	public virtual void ShowUserMod(UserMod userMod)
	{

	}

	public virtual void OnAssetBundleLoadError()
	{
		// Subclasses that override this should keep clearing PromotedDownloadFailure.
		AssetBundleManager.Instance.PromotedDownloadFailure = false;
	}
	
	public void TransitionToSlot(BundleDescription bundle, DownloadableLobbyCard card)
	{
		TransitionToSlot(bundle.Name, bundle.LoadType, card);
	}

	public void TransitionToSlot(string name, string type, DownloadableLobbyCard card)
	{
		// "ComingSoon" placeholder cards do nothing when chosen.
		if (name == "ComingSoon")
		{
			return;
		}

		Debug.Log(name + " " + type);

		// Only the exact type "Remote" goes through a download. Every other type loads the scene
		// directly.
		if(type == "Remote")
		{
			StartCoroutine(LoadSlotAsync(name, card));
		}
		else
		{
			LoadSlot(name, type);
		}
	}

	private void LoadSlot(string name, string type)
	{
		StatsManager.Instance.LogEvent("selectMachine", new Dictionary<string, object>()
       	{
            {"machine", name}
        });
		bool isHighRoller = false;
		// A machine counts as high roller when any high-roller config Id equals its name.
		List<HighRollerConfig> highRollerConfigs = UserManager.Instance.User.LastBundleConfig.HighRollerConfigs;
		if (highRollerConfigs != null)
		{
			foreach (HighRollerConfig highRollerConfig in highRollerConfigs)
			{
				if (highRollerConfig.Id == name)
				{
					isHighRoller = true;
					break;
				}
			}
		}

		Debug.Log("TRANSITIONING TO " + name);
		
		// These fields must be set before LoadLevel, because the Slot scene reads them from
		// LoadTarget.
		LoadTarget.MachineName = name;
		LoadTarget.LoadType = type;
		LoadTarget.IsHighRoller = isHighRoller;
		Application.LoadLevel("Slot");
	}

	private IEnumerator LoadSlotAsync(string machineName, DownloadableLobbyCard card)
	{
		// Stops a second tap from starting a parallel download of the same card.
		if(card.IsRemoteDownloading())
		{
			Debug.Log("Lobby already downloading");
			yield break;
		}

		// The bundle description depends on the "Bundles" experiment value, so different
		// experiment groups can get different versions.
		var bundle = UserManager.Instance.User.LastBundleConfig.GetBundle(machineName, UserManager.Instance.GetExperiment("Bundles"));
		if(bundle == null)
		{
			Debug.Log("Couldnt find bundle description for slot " + machineName);
			yield break;
		}

		var loader = new AssetBundleLoader();
		loader.warmCache = true;
		card.ShowDownloadProgress(loader);

		var url = AssetBundleManager.GetBundleUrl(bundle);
		// Waits for the loader to finish. The resource name used is the machine name plus
		// "Machine".
		yield return StartCoroutine(loader.LoadBundle(url, bundle.Version, machineName + "Machine"));

		card.EndDownloadProgress();

		LoadSlot(machineName, bundle.LoadType);
	}

	private IEnumerator DoNetworkUpdates()
	{
		// Everything below waits until the lobby bundle and its dependencies have been attempted.
		yield return StartCoroutine(Util.TryDownloadBundleAndDependencies(AssetManager, LocalLobbyCardSprites));

		//Load User Mod
		var usermodwww = new WWW(PlatformConstants.REMOTE_GAME_BASE + "/Users/" + UserManager.Instance.User.UserID + "/UserMod.bytes");
		yield return usermodwww;

		// An empty error means the user has a mod file. Any other result is logged as missing and
		// the chain goes on.
		if(string.IsNullOrEmpty(usermodwww.error))
		{
			try
			{
				StatsManager.Instance.QuickEvent("UserMod_Found", true);

				Stream userModContents = new System.IO.MemoryStream(usermodwww.bytes);
				UserMod userMod = new UserMod(userModContents);
				
				// The lobby reloads only when the mod both executes and carries a message.
				if(userMod.TryExecuteMod(UserManager.Instance.User))
				{
					StatsManager.Instance.LogEvent("UserMod_Executed", new Dictionary<string, object>()
                    {
						{"Version", userMod.Version }
					}, true);

					if(!string.IsNullOrEmpty(userMod.Message))
					{
						ShowUserMod(userMod);

						if(ReloadLobby != null)
						{
							ReloadLobby();
						}
					}
				}

				// Experiment overrides are applied even when TryExecuteMod returns false.
				if(userMod.Experiments != null)
				{
					foreach(var exp in userMod.Experiments)
					{
						UserManager.Instance.SetExperimentOverride(exp.Name, exp.Value);
					}
				}
			}
			catch(Exception e)
			{
				Debug.LogError("Exception while retrieving usermod file from net:\n" + e.ToString());
			}
		}
		else
		{
			Debug.Log("No UserMod found!");
		}

		// Sent after the mod overrides, so the stats reflect the overridden experiment values.
		StatsManager.Instance.SendExperimentStats();
		StartCoroutine(AssetBundleManager.Instance.PreloadLoop());

		//No longer doing a full cross promo update on load - cross promo data is now part of the summary package
		//which the asset bundle manager should time in so it shouldn't need to always hit the promo page.
		if(!UserManager.Instance.CrossPromosLoaded)
		{
			// Only the first lobby load in a session fetches the config. After that,
			// CrossPromosLoaded skips the fetch.
			yield return StartCoroutine(LoadCrossPromoConfig());
		}

		// Not awaited. It keeps running for as long as this behaviour does.
		StartCoroutine(AdRedeemScan());

		CrossPromotion promo;
		if(TryGetCrossPromo(out promo))
		{
			StartCoroutine(LoadPromoImage(promo));
		}

		// The first lobby load fires "session_start". Later returns fire "return_to_lobby".
		if(AdManager.Instance.LoadedLobbyOnce)
		{
			AdManager.Instance.TriggerAdHook("return_to_lobby");
		}
		else
		{
			AdManager.Instance.TriggerAdHook("session_start");
			AdManager.Instance.LoadedLobbyOnce = true;
		}

		
		// A value of 0 means multi-promo is enabled.
		if(UserManager.Instance.GetExperiment("MultiPromoDisabled") == 0)
		{
			yield return StartCoroutine(MultiPromoConfig.Instance.LoadFromWeb());

			// At most the first 8 valid entries are preloaded, only above level 5 and only while
			// not yet marked Preloaded.
			const int maxImagePreloads = 8;
			if(MultiPromoConfig.Instance.Loaded && UserManager.Instance.User.Level.LevelNum > 5 && !MultiPromoConfig.Instance.Preloaded)
			{
				for (int i = 0; i < MultiPromoConfig.Instance.ValidMultiPromo.Entries.Count && i < maxImagePreloads; i++)
				{
					StartCoroutine(MultiPromoConfig.Instance.PreloadEntryImage(MultiPromoConfig.Instance.ValidMultiPromo.Entries[i].ImageURL));
				}
			}
		}

		//Load the next assetbundle we'll want to warm up.
		AssetBundleManager.Instance.DownloadNewData();
	}

	private IEnumerator LoadPromoImage(CrossPromotion promo)
	{
		string image = promo.ImageURL;
		
		Debug.Log("Attempting load of: " + image);
		
		//Load the image based on the url for the user.
		WWW imageDownload = new WWW(image);
		yield return imageDownload;
		
		// The promo is shown, its first view registered and its view logged only when the image
		// downloads without error.
		if(string.IsNullOrEmpty(imageDownload.error))
		{
			Texture2D formattedTexture = new Texture2D(2, 2, TextureFormat.ARGB32, false);
			imageDownload.LoadImageIntoTexture(formattedTexture);
			ShowPromoImage(promo, formattedTexture);
			UserManager.Instance.RegisterCrossPromoFirstView(promo);
			StatsManager.Instance.LogEvent("CrossPromoView", new Dictionary<string, object>()
			{
				{"promoID", promo.ID},
				{"source",promo.Placement  },
				{"version", "V_1.0"},
			});

		}
		else
		{
			Debug.Log("Error loading profile image: " + image);
		}

	}

	private IEnumerator LoadCrossPromoConfig()
    {
        yield return StartCoroutine(crossPromoConfig.LoadFromWeb());

        if (crossPromoConfig.Loaded)
        {
            OnCrossPromoConfigLoaded();
        }
    }

    private void OnCrossPromoConfigLoaded()
    {
        // Setting the flag together with the promotions lets later lobby loads skip
        // LoadCrossPromoConfig.
        UserManager.Instance.CrossPromosLoaded = true;
        UserManager.Instance.CrossPromos = crossPromoConfig.CrossPromotions;
    }

    protected void TriggerCrossPromo(CrossPromotion promo)
    {
        UserManager.Instance.RegisterCrossPromoClick(promo);

        // The link gets the promo ID, the "Game" label and the platform link scheme added before
        // it opens.
        string linkUrl = Util.SetAdjustParams(promo.LinkURL, promo.ID, "Game", PlatformConstants.LINK_SCHEME);

        Application.OpenURL(linkUrl);

        StatsManager.Instance.LogEvent("CrossPromoClick", new Dictionary<string, object>()
            {
            {"promoID", promo.ID},
            {"source",promo.Placement  },
            {"version", "V_1.0"},
        });

    }

	/// <summary>
	/// Checks run in order, and any failing gate returns false with a null promo. For example, a
	/// level 6 non-payer in lobby 1 with both experiments at 0 gets the "Lobby" placement promo if
	/// one exists.
	/// </summary>
	public static bool TryGetCrossPromo(out CrossPromotion promo)
	{
		promo = null;

		if(UserManager.Instance.User.Level.LevelNum <= 5)
		{
			return false;
		}

		if(UserManager.Instance.GetExperiment("CrossPromoDisabled") != 0)
		{
			return false;
		}

		if(UserManager.Instance.User.CurrentLobby != 1)
		{
			return false;
		}

		if(UserManager.Instance.User.Stats.PayerStatus
		   && UserManager.Instance.GetExperiment("CrossPromoExcludePayers") != 0)
		{
			return false;
		}

		promo = UserManager.Instance.GetCrossPromotion("Lobby");
		if(promo == null)
		{
			return false;
		}

		return true;
	}

	private IEnumerator AdRedeemScan()
	{
		//Check every 30 seconds for ad points
		while(true)
		{
			// The loop never exits. It stops only when the coroutine host stops.
			AdManager.Instance.RedeemPoints();
			yield return new WaitForSeconds(30.0f);
		}
	}

	public void CheckIncentives()
	{
		// Rewards are collected before the incentives are refreshed, so a refresh cannot hide
		// rewards that are already due.
		List<Incentive> rewards = IncentiveManager.Instance.CollectRewards();
		IncentiveManager.Instance.RefreshIncentives();
		
		//Check for reward of 'Credits'
		bool playCreditsSound = false;
		// The scan stops at the first "Credits" resource. For example, rewards of [Gems] then
		// [Credits, XP] set the flag on the second reward and skip the rest.
		foreach (Incentive reward in rewards)
		{
			if (reward.Reward != null && reward.Reward.Count > 0)
			{
				foreach (Resource rewardResource in reward.Reward)
				{
					if (rewardResource.Name == "Credits")
					{
						playCreditsSound = true;
						break;
					}
				}
				
				if (playCreditsSound)
				{
					break;
				}
			}
		}
		
		if (playCreditsSound)
		{

			SlotsAudioManager.Instance.Play(Resources.Load("Audio/CreditsRollUp") as AudioClip);
			SlotsAudioManager.Instance.Play(Resources.Load("Audio/PayoutSound") as AudioClip);
			
			
			StatsManager.Instance.QuickEvent("Incentives_ReceivedCredits");
		}

		// The user is saved on every call, including when no rewards were collected.
		UserManager.Instance.Save();
	}
}
