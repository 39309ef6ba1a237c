/*
 * Keeps the single player profile and the services around it: Facebook login and friend data, save
 * backends, A/B experiment variants, achievements built from quest sets, and cross-promotion
 * selection. Initialize is a coroutine that should finish before most other methods run, because
 * they read User without a null check. It waits for Facebook to initialize, loads the user from
 * the first backend or creates one, and then seeds experiments and achievements. Changes land in
 * User's resources and dates, and Save writes them to every registered backend. Experiment lookups
 * drive both promo filtering and gameplay tuning, while Facebook replies arrive through callbacks
 * that grant rewards and raise this class's events.
 */
using Engine;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Collections;
using System;
using System.Text;
using Facebook;
using Facebook.MiniJSON;
using Parse;

public class UserManager
{
    /// <summary>
    /// Receives true when a completed current quest is found, and false from
    /// CheckForCompletedAchievements when none is.
    /// </summary>
    public event Action<bool> QuestsUpdated;
    public event Action<Achievement> QuestComplete;
    public event Action QuestCompleteReminder;
    public event Action<Achievement> QuestProgress;
    /// <summary>
    /// Receives the path segment that follows "reward/" in a custom-scheme deep link handled by
    /// CheckDeepLink.
    /// </summary>
    public event Action<string> OnRewardLink;
    /// <summary>
    /// Raised after a friends reply has been merged into User.FBFriends and saved.
    /// </summary>
    public event Action OnFBFriendsUpdated;

    public Engine.User User { get; set; }
    public List<Achievement> Achievements { get; set; }
    /// <summary>
    /// Initialize sets this only when the stored version differs from the current one and a
    /// previous version was recorded, so a fresh install leaves it false.
    /// </summary>
    public bool UpdatedThisSession { get; set; }

    /// <summary>
    /// Work queued here runs later, one item per CheckAndRunDelayedActions call; the FB.Init
    /// callback uses it to defer app activation.
    /// </summary>
    private Queue<System.Action> DelayedActions = new Queue<System.Action>();
    public bool LoadFailed;
    /// <summary>
    /// Default variant for each experiment name; GetExperiment gives entries in ExperimentOverrides
    /// precedence over these.
    /// </summary>
    public Dictionary<string, int> Experiments = new Dictionary<string, int>();

    public string CurrentTheme;
    /// <summary>
    /// Candidate promotions searched by GetCrossPromotionInternal and by the click and view
    /// registration methods.
    /// </summary>
    public List<CrossPromotion> CrossPromos = new List<CrossPromotion>();
    /// <summary>
    /// An override of Type "Split" treats Value as a variant count hashed per user with Salt; any
    /// other Type returns Value directly.
    /// </summary>
    public List<Experiment> ExperimentOverrides = new List<Experiment>();

    public static string FAN_PAGE_ID = "YOUR_FAN_PAGE_ID";
    /// <summary>
    /// A promotion with this ID holds a share of a slot without being shown. When it is picked,
    /// selection moves on to the next priority tier or yields null, and the click and view
    /// registration skips it.
    /// </summary>
    public static string PROMOTION_IGNORE_ID = "Ignore";
    /// <summary>
    /// CheckLike queries Facebook only while this is true and the user is logged in.
    /// </summary>
    public bool FacebookReady;
    public bool CrossPromosLoaded;
    /// <summary>
    /// One-shot hook: the FB.Init callback invokes it and then clears it, so a handler added later
    /// only runs if set before that callback.
    /// </summary>
    public Action OnFBInitialized;

    /// <summary>
    /// Shared across the class. Initialize loads from element 0 only, Save writes to every element,
    /// and AddPersistence and TryFacebookPersistenceSync append to it.
    /// </summary>
    public static IPersistence[] Persistence;

    // Private instance of singleton
    private static UserManager instance = null;

    /// <summary>
    /// Singleton ctor, should only be eval'd when called by the singleton accessor, Instance
    /// </summary>
    private UserManager()
    {
        Achievements = new List<Achievement>();

        //Get the persistence array
        Persistence = PlatformConstants.Persistence;

        // Throwing here leaves instance null, so each later access to Instance retries
        // construction and throws again until the platform supplies a backend.
        if (Persistence == null || Persistence.Length == 0)
        {
            throw new InvalidOperationException("UserManager.Persistence not set to a valid IPersistence implementation. Try LocalFilePersistence.");
        }
    }

