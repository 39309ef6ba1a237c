/*
 * Collects gameplay, session, economy and purchase statistics for one user and forwards them as
 * named events through FlurryAndroid, AmplitudeWeb, Adjust and FB, with most values sent as
 * strings or bucket labels. SessionStart decides from stored timestamps whether a new session has
 * begun. If so, it flushes the previous session's totals via SendSessionEndData, snapshots
 * start-of-session values and logs player and purchase profile events. LogEvent is the common exit
 * point, and every event it sends to AmplitudeWeb goes with user properties built by
 * AppendSegmentationStats from experiments, user state and the cached session and social
 * dictionaries. The FTUE counters, the heartbeat dictionary and the Init flags live on the lazily
 * created singleton, so they hold for the life of that instance.
 */
using UnityEngine;
using System;
using Parse;
using Engine;
using System.Collections.Generic;

public class StatsManager {
	/// <summary>
	/// Created on first read of Instance and never replaced, so every counter and cache below is
	/// shared by all callers.
	/// </summary>
	private static StatsManager instance;

	/// <summary>
	/// Init does its work only while both flags are false; SessionStart clears both to force a
	/// fresh analytics session after a timeout.
	/// </summary>
	private bool Initialized = false;
	private bool InitializedByLoad = false;

	/// <summary>
	/// Seconds of absence after LastPossibleSessionEnd before SessionStart treats a launch as a new
	/// session; the constructor also passes it to FlurryAndroid in milliseconds (30 becomes 30000).
	/// </summary>
	public static long SESSION_TIMEOUT = 30;

	public bool TrackFTUE = false;
	/// <summary>
	/// Milestone names already emitted, so each FTUE milestone fires at most once per instance even
	/// if its counter is reached again.
	/// </summary>
	public List<string> TrackedFTUEMilestones = new List<string>();
	private int FTUESpinCount = 0;
	private int FTUEBigWinCount = 0;
	private int FTUEFreeSpinCount = 0;
	private int FTUEBonusCount = 0;
	/// <summary>
	/// Starts at 1 rather than 0 so the first FTUECredits call compares against bucket 0 and a
	/// first balance of 1200 emits both the 500 and 1000 milestones.
	/// </summary>
	private double FTUEHighestCredits = 1;

	public const string HEARTBEAT_INFLOW = "Inflow";
	public const string HEARTBEAT_OUTFLOW = "Outflow";
	public const string HEARTBEAT_SPINS = "Spins";
	public const string HEARTBEAT_BONUS = "Bonus";
	public const string HEARTBEAT_FREESPINS = "Freespins";
	public const string HEARTBEAT_BIGWIN = "BigWin";
	public const string HEARTBEAT_MEGAWIN = "MegaWin";
	public const string HEARTBEAT_EPICWIN = "EpicWin";
	public const string HEARTBEAT_FIVEOFAKIND = "5OfAKind";
	/// <summary>
	/// Running totals keyed by stat name, or by stat and source, filled by AppendHeartbeatStatsData
	/// and drained by the heartbeat reader through the Get and Clear methods below.
	/// </summary>
	private Dictionary<string, double> gameplayHeartbeatStats = new Dictionary<string, double>();

	private StatsManager() {
		// Runs once, when Instance first builds the singleton, so the session continuation time is
		// set before any Init or event call.
		FlurryAndroid.setContinueSessionMillis(StatsManager.SESSION_TIMEOUT * 1000);
	}

	/// <summary>
	/// Starts FlurryAndroid and AmplitudeWeb sessions only for the services whose config
	/// PlatformConstants returns; a missing config skips that service but still marks the manager
	/// initialized, so a later call will not retry it.
	/// </summary>
	public void Init(bool byLoad = false){
		if(!Initialized && !InitializedByLoad){
			FlurryConfig flurryConfig = PlatformConstants.GetConfig<FlurryConfig>();
			if(flurryConfig != null){
				string key = flurryConfig.Key;
				FlurryAndroid.onStartSession( key, false, false);
			}
			AmplitudeConfig ampConfig = PlatformConstants.GetConfig<AmplitudeConfig>();
			if(ampConfig != null){
				string key = ampConfig.Key;
				bool logging = false;
				AmplitudeWeb.Instance.init(key);
				AmplitudeWeb.Instance.startSession();
				AmplitudeWeb.Instance.logging = logging;
			}
			Initialized = true;
			InitializedByLoad = byLoad;
		}
	}

	/// <summary>
	/// Lazy singleton: the first access builds the instance, which also runs the constructor's
	/// FlurryAndroid timeout setup.
	/// </summary>
	public static StatsManager Instance {
		get { 
			if(instance == null){
				instance = new StatsManager();
			}
			return instance;
		}
	}

	public void SetUserId(string userId) {
		if(PlatformConstants.GetConfig<AmplitudeConfig>() != null) {			
			AmplitudeWeb.Instance.setUserId(userId);
		}
	}

	public void SetAge(int age) {
	}

	public void SetGender(int gender) {
	}

	/// <summary>
	/// Sends an event with an empty parameter dictionary; LogEvent still adds the "sum" key (0) to
	/// it before the AmplitudeWeb call.
	/// </summary>
	public void QuickEvent(string eventName, bool primary = false){
		LogEvent (eventName, new Dictionary<string, object> (), false, 0, primary);
	}

