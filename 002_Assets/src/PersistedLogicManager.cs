/*
 * Singleton that survives scene loads, owns the request and tournament managers, and runs
 * lobby-wide timed logic every physics step. When enabled, the jackpot reset logic turns each
 * reset entry from the user model into a toast that names a generated winner, optionally limited
 * to one machine. With tournaments off, it only completes expired tournaments, and only if
 * recording is on. With tournaments on and the manager ready, it may request missing precached
 * tournaments, then settles expired ones: it grants rewards and toasts placements in the top 50.
 */
using Assets.SlotMachineLogic;
using Engine;
using Holoville.HOTween;
using Parse;
using System;
using System.Collections.Generic;
using UnityEngine;

public class PersistedLogicManager : MonoBehaviour
{
    public static PersistedLogicManager Instance { get; private set; }

    public ParseRequestManager RequestManager { get; private set; }
    public TournamentManger TournamentManger { get; private set; }

    public tk2dSpriteCollection FakeProfilePics;

    bool FirstToasterUpdate = true;
    bool RunJackpotResetLogic = false;

    void Awake()
    {
        // Each new Awake overwrites Instance; DontDestroyOnLoad keeps this object and the
        // ParseRequestManager added to it alive across scene loads.
        DontDestroyOnLoad(gameObject);
        Instance = this;
        RequestManager = gameObject.AddComponent<ParseRequestManager>();
        UI = (UILogic)GameObject.FindObjectOfType(typeof(UILogic));
        TournamentManger = new TournamentManger();
        // The user has loaded before this scene: ask the tournament server for its player.
        TournamentManger.GetPlayer();
    }

    public void StartJackpotResetLogic()
    {
        RunJackpotResetLogic = true;
    }

    public void SuspendJackpotResetLogic()
    {
        RunJackpotResetLogic = false;
    }

    void FixedUpdate()
    {
        User User = UserManager.Instance.User;

        // Anything requiring Unity stuff on the main thread !can't go into User bc its a Model, without polluting it with a bunch of crap
        if (RunJackpotResetLogic)
        {
            // On the first run with reset logic on, at most two toasts are shown even if five
            // entries match; later runs toast every matching entry.
            int loops = 0;
            List<User.ResetEntry> changeList = User.InitJackpotCounters();
            foreach (var entry in changeList)
            {
                // A null or empty Filter shows resets for all machines; otherwise only those of
                // the filtered machine.
                if (String.IsNullOrEmpty(Filter) || entry.MachineName == Filter)
                {
                    string jackpotName = String.Empty;
                    // An unknown jackpot key leaves the display name empty in the toast text.
                    switch (entry.JackpotName)
                    {
                        case "MiniJackpot":
                            jackpotName = "Mini Jackpot";
                            break;
                        case "MajorJackpot":
                            jackpotName = "Major Jackpot";
                            break;
                        case "GrandJackpot":
                            jackpotName = "Grand Jackpot";
                            break;
                    }
                    UI.ShowProgressiveToaster(new ToasterConfig
                    {
                        Title = NameGenerator.GenerateName() + " just won the " + jackpotName + ": " + String.Format("{0:n0}", entry.JackpotValue) + "!"
                    });
                    loops++;
                    if (loops >= 2 && FirstToasterUpdate)
                    {
                        break;
                    }
                }
            }
            FirstToasterUpdate = false;
        }

        // Both flags compare the experiment value with 1, so any other value counts as off.
        bool TournamentsEnabled = (UserManager.Instance.GetExperiment("Tournaments") == 1);
        bool ShouldRecordTournaments = (UserManager.Instance.GetExperiment("TournamentRecordingEnabled") == 1);

        if (!TournamentsEnabled)
        {
            if (!ShouldRecordTournaments)
            {
                return;
            }

            // We still want to drop tournaments in the User object if they expire and then flush then with the User Data.
            Dictionary<string, Tournament>.KeyCollection keys = User.TournamentCollection.Tournaments.Keys;
            foreach (string id in keys)
            {
                if (!User.HasTournamantExpired(id))
                {
                    continue;
                }

                // For now Complete the tournament here, and give no award
                TournamentManger.CompleteTournament(id);
            }
            return;
        }

        if (!TournamentManger.Ready)
        {
            return;
        }

        // Looks for Tournaments that are being precached and loads them in if not already loaded
        if (UserManager.Instance.GetExperiment("PrecacheTournaments") == 1)
        {
            foreach (TournamentConfig cfg in GameConfig.Instance.TournamentConfigs)
            {
                string Id = cfg.Id;
                if (!User.HasTournamentForMachine(Id) && !TournamentManger.IsTournamentInializing(Id))
                {
                    TournamentManger.RequestTournament(Id);
                }
            }
        }


        var expiredTournaments = User.UpdateTournaments();
        foreach (string id in expiredTournaments)
        {
            // The filtered machine's expired tournament is not settled or completed here.
            if (id == Filter)
            {
                continue;
            }

            Tournament tournament = User.GetTournamentForMachine(id);

            // If the user didn't win any spins, then we shouldn't deliver them rewards.
            if (!tournament.HasWonOneSpin)
            {
                continue;
            }

            if (UserManager.Instance.User.TournamentsDisabled == false)
            {
                // place is zero-based, so the toast shows place + 1; the reward is granted for any
                // place, but only places 0 to 49 are announced.
                int place = User.GetPlaceInTournament(id);
                double award = User.GrantTournamentReward(id);

                if (place < 50)
                {
                    UI.ShowProgressiveToaster(new ToasterConfig { Title = "You placed " + (place + 1).Ordinal() + " in the " + GameConfig.Instance.GetDisplayString(id) + " tournament: +" + award + " credits!" });
                    UI.UpdateCredits(UserManager.Instance.User.Credits, false);
                }
            }

            // Reached only for tournaments in which the user won at least one spin; it runs even
            // when rewards are disabled.
            TournamentManger.CompleteTournament(id);
        }
    }

    string Filter;
    public UILogic UI;

    public void SetMachineFilter(string filter)
    {
        Filter = filter;
    }
}
