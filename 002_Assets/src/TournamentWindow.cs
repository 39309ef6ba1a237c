/*
 * Drives the tournament side panel: it slides in and out, shows one of four screens (ladder,
 * results, connecting, cannot connect), and runs the live countdown and rank ladder for one
 * machine's tournament. StartTournament(string) picks the machine and either starts the current
 * tournament, shows a countdown to a pending one, or asks the tournament manager for a new one.
 * The `ready` flag splits Update into two modes. While false, Update polls the user for a
 * tournament whose start time has passed. While true, Update runs UpdateTimerBar every frame until
 * time runs out. UpdateTimerBar then grants the reward, shows the results and clears `ready`
 * again.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using Assets.SlotMachineLogic;
using System;
using System.Collections.Generic;
using Engine;
using Holoville.HOTween;
using Holoville.HOTween.Plugins.Core;

public class TournamentWindow : MonoBehaviour {

	/// <summary>
	/// Slide targets for the panel, the more-info window and the vertical bar; when the panel is
	/// open the bar is pushed to its "close" position and back.
	/// </summary>
	private Vector3 OpenPosition = new Vector3(324, 0f, 0);
	private Vector3 ClosePosition = new Vector3(215f, 0f, 0);
	private Vector3 WindowScreenOpenPosition = new Vector3(-222, -129f, -30);
	private Vector3 WindowScreenClosePosition = new Vector3(-811.2f, -129f, -30);
	private Vector3 VBarOpenPosition = new Vector3(-45.90784f, -14.09543f, 0f);
	private Vector3 VBarClosePosition = new Vector3(-300f, -14.09543f, 0f);

	public const string SCREEN_LADDER = "ladder";
	public const string SCREEN_RESULTS = "results";
	public const string SCREEN_CONNECTING = "connecting";
	public const string SCREEN_CANNOT_CONNECT = "cannot connect";

	public GameObject LadderScreen;

	public TournamentPlayerCard PlayerContainer1;
	public TournamentPlayerCard PlayerContainer2;
	public TournamentPlayerCard PlayerContainer3;

	public tk2dTextMesh TimerValue;
	public tk2dSlicedSprite TimerBlackBar;
	public tk2dSlicedSprite ProgressBar;
	public tk2dTextMesh PrizePoolValue;

	public tk2dUIItem CloseButton;

	public GameObject ResultScreen;

	public tk2dTextMesh ResultText;
	public tk2dTextMesh RankValue;
	public tk2dTextMesh PrizeValue;
	public tk2dTextMesh NextValue;

	public GameObject ConnectingScreen;

	public tk2dSprite LoadingIcon;

	public tk2dUIItem CloseButton2;

	public GameObject CannotConnectScreen;

	public tk2dUIItem TryAgainButton;


	public TournamentMoreInfoWindow WindowScreen;
	public tk2dUIItem WindowScreenBG;

    public GameObject VerticalBar;

    public TournamentPlayerPick PlayerPick;

	public tk2dUIItem OpenTab;

	public GameObject OpenTabOpenIcon;
	public GameObject OpenTabCloseIcon;

	/// <summary>
	/// Whole-second length of the running tournament; UpdateTimer scales the timer bar and its
	/// colour bands by it.
	/// </summary>
	private double TournamentTime;

	private DateTime TournamentStartTime;
	private DateTime TournamentEndTime;
	private bool Open;
	string machineName;
	private int lastPlaceInTournament;

	private bool ready;

	private DateTime completedTime;

	/// <summary>
	/// Captions picked by SetResults: zero-based ranks 0 to 4 each get their own entry, and the
	/// last three entries cover wider rank bands.
	/// </summary>
	public static string[] ResultStrings = new string[]{"Incredible!", "Superb!", "Phenomenal!", "Unbelievable!", "Amazing!", "Excellent!", "Very Good!", "Good!"};
	
	// Use this for initialization
	void Start () {
		OpenTab.OnClick += ToggleWindow;
		CloseButton.OnClick += ToggleWindowScreen;
		CloseButton2.OnClick += ToggleWindowScreen;
		TryAgainButton.OnClick += RetryTournamentRequest;

		User user = UserManager.Instance.User;
		// The saved flag means the panel was hidden, so Open starts as the opposite of the wanted
		// state and the ToggleWindow call below flips it into the saved state without an extra
		// branch.
		Open = user.HasFlag("HideTournamentLeaderboard");

		ToggleWindow();
		
		
	}
	
	// Update is called once per frame
	void Update () {

		if (ready)
			UpdateTimerBar();
		else
		{
			// Not ready: wait until a tournament exists for this machine, show the seconds left
			// before it starts, then start it once the start time has passed.
			if (!GameConfig.Instance.HasTournamentConfigForMachine(machineName))
				return;
			User user = UserManager.Instance.User;
			if (!user.HasTournamentForMachine(machineName))
				return;
			int seconds = (int)(user.GetTournamentForMachine(machineName).StartTime - DateTime.UtcNow).TotalSeconds;
			if (seconds > 0)
				NextValue.text = seconds.ToString();
			else
				StartTournament(UserManager.Instance.User.GetTournamentForMachine(machineName));
		}

		// Spins the loading icon in 30-degree steps every 0.3 seconds; 12 steps make a full turn,
		// so the count wraps at 12.
		LoadingIconTurnDeltaTime += Time.deltaTime;
		if (LoadingIconTurnDeltaTime >= 0.3)
		{
			LoadingIconTurnDeltaTime = 0;
			LoadingIconTurnCount++;
			if (LoadingIconTurnCount >= 12)
				LoadingIconTurnCount = 0;
			LoadingIcon.transform.localRotation = Quaternion.Euler(0, 0, -30 * LoadingIconTurnCount);
		}

	}

	/// <summary>
	/// Starts at -1 so the first step lands on 0 degrees.
	/// </summary>
	private int LoadingIconTurnCount = -1;
	private float LoadingIconTurnDeltaTime;

	public void ToggleScreen(string screen)
	{
		// All screens are hidden first so exactly one is shown; an unknown name leaves all four
		// hidden.
		LadderScreen.SetActive(false);
		ResultScreen.SetActive(false);
		ConnectingScreen.SetActive(false);
		CannotConnectScreen.SetActive(false);
		switch(screen)
		{
			case SCREEN_LADDER:
				LadderScreen.SetActive(true);
				break;
			case SCREEN_RESULTS:
				ResultScreen.SetActive(true);
				break;
			case SCREEN_CONNECTING:
				ConnectingScreen.SetActive(true);
				break;
			case SCREEN_CANNOT_CONNECT:
				CannotConnectScreen.SetActive(true);
				break;
		}
	}


	//On Click method for the open tab.
    public void ToggleWindow()
    {
        User user = UserManager.Instance.User;
        if (Open) {
            CloseWindow();
        }
        else {
            OpenWindow();
        }
    }

    public void OpenWindow(bool animate=true)
    {
        Open = true;
		if (animate)
		{
	        // Opening hides the vertical bar while the panel slides in, clears the hidden flag so
	        // the state survives restarts, and shifts the slot machine to its tournament layout.
	        HOTween.To(transform, 0.5f, new TweenParms().Prop("localPosition", OpenPosition));

			OpenTabOpenIcon.SetActive(false);
			OpenTabCloseIcon.SetActive(true);
			HOTween.To(VerticalBar.transform, 0.2f, new TweenParms().Prop("localPosition", VBarClosePosition));
		}
		else
		{
			OpenTabOpenIcon.SetActive(false);
			OpenTabCloseIcon.SetActive(true);
			transform.localPosition = OpenPosition;
			VerticalBar.transform.localPosition = VBarClosePosition;
		}
        User user = UserManager.Instance.User;
        user.UnsetFlag("HideTournamentLeaderboard");

        GameLogic logic = (GameLogic)FindObjectOfType(typeof(GameLogic));
        logic.ShiftSlotMachine("tournament", animate);
    }

    public void CloseWindow(bool animate = true)
    {
        Open = false;
		if (animate )
		{
        	// When animated, the tab icons swap and the vertical bar returns only after the panel
        	// has finished sliding out.
        	HOTween.To(transform, 0.5f, new TweenParms().Prop("localPosition", ClosePosition).OnComplete(delegate {
				OpenTabOpenIcon.SetActive(true);
				OpenTabCloseIcon.SetActive(false);
				HOTween.To(VerticalBar.transform, 0.5f, new TweenParms().Prop("localPosition", VBarOpenPosition));
			}));
		}
		else
		{
			OpenTabOpenIcon.SetActive(true);
				OpenTabCloseIcon.SetActive(false);
			transform.localPosition = ClosePosition;
			VerticalBar.transform.localPosition = VBarOpenPosition;
		}
        User user = UserManager.Instance.User;
        user.SetFlag("HideTournamentLeaderboard");

        GameLogic logic = (GameLogic)FindObjectOfType(typeof(GameLogic));
        logic.ShiftSlotMachine("default", animate);
    }

    public void ToggleWindowScreen()
    {
        UILogic uiLogic = (UILogic)FindObjectOfType(typeof(UILogic));
		// While the more-info window is open, its handler is attached to the modal background so a
		// click outside closes it; detaching it on close keeps exactly one subscription per
		// opening.
		if (WindowScreen.Open)
		{
            uiLogic.Modal = ModalMode.Off;
			HOTween.To(WindowScreen.transform, 0.2f, new TweenParms().Prop("localPosition", WindowScreenClosePosition));
			WindowScreen.Open = false;
            uiLogic.ModalBG.GetComponent<tk2dUIItem>().OnClick -= ToggleWindowScreen;
		}
		else
		{
            uiLogic.Modal = ModalMode.Dialog;
			HOTween.To(WindowScreen.transform, 0.2f, new TweenParms().Prop("localPosition", WindowScreenOpenPosition));
			WindowScreen.Open = true;
            uiLogic.ModalBG.GetComponent<tk2dUIItem>().OnClick += ToggleWindowScreen;
		}
    }

	public void StartTournament(string machine)
	{
		// Clearing `ready` sends Update back to polling mode until a tournament actually starts.
		ready = false;
		this.machineName = machine;

		TournamentCardBase.ProfilePictures.Clear();

		User user = UserManager.Instance.User;
		

		// Without a tournament config for the machine, the method returns early and the current
		// screen stays as it is.
		if (!GameConfig.Instance.HasTournamentConfigForMachine(this.machineName))
			return;
		
		if (PersistedLogicManager.Instance.TournamentManger.Ready)
		{
			localPlayer = new TournamentPlayer() { FacebookId = user.TournamentCollection.UserPlayer.FacebookId, Name = "You" };
			WindowScreen.GetComponent<TournamentMoreInfoWindow>().Init(machineName);

			if (user.HasTournamentForMachine(this.machineName))
			{
				// A tournament that has not started shows the results screen with only the
				// countdown filled in (rank -1); Update then counts down and starts it.
				if (!user.HasTournamantStarted(this.machineName))
				{
					int seconds = (int)(user.GetTournamentForMachine(machineName).StartTime - DateTime.UtcNow).TotalSeconds;
					SetResults(-1, 0, seconds);
					ToggleScreen(SCREEN_RESULTS);
					return;
				}
				else if(!user.HasTournamantExpired(this.machineName))
				{
					StartTournament(user.GetTournamentForMachine(machineName));
					return;
				}
			}
			// Any other case asks for a new tournament unless a request is already in flight;
			// success calls StartTournament(Tournament) and failure shows the cannot-connect
			// screen.
			if (!PersistedLogicManager.Instance.TournamentManger.IsTournamentInializing(machineName))
				PersistedLogicManager.Instance.TournamentManger.RequestTournament(machineName, 0, StartTournament, ShowCannotConnectScreen);
		}
		// Also reached when the manager is not ready yet, so the panel waits on the connecting
		// screen while Update polls.
		ToggleScreen(SCREEN_CONNECTING);

		

	}

	public void ShowCannotConnectScreen()
	{
		ToggleScreen(SCREEN_CANNOT_CONNECT);
	}
	private void RetryTournamentRequest()
	{
		PersistedLogicManager.Instance.TournamentManger.RequestTournament(machineName, 0, StartTournament, ShowCannotConnectScreen);
		ToggleScreen(SCREEN_CONNECTING);
	}

	//Starts a tournament and sets all values for the Tournament passed in.
	//Also calculates length of the tournament 
    protected void StartTournament(Tournament tournament)
    {
        User user = UserManager.Instance.User;
		int userLevel = tournament.UserLevelAtTournamentStart;
		Bet loseThreshHold = GameConfig.Instance.GetBetsForLevel(userLevel).Last();
        // Opponents below this score are not counted as ladder rivals in UpdatePlaceDisplay. For
        // example, a highest bet of 500 at level 5 gives 500 / 5 * 10 = 1000.
        opponentMinScore = loseThreshHold.BetAmount / userLevel * 10;

		PrizePoolValue.text = string.Format("{0:#,###0}", tournament.CurrentRewardPool);
		TournamentTime = (int)tournament.Duration.TotalSeconds;
		
		TournamentStartTime = tournament.StartTime;
		TournamentEndTime = TournamentStartTime + tournament.Duration;

		user.StepTournament(machineName);

		// Baseline rank; UpdateTimerBar compares later ranks against it to spot an improvement and
		// refresh the ladder at once.
		lastPlaceInTournament = user.GetPlaceInTournament(machineName);

        // Setting the pool directly gives the per-frame prize tween its starting value.
        PrizeRewardValue = tournament.CurrentRewardPool;

        UpdatePlaceDisplay(UserManager.Instance.User, tournament, false);

        UpdateTimer((int)TournamentTime, tournament.Duration);

		// Rank -1 clears only the countdown; the rank and prize texts stay as they were.
		SetResults(-1, 0, 0);

		ToggleScreen(SCREEN_LADDER);
		ready = true;
        HasDoneLastSecondUpdate = false;
    }

	//Results values showned during the complete phase 
	public void SetResults(int rank, int prize, int next)
	{
		if (rank > -1)
		{
			string resultText = string.Empty;
			// Bands by zero-based rank: 0-4 get their own caption, 5-9 "Excellent!", 10-19 "Very
			// Good!", 20-49 "Good!", and 50 or more leave the caption empty. For example, rank 7
			// shows "Excellent!" and the rank is shown one-based.
			if (rank < 5)
				resultText = ResultStrings[rank];
			else if (rank < 10)
				resultText = ResultStrings[5];
			else if (rank < 20)
				resultText = ResultStrings[6];
			else if (rank < 50)
				resultText = ResultStrings[7];
			
			ResultText.text = resultText;
			RankValue.text = (rank + 1).Ordinal();
			PrizeValue.text = string.Format("{0:#,###0}", prize);
		}
		NextValue.text = next.ToString();
	}

	private DateTime LastLadderUpdateTime;

    private Tweener PrizeTween;
    private double opponentMinScore;
    /// <summary>
    /// Tweened by HOTween through its property name, so each setter call also rewrites and commits
    /// the prize pool text.
    /// </summary>
    public double PrizeRewardValue
    {
        get { return prizeRewardValue; }
        set
        {
            prizeRewardValue = value;
            PrizePoolValue.text = Util.CreditFormat(prizeRewardValue,false,false, Util.DecimalFormat.NoDecimals);
            PrizePoolValue.Commit();
        }
    }
    private double prizeRewardValue;

    public void UpdateTimerBar()
    {
        DateTime now = DateTime.UtcNow;

        var TournamentTimeLeft = TournamentEndTime - now;

        var TotalSeconds = TournamentTimeLeft.TotalSeconds;

        bool updateComplete = UpdateTimer(TotalSeconds, TournamentTimeLeft);

        Tournament tournament = UserManager.Instance.User.GetTournamentForMachine(machineName);
        // The prize tween is rebuilt every frame toward the current pool. Being speed-based with a
        // speed equal to the remaining gap, each new tween aims to close the gap in about one
        // second.
        if (PrizeTween != null)
        {
            PrizeTween.Kill();
            PrizeTween = null;
        }
        double diff = tournament.CurrentRewardPool - PrizeRewardValue;
        PrizeTween = HOTween.To(this, (float)(diff ), new TweenParms().Prop("PrizeRewardValue", new PlugDouble(tournament.CurrentRewardPool)).SpeedBased());

		if (updateComplete)
		{
			// At the end, players who won at least one spin get their reward. The top 3 get a
			// results dialog, ranks 4 to 50 get a toaster and a credit refresh, and everyone sees
			// the results screen. Players with no winning spin are moved straight to a freshly
			// requested tournament.
			if (UserManager.Instance.User.GetTournamentForMachine(machineName).HasWonOneSpin)
			{
				int resultRank = UserManager.Instance.User.GetPlaceInTournament(machineName);
				double prize = UserManager.Instance.User.GrantTournamentReward(machineName);
				PersistedLogicManager.Instance.TournamentManger.CompleteTournament(machineName, TournamentManger.DEFAULT_DELAY, null);

				if (resultRank < 3)
				{
					UILogic uiLogic = (UILogic)FindObjectOfType(typeof(UILogic));
					TournamentResultsDialog dialog = uiLogic.DialogManager.CreateDialog<TournamentResultsDialog>("TournamentResults");

					dialog.Init(resultRank, prize);
					uiLogic.DialogManager.Queue(dialog, false);
				}
				else if (resultRank < 50)
				{
					UILogic uiLogic = (UILogic)FindObjectOfType(typeof(UILogic));
					uiLogic.ShowProgressiveToaster(new ToasterConfig { Title = "You placed " + (resultRank + 1).Ordinal() + " in the tournament: +" + prize + " credits!" });
					uiLogic.UpdateCredits(UserManager.Instance.User.Credits, false);
				}

				SetResults(resultRank, (int)prize, TournamentManger.DEFAULT_DELAY);
				ToggleScreen(SCREEN_RESULTS);
			}
			else
			{
				PersistedLogicManager.Instance.TournamentManger.RequestTournament(machineName, TournamentManger.DEFAULT_DELAY, null, null);
				UserManager.Instance.User.ClearTournamentForMachine(machineName);
				ToggleScreen(SCREEN_CONNECTING);
			}

			// Hands control back to Update's polling mode, which fills the results countdown and
			// starts the next tournament.
			ready = false;
		}
		else
		{
			// The ladder is not refreshed while any card is still sliding, so animations never
			// overlap.
			if (this.PlayerContainer1.Animating || this.PlayerContainer2.Animating || this.PlayerContainer3.Animating)
			return;

			int resultRank = UserManager.Instance.User.GetPlaceInTournament(machineName);


			var timeSinceLadderUpdate = now - LastLadderUpdateTime;
			// Refresh the ladder every 10 seconds, right away when the rank number drops (the
			// player moved up), and once more in the final second.
			if (timeSinceLadderUpdate.TotalSeconds > 10 || resultRank < lastPlaceInTournament || (TotalSeconds < 2 && !HasDoneLastSecondUpdate))
			{
					if (TotalSeconds < 2)
						HasDoneLastSecondUpdate = true;

					if (resultRank == lastPlaceInTournament)
						UserManager.Instance.User.StepTournament(machineName);
					UpdatePlaceDisplay(UserManager.Instance.User, UserManager.Instance.User.GetTournamentForMachine(machineName), true);
				LastLadderUpdateTime = now;
			}
			// Updated on every frame that is not blocked by animation, so an improvement triggers
			// only one immediate refresh.
			lastPlaceInTournament = resultRank;
				
		}
    }

    private bool HasDoneLastSecondUpdate;



    private bool UpdateTimer(double totalSeconds, TimeSpan tournamentTimeLeft)
    {
		// The black bar grows from 0 to 160 units as time passes. For example, a 600-second
		// tournament with 450 seconds left gives 150 / 600 * 160 = 40.
		TimerBlackBar.dimensions = new Vector2((float)Math.Max((TournamentTime - totalSeconds) / TournamentTime * 160, 0), 45f);

		bool Complete = false;

		if (totalSeconds <= 0)
		{
			TimerValue.text = "Time's Up!";
			TimerValue.color = new Color32(255, 150, 0, 255);
			ProgressBar.SetSprite("Timer-Red");
			Complete = true;
			
		}
		// Colour bands: more than a quarter of the time left shows green mm:ss, more than 10
		// seconds shows yellow m:ss, 1 to 10 seconds shows red seconds only, and under 1 second is
		// Time's Up.
		if (totalSeconds > TournamentTime / 4)
		{
			TimerValue.text = string.Format("{0:00}:{1:00}", tournamentTimeLeft.Minutes, tournamentTimeLeft.Seconds);

			TimerValue.color = new Color(255, 255, 255, 255);
			ProgressBar.SetSprite("Timer-Green");
		}
		else if (totalSeconds > 10)
		{
			TimerValue.text = string.Format("{0}:{1:00}", tournamentTimeLeft.Minutes, tournamentTimeLeft.Seconds);
			TimerValue.color = new Color(255, 255, 0, 255);
			ProgressBar.SetSprite("Timer-Yellow");
		}
		else if (totalSeconds >= 1)
		{
			TimerValue.text = string.Format("{0}", tournamentTimeLeft.Seconds);
			TimerValue.color = new Color(255, 0, 0, 255);
			ProgressBar.SetSprite("Timer-Red");
		}
		else
		{
			TimerValue.text = "Time's Up!";
			TimerValue.color = new Color32(255, 150, 0, 255);
			ProgressBar.SetSprite("Timer-Red");
			Complete = true;
		}
		return Complete;
    }

	protected void UpdatePlaceDisplay(User user, Tournament tournament, bool update)
	{
		int resultRank = user.GetPlaceInTournament(machineName);

		var wonOneSpin = tournament.HasWonOneSpin;
		
        // Counts opponents at or above opponentMinScore, with a floor of 3. The user is placed
        // among the top cards only while ranked inside that count.
        var maxOppenents = Math.Max(tournament.Opponents.Count(entrant => entrant.CurrentScore >= opponentMinScore), 3);

        int oppId1, oppId2;
		TournamentPlayerCard containerOp1, containerOp2, userContainer;
		float userSlidePos = 0, oppSlidePos1 = 0, oppSlidePos2 = 0;
		TournamentEntrant op1, op2;
        // Rank 0 puts the user on the top card with the next two opponents below. Another counted
        // rank puts the user in the middle: rank 4, for example, shows Opponents[3] labelled 3
        // above and Opponents[4] labelled 5 below.
        if (wonOneSpin && resultRank > -1 && resultRank < maxOppenents)
		{
			if (resultRank == 0)
			{
				oppId1 = 1;
				oppId2 = 2;
                op1 = tournament.Opponents[0];
                op2 = tournament.Opponents[1];
				containerOp1 = PlayerContainer2;
				userContainer = PlayerContainer1;
                userSlidePos = 1f;
                oppSlidePos1 = 2f;
			}
			else
			{
				oppId1 = resultRank - 1;
				oppId2 = resultRank + 1;
                op1 = tournament.Opponents[resultRank - 1];
                op2 = tournament.Opponents[resultRank];
				containerOp1 = PlayerContainer1;
				userContainer = PlayerContainer2;

                oppSlidePos1 = 1f;
                userSlidePos = 2f;
			}
			containerOp2 = PlayerContainer3;
            oppSlidePos2 = 3f;
		}
		else
		{
            // Otherwise the last two counted opponents fill the top two cards and the user sits on
            // the bottom card.
            oppId1 = maxOppenents - 2;
            oppId2 = maxOppenents - 1;
            op1 = tournament.Opponents[oppId1];
            op2 = tournament.Opponents[oppId2];
			containerOp1 = PlayerContainer1;
			userContainer = PlayerContainer3;
			containerOp2 = PlayerContainer2;
            oppSlidePos1 = 1f;
            oppSlidePos2 = 2f;
            userSlidePos = 3f;
		}

        // Caps the rank used for the slide animation at the number of counted opponents.
        var slidepos = Math.Min(resultRank, maxOppenents);

        // Slide order runs top card first when the user climbs, and is mirrored (4 - position)
        // when the rank did not improve or on the first display. Each position becomes a delay of
        // 0, 0.125 or 0.25 seconds.
        if (OldRank <= slidepos || OldRank == -1) // Reverse the timing
        {
            oppSlidePos1 = 4 - oppSlidePos1;
            oppSlidePos2 = 4 - oppSlidePos2;
            userSlidePos = 4 - userSlidePos;
        }
        OldRank = slidepos;

        if (update)
        {
            userContainer.UpdateInfo(localPlayer, resultRank, (int)tournament.UserCurrentScore, true, wonOneSpin, (userSlidePos - 1f) * .125f);
            containerOp1.UpdateInfo(op1.Player, oppId1, (int)op1.CurrentScore, false, true, (oppSlidePos1 - 1f) * .125f);
            containerOp2.UpdateInfo(op2.Player, oppId2, (int)op2.CurrentScore, false, true, (oppSlidePos2 - 1f) * .125f);
        }
        else
        {
            userContainer.SetInfo(localPlayer, resultRank, (int)tournament.UserCurrentScore, true, wonOneSpin);
            containerOp1.SetInfo(op1.Player, oppId1, (int)op1.CurrentScore, false, true);
            containerOp2.SetInfo(op2.Player, oppId2, (int)op2.CurrentScore, false, true);
        }


        PlayerPick.UpdateInfo(localPlayer, resultRank, wonOneSpin);
        
	}
	
    /// <summary>
    /// Card data for the user, named "You"; built in StartTournament(string) before any ladder
    /// display.
    /// </summary>
    private TournamentPlayer localPlayer;
	/// <summary>
	/// Last capped rank shown; -1 means nothing has been displayed yet.
	/// </summary>
	private int OldRank = -1;

	public bool IsOpen()
	{
		return Open;
	}
}