	/// <summary>
	/// Only reports while TrackFTUE is true, which NewInstall sets, so the FTUE milestones below
	/// come only from a session in which the install was recorded.
	/// </summary>
	public void FTUEMilestone(string eventName) {
		if(TrackFTUE && ! TrackedFTUEMilestones.Contains(eventName)) {
			Milestone(eventName);
			TrackedFTUEMilestones.Add (eventName);
		}
	}

	public void FTUESpin() {
		if(TrackFTUE) {
			FTUESpinCount++;
			// Fires on every 15th spin up to 300, giving at most 20 milestones: ftue_spins_15,
			// ftue_spins_30 … ftue_spins_300; the > 0 test always holds after the increment.
			if(FTUESpinCount % 15 == 0 && FTUESpinCount > 0 && FTUESpinCount <= 300)  {
				FTUEMilestone ("ftue_spins_" + FTUESpinCount);
			}
		}
	}

	public void FTUEBigWin() {
		if(TrackFTUE) {
			FTUEBigWinCount++;
			if(FTUEBigWinCount <= 10) {
				FTUEMilestone ("ftue_bigwin_" + FTUEBigWinCount);
			}
		}
	}

	public void FTUEFreeSpin() {
		if(TrackFTUE) {
			FTUEFreeSpinCount++;
			if(FTUEFreeSpinCount <= 10) {
				FTUEMilestone ("ftue_freespin_" + FTUEFreeSpinCount);
			}
		}
	}

	public void FTUEBonus() {
		if(TrackFTUE) {
			FTUEBonusCount++;
			if(FTUEBonusCount <= 10) {
				FTUEMilestone ("ftue_bonus_" + FTUEBonusCount);
			}
		}
	}

	/// <summary>
	/// True only on the exact spin count 6 with no bonus (or free spins) recorded yet and the
	/// "FTUEBonus" experiment set to 1; any type other than HEARTBEAT_BONUS is checked against the
	/// free-spin counter.
	/// </summary>
	public bool ShouldTriggerFTUEBonus(string type = HEARTBEAT_BONUS) {
		if(TrackFTUE && UserManager.Instance.GetExperiment("FTUEBonus") == 1) {
			if(type == HEARTBEAT_BONUS) {
				if(FTUEBonusCount == 0 && FTUESpinCount == 6) { return true; }
			} else { // freespins
				if(FTUEFreeSpinCount == 0 && FTUESpinCount == 6) { return true; }
			}
		}
		return false;
	}


	public void FTUECredits() {
		if(TrackFTUE) {
			double userCredits = UserManager.Instance.User.Credits;
			// Only a new high balance counts, and updates stop once the recorded high exceeds
			// 10000, though the jump that crosses it is still reported in full.
			if(userCredits > FTUEHighestCredits && FTUEHighestCredits <= 10000) {
				// Balances are split into 500-credit buckets and one milestone is sent for each
				// bucket passed: going from 9000 to 12000 moves from bucket 18 to 24 and emits
				// ftue_credits_9500 through ftue_credits_12000.
				int currentBucket = Convert.ToInt32 (Math.Floor (userCredits / 500));
				int oldBucket = Convert.ToInt32 (Math.Floor (FTUEHighestCredits / 500));
				if(currentBucket > oldBucket) {
					for(int b = oldBucket + 1; b <= currentBucket; b++) {
						FTUEMilestone ("ftue_credits_" + (b*500));
					}
				}
				FTUEHighestCredits = userCredits;
			}
		}
	}

	public void Milestone(string eventName) {
	}

	/// <summary>
	/// Builds the string-only map that FlurryAndroid.logEvent takes; entries with a null value are
	/// dropped and logged as errors instead of being converted.
	/// </summary>
	public Dictionary<string, string> ConvertParamsToString (Dictionary<string, object> parameters){
		Dictionary<string, string> stringParameters = new Dictionary<string, string> ();
		foreach(string key in parameters.Keys){
			if(key != null && parameters[key] != null){
				stringParameters[key] = parameters[key].ToString ();
			} else {
				Debug.LogError (String.Format ("Stats Null Param: key - {0}", key));
			}
		}
		return stringParameters;
	}

	/// <summary>
	/// The caller's parameters dictionary is modified here: a "sum" entry is added, so it must not
	/// already contain that key, because Dictionary.Add throws on a duplicate. NoFlurry skips only
	/// FlurryAndroid; AmplitudeWeb always receives the event.
	/// </summary>
	public void LogEvent (string eventName, Dictionary<string, object> parameters, bool isTimed = false, long CLV = 0, bool primary = false, double sum = 0, StatTarget target = StatTarget.All){
		if(target != StatTarget.NoFlurry){
			FlurryAndroid.logEvent(eventName, ConvertParamsToString (parameters), isTimed);
		}
		parameters.Add ("sum", sum);

		// User properties are rebuilt from current state on every event, so AmplitudeWeb sees
		// credits, level and experiment values as of this call.
		Dictionary<string, object> attributes = new Dictionary<string, object> ();
		AppendSegmentationStats (attributes);

		AmplitudeWeb.Instance.setUserProperties (attributes);

		AmplitudeWeb.Instance.logEvent (eventName, parameters);
	}

	public void EndTimedEvent(string eventName){

		FlurryAndroid.endTimedEvent(eventName);
	}

