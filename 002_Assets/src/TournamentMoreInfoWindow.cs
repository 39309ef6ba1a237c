/*
 * Runs a three-tab tournament panel for one machine. The first tab shows the ladder, the prize per
 * rank and the user's medal stats, the second a paged history of past results, and the third paged
 * rules. Init must be called with the machine name first, because every data method looks up the
 * tournament by MachineName. While Open is true, Update refreshes the ladder and prizes on time
 * slices of the tournament's remaining seconds and refreshes the history on every frame.
 * HistoryIndex, HistoryPages and RulesIndex hold the current pages, and the arrow buttons are
 * hidden at either end.
 */
using System;
using Engine;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class TournamentMoreInfoWindow : MonoBehaviour
{
    /// <summary>
    /// Set by the owner; while it is false, Update does no work.
    /// </summary>
    public bool Open { get; set; }

    public TabSet TabSet;
    public GameObject CurrentPage;
    public List<TournamentStandingCard> TournamentStandingCards;

    public List<TournamentInfoLines> PositionPrizeCards;
    public List<TournamentInfoLines> StatsCards;
    public tk2dTextMesh StatsHeader;

    public GameObject HistoryPage;
    public List<TournamentInfoLines> HistoryLines;
    public tk2dUIItem HistoryPreviousBtn;
    public tk2dUIItem HistoryNextBtn;
    /// <summary>
    /// The page count from the history length, at least 1, recomputed on every SetHistoryData.
    /// </summary>
    int HistoryPages;
    int HistoryIndex;

    public GameObject RulesPage;
    public List<GameObject> RulePages;
    public tk2dUIItem RulesPreviousBtn;
    public tk2dUIItem RulesNextBtn;
    public tk2dTextMesh RulesHeader;
    int RulesIndex;

    string MachineName;

    // Use this for initialization
    void Awake()
    {
        TabSet.TabClick += OnWindowScreenTabClicked;

        HistoryPreviousBtn.OnClick += HistoryPageLeft;
        HistoryNextBtn.OnClick += HistoryPageRight;

        RulesPreviousBtn.OnClick += RulesPageLeft;
        RulesNextBtn.OnClick += RulesPageRight;

        //IMPORTANT!
        //i don't know why but HOTween likes to keep going even if it's out of sight.
        //Having the tabs "enabled" fixes that.
        TabSet.EnableTab(TabSet.Tabs[2]); //rules 
        TabSet.EnableTab(TabSet.Tabs[1]); //history
        TabSet.EnableTab(TabSet.Tabs[0]); //top players
    }

    // Use this for initialization
    void Start()
    {
        Open = false;
        // Starts on the current-standings tab.
        WindowScreenChangePage(TabSet.Tabs[0]);
    }

    // Update is called once per frame
    void Update()
    {
        if (!Open) return;

        // Every refresh needs a tournament for this machine; without one the pages keep their last
        // contents.
        if (UserManager.Instance.User.HasTournamentForMachine(MachineName))
        {
            User user = UserManager.Instance.User;
            Tournament tournament = user.GetTournamentForMachine(MachineName);
            double secondsRemaining = (tournament.Duration - (DateTime.UtcNow - tournament.StartTime)).TotalSeconds;

            // The ladder refreshes in the first fifth of a second after the remaining seconds drop
            // to a multiple of 5. For example 125.9 passes (125 % 5 == 0, fraction 0.9), while
            // 125.5 and 124.9 do not. Several frames in that window can each refresh.
            if (((int)secondsRemaining % 5) == 0 && Math.Abs(secondsRemaining - (int)secondsRemaining) > 0.8)
            {
                SetCurrentLadder();
            }

            // Prizes and stats refresh when the remaining time in tenths is a multiple of 5, which
            // is a 0.1 s window every half second: 125.5 gives 1255 and passes, and 125.43 gives
            // 1254 and does not.
            if (((int)(secondsRemaining * 10) % 5) == 0)
            {
                SetCurrentData();
            }

            SetHistoryData();
        }
    }

    public void Init(string machineName)
    {
        MachineName = machineName;
        if (UserManager.Instance.User.HasTournamentForMachine(machineName))
        {
            SetCurrentLadder();
            SetCurrentData();
            SetHistoryData();
        }
        // The rules do not depend on a tournament, so they are set even when there is none.
        SetRulesData();
    }

    public void SetCurrentLadder()
    {
        User user = UserManager.Instance.User;
        Tournament tournament = user.GetTournamentForMachine(MachineName);

        //GetPlaceInTournament will either return where in the list to start
        //or put the user between two opponents
        int count = 0;
        int offset = 0; //after placing the user, offset by one
        // The slot where the user's row goes; opponents fill the other slots in order.
        int userPlace = user.GetPlaceInTournament(MachineName);
        foreach (var card in TournamentStandingCards)
        {
            TournamentPlayer player;
            int points;
            if (count == userPlace)
            {
                player = new TournamentPlayer()
                {
                    FacebookId = user.TournamentCollection.UserPlayer.FacebookId,
                    Name = "You",
                };
                points = (int)tournament.UserCurrentScore;
                // From here on each opponent index is one lower to make room for the user's slot.
                // With userPlace 2, slots 0 and 1 show Opponents[0] and [1], slot 2 shows the user
                // and slot 3 shows Opponents[2]. Opponents must cover every remaining slot.
                offset = -1;
            }
            else
            {
                TournamentEntrant opponent = tournament.Opponents[count + offset];
                player = opponent.Player;
                points = (int)opponent.CurrentScore;
            }

            // The slot index is passed as the rank, and the card shows it one-based.
            card.SetInfo(player, count++, points);
        }
    }

    public void SetCurrentData()
    {
        User user = UserManager.Instance.User;
        Tournament tournament = user.GetTournamentForMachine(MachineName);
        TournamentConfig config = GameConfig.Instance.GetTournamentConfigForMachine(MachineName);

        // The percentages are fractions of the current reward pool.
        PositionPrizeCards[0].SetInfo("Rank-Gold", "1", GetRewardString(tournament, config.PercentRewardFirstPlace));
        PositionPrizeCards[1].SetInfo("Rank-Silver", "2", GetRewardString(tournament, config.PercentRewardSecondPlace));
        PositionPrizeCards[2].SetInfo("Rank-Red", "3", GetRewardString(tournament, config.PercentRewardThirdPlace));
        PositionPrizeCards[3].SetInfo("Rank-Yellow", "4-20", GetRewardString(tournament, config.PercentRewardTopTwenty));
        PositionPrizeCards[4].SetInfo("Rank-Blue", "21-50", GetRewardString(tournament, config.PercentRewardTopFifty));

        // Stats entries are counts per medal tier, in order from gold to blue. Missing entries
        // show 0, and the header adds up every entry.
        List<int> stats = user.TournamentCollection.Stats;
        StatsHeader.text = "YOUR STATS (" + stats.Sum() + ")";
        StatsCards[0].SetInfo("Rank-Gold", "Gold Medals", stats.Count > 0 ? stats[0].ToString() : "0");
        StatsCards[1].SetInfo("Rank-Silver", "Silver Medals", stats.Count > 1 ? stats[1].ToString() : "0");
        StatsCards[2].SetInfo("Rank-Red", "Red Ribbons", stats.Count > 2 ? stats[2].ToString() : "0");
        StatsCards[3].SetInfo("Rank-Yellow", "Yellow Ribbons", stats.Count > 3 ? stats[3].ToString() : "0");
        StatsCards[4].SetInfo("Rank-Blue", "Blue Ribbons", stats.Count > 4 ? stats[4].ToString() : "0");
    }

    private static string GetRewardString(Tournament tournament, double percentReward)
    {
        // Rounds the share up and groups thousands: a pool of 50,000 at 0.3 gives 15,000, and a
        // share of 0.5 becomes 1.
        return string.Format("{0:#,###0}", Math.Ceiling(tournament.CurrentRewardPool * percentReward));
    }

    public void SetHistoryData()
    {
        User user = UserManager.Instance.User;

        int linesCount = HistoryLines.Count;
        // Ceiling division: 12 entries on 5 lines give (12 + 4) / 5 = 3 pages, and an empty
        // history still gives 1 page.
        HistoryPages = Math.Max(1, (user.TournamentCollection.History.Count + linesCount - 1) / linesCount);

        int count = 0;
        foreach (TournamentInfoLines ti in HistoryLines)
        {
            // With 5 lines, page 2 covers entries 10 to 14; lines past the end of the history are
            // hidden.
            int index = HistoryIndex * linesCount + count;
            if (user.TournamentCollection.History.Count > index)
            {
                ti.gameObject.SetActive(true);

                TournamentStanding tourny = user.TournamentCollection.History[index];
                // Place is zero-based and is shown one higher; the rank symbol picks the icon.
                ti.SetInfo(GetRankSymbol(tourny.Place), (tourny.Place + 1).ToString(), string.Format("{0:#,###0}", tourny.Prize), GameConfig.Instance.GetDisplayString(tourny.Game), tourny.Date.ToShortDateString());
            }
            else
            {
                ti.gameObject.SetActive(false);
            }
            count++;
        }

        UpdateHistoryButtons();
    }

    public string GetRankSymbol(int place)
    {
        if (place == 0) return "Rank-Gold";
        if (place == 1) return "Rank-Silver";
        if (place == 2) return "Rank-Red";
        if (place < 20) return "Rank-Yellow";
        if (place < 50) return "Rank-Blue";
        // Places from 51st down get no symbol, and SetInfo then hides the icon.
        return string.Empty;
    }

    public void HistoryPageLeft()
    {
        HistoryIndex--;
        // Clamped to the first page.
        HistoryIndex = Math.Max(HistoryIndex, 0);
        SetHistoryData();
        UpdateHistoryButtons();
    }

    public void HistoryPageRight()
    {
        HistoryIndex++;
        // Clamped to the last page counted by the most recent SetHistoryData.
        HistoryIndex = Math.Min(HistoryIndex, HistoryPages - 1);
        SetHistoryData();
        UpdateHistoryButtons();
    }

    public void UpdateHistoryButtons()
    {
        HistoryPreviousBtn.gameObject.SetActive(HistoryIndex > 0);
        HistoryNextBtn.gameObject.SetActive(HistoryIndex < HistoryPages - 1);
    }

    public void SetRulesData()
    {
        int count = 0;
        foreach (var rp in RulePages)
        {
            // Only the page at RulesIndex is active.
            rp.SetActive(count == RulesIndex);
            count++;
        }
        UpdateRulesButtons();
    }

    public void RulesPageLeft()
    {
        RulesIndex--;
        RulesIndex = Math.Max(RulesIndex, 0);
        SetRulesData();
        UpdateRulesButtons();
    }

    public void RulesPageRight()
    {
        RulesIndex++;
        RulesIndex = Math.Min(RulesIndex, RulePages.Count - 1);
        SetRulesData();
        UpdateRulesButtons();
    }

    public void UpdateRulesButtons()
    {
        RulesPreviousBtn.gameObject.SetActive(RulesIndex > 0);
        RulesNextBtn.gameObject.SetActive(RulesIndex < RulePages.Count - 1);
    }

    public void OnWindowScreenTabClicked(object sender, TabEventArgs e)
    {
        WindowScreenChangePage(e.Tab);
    }

    public void WindowScreenChangePage(Tab tabClicked)
    {
        // All pages are hidden first, so a tab other than the first three leaves none showing.
        CurrentPage.SetActive(false);
        HistoryPage.SetActive(false);
        RulesPage.SetActive(false);

        if (tabClicked == TabSet.Tabs[0])
        {
            CurrentPage.SetActive(true);
        }
        else if (tabClicked == TabSet.Tabs[1])
        {
            HistoryPage.SetActive(true);
        }
        else if (tabClicked == TabSet.Tabs[2])
        {
            RulesPage.SetActive(true);
        }
    }
}