    /// <summary>
    /// The order matters: Facebook init, user load or creation, setup, experiments, then
    /// achievements (which read User), then the version check and incentive setup.
    /// </summary>
    public IEnumerator Initialize()
    {
        if (!string.IsNullOrEmpty(PlatformConstants.FACEBOOK_APP_ID))
        {
            // The FB.Init callback flips this flag. The loop below yields one frame at a time
            // until it changes, so the coroutine waits for as long as the callback takes.
            var waitingForFBAuth = true;

            FB.Init(() =>
            {
                waitingForFBAuth = false;
                if (OnFBInitialized != null)
                {
                    OnFBInitialized();
                    OnFBInitialized = null;
                }
                // App activation is not run inside the init callback; it waits in the queue until
                // something calls CheckAndRunDelayedActions.
                AddDelayedAction(() =>
                {
                    // ACTIVATE APP TRACKING
                    Debug.Log("Post init action happened");
                    FB.ActivateApp();
                });
            }, PlatformConstants.FACEBOOK_APP_ID);

            Debug.Log("Waiting for FB app");

            while (waitingForFBAuth)
            {
                yield return null;
            }
            Debug.Log("Finishing waiting for FB");
        }

        bool gotUser = false;

        // The load callback may hand back null; the flag still flips, and the null check below
        // then creates a fresh profile.
        Persistence[0].LoadUser(user => { User = user; gotUser = true; });

        Debug.Log("Trying to fetch user");

        while (!gotUser)
        {
            yield return null;
        }
        Debug.Log("Done fetching user");

        if (User == null)
        {
            NewUser();
        }

        // Runs for both loaded and new users; for a new user NewUser has already called it once.
        User.EnsureSetup();

        // Stamps the first more-games notification a random 1 to 3 days ahead, only when no date
        // is stored, so each profile gets it once.
        if (!User.Dates.ContainsKey("MoreGamesNotif"))
        {
            User.Dates["MoreGamesNotif"] = DateTime.UtcNow.AddDays(UnityEngine.Random.Range(1f, 3f));
        }

        InitExperiments();
        // Read achievements
        InitAchievements();

        // Example: stored "1.0" against current "1.1" sets UpdatedThisSession, stamps "1.1" and
        // clears the cache; a null stored version only stamps and clears.
        if (User.CurrentVersion == null || User.CurrentVersion != PlatformConstants.GAME_VERSION)
        {
            if (User.CurrentVersion != null)
            {
                UpdatedThisSession = true;
            }
            Debug.Log("CLEARING CACHE FOR NEW VERSION");
            User.CurrentVersion = PlatformConstants.GAME_VERSION;

            // Clears Unity's downloaded asset cache whenever the version changes.
            Caching.CleanCache();
        }
        IncentiveManager.Instance.Init(User);
    }

    /// <summary>
    /// Adds a Parse-backed backend to Persistence, but only if Facebook is initialized, the user is
    /// a Facebook user, login succeeds and that backend returns a user. The loaded user is not
    /// assigned to User; from then on Save also writes there.
    /// </summary>
    public IEnumerator TryFacebookPersistenceSync()
    {

        if (!FB.IsInitialized)
        {
            yield break;
        }
        if (User == null || !User.IsFBUser)
        {
            Debug.Log("User is not a facebook user. Aborting FB Sync");
            yield break;
        }

        if (!FB.IsLoggedIn)
        {
            bool loggingIn = true;

            // The login callback only signals completion, so the result is judged by reading
            // FB.IsLoggedIn again below.
            FB.Login("user_friends", r => { loggingIn = false; });

            while (loggingIn)
            {
                yield return null;
            }

            if (!FB.IsLoggedIn)
            {
                yield break;
            }
        }

        FBParseSyncPersistence parse = new FBParseSyncPersistence();

        bool loadingUser = true;
        Engine.User parseUser = null;
        parse.LoadUser(u => { loadingUser = false; parseUser = u; });

        while (loadingUser)
        {
            yield return null;
        }

        if (parseUser == null)
        {
            yield break;
        }

        // Appended after the existing backends. This method has no Contains check, unlike
        // AddPersistence, so each successful run adds another instance.
        var waysToSave = Persistence.ToList();
        waysToSave.Add(parse);
        Persistence = waysToSave.ToArray();
    }

    public void AddDelayedAction(System.Action action)
    {
        lock (DelayedActions)
        {
            DelayedActions.Enqueue(action);
        }
    }

    /// <summary>
    /// Runs at most one queued action per call, so a caller polling every frame works through a
    /// backlog one frame at a time.
    /// </summary>
    public void CheckAndRunDelayedActions()
    {
        if (DelayedActions != null && DelayedActions.Count > 0)
        {
            lock (DelayedActions)
            {
                var action = DelayedActions.Dequeue();
                action();
            }
        }
    }

    /// <summary>
    /// Any exception thrown during selection is logged and turned into null, so callers see a
    /// failure the same as "no promotion".
    /// </summary>
    public CrossPromotion GetCrossPromotion(string Placement)
    {
        try
        {
            return GetCrossPromotionInternal(Placement, int.MinValue);
        }
        catch (Exception e)
        {
            UnityEngine.Debug.LogError(e.Message);
            return null;
        }
    }