	/// <summary>
	/// Must run after UserManager has a loaded User; if Stats has no InstallDate yet, NewInstall
	/// records it first, because several values below read InstallDate.Value, which throws when it
	/// is empty.
	/// </summary>
	public void SessionStart(){
		User user = UserManager.Instance.User;

		bool newSession = false;

		// A first launch always counts as a new session, even without a stored session end.
		if(!user.Stats.InstallDate.HasValue){
			NewInstall ();
			newSession = true;
		}

		if(user.Stats.LastPossibleSessionEnd.HasValue){
			Debug.Log ("Since session end: " + (DateTime.UtcNow - user.Stats.LastPossibleSessionEnd.Value).TotalSeconds);
		}

		// More than SESSION_TIMEOUT seconds since the last SessionEnd starts a new session and
		// restarts the analytics sessions through Init; with no stored end time, only the install
		// case above can start one.
		if(user.Stats.LastPossibleSessionEnd.HasValue && (DateTime.UtcNow - user.Stats.LastPossibleSessionEnd.Value).TotalSeconds > SESSION_TIMEOUT){
			newSession = true;
			Initialized = false;
			InitializedByLoad = false;
			Init(false);
		}

		// Totals from the previous session are sent only if SessionEnd did not already flush them,
		// then the flag is cleared so the new session's totals will be sent later.
		if(newSession){
			if(!user.Stats.SessionDataFlushed){
				SendSessionEndData ();
			}
			user.Stats.SessionDataFlushed = false;
			user.Stats.HasSpunOnceThisSession = false;
			SetSessionStartStats ();

			// The "Sessions" resource is incremented once per detected session, not once per call.
			UserManager.Instance.User.GetResource("Sessions").Count++;

			Dictionary<string, object> parameters = new Dictionary<string, object>{
				{ "level", user.Level.LevelNum.ToString() },
				{ "UserID", user.UserID },
				{ "levelBucket", getLevelBucket ( user.Level.LevelNum ) },
				{ "installWeek", GetWeekOf ( Util.ToPST(user.Stats.InstallDate).Value.Date ).ToString( "d" ) },
				{ "payerStatus", user.Stats.PayerStatus.ToString () },
				{ "playerTenure", Math.Floor((DateTime.UtcNow - user.Stats.InstallDate.Value).TotalDays).ToString() },
				{ "totalCredits", user.Credits.ToString () },
				{ "totalCreditsBucket", getCreditsBucket(user.Credits) },
				{ "pendingIncentives", user.PendingIncentives.Count.ToString () },
				{ "currentSpins", user.GetResource(Engine.Machine.LobbyWheelMachine.SpinAmountKey).Count}
			};

			// The VIP fields are added only when the VIP dialog may be shown, and they rely on
			// VIPConfig being present in that case.
			if(VIPPurchaseDialog.CanShow()) {
				VIPConfig vipConfig = PlatformConstants.GetConfig<VIPConfig>();
				parameters["vipTier"] = VIPUserEx.CalculateVIPTier(user, vipConfig.Tiers);
				parameters["vipPoints"] = VIPUserEx.GetVIPPoints(user);
			}

			LogEvent("startSessionPlayerInfo", parameters, false, 0, true);

			if(user.Stats.PayerStatus) {
				LogEvent("startSessionPurchaseHistory", new Dictionary<string, object> {
					{ "totalPurchased", user.Stats.SumPurchases.ToString() },
					{ "firstPurchasePrice", user.Stats.FirstPurchasePrice.ToString() },
					{ "totalTransactions", user.Stats.TotalTransactions.ToString() }
				}, false, 0, true);
			}

			Debug.Log ("USER LAST DAY: " + user.Stats.LastPlayed);
			if(user.Stats.LastPlayed.HasValue){
				TimeSpan reactivation = DateTime.UtcNow - user.Stats.LastPlayed.Value;
				if(reactivation.TotalDays > 7){
					LogEvent ("reactivate", new Dictionary<string, object> {
						{ "lastPlayed", reactivation.TotalDays.ToString() },
						{ "reactivateBucket", (reactivation.TotalDays > 30 ? "30d" : "7d") },
						{ "reactivationWeek", GetWeekOf (Util.ToPST(DateTime.UtcNow)).ToString("d") },
						{ "reactivationDay", Util.ToPST(DateTime.UtcNow).ToString("d") }
					}, false, 0, false);
				}

				//Calculate day delta between last login in PST days without time (try to use minimal time within each day to get only basic day deltas)
				var totalDayDelta = Math.Floor((Util.ConvertToLocal(DateTime.UtcNow) - DateTime.MinValue).TotalDays) - Math.Floor((Util.ConvertToLocal(user.Stats.LastPlayed.Value) - DateTime.MinValue).TotalDays);
				// The day count is local midnight to local midnight, so 23:50 yesterday to 00:10
				// today gives a delta of 1, while 00:10 to 23:50 on the same day gives 0.
				Debug.Log ("TOTAL DAY DELTA: " + totalDayDelta);

				//If day delta is a new calendar day, reset free piggybank
				if(totalDayDelta >= 1){
					// Any new calendar day clears the daily bonus collected flag.
					user.GetResource ("Daily_Bonus_Collected").Count = 0;
				}

				//Reset daily login rewards if missed more than 1 day
				if(totalDayDelta >= 2){
					// A gap of two or more days resets the streak; the first-session-of-day block
					// below then increments it, so it restarts at 1.
					user.GetResource ("Concurrent_Days_Played").Count = 0;
				}

				// Cleared on every new session, not just on a new day.
				user.GetResource("TangoGiftReceived").Count = 0;
				//Don't let users get tango free chips more than once a day
			}
			if(!user.Stats.LastPlayedDay.HasValue || (Util.ToPST(DateTime.UtcNow).Date != Util.ToPST(user.Stats.LastPlayedDay.Value).Date)){
				LogEvent("firstSessionPlayerInfo", new Dictionary<string, object> {
					{ "level", user.Level.LevelNum.ToString() },
					{ "UserID", user.UserID },
					{ "levelBucket", getLevelBucket ( user.Level.LevelNum ) },
					{ "installWeek", GetWeekOf ( Util.ToPST(user.Stats.InstallDate).Value.Date ).ToString( "d" ) },
					{ "payerStatus", user.Stats.PayerStatus.ToString () },
					{ "playerTenure", Math.Floor((DateTime.UtcNow - user.Stats.InstallDate.Value).TotalDays).ToString() },
					{ "totalCredits", user.Credits.ToString () },
					{ "totalCreditsBucket", getCreditsBucket(user.Credits) },
					{ "pendingIncentives", user.PendingIncentives.Count.ToString () }
				}, false, 0, true);

				Milestone ("retained_d"+ Math.Floor ((DateTime.UtcNow - user.Stats.InstallDate.Value).TotalDays).ToString ()); //Milestone (eventCode: retained_d[floor(daysSinceInstall)])

				if(user.Stats.PayerStatus) {
					LogEvent("firstSessionPurchaseHistory", new Dictionary<string, object> {
						{ "totalPurchased", user.Stats.SumPurchases.ToString() },
						{ "firstPurchasePrice", user.Stats.FirstPurchasePrice.ToString() },
						{ "totalTransactions", user.Stats.TotalTransactions.ToString() }
					}, false, 0, true);
				}

				user.Stats.LastPlayedDay = DateTime.UtcNow;
				user.GetResource ("Concurrent_Days_Played").Count++;
				if(user.GetResource("ManagedGraceDays").Count > 0){
					user.GetResource("ManagedGraceDays").Count--;
				}
			}

			user.GetResource ("RatingSessionDays").Count++;
			user.Stats.LastPlayed = DateTime.UtcNow;

			//Give managed users spins!
			if(GameConfig.Instance.ManagedGameConfig.ManagedUpperBandDailyBumpTime > 0){
				// The first time this runs, it only stores the date. Later sessions add the
				// configured bump to "SpinsSinceUpperBand" once more than
				// ManagedUpperBandDailyBumpTime minutes have passed since that date, then restart
				// the wait from now.
				string key = "LastManagedUpperBandDailyBump";
				DateTime? lastBump = user.GetDate(key);
				if(!lastBump.HasValue){
					user.SetDate(key, DateTime.UtcNow);
				} else {
					DateTime? updateTime = (lastBump.HasValue) ? (lastBump + TimeSpan.FromMinutes(GameConfig.Instance.ManagedGameConfig.ManagedUpperBandDailyBumpTime)) : (null as DateTime?);
					if(updateTime.HasValue && ((DateTime)updateTime) < DateTime.UtcNow){
						user.GetResource("SpinsSinceUpperBand").Count += GameConfig.Instance.ManagedGameConfig.ManagedUpperBandDailyBump;
						user.SetDate(key, DateTime.UtcNow);
					}
				}
			}
		} else {
			// When the session continues, the only work is a one-time Adjust "Update" event if
			// UserManager flagged an update during this session.
			if(UserManager.Instance.UpdatedThisSession){
				UserManager.Instance.UpdatedThisSession = false;
				this.Updated();
			}
		}
	}

