/*
 * Handles the server's tournament requests for the user on each slot machine. RequestTournament
 * asks for a leaderboard of recorded opponents, builds a Tournament from the reply and passes it
 * to every caller waiting on that machine. CompleteTournament logs stats, uploads the user's own
 * run and asks for the next tournament. UpdatePlayer and GetPlayer register or look up the user's
 * player record with a Facebook-derived or generated screen name and store it as UserPlayer, which
 * Ready checks. Shared flags and sets allow one player request, one tournament request per machine
 * and one upload per machine in flight at a time.
 */
using Engine;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TournamentManger
{
    public const int DEFAULT_DELAY = 30;

    /// <summary>
    /// True while a player request from UpdatePlayer or GetPlayer is pending. Both return early
    /// while it is set, and every reply or error path clears it.
    /// </summary>
    protected bool userRequested = false;
    /// <summary>
    /// Maps each machine with a tournament request in flight to the success callbacks waiting for
    /// it. IsTournamentInializing reports whether a machine's key is present.
    /// </summary>
    protected Dictionary<string, List<Action<Tournament>>> tournamentsRequested = new Dictionary<string, List<Action<Tournament>>>();
    /// <summary>
    /// Machines whose score upload is pending, so SubmitTournamentEntry sends at most one upload
    /// per machine at a time.
    /// </summary>
    protected HashSet<string> turnsBeingSent = new HashSet<string>();

    public bool Ready { get { return UserManager.Instance.User.TournamentCollection.UserPlayer != null; } }
    public bool InializingUser { get { return userRequested; } }
    public bool IsTournamentInializing(string machineName) { return tournamentsRequested.ContainsKey(machineName); }
    

    /// <summary>
    /// Requests a new tournament for machineName. delay sets the tournament's start time that many
    /// seconds after this call. Expects Ready to be true, since the request includes the user's
    /// player fields.
    /// </summary>
    public void RequestTournament(string machineName, int delay = 0, Action<Tournament> success = null, Action error = null)
    {
        var user = UserManager.Instance.User;

        var config = GameConfig.Instance.GetTournamentConfigForMachine(machineName);

        // Without a config, nothing is sent and no callback runs. A second call while a request is
        // in flight only adds its success callback to the waiting list; its error callback is not
        // kept.
        if (config == null || tournamentsRequested.ContainsKey(machineName))
        {
            if (tournamentsRequested.ContainsKey(machineName))
            {
                tournamentsRequested[machineName].Add(success);
            }
            return;
        }
        
        // The level is at least 1, which also keeps the divisor above zero. The query amount is
        // the level's last bet divided by the level, then scaled: level 10, last bet 500 and
        // scalar 2 give 500 / 10 * 2 = 100.
        int queryLevel = Math.Max(user.Level.LevelNum, 1);
        double queryAmount = GameConfig.Instance.GetBetsForLevel(queryLevel).Last().BetAmount / queryLevel * config.TargetScoreScalar;

        // The entry is made before sending, so later calls for the same machine join this request.
        tournamentsRequested[machineName] = new List<Action<Tournament>>() { success };

        var requestManager = PersistedLogicManager.Instance.RequestManager;
        var player = user.TournamentCollection.UserPlayer;
        var playerData = new Dictionary<string, object>()
        { 
            { "screenName", player.Name },
            { "networkId_Facebook", player.FacebookId },
            { "gameUserId", player.GameId }
        };

        // The start time is taken now, not when the reply arrives.
        var startTime = DateTime.UtcNow + TimeSpan.FromSeconds(delay);

        requestManager.SendRequest("getMachineLeaderboard", new Dictionary<string, object>
        {
            {"player", playerData},
            {"machineName", machineName},
            {"level", queryLevel},
            {"queryAmount", queryAmount},
            {"duration", config.Time}
        },
        result =>
        {
            var tournament = new Tournament()
            {
                UserCurrentScore = 0,
                UserSpinCount = 0,
                UserTotalBet = 0,
                HasWonOneSpin = false,
                UserRecording = new List<TournamentDataPoint>(),
                Duration = TimeSpan.FromSeconds(GameConfig.Instance.GetTournamentConfigForMachine(machineName).Time),
                StartTime = startTime,
                UserLevelAtTournamentStart = queryLevel,

                Opponents = ParseOpponents(result.ContainsKey("opponents") ? result["opponents"] as List<object> : null)
            };

            // A reply without an opponents list counts as a failure. The waiting callbacks are
            // dropped and only this call's error callback runs.
            if (tournament.Opponents == null)
            {
                tournamentsRequested.Remove(machineName);
                if (error != null)
                {
                    error();
                }
                return;
            }

            user.SetTournamentForMachine(machineName, tournament);

            // The tournament is stored even if the waiting entry has since been removed, but in
            // that case no callbacks run.
            if (!tournamentsRequested.ContainsKey(machineName))
            {
                return;
            }
            foreach (Action<Tournament> action in tournamentsRequested[machineName])
            {
                if (action != null)
                {
                    // Each waiter receives the tournament as read back from the user, not the
                    // local object.
                    action(user.GetTournamentForMachine(machineName));
                }
            }
            tournamentsRequested.Remove(machineName);
        },
        e =>
        {
            // Drops every waiting success callback for the machine and runs only this call's error
            // callback.
            Debug.LogError(e.ToString());
            if (tournamentsRequested.ContainsKey(machineName))
            {
                tournamentsRequested.Remove(machineName);
            }
            if (error != null)
            {
                error();
            }
        });
    }

    /// <summary>
    /// Turns the server's opponents list into entrants, drops any that ParseOpponent rejects, and
    /// sorts them by CurrentScore from highest to lowest. Returns null only for a null list, which
    /// RequestTournament treats as failure; an empty list gives an empty result.
    /// </summary>
    protected List<TournamentEntrant> ParseOpponents(List<object> opponentObjects)
    {
        if (opponentObjects == null)
        {
            return null;
        }

        var opponents = new List<TournamentEntrant>();

        foreach (var opponentObject in opponentObjects)
        {
            var opponent = this.ParseOpponent(opponentObject as IEnumerable<KeyValuePair<string, object>>);
            if (opponent == null)
            {
                continue;
            }

            opponents.Add(opponent);
        }

        opponents.Sort((t1, t2) => Math.Sign(t2.CurrentScore - t1.CurrentScore));

        return opponents;
    }

    /// <summary>
    /// Builds an entrant from its key/value pairs, reading only player and runData. The result is
    /// null unless both give a value. A player value that is not a ParseObject still gives a
    /// player, with a generated name.
    /// </summary>
    protected TournamentEntrant ParseOpponent(IEnumerable<KeyValuePair<string, object>> opponentData)
    {
        var opponent = new TournamentEntrant() { CurrentScore = 0 };

        foreach (var kvp in opponentData)
        {
            switch (kvp.Key)
            {
                case "player":
                    opponent.Player = ParsePlayer(kvp.Value as Parse.ParseObject);
                    break;
                case "runData":
                    opponent.Recording = ParseRecording(kvp.Value as string);
                    break;
            }
        }

        return opponent.Player == null || opponent.Recording == null ? null : opponent;
    }

    /// <summary>
    /// Reads a JSON array of objects holding time, start and end numbers. If the string is not a
    /// JSON array, or any element is not an object, the whole recording is null and the entrant is
    /// dropped.
    /// </summary>
    private static List<TournamentDataPoint> ParseRecording(string json)
    {
        if (json == null)
        {
            return null;
        }

        var dataObject = MiniJSON.Json.Deserialize(json) as List<object>;
        if (dataObject == null)
        {
            return null;
        }

        var recording = new List<TournamentDataPoint>();
        foreach (var rawDataPoint in dataObject)
        {
            var dataPoint = rawDataPoint as Dictionary<string, object>;
            if (dataPoint == null)
            {
                return null;
            }

            // time is in seconds, so 12.5 becomes a 12.5-second TimeSpan.
            var time = TimeSpan.FromSeconds(Util.FloatFromObject(dataPoint["time"]));
            var start = Util.FloatFromObject(dataPoint["start"]);
            var end = Util.FloatFromObject(dataPoint["end"]);

            recording.Add(new TournamentDataPoint() { Time = time, StartScore = start, EndScore = end });
        }
        return recording;
    }

    /// <summary>
    /// A missing screenName or networkId_Facebook falls back to an empty string, but gameUserId is
    /// read without a presence check. With no player object, the entrant gets only a generated name
    /// and no GameId, so SubmitTournamentStats does not count it as a real player.
    /// </summary>
    private static TournamentPlayer ParsePlayer(Parse.ParseObject playerData)
    {
        if (playerData == null)
        {
            return new TournamentPlayer() { Name = NameGenerator.GenerateName() };
        }

        var player = new TournamentPlayer()
        {
            Name = playerData.ContainsKey("screenName") ? playerData.Get<string>("screenName") : string.Empty,
            FacebookId = playerData.ContainsKey("networkId_Facebook") ? playerData.Get<string>("networkId_Facebook") : string.Empty,
            GameId = playerData.Get<string>("gameUserId")
        };

        // Logs an error when the server returns the current user as an opponent, but still returns
        // the player.
        if (player.GameId == UserManager.Instance.User.UserID)
        {
            Debug.LogError("Filtering failed!!!");
        }

        return player;
    }

    /// <summary>
    /// Registers or refreshes the user's player record. Runs only when the Tournaments or
    /// TournamentRecordingEnabled experiment equals 1 and no player request is pending.
    /// </summary>
    public void UpdatePlayer()
    {
        var tournamentsEnabled = UserManager.Instance.GetExperiment("Tournaments") == 1;
        var recordingEnabled = UserManager.Instance.GetExperiment("TournamentRecordingEnabled") == 1;
        if (!tournamentsEnabled && !recordingEnabled || userRequested)
        {
            return;
        }
        userRequested = true;
        var user = UserManager.Instance.User;

        // A Facebook user who is not logged in gets no update and the pending flag is cleared.
        // Otherwise a logged-in session supplies the name and FB.UserId.
        if (user.IsFBUser || FB.IsLoggedIn)
        {
            if (!FB.IsLoggedIn)
            {
                userRequested = false;
                return;
            }
            this.GetFacebookUserName(name =>
            {
                this.UpdatePlayerInner(name, FB.UserId, user);
            });
        }
        else
        {
            var name = NameGenerator.GenerateName();
            this.UpdatePlayerInner(name, string.Empty, user);
        }
    }

    /// <summary>
    /// Sends updatePlayer and, on a playerNotFound reply, sends createPlayer with the same fields.
    /// UserPlayer is set only after the server accepts one of them; any other updatePlayer reply
    /// counts as success.
    /// </summary>
    private void UpdatePlayerInner(string screenName, string fbId, Engine.User user)
    {
        var player = new TournamentPlayer()
        {
            Name = screenName,
            FacebookId = fbId,
            GameId = user.UserID
        };

        var requestObject = new Dictionary<string, object>()
            {
                { "screenName", player.Name },
                { "networkId_Facebook", player.FacebookId },
                { "gameUserId", player.GameId }
            };
        var requestManager = PersistedLogicManager.Instance.RequestManager;

        requestManager.SendRequest("updatePlayer", requestObject,
            updateResult =>
            {
                var status = updateResult["response"] as string;

                if (status != null && status == "playerNotFound")
                {
                    // Expected failure mode, actionable error
                    requestManager.SendRequest("createPlayer", requestObject,
                        createResult =>
                        {
                            user.TournamentCollection.UserPlayer = player;
                            userRequested = false;
                        },
                        e =>
                        {
                            userRequested = false;
                        });
                }
                else
                {
                    // Success case
                    user.TournamentCollection.UserPlayer = player;
                    userRequested = false;
                }
            },
            e =>
            {
                // Something went wrong
                userRequested = false;
            });
    }

    /// <summary>
    /// Looks up the user's player by game user id, with the same gating as UpdatePlayer. A
    /// playerNotFound reply leads to CreatePlayerInner with a Facebook or generated name, and the
    /// pending flag stays set until that create finishes.
    /// </summary>
    public void GetPlayer()
    {
        var tournamentsEnabled = UserManager.Instance.GetExperiment("Tournaments") == 1;
        var recordingEnabled = UserManager.Instance.GetExperiment("TournamentRecordingEnabled") == 1;
        if (!tournamentsEnabled && !recordingEnabled || userRequested)
        {
            return;
        }
        userRequested = true;
        var user = UserManager.Instance.User;

        var requestManager = PersistedLogicManager.Instance.RequestManager;
        requestManager.SendRequest("getPlayer", new Dictionary<string, object>() { { "gameUserId", user.UserID } },
            result =>
            {
                var status = result["response"] as string;
                if (status != null)
                {
                    if (status == "playerNotFound")
                    {
                        if (user.IsFBUser || FB.IsLoggedIn)
                        {
                            if (!FB.IsLoggedIn)
                            {
                                userRequested = false;
                                return;
                            }
                            this.GetFacebookUserName(name =>
                            {
                                this.CreatePlayerInner(name, FB.UserId, user, requestManager);
                            });
                        }
                        else
                        {
                            var name = NameGenerator.GenerateName();
                            this.CreatePlayerInner(name, string.Empty, user, requestManager);
                        }
                        return;
                    }
                }

                // Otherwise the response should be a dictionary whose player entry is a
                // ParseObject. If either is missing, UserPlayer is left as it was.
                var dataDict = result["response"] as Dictionary<string, object>;

                if (dataDict != null) 
                {
                    var playerData = dataDict["player"] as Parse.ParseObject;
                    if(playerData != null)
                    {
                        user.TournamentCollection.UserPlayer = new TournamentPlayer()
                        { 
                            Name = playerData.ContainsKey("screenName") ? playerData.Get<string>("screenName") : string.Empty,
                            FacebookId = playerData.ContainsKey("networkId_Facebook") ? playerData.Get<string>("networkId_Facebook") : string.Empty,
                            GameId = playerData.Get<string>("gameUserId")
                        };
                    }
                }
                userRequested = false;
            },
            error =>
            {
                userRequested = false;
            });
    }

    /// <summary>
    /// Creates the player record and stores it as UserPlayer on success; success and error both
    /// clear the pending flag.
    /// </summary>
    private void CreatePlayerInner(string screenName, string fbId, Engine.User user, ParseRequestManager requestManager)
    {
        var player = new TournamentPlayer()
        {
            Name = screenName,
            FacebookId = fbId,
            GameId = user.UserID
        };

        requestManager.SendRequest("createPlayer", new Dictionary<string, object>()
            {
                { "screenName", player.Name },
                { "networkId_Facebook", player.FacebookId },
                { "gameUserId", player.GameId }
            },
            createResult =>
            {
                user.TournamentCollection.UserPlayer = player;
                userRequested = false;
            },
            error =>
            {
                userRequested = false;
            });
    }

    /// <summary>
    /// Builds a screen name from the Facebook profile: the first name, a space, the first letter of
    /// the last name and a period. Empty parts are replaced by generated ones, and a failed call or
    /// unreadable reply gives a fully generated name. When not logged in, onSuccess is never
    /// called.
    /// </summary>
    public void GetFacebookUserName(Action<string> onSuccess)
    {
        if (FB.IsLoggedIn)
        {
            FB.API("me?fields=first_name,last_name", Facebook.HttpMethod.GET, result =>
            {
                if (string.IsNullOrEmpty(result.Error))
                {
                    var resultDict = Facebook.MiniJSON.Json.Deserialize(result.Text) as Dictionary<string, object>;
                    if(resultDict == null)
                    {
                        onSuccess(NameGenerator.GenerateName());
                        return;
                    }

                    var first = resultDict["first_name"] as string;
                    var last = resultDict["last_name"] as string;
                    last = string.IsNullOrEmpty(last) ? NameGenerator.GenerateLast() : last.Substring(0, 1);
                    first = string.IsNullOrEmpty(first) ? NameGenerator.GenerateFirst() : first;
                    
                    onSuccess(first + " " + last + ".");
                }
                else
                {
                    onSuccess(NameGenerator.GenerateName());
                }
            });
        }
    }

    /// <summary>
    /// Clears the user's tournament and optionally submits their game stats to parse, and recaptures a new tournament for the user.
    /// </summary>
    /// <param name="machineName">Machine name to clear and submit</param>
    public void CompleteTournament(string machineName, int delay = 0, Action<Tournament> callback = null)
    {
        var user = UserManager.Instance.User;

        // Only submit stats if the user was able to win
        if (user.GetTournamentForMachine(machineName).HasWonOneSpin)
        {
            // Stats and the upload both read the machine's tournament, so they run before
            // ClearTournamentForMachine below. Assumes a tournament exists for the machine.
            user.CompleteTurn(machineName);
            SubmitTournamentStats(machineName, user);
            SubmitTournamentEntry(machineName);
        }

        // If we haven't queued 
        if (!this.IsTournamentInializing(machineName))
        {
            // When a request is already in flight it is not repeated, and callback is not added to
            // it.
            this.RequestTournament(machineName, delay, callback);
        }

        user.ClearTournamentForMachine(machineName);
    }

    /// <summary>
    /// Sends tournament stats to the stats manager.
    /// </summary>
    /// <param name="machineName">The machine whose tournament stats are sent.</param>
    /// <param name="user">The user who played the tournament.</param>
    public static void SubmitTournamentStats(string machineName, Engine.User user)
    {
        var tournament = user.GetTournamentForMachine(machineName);

        // place + 1 below reports a place of 0 as 1.
        var place = user.GetPlaceInTournament(machineName);    
        var totalBet = tournament.UserTotalBet;
        // maxBetAtLevel holds the level at tournament start. It selects the bet list whose last
        // entry is logged as max_bet_at_level.
        var maxBetAtLevel = tournament.UserLevelAtTournamentStart;
        var maxBet = GameConfig.Instance.GetBetsForLevel(maxBetAtLevel).Last().BetAmount;
        var spins = tournament.UserSpinCount;
        var totalWon = tournament.UserCurrentScore;
        // Only opponents with a non-empty GameId count as real players.
        var realPlayers = tournament.Opponents.Count(entrant => !string.IsNullOrEmpty(entrant.Player.GameId));
        var tournamentCount = user.TournamentCollection.TournamentsPlayed;

        // submit the stats
        StatsManager.Instance.LogEvent("tournament", new Dictionary<string, object>
        {
            { "place", place + 1 },
            { "total_bet", totalBet},
            { "max_bet_at_level", maxBet},
            { "spins", spins},
            { "machine", machineName },
            { "total_credits_won", totalWon },
            { "real_players", realPlayers },   
            { "tournament_count", tournamentCount }
        });
    }

    /// <summary>
    /// Uploads the user's recorded run for the machine when the TournamentRecordingEnabled
    /// experiment equals 1 and no upload for that machine is pending. The machine stays in
    /// turnsBeingSent until the server replies or the request fails.
    /// </summary>
    public void SubmitTournamentEntry(string machineName)
    {
        var recordingEnabled = UserManager.Instance.GetExperiment("TournamentRecordingEnabled") == 1;
        if (!recordingEnabled || turnsBeingSent.Contains(machineName))
        {
            return;
        }
        turnsBeingSent.Add(machineName);
        var user = UserManager.Instance.User;

        var requestManager = PersistedLogicManager.Instance.RequestManager;
        var tournament = user.GetTournamentForMachine(machineName);

        // Times are cut to whole seconds and scores are rounded up, so a point at 12.7 s going
        // from 99.2 to 150.01 is sent as 12, 100 and 151.
        var dataPoints = tournament.UserRecording.Select(tournamentDataPoint => new Dictionary<string, object> 
            { 
                { "time", (int)tournamentDataPoint.Time.TotalSeconds },
                { "start", (int)Math.Ceiling(tournamentDataPoint.StartScore) },
                { "end", (int)Math.Ceiling(tournamentDataPoint.EndScore) } 
            }).ToList();

        // An empty recording sends nothing and frees the machine for a later upload.
        if (dataPoints.Count == 0)
        {
            turnsBeingSent.Remove(machineName);
            return;
        }

        // runData is sent as a JSON string with the same time, start and end keys that
        // ParseRecording reads for opponents.
        var dataPointJson = MiniJSON.Json.Serialize(dataPoints);
        var userPlayer = user.TournamentCollection.UserPlayer;

        requestManager.SendRequest("uploadScore", new Dictionary<string, object>
            {
                {"player", new Dictionary<string, object>()
                        { 
                           {"screenName", userPlayer.Name},
                           {"networkId_Facebook", userPlayer.FacebookId},
                           {"gameUserId", userPlayer.GameId}
                        }
                },
                {"machineName", machineName},
                {"level", user.Level.LevelNum},
                {"finalScore", tournament.UserCurrentScore},
                {"runData", dataPointJson}
            },
            result =>
            {
                turnsBeingSent.Remove(machineName);
            },
            error =>
            {
                turnsBeingSent.Remove(machineName);
            });
    }
}