    /// <summary>
    /// Keeps eligible promotions at this placement, then takes the tier with the lowest Priority
    /// number not below atLeastPriority, then makes a weighted pick within that tier. The pick is
    /// fixed per user for the same set of promotions.
    /// </summary>
    CrossPromotion GetCrossPromotionInternal(string Placement, int atLeastPriority)
    {
        var minPriority = int.MaxValue;
        //Get promos at that location
        var promos = CrossPromos.FindAll(p =>
        {
            // Eligible means: the placement matches, clicks are below ClickLimit, and either there
            // is no first-view date or it is less than TimeLimit minutes old. Filters and
            // experiments must also pass, and the game code must differ from this app's prefix.
            // The predicate also tracks the best tier in minPriority as a side effect.
            var toReturn = p.Placement == Placement &&
                           User.GetResource("PromoClick_" + p.ID).Count < p.ClickLimit &&
                           (!User.GetDate("PromoView_" + p.ID).HasValue || DateTime.UtcNow - User.GetDate("PromoView_" + p.ID) < TimeSpan.FromMinutes(p.TimeLimit)) &&
                           CheckFilters(p) &&
                           CheckExperiments(p) &&
                           CheckGameCode(p);

            if (toReturn && p.Priority < minPriority && p.Priority >= atLeastPriority)
            {
                minPriority = p.Priority;
            }

            return toReturn;
        });

        // With a single eligible promotion, the tier and weight logic is skipped; an Ignore entry
        // then yields null rather than a lower tier.
        switch (promos.Count)
        {
            case 0:
                return null;
            case 1:
                return promos[0].ID == PROMOTION_IGNORE_ID ? null : promos[0];
        }

        // The concatenated IDs seed the roll, so the same user facing the same tier membership
        // gets the same choice each time.
        string promoName = string.Empty;
        float totalWeight = 0;
        var promosAtPriority = promos.FindAll(p =>
        {
            if (p.Priority == minPriority)
            {
                promoName += p.ID;
                totalWeight += p.Weight;
                return true;
            }
            return false;
        });

        CrossPromotion toReturn = null;
        if (promosAtPriority.Count == 1)
        {
            toReturn = promosAtPriority[0];
        }
        else
        {
            // Example: weights 60 and 40, total 100, sorted heaviest first. A roll of 0 to 60
            // picks the first, because 100*60/100 = 60 >= roll, and a roll of 61 to 99 picks the
            // second when running reaches 100.
            var roll = CalculateVariant(promoName, 100);
            promosAtPriority.Sort((a, b) => a.Weight.CompareTo(b.Weight));
            promosAtPriority.Reverse();
            float running = 0;
            foreach (var crossPromotion in promosAtPriority)
            {
                running += crossPromotion.Weight;
                if ((100f * ((float)running / totalWeight)) >= roll)
                {
                    toReturn = crossPromotion;
                    break;
                }
            }
        }

        // When Ignore wins, the search repeats from the next priority number up. If no eligible
        // promotion sits at or above that number, the tier list is empty and null comes back.
        return toReturn != null && toReturn.ID == PROMOTION_IGNORE_ID ? GetCrossPromotionInternal(Placement, minPriority + 1) : toReturn;
    }

    /// <summary>
    /// Example: ["payer"] shows only to payers, ["!payer"] hides from payers, and ["payer","!X"]
    /// needs payer status and no match on X. An empty list passes everything.
    /// </summary>
    bool CheckFilters(CrossPromotion promo)
    {
        if (promo.Filters.Count == 0)
        {
            return true;
        }

        bool isNegative = false;
        bool hasListing = false;
        bool hasTrue = false;

        foreach (string filter in promo.Filters)
        {
            if (filter.Substring(0, 1) == "!")
            {
                isNegative = isNegative || ParseFilter(filter.Substring(1));
            }
            else
            {
                hasListing = true;
                hasTrue = hasTrue || ParseFilter(filter);
            }
        }

        return !isNegative && (!hasListing || hasTrue);
    }

    /// <summary>
    /// A filter matches the app prefix, the app type, or "payer" when the user's stats mark them as
    /// a payer.
    /// </summary>
    bool ParseFilter(string filter)
    {
        return (filter == PlatformConstants.APP_PREFIX || filter == PlatformConstants.APP_TYPE || (filter == "payer" && User.Stats.PayerStatus));
    }