	/// <summary>
	/// Counts every FB friend entry and, separately, those marked Installed; users who are not
	/// logged in send only fbConnected = "false".
	/// </summary>
	public void SendSocialData(){
		if(FB.IsLoggedIn){
			int count = 0;
			int fbFriends = 0;
			foreach(string id in UserManager.Instance.User.FBFriends.Keys){
				if(UserManager.Instance.User.FBFriends[id].Installed){
					fbFriends++;
				}
				count++;
			}
			LogEvent ("startSessionSocialData", new Dictionary<string, object> {
				{ "fbConnected", "true" },
				{ "fbFriends", count.ToString () },
				{ "fbConnectedFriends", fbFriends.ToString () }
			}, false, 0, true);
		} else {
			LogEvent ("startSessionSocialData", new Dictionary<string, object> {
				{ "fbConnected", "false" }
			}, false, 0, true);
		}
	}

	/// <summary>
	/// Fills the given dictionary in place and returns it. Later writes overwrite earlier ones, so
	/// session-start and then social values win over the user fields for shared keys such as
	/// "UserID". Nothing is added when the user load failed.
	/// </summary>
	public Dictionary<string, object> AppendSegmentationStats(Dictionary<string, object> original){
		if(!UserManager.Instance.LoadFailed){
			List<string> experimentNames = UserManager.Instance.GetAllExperimentNames ();
			foreach(string name in experimentNames){
				original["Experiment_"+name] = UserManager.Instance.GetExperiment(name).ToString ();
			}

			User user = UserManager.Instance.User;
			if(user != null){
				original["totalCredits"] = user.Credits.ToString ();
				original["totalCreditsBucket"] = getCreditsBucket (user.Credits);
				original["level"] = user.Level.LevelNum.ToString ();
				original["levelBucket"] = getLevelBucket (user.Level.LevelNum);
				original["payerStatus"] = user.Stats.PayerStatus.ToString ();
				original["managedResultMode"] = user.ResultMode.ToString ();
				original["GameConfigVersion"] = GameConfig.Instance.ManagedGameConfig.ConfigVersion.ToString ();
				original["BundleConfigVersion"] = user.LastBundleConfig.ConfigVersion.ToString ();
			}

			original["gameCode"] = PlatformConstants.APP_PREFIX;

			// Stays null until the first new session calls SetSessionStartStats, so events logged
			// before that carry no session-start fields.
			if(sessionStartStats != null){
				foreach(string key in sessionStartStats.Keys) {
					original[key] = sessionStartStats[key];
				}
			}

			if(socialStats != null){
				foreach(string key in socialStats.Keys) {
					original[key] = socialStats[key];
				}
			}
		}

		return original;
	}

	/// <summary>
	/// Snapshot taken when a new session starts and reused by AppendSegmentationStats for every
	/// event in that session; values do not follow later changes in credits or level.
	/// </summary>
	private Dictionary<string, object> sessionStartStats = null;
	public void SetSessionStartStats(){
		Engine.User user = UserManager.Instance.User;

		sessionStartStats = new Dictionary<string, object>();
		sessionStartStats["sessionStartTotalCredits"] = user.Credits.ToString ();
		sessionStartStats["sessionStartTotalCreditsBucket"] = getCreditsBucket (user.Credits);
		sessionStartStats["sessionStartLevel"] = user.Level.LevelNum.ToString ();
		sessionStartStats["UserID"] = user.UserID;
		sessionStartStats["sessionStartLevelBucket"] = getLevelBucket (user.Level.LevelNum);
		sessionStartStats["installWeek"] = GetWeekOf (Util.ToPST(user.Stats.InstallDate).Value.Date).ToString( "d" );
		sessionStartStats["installDate"] = Util.ToPST(user.Stats.InstallDate).Value.ToString("MM/dd/yyyy");
		sessionStartStats["sessionStartPayerStatus"] = user.Stats.PayerStatus.ToString ();
		sessionStartStats["playerTenure"] = Math.Floor((DateTime.UtcNow - user.Stats.InstallDate.Value).TotalDays).ToString();
		sessionStartStats["platform"] = "Android";
	}

	private Dictionary<string, object> socialStats = null;
	/// <summary>
	/// Stores the caller's dictionary itself, so changes the caller makes later show up in later
	/// events.
	/// </summary>
	public void SetSocialStats(Dictionary<string, object> data){
		socialStats = data;
	}

	/// <summary>
	/// Requires InstallDate to be set; it returns the same profile fields as the session-start
	/// event, without UserID or pending incentives.
	/// </summary>
	public Dictionary<string, object> BuildPlayerStateStats ( ) {
		User user = UserManager.Instance.User;
		return new Dictionary<string, object> {
			{ "level", user.Level.LevelNum.ToString() },
			{ "levelBucket", getLevelBucket ( user.Level.LevelNum ) },
			{ "installWeek", GetWeekOf ( Util.ToPST(user.Stats.InstallDate).Value.Date ).ToString( "d" ) },
			{ "payerStatus", user.Stats.PayerStatus.ToString () },
			{ "playerTenure", Math.Floor((DateTime.UtcNow - user.Stats.InstallDate.Value).TotalDays).ToString() },
			{ "totalCredits", user.Credits.ToString () },
			{ "totalCreditsBucket", getCreditsBucket(user.Credits) }
		};
	}

	/// <summary>
	/// Never reset here, so experiment events are sent once for the life of the singleton.
	/// </summary>
	bool sentThisSession = false;

	public void SendExperimentStats(){
		if(!sentThisSession) {
			sentThisSession = true;
			List<string> experimentNames = UserManager.Instance.GetAllExperimentNames ();
			foreach(string name in experimentNames){
				string eventName = "Experiment_" + name + "_" +  UserManager.Instance.GetExperiment (name).ToString ();
				Dictionary<string, object> parameters = new Dictionary<string, object> ();
				// Sends the hash of the user ID instead of the ID itself, one event per
				// experiment, named "Experiment_<name>_<value>".
				parameters.Add ("ExperimentHash", UserManager.Instance.User.UserID.GetHashCode().ToString ());
				LogEvent (eventName, parameters, false, 0, true);
			}
		}
	}

	//Purchase Logging
	private static Dictionary<string, int> rp;