    /// <summary>
    /// Entries take the form "Name_Variant". For example, "DON_1" passes only when
    /// GetExperiment("DON") returns 1. Entries without an underscore, or whose second part is not a
    /// number, are ignored; "My_Exp_2" checks "Exp" and is therefore ignored.
    /// </summary>
    bool CheckExperiments(CrossPromotion promo)
    {
        foreach (var exp in promo.Experiments)
        {
            var mark = exp.Split('_');
            int value;

            if (mark.Length > 1 && mark[0] is string && Int32.TryParse(mark[1], out value) && GetExperiment(mark[0]) != value)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Excludes promotions whose game code equals this app's prefix.
    /// </summary>
    bool CheckGameCode(CrossPromotion promo)
    {
        return promo.GameCode != PlatformConstants.APP_PREFIX;
    }

    /// <summary>
    /// Increments the click count. When it reaches ClickLimit, every promotion sharing the
    /// placement and priority that passes filters and experiments is also set to its limit, so the
    /// whole tier stops showing. Then saves.
    /// </summary>
    public void RegisterCrossPromoClick(CrossPromotion promo)
    {
        if (promo.ID != PROMOTION_IGNORE_ID)
        {
            User.GetResource("PromoClick_" + promo.ID).Count++;
            if (User.GetResource("PromoClick_" + promo.ID).Count >= promo.ClickLimit)
            {
                //make sure other promos in the same slot w/ same priority won't show
                var shownPromos = CrossPromos.FindAll(p => p.Placement == promo.Placement && p.Priority == promo.Priority && CheckFilters(p) && CheckExperiments(p));
                foreach (var p in shownPromos)
                {
                    if (p.ID != PROMOTION_IGNORE_ID)
                    {
                        User.GetResource("PromoClick_" + p.ID).Count = p.ClickLimit;
                    }
                }
            }
            Save();
        }
    }

    /// <summary>
    /// Stamps the first-view time on the promotion and its tier siblings only when none is stored,
    /// so each sibling's TimeLimit window starts from the first view of any of them. Nothing is
    /// saved here.
    /// </summary>
    public void RegisterCrossPromoFirstView(CrossPromotion promo)
    {
        if (promo.ID != PROMOTION_IGNORE_ID)
        {
            if (!User.GetDate("PromoView_" + promo.ID).HasValue)
            {
                User.SetDate("PromoView_" + promo.ID, DateTime.UtcNow);

                var shownPromos = CrossPromos.FindAll(p => p.Placement == promo.Placement && p.Priority == promo.Priority && CheckFilters(p) && CheckExperiments(p));
                foreach (var p in shownPromos)
                {
                    if (p.ID != PROMOTION_IGNORE_ID)
                    {
                        User.SetDate("PromoView_" + p.ID, DateTime.UtcNow);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Replaces the whole dictionary, which drops any variants InitVariants stored earlier.
    /// </summary>
    public void InitExperiments()
    {
        Experiments = new Dictionary<string, int>();

        //Expermients that needs to be explicitly stated
        Experiments["RateMyApp"] = 1;
        Experiments["RefreshNotifs"] = 1;
        Experiments["DON"] = 1;
        Experiments["FTUEBonus"] = 1;
    }

    public void InitVariants(string experimentName, int variants, string salt = "")
    {
        int roll = CalculateVariant(experimentName, variants, salt);
        Experiments[experimentName] = roll;
    }

    /// <summary>
    /// Hashes UserID plus the name, and the salt when one is given, makes the hash non-negative,
    /// and seeds System.Random with it. The first Next(variants) gives a value from 0 to
    /// variants-1; for example, variants 3 gives 0, 1 or 2, and the same inputs repeat the same
    /// value.
    /// </summary>
    public int CalculateVariant(string experimentName, int variants, string salt = "")
    {
        int hash;
        if (String.IsNullOrEmpty(salt))
        {
            hash = (User.UserID + experimentName).GetHashCode();
        }
        else
        {
            hash = (User.UserID + experimentName + salt).GetHashCode();
        }

        if (hash < 0)
            hash = -hash;

        System.Random prng = new System.Random(hash);
        var roll = prng.Next(variants);
        return roll;
    }

    public void InitAchievements()
    {
        Achievements = new List<Achievement>();
        // one achievement for each quest set of the Game workbook's Quests sheet (<Set>_1 to <Set>_3)
        foreach (Quest quest in GameConfig.Instance.Quests.Where(q => q.Name.EndsWith("_1")))
        {
            // Example: quest "Spin_1" yields set "Spin", which is built from quests Spin_1, Spin_2
            // and Spin_3.
            BuildAchievements(quest.Name.Substring(0, quest.Name.Length - 2));
        }

        // Update all achievements... needs to happen on init and when they purchase, but we dont want to do this every frame.
        UpdateAchievements();
    }

    /// <summary>
    /// Raises QuestsUpdated(true) and QuestComplete for each achievement whose current quest is
    /// completed, so several completions raise several pairs.
    /// </summary>
    public void CheckForCompleteQuests()
    {
        foreach (Achievement achieve in Achievements)
        {
            Quest q = achieve.CurrentQuest(User);
            if (q != null)
            {
                if (q.IsCompleted(User))
                {
                    achieve_OnQuestComplete(achieve);
                }
            }
        }
    }

    void achieve_OnQuestProgress(Achievement achieve)
    {
        if (QuestProgress != null)
        {
            QuestProgress(achieve);
        }
    }

    void achieve_OnQuestComplete(Achievement achieve)
    {
        if (QuestsUpdated != null)
        {
            QuestsUpdated(true);
        }

        if (QuestComplete != null)
        {
            QuestComplete(achieve);
        }
    }

    public void RaiseQuestCompleteReminder()
    {
        if (QuestCompleteReminder != null)
        {
            QuestCompleteReminder();
        }
    }

    /// <summary>
    /// The new achievement is read back as the last list element so its completion and progress
    /// events can be routed to this class's handlers.
    /// </summary>
    public void BuildAchievements(string set)
    {
        Achievements.Add
            (
                new Achievement
                {
                    Set = set,
                    SubQuests = new List<Quest>
                    {
                        GameConfig.Instance.GetQuest(set + "_1"),
                        GameConfig.Instance.GetQuest(set + "_2"),
                        GameConfig.Instance.GetQuest(set + "_3"),
                    }
                }
            );
        Achievement built = Achievements[Achievements.Count - 1];
        built.OnQuestComplete += achieve_OnQuestComplete;
        built.OnQuestProgress += achieve_OnQuestProgress;
    }

    public void SortAchievements()
    {
    }

    /// <summary>
    /// Zeroes the collection and completion resources of every sub-quest. It neither re-runs
    /// UpdateAchievements nor saves.
    /// </summary>
    public void ResetAchievements()
    {
        foreach (Achievement a in Achievements)
        {
            foreach (Quest subQuest in a.SubQuests)
            {
                User.GetResource(subQuest.GetCollectionToken()).Count = 0;
                User.GetResource(subQuest.GetCompletionToken()).Count = 0;
            }
        }
    }

    public void UpdateAchievements()
    {
        if (User != null)
        {
            foreach (Achievement a in Achievements)
            {
                if (a != null)
                {
                    a.Update(User);
                }
            }
        }
    }

    /// <summary>
    /// Stops at the first achievement whose current quest is completed and raises
    /// QuestsUpdated(true) once. Otherwise it raises QuestsUpdated(false), so each call raises
    /// exactly one event when there are subscribers.
    /// </summary>
    public void CheckForCompletedAchievements()
    {
        foreach (Achievement achieve in Achievements)
        {
            Quest q = achieve.CurrentQuest(User);
            if (q != null)
            {
                if (q.IsCompleted(User))
                {
                    // Fire a specific achievement completed event for anyone interested.
                    if (QuestsUpdated != null)
                    {
                        QuestsUpdated(true);
                    }
                    return;
                }
            }
        }

        if (QuestsUpdated != null)
        {
            QuestsUpdated(false);
        }
    }

    /// <summary>
    /// Example: SetQuestResource("Spins") adds 1, and SetQuestResource("Spins", 5, false) sets the
    /// count to 5. Either way, achievements are re-evaluated afterwards.
    /// </summary>
    public void SetQuestResource(string resource, double value = 1, bool delta = true)
    {
        if (delta)
        {
            User.GetResource(resource).Count += value;
        }
        else
        {
            User.GetResource(resource).Count = value;
        }
        UpdateAchievements();
    }

    public void SetExperimentOverrides(List<Experiment> overrides)
    {
        ExperimentOverrides = overrides;
    }

    /// <summary>
    /// Forces Type to "NotSplit" so that GetExperiment returns variant literally, whether the entry
    /// is new or already exists.
    /// </summary>
    public void SetExperimentOverride(string key, int variant)
    {
        var theExperiment = ExperimentOverrides.Find(e => e.Name == key);
        if (theExperiment == null)
        {
            ExperimentOverrides.Add(new Experiment { Name = key, Type = "NotSplit", Value = variant });
        }
        else
        {
            theExperiment.Value = variant;
            theExperiment.Type = "NotSplit";
        }
    }

    /// <summary>
    /// Precedence: a matching override wins, and a "Split" override is resolved through
    /// CalculateVariant with Value as the variant count. Next comes the default dictionary, and
    /// otherwise 0.
    /// </summary>
    public int GetExperiment(string key)
    {
        if (ExperimentOverrides != null && ExperimentOverrides.Find(e => e != null && e.Name == key) != null)
        {
            var theExperiment = ExperimentOverrides.Find(e => e != null && e.Name == key);
            if (theExperiment.Type == "Split")
            {
                return CalculateVariant(theExperiment.Name, theExperiment.Value, theExperiment.Salt);
            }
            return theExperiment.Value;
        }
        else if (Experiments != null && Experiments.ContainsKey(key))
        {
            return Experiments[key];
        }
        return 0;
    }

    /// <summary>
    /// True when the name appears among the overrides or the defaults, regardless of its value.
    /// </summary>
    public bool HasExperiment(string key)
    {
        if (ExperimentOverrides != null && ExperimentOverrides.Find(e => e.Name == key) != null)
        {
            return true;
        }
        else if (Experiments != null && Experiments.ContainsKey(key))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Builds a debug listing with one "name : value" line per experiment in three sections:
    /// effective values from GetExperiment, raw overrides, and raw defaults.
    /// </summary>
    public string BuildExperimentText()
    {
        var s = new List<String>();
        var above = "---Overrides---";
        var below = "---ID Variant---";
        var final = "---Final---";

        foreach (var exp in ExperimentOverrides)
        {
            if (!s.Contains(exp.Name))
            {
                s.Add(exp.Name);
            }
            if (exp.Type == "Split")
            {
                above += "\r\n" + exp.Name + " : " + CalculateVariant(exp.Name, exp.Value, exp.Salt);
            }
            else
            {
                above += "\r\n" + exp.Name + " : " + exp.Value;
            }
        }

        foreach (var exp in Experiments.Keys)
        {
            if (!s.Contains(exp))
            {
                s.Add(exp);
            }
            below += "\r\n" + exp + " : " + Experiments[exp].ToString();
        }

        foreach (var exp in s)
        {
            final += "\r\n" + exp + " : " + GetExperiment(exp).ToString();
        }

        // The text starts with the hash code of UserID, followed by the effective section, the
        // overrides and the defaults.
        return User.UserID.GetHashCode().ToString() + "\r\n" + final + "\r\n" + above + "\r\n" + below;
    }

    /// <summary>
    /// Overrides come first, then defaults, with each name listed once.
    /// </summary>
    public List<String> GetAllExperimentNames()
    {
        var s = new List<String>();

        foreach (var exp in ExperimentOverrides)
        {
            if (!s.Contains(exp.Name))
            {
                s.Add(exp.Name);
            }
        }

        foreach (var exp in Experiments.Keys)
        {
            if (!s.Contains(exp))
            {
                s.Add(exp);
            }
        }

        return s;
    }

    /// <summary>
    /// accessor for the singleton, Instantiation is lazy, the actual class will be created when it is first required
    /// </summary>
    public static UserManager Instance
    {
        get
        {
            // "Lazy initialization"
            if (instance == null)
            {
                instance = new UserManager();
            }

            return instance;
        }
    }

    /// <summary>
    /// Returns the value read back from User after assignment.
    /// </summary>
    public double SetBet(double bet)
    {
        User.BetAmount = bet;
        return User.BetAmount;
    }

    /// <summary>
    /// Does nothing without a user. Otherwise it hands the user to every backend in Persistence,
    /// passing a null callback, so completion is not awaited.
    /// </summary>
    public void Save(bool instant = true)
    {
        if (User == null)
        {
            return;
        }

        //iterate through all persistence types and save
        foreach (IPersistence p in Persistence)
        {
            p.SaveUser(User, null);
        }
    }

    public void NewUser()
    {
        UnityEngine.Debug.Log("NEW USER");
        // New profiles start with the platform's starting credits, then receive setup and install
        // incentives.
        User = new Engine.User { Credits = PlatformConstants.StartingCredits, };
        User.EnsureSetup();
        User.SetupNewUser();
        IncentiveManager.Instance.Init(User);
        IncentiveManager.Instance.BuildInstallIncentives();
    }

    /// <summary>
    /// Example: levelNum 5 sets HighestGrantedLevel to 4 and Exp to one below the RequiredExp of
    /// Levels[4]. levelNum must be between 1 and the number of levels.
    /// </summary>
    public void SetLevelToBefore(int levelNum)
    {
        User.HighestGrantedLevel = levelNum - 1;
        User.Exp = GameConfig.Instance.Levels[levelNum - 1].RequiredExp - 1;
    }

    public void ResetBonuses()
    {
        User.GetResource("FreeSpin").Count = 0;
        User.GetResource("Bonus").Count = 0;
    }

    /// <summary>
    /// Builds a diagnostic text of "Key:value----" pairs covering the purchase, device, Parse and
    /// payer details plus resources, then Base64-encodes its UTF-8 bytes. Example fragment:
    /// "Level:7----".
    /// </summary>
    public string GenerateDataHash(PurchaseFailedPayload paymentData)
    {
        string output = string.Empty;

        if (paymentData != null)
        {
            output += "Payment Package:" + paymentData.PackageName + "----";
            output += "Payment Time:" + paymentData.PurchaseTime.ToString() + "----";
            output += "Payment Timezone:" + paymentData.TimeZone + "----";
        }
        output += "Level:" + User.Level.LevelNum.ToString() + "----";
        output += "GameVersion:" + PlatformConstants.GAME_VERSION + "----";
        output += "OS:" + SystemInfo.operatingSystem + "----";
        output += "DeviceModel:" + SystemInfo.deviceModel + "----";
        output += "DeviceName:" + SystemInfo.deviceName + "----";
        output += "DeviceType:" + SystemInfo.deviceType + "----";
        output += "DeviceID:" + SystemInfo.deviceUniqueIdentifier + "----";
        if (ParseUser.CurrentUser != null)
        {
            output += "ParseID:" + ParseUser.CurrentUser.ObjectId + "----";
        }
        output += "Mem:" + SystemInfo.graphicsMemorySize + "/" + SystemInfo.systemMemorySize + "/" + SystemInfo.maxTextureSize + "----";
        output += "PayerStatus:" + User.Stats.PayerStatus.ToString() + "----";
        output += "TotalPurchased:" + User.Stats.SumPurchases.ToString() + "----";
        // Lists every resource except WinPoints and any with a zero count.
        foreach (var resource in User.Resources)
        {
            if ((resource.Value.Name != "WinPoints") && (resource.Value.Count != 0))
                output += resource.Value.Name + ":" + resource.Value.Count + "----";
        }

       var base64_encoded_secret = System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(output));

        return base64_encoded_secret;
    }

    public void InvokeSupportEmail(string source, PurchaseFailedPayload purchaseData = null)
    {
        // Subject and body are percent-encoded by hand (%20 for a space, %0D%0A for a line break)
        // because they travel inside a mailto URL.
        string subject = "subject=In%20Game%20Support%20Request%20-%20"+source+"%20-%20" + instance.User.UserID;
        string body = "&body=[Please%20Describe%20what%20is%20happening%20here]%0D%0A%0D%0A%0D%0A%0D%0APlease%20leave%20the%20following%20information%20intact%20as%20it%20helps%20us%20diagnose%20your%20issue%0D%0A------------------%0D%0A";
        if (purchaseData != null)
        {
            // Adds a marker line to the body only when purchase data is supplied.
            body += "%20Sample_Studio_Purchase_Support_DO_NOT_DELETE%20%0D%0A";
        }
        string addresss = "mailto:"+PlatformConstants.SUPPORT_EMAIL+"?" + subject + body + Instance.User.UserID + "%0D%0A" + Instance.GenerateDataHash(purchaseData) + "%0D%0A%0D%0A";

        // Hands the mailto URL to the operating system to open in a mail client.
        Application.OpenURL(addresss);
    }

    /// <summary>
    /// Calls back (true, 0) when the like reward was already granted, and (true, gift count) when
    /// Facebook reports a like for the first time. Otherwise it calls back (false, 0), including on
    /// an API error or when not logged in.
    /// </summary>
    public void CheckLike(Action<bool, double> resultCallback)
    {
        if (Instance.User.GetResource("LikeRewardGranted").Count >= 1)
        {
            resultCallback(true, 0);
        }
        else if (FacebookReady && FB.IsLoggedIn)
        {
            // The code treats a non-empty "data" list in the reply as the user liking the page.
            FB.API("me/likes/" + FAN_PAGE_ID, HttpMethod.GET, result =>
            {
                if (string.IsNullOrEmpty(result.Error))
                {
                    var data1 = Json.Deserialize(result.Text) as Dictionary<string, object>;

                    object obj;
                    if (data1.TryGetValue("data", out obj))
                    {
                        var dataList = (List<object>) obj;

                        if (dataList.Count > 0)
                        {
                            StatsManager.Instance.LogEvent("fbFanPageLiked", new Dictionary<string, object> {{"playerLevel", User.Level.LevelNum.ToString()}});
                            User.UpdateResource(User.LastBundleConfig.GetGift("LikeReward"));

                            // The LikeRewardGranted resource makes the reward one-time; later
                            // calls return through the first branch.
                            User.UpdateResource(new Engine.Resource() {Name = "LikeRewardGranted", Count = 1});

                            resultCallback(true, User.LastBundleConfig.GetGift("LikeReward").Count);
                            return;
                        }
                    }
                }
                resultCallback(false, 0);
            });
        }
        else
        {
            resultCallback(false, 0);
        }
    }

    /// <summary>
    /// Grants the Facebook login gift once, guarded by the FBLoginRewardGranted resource, and
    /// returns its count. Otherwise it returns 0.
    /// </summary>
    public double GrantLoginReward()
    {
        if (FB.IsLoggedIn)
        {
            var isGranted = User.GetResource("FBLoginRewardGranted");
            if (isGranted.Count < 1)
            {
                User.UpdateResource(User.LastBundleConfig.GetGift("FBLoginReward"));
                User.UpdateResource(new Engine.Resource() {Name = "FBLoginRewardGranted", Count = 1});

                return User.LastBundleConfig.GetGift("FBLoginReward").Count;
            }
        }
        return 0;
    }

    /// <summary>
    /// Skips a backend that Persistence already contains, so repeated registration adds it only
    /// once.
    /// </summary>
    public void AddPersistence(IPersistence persistence)
    {
        if (Persistence.Contains(persistence))
        {
            return;
        }

        var waysToSave = Persistence.ToList();
        waysToSave.Add(persistence);

        Persistence = waysToSave.ToArray();
    }

    /// <summary>
    /// Facebook-hosted links trigger a request check, logging in first if needed. Custom-scheme
    /// links of the form "reward/&lt;id&gt;" raise OnRewardLink. Any exception, such as a malformed
    /// URI, is logged and swallowed.
    /// </summary>
    public void CheckDeepLink(FBResult response)
    {
        try
        {
            if (!String.IsNullOrEmpty(response.Text))
            {
                Uri deepUri = new Uri(response.Text);
                if (deepUri != null)
                {
                    if (deepUri.Host == "www.facebook.com")
                    {
                        if (FB.IsLoggedIn)
                        {
                            CheckFBRequests();
                        }
                        else
                        {
                            // The login callback ignores the result; CheckFBRequests tests
                            // FB.IsLoggedIn itself and does nothing if the login failed.
                            FB.Login("user_friends", result => { CheckFBRequests(); });
                        }
                    }
                    else if (deepUri.Scheme == PlatformConstants.LINK_SCHEME)
                    {
                        // Example: "<scheme>://reward/gift1" leaves "reward/gift1", which splits
                        // into "reward" and "gift1", so OnRewardLink receives "gift1".
                        var path = response.Text.Substring((PlatformConstants.LINK_SCHEME + "://").Length);
                        var pathParts = path.Split('/');
                        if (pathParts.Length >= 2 && pathParts[0] == "reward" && OnRewardLink != null)
                        {
                            OnRewardLink(pathParts[1]);
                        }
                    }
                }
            }
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    /// <summary>
    /// Fetches pending app requests and logs the id of each; it grants nothing.
    /// </summary>
    public void CheckFBRequests()
    {
        if (FB.IsLoggedIn)
        {
            FB.API("me/apprequests", HttpMethod.GET, result =>
            {
                if (string.IsNullOrEmpty(result.Error))
                {
                    var data1 = Json.Deserialize(result.Text) as Dictionary<string, object>;

                    object obj;
                    if (data1.TryGetValue("data", out obj))
                    {
                        var dataList = (List<object>) obj;
                        foreach (var o in dataList)
                        {
                            Debug.Log("REQUEST: " + (o as Dictionary<string, object>)["id"]);
                        }
                    }
                }
            });
        }
    }

    /// <summary>
    /// Deletes the request through the Graph API and grants the named gift only on success; on
    /// error the callback is not invoked.
    /// </summary>
    public void RedeemRequest(string id, string giftId, System.Action callback)
    {
        if (FB.IsLoggedIn)
        {
            FB.API(id, HttpMethod.DELETE, result =>
            {
                if (string.IsNullOrEmpty(result.Error))
                {
                    User.UpdateResource(User.LastBundleConfig.GetGift(giftId));
                    callback();
                }
            });
        }
    }

    /// <summary>
    /// Fetches the friends list with install status and name fields and merges each entry through
    /// UpdateFriend. Save and OnFBFriendsUpdated run once per reply, and only when the reply has a
    /// "data" key.
    /// </summary>
    public void UpdateFriends()
    {
        if (FB.IsLoggedIn)
        {
            FB.API("me/friends?fields=installed,first_name,last_name,name,gender", HttpMethod.GET, result =>
            {
                if (string.IsNullOrEmpty(result.Error))
                {
                    var data1 = Json.Deserialize(result.Text) as Dictionary<string, object>;

                    object obj;
                    if (data1.TryGetValue("data", out obj))
                    {
                        var dataList = (List<object>) obj;
                        foreach (var o in dataList)
                        {
                            var friend = o as Dictionary<string, object>;

                            string id = null;
                            string name = null;
                            string firstName = null;
                            string lastName = null;
                            string gender = null;
                            bool installed = false;
                            object value;

                            // Entries without an id are skipped. Missing optional fields stay
                            // null, and a missing "installed" field counts as false.
                            if (friend.TryGetValue("id", out value))
                            {
                                id = (string) value;
                                if (friend.TryGetValue("name", out value))
                                {
                                    name = (string) value;
                                }
                                if (friend.TryGetValue("first_name", out value))
                                {
                                    firstName = (string) value;
                                }
                                if (friend.TryGetValue("last_name", out value))
                                {
                                    lastName = (string) value;
                                }
                                if (friend.TryGetValue("gender", out value))
                                {
                                    gender = (string) value;
                                }
                                if (friend.TryGetValue("installed", out value))
                                {
                                    installed = (bool) value;
                                }

                                UpdateFriend(id, installed, name, firstName, lastName, gender);
                            }
                        }
                        Save();
                        if (OnFBFriendsUpdated != null) OnFBFriendsUpdated();
                    }
                }
            });
        }
    }

    /// <summary>
    /// Returns friends who have not installed the game and have collected neither bounty, and who
    /// were either never invited or last invited before the current time.
    /// </summary>
    public List<FBFriend> GetValidInviteFriends()
    {
        var toReturn = new List<FBFriend>();
        foreach (var id in User.FBFriends.Keys)
        {
            var friend = User.FBFriends[id];

            if (!friend.CollectedInviteBounty && !friend.CollectedInstallBounty && !friend.Installed && (!friend.LastInvite.HasValue || friend.LastInvite < DateTime.UtcNow - TimeSpan.FromDays(0)))
            {
                toReturn.Add(friend);
            }
        }
        return toReturn;
    }

    /// <summary>
    /// Creates the friend record on first sight and overwrites the names and gender on every call.
    /// This method sets Installed to true but does not clear it.
    /// </summary>
    public void UpdateFriend(string id, bool installed, string name, string fname, string lname, string gender)
    {
        FBFriend friend;
        if (User.FBFriends.ContainsKey(id))
        {
            friend = User.FBFriends[id];
        }
        else
        {
            friend = new FBFriend {ID = id};
            User.FBFriends[id] = friend;
        }

        friend.Name = name;
        friend.FirstName = fname;
        friend.LastName = lname;
        friend.Gender = gender;

        if (installed)
        {
            friend.Installed = true;

            // The install bounty is paid only for a friend who was invited, who carries a bounty
            // gift name, and who has collected no bounty yet. Marking it collected stops a second
            // payment on later updates, and InviteBountyTotal accumulates the amounts.
            if (friend.LastInvite.HasValue && !String.IsNullOrEmpty(friend.InstallBounty) && !friend.CollectedInstallBounty && !friend.CollectedInviteBounty)
            {
                User.UpdateResource(User.LastBundleConfig.GetGift(friend.InstallBounty));
                User.GetResource("InviteBountyTotal").Count += User.LastBundleConfig.GetGift(friend.InstallBounty).Count;

                friend.CollectedInstallBounty = true;
            }
        }
    }

    /// <summary>
    /// The ExpSpeed variant selects the level's multiplier: 1 or 2 choose the matching field, and
    /// any other value chooses field 0. Results below 1 become 1, and so do results above 3. For
    /// example, 2.5 stays 2.5, 0.5 becomes 1 and 4 becomes 1.
    /// </summary>
    public double GetExpMultiplier()
    {
        double toReturn = 1.0;
        if (User != null)
        {
            int experiment = GetExperiment("ExpSpeed");
            switch (experiment)
            {
                case 1:
                    toReturn = User.Level.ExpMultiplier1;
                    break;
                case 2:
                    toReturn = User.Level.ExpMultiplier2;
                    break;
                default:
                    toReturn = User.Level.ExpMultiplier0;
                    break;
            }
        }

        if (toReturn < 1)
        {
            toReturn = 1;
        }
        if (toReturn > 3)
        {
            toReturn = 1;
        }

        return toReturn;
    }

    public string GetPlayerTenure()
    {
        // Whole days since install, as text; 3.7 days gives "3". InstallDate must have a value.
        return Math.Floor((DateTime.UtcNow - User.Stats.InstallDate.Value).TotalDays).ToString();
    }

    public void CheckPlayerLevelFallback()
    {
        // When the level derived from Exp is below the highest level ever granted, Exp is raised
        // to that level's RequiredExp, provided the level exists in the config.
        if (User.Level.LevelNum < User.HighestGrantedLevel)
        {
            //bad sync, correct level back to actual
            Level level = GameConfig.Instance.Levels.Find( l => l.LevelNum == User.HighestGrantedLevel);
            if (level != null)
            {
                User.Exp = level.RequiredExp;
            }
        }
    }
}