	/// <summary>
	/// The first purchase fixes payer status, price, level and tenure in days; every purchase
	/// increments the transaction count and adds the amount to the total.
	/// </summary>
	public void TrackPurchase (double amount, double price, string trackingSource){
		User user = UserManager.Instance.User;
		if(!user.Stats.PayerStatus){
			user.Stats.PayerStatus = true;
			user.Stats.FirstPurchasePrice = price;
			user.Stats.FirstPurchaseLevel = user.Level.LevelNum;
			user.Stats.FirstPurchaseTenure = (int) Math.Floor ((DateTime.UtcNow - user.Stats.InstallDate.Value).TotalDays);
		}
		user.Stats.TotalTransactions++;
		user.Stats.SumPurchases += amount;

		// The longer event form includes first-transaction level and tenure; the "sum" sent is
		// price / 100.0, so a price of 499 gives 4.99.
		if(user.Stats.FirstPurchaseLevel != null && user.Stats.FirstPurchaseTenure != null){
			LogEvent ("purchase", new Dictionary<string, object> {
				{ "level", user.Level.LevelNum.ToString () },
				{ "transactionNumber", user.Stats.TotalTransactions.ToString () },
				{ "timeSinceLastTransaction", (user.Stats.LastPurchase == null) ? "null" : (DateTime.UtcNow - user.Stats.LastPurchase.Value).TotalDays.ToString () },
				{ "purchaseAmount", amount.ToString () },
				{ "purchasePrice", price.ToString () },
				{ "firstTxnLevel", user.Stats.FirstPurchaseLevel.ToString () },
				{ "firstTxnTenure", user.Stats.FirstPurchaseTenure.ToString () },
				{ "creditsBeforePurchase", getCreditsBucket (user.Credits - amount) },
				{ "userID", user.UserID },
				{ "source", trackingSource }
			}, false, 0, false, price / 100.0);
		} else {
			LogEvent ("purchase", new Dictionary<string, object> {
				{ "level", user.Level.LevelNum.ToString () },
				{ "transactionNumber", user.Stats.TotalTransactions.ToString () },
				{ "timeSinceLastTransaction", (user.Stats.LastPurchase == null) ? "null" : (DateTime.UtcNow - user.Stats.LastPurchase.Value).TotalDays.ToString () },
				{ "purchaseAmount", amount.ToString () },
				{ "purchasePrice", price.ToString () },
				{ "creditsBeforePurchase", getCreditsBucket (user.Credits - amount) },
				{ "userID", user.UserID },
				{ "source", trackingSource }
			}, false, 0, false, price / 100.0);
		}
		// Updated only after logging, so timeSinceLastTransaction measures the gap back to the
		// previous purchase, or "null" on the first.
		user.Stats.LastPurchase = DateTime.UtcNow;

		// A negative grace balance is raised to zero before the configured days are added, so a
		// purchase always leaves at least ManagedGraceDays.
		if(UserManager.Instance.User.GetResource("ManagedGraceDays").Count <= 0){
			UserManager.Instance.User.GetResource("ManagedGraceDays").Count = 0;
		}
		UserManager.Instance.User.GetResource("ManagedGraceDays").Count += GameConfig.Instance.ManagedGameConfig.ManagedGraceDays;
	}

	/// <summary>
	/// Names the event from the verification result. Only a Real result sets CLV, as the price
	/// truncated to whole units (499.9 becomes 499), and CLV &gt; 0 is what triggers the revenue
	/// calls at the end.
	/// </summary>
	public void TrackPurchaseVerification(string id, double amount, double price, PurchaseVerificationResult result, string trackingSource){
		User user = UserManager.Instance.User;

		string eventName;
		long CLV = 0;
		switch(result){
			case PurchaseVerificationResult.Real:
				eventName = "purchase_verified";
				CLV = (long)price;
				break;
			case PurchaseVerificationResult.Fake:
				eventName = "purchase_invalid";
				break;
			default:
				eventName = "purchase_unsure";
				break;
		}

		Dictionary<string, object> parameters = null;

		if(user.Stats.FirstPurchaseLevel != null && user.Stats.FirstPurchaseTenure != null){
			parameters = new Dictionary<string, object> {
				{ "level", user.Level.LevelNum.ToString () },
				{ "transactionNumber", user.Stats.TotalTransactions.ToString () },
				{ "purchaseAmount", amount.ToString () },
				{ "purchasePrice", price.ToString () },
				{ "firstTxnLevel", user.Stats.FirstPurchaseLevel.ToString () },
				{ "firstTxnTenure", user.Stats.FirstPurchaseTenure.ToString () },
				{ "creditsBeforePurchase", getCreditsBucket (user.Credits - amount) },
				{ "userID", user.UserID },
				{ "source", trackingSource}
			};
		} else {
			parameters = new Dictionary<string, object> {
				{ "level", user.Level.LevelNum.ToString () },
				{ "transactionNumber", user.Stats.TotalTransactions.ToString () },
				{ "purchaseAmount", amount.ToString () },
				{ "purchasePrice", price.ToString () },
				{ "creditsBeforePurchase", getCreditsBucket (user.Credits - amount) },
				{ "userID", user.UserID },
				{ "source", trackingSource }
			};
		}

		if(VIPPurchaseDialog.CanShow()) {
			parameters.Add("vipTier", VIPUserEx.CalculateVIPTier(user));
		}

		LogEvent (eventName, parameters, false, CLV, true, price / 100.0);

		// Adjust gets CLV unscaled, while AmplitudeWeb and FB get CLV / 100.0 (499 becomes 4.99);
		// a zero price on a verified purchase sends no revenue.
		if(CLV > 0){
			Adjust.trackRevenue((long)(CLV), null, null);
			AmplitudeWeb.Instance.logRevenue(id, 1, CLV / 100.0);
			
			FB.AppEvents.LogPurchase((float)(CLV / 100.0), "USD", null);
		}
	}

	/// <summary>
	/// Levels 3 and below, including zero or negative, fall in "1-3", levels 4–9 in "4-9", and from
	/// 10 upward integer division gives decade ranges: 27 becomes 2 * 10, so "20-29".
	/// </summary>
	public string getLevelBucket(int level) {
		if(level <= 3) { return "1-3"; }
		if(level <= 9) { return "4-9"; }

		// Integer division drops the units digit: 10 and 19 both give 1, and 100 gives 10, so
		// "100-109".
		int tenTriangle = level / 10;
		int low = tenTriangle * 10;
		int high = low + 9;

		return (low + "-" + high);
	}

	/// <summary>
	/// Upper bounds are inclusive and the tests run in order, so 250 is "0-250", 250.5 is
	/// "251-1000", and negative balances fall in "0-250".
	/// </summary>
	public string getCreditsBucket(double credits) {
		if(credits <= 250) {
			return "0-250";
		}
		if(credits <= 1000) {
			return "251-1000";
		}
		if(credits <= 5000) {
			return "1001-5000";
		}
		if(credits <= 10000) {
			return "5001-10000";
		}
		if(credits <= 50000) {
			return "10001-50000";
		}
		if(credits <= 300000) {
			return "50001-300000";
		}
		if(credits <= 1000000) {
			return "300001-1000000";
		}
		if(credits <= 5000000) {
			return "1000001-5000000";
		}

		return "5000000+";
	}

	//Finer grain buckets for bets
	public string getCreditsBucketForBets(double credits) {
		// Same inclusive bounds as getCreditsBucket, with extra splits at 25000 and 100000, so
		// 30000 is "25001-50000" here but "10001-50000" there.
		if(credits <= 250) {
			return "0-250";
		}
		if(credits <= 1000) {
			return "251-1000";
		}
		if(credits <= 5000) {
			return "1001-5000";
		}
		if(credits <= 10000) {
			return "5001-10000";
		}
		if(credits <= 25000) {
			return "10001-25000";
		}
		if(credits <= 50000) {
			return "25001-50000";
		}
		if(credits <= 100000) {
			return "50001-100000";
		}
		if(credits <= 300000) {
			return "100001-300000";
		}
		if(credits <= 1000000) {
			return "300001-1000000";
		}
		if(credits <= 5000000) {
			return "1000001-5000000";
		}

		return "5000000+";
	}

	/// <summary>
	/// Reports an Adjust "Update" event; SessionStart calls it when UserManager flagged an update
	/// in a continuing session.
	/// </summary>
	public void Updated(){
		Adjust.trackEvent("Update", null);
	}

	/// <summary>
	/// Records the install time as now, then logs install and an opening timed levelUp event. It
	/// switches on FTUE tracking, so only the session in which the install happens records FTUE
	/// milestones.
	/// </summary>
	private void NewInstall () {		
		User user = UserManager.Instance.User;
		if(user.Stats == null) {
			user.Stats = new Stats();
		}
		user.Stats.InstallDate = DateTime.UtcNow;

		LogEvent ("install", new Dictionary<string, object> {
			{ "installWeek", GetWeekOf ( Util.ToPST(user.Stats.InstallDate).Value.Date ).ToString( "d" ) },
			{ "installDay", Util.ToPST(user.Stats.InstallDate).Value.Date.ToString( "d" ) }
		}, false, 0, true);

		TrackFTUE = true;
		Instance.LogEvent ("levelUp", new Dictionary<string, object> {
			{ "level", user.Level.LevelNum.ToString () },
		}, true, 0, true);

		Adjust.trackEvent("Install", null);
	}

	/// <summary>
	/// Steps back a day at a time to the Monday on or before the date, keeping its time of day: a
	/// Sunday goes back 6 days, a Monday returns unchanged.
	/// </summary>
	private DateTime GetWeekOf(DateTime date){
		while(date.DayOfWeek != DayOfWeek.Monday) {
			date -= TimeSpan.FromDays (1);
		}
		return date;
	}

	/// <summary>
	/// The timestamp saved here is what the next SessionStart compares with SESSION_TIMEOUT to
	/// decide whether a new session has begun.
	/// </summary>
	public void SessionEnd () {
		User user = UserManager.Instance.User;
		user.Stats.LastPossibleSessionEnd = DateTime.UtcNow;
		Debug.Log ("Session ended at: " + user.Stats.LastPossibleSessionEnd);
		UserManager.Instance.Save(true);

		AmplitudeWeb.Instance.endSession();
	}
	
	/// <summary>
	/// Sends the totals gathered since the last flush, then resets them, marks the session flushed
	/// and saves, so SessionStart will not send the same totals again.
	/// </summary>
	public void SendSessionEndData(){
		User user = UserManager.Instance.User;
		#region Spins
		// The average is computed only when bets exist, which avoids dividing by zero; the event's
		// "sum" is the bet count.
		if(user.Stats.BetCount > 0){
			LogEvent("spins", new Dictionary<string, object>{
				{"avgBetAmount", (user.Stats.SumBets / user.Stats.BetCount).ToString() },
				{"playerLevel", user.Level.LevelNum.ToString() }
			}, false, 0, true, user.Stats.BetCount);
		}

		// Spin and bet counters reset even when nothing was sent.
		user.Stats.SpinCount = 0;
		user.Stats.SumBets = user.Stats.BetCount = 0;

		#endregion

		#region Credit Inflow/Outflow

		// Collects the union of inflow and outflow sources so each gets one net-flow event: inflow
		// 500 and outflow 200 for one source report 300, and a source with outflow only reports a
		// negative value.
		List<string> sources = new List<string>();
		foreach(string key in user.Stats.CreditInflow.Keys) {
			LogEvent ("economyCreditInflow", new Dictionary<string, object> {
				{ "source", key }
			}, false, 0, true, user.Stats.CreditInflow[key]);
			if(! sources.Contains (key)) { sources.Add (key); }
		}
		foreach(string key in user.Stats.CreditOutflow.Keys) {
			LogEvent ("economyCreditOutflow", new Dictionary<string, object> {
				{ "source", key }
			}, false, 0, true, user.Stats.CreditOutflow[key]);
			if(! sources.Contains (key)) { sources.Add (key); }
		}
		foreach(string source in sources) {
			double flow = 0;
			if(user.Stats.CreditInflow.ContainsKey(source)){
				flow += user.Stats.CreditInflow[source];
			}
			if(user.Stats.CreditOutflow.ContainsKey(source)){
				flow -= user.Stats.CreditOutflow[source];
			}
			LogEvent("economyCreditFlow", new Dictionary<string, object> {
				{"source", source},
				{"quantity", flow.ToString ()},
				{"playerLevel", user.Level.LevelNum.ToString ()}
			}, false);
		}

		#endregion

		#region WheelSpinInflow
		
		foreach(string key in user.Stats.WheelSpinInflow.Keys) {
			LogEvent ("economyWheelSpinInflow", new Dictionary<string, object> {
				{ "source", key }
			}, false, 0, true, user.Stats.WheelSpinInflow[key]);
		}
		// The wheel spin count is sent and cleared only when positive.
		if(user.Stats.WheelSpinCount > 0){
			LogEvent ("wheelSpin", new Dictionary<string, object>{
				{ "sessionSpins", user.Stats.WheelSpinCount }
			});
			user.Stats.WheelSpinCount = 0;
		}

		#endregion

		#region VIPPointInflow

		foreach(string key in user.Stats.VIPPointInflow.Keys) {
			LogEvent ("economyVIPPointInflow", new Dictionary<string, object> {
				{ "source", key }
			}, false, 0, true, user.Stats.VIPPointInflow[key]);
		}

		#endregion

		// Flagged before the clears and the save, so the saved user always shows this session as
		// flushed with empty totals.
		user.Stats.SessionDataFlushed = true;

		user.Stats.CreditInflow.Clear ();
		user.Stats.CreditOutflow.Clear ();
		user.Stats.WheelSpinInflow.Clear ();
		user.Stats.VIPPointInflow.Clear ();

		UserManager.Instance.Save (true);
	}

	//Heartbeats are tracked and logged on an interval set in GameConfig

	//Tracked Heartbeats:
	//Flow:
	//sum (Credit Inflow returning only sum value)
	//sum (Credit Outflow returning only sum value)
	//Plays:
	//sum (Spins Returning only sum)
	//sum (Spins By Type Returning only sum)
	//Features:
	//sum (Bonus plays returning only sum)
	//sum (FreeSpins plays returning only sum)
	//sum (Returning only sum (addSubEvents Win Type))
	public void AppendHeartbeatStatsData(string statName, string sourceName, double count) {
		// A statName not in the switch leaves the key as string.Empty, so its counts are added
		// under that key. Inflow and outflow also update the per-session totals that
		// SendSessionEndData reports.
		string nameToTrack = string.Empty;
		switch(statName) {
			case HEARTBEAT_INFLOW:
				UserManager.Instance.User.Stats.TrackInflow(sourceName, count);
				nameToTrack = statName + "_" + sourceName;
				break;
			case HEARTBEAT_OUTFLOW:
				UserManager.Instance.User.Stats.TrackOutflow(sourceName, count);
				nameToTrack = statName + "_" + sourceName;
				break;
			case HEARTBEAT_SPINS:
			case HEARTBEAT_BONUS:
			case HEARTBEAT_FREESPINS:
				nameToTrack = statName + "_" + sourceName;
				break;
			case HEARTBEAT_BIGWIN:
			case HEARTBEAT_MEGAWIN:
			case HEARTBEAT_EPICWIN:
			case HEARTBEAT_FIVEOFAKIND:
				nameToTrack = statName;
				break;
		}

		// Entries are created on first use and then added to: two Spins calls with source "Main"
		// and counts 1 and 1 leave "Spins_Main" at 2.
		if(!gameplayHeartbeatStats.ContainsKey(nameToTrack)) {
			gameplayHeartbeatStats[nameToTrack] = count;
		} else {
			gameplayHeartbeatStats[nameToTrack] += count;
		}
	}
	/// <summary>
	/// Returns the live dictionary, not a copy, so a later ClearGameplayHeartbeatStatsData empties
	/// what the caller holds.
	/// </summary>
	public Dictionary<string, double> GetGameplayHeartbeatStatsData () {
		return gameplayHeartbeatStats;
	}
	public void ClearGameplayHeartbeatStatsData () {
		gameplayHeartbeatStats.Clear();
	}

	public void ForceUpload(){
		
	}
}
