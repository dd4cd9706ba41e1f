// Stands in for the game's server code on the App42 cloud, the custom code "RalreVioNetworkAPI": it answers each
// command of the game from the accounts, challenges, game events and league accounts it keeps.
// Every answer echoes "Command" and carries "Result" (0 = done).
// The environment variable CLOUD_FILE names the JSON file that keeps them, and the cloud's Facebook accounts (an id, a
// name, the friends' ids), between launches, shared by the launches that name it: read before each command, sign-in and
// Facebook sign-in, written after each command. Without it they live in memory.
using System;
using System.Collections.Generic;
using System.IO;
using SimpleJSON;

namespace com.shephertz.app42.paas.sdk.csharp
{
    public static class RalreVioNetworkAPI
    {
        public const string Name = "RalreVioNetworkAPI";
        public const int StartingCoins = 1100;
        private static readonly string[] GameNames = { "triples", "21", "ultimaPosesion", "mates", "tripleslanderex" };

        private class Account
        {
            public string UserName, Password, ProfileName, Email = "", FacebookId = "", Team = "", Player = "0", BoughtDunks = "", DeviceId = "", Phone = "", PushService = "True";
            public int Credentials, Coins = StartingCoins;
            public JObject Stats = new JSONClass(), PlayersBought = new JSONClass();
            public Dictionary<string, string[]> GameEvents = new Dictionary<string, string[]>();
        }

        private class Challenge
        {
            public int Id;
            public Account Challenger, Challenged;
            public string Game, GameEvent, TeamChallenger, TeamChallenged, PlayerChallenger, PlayerChallenged;
            public Dictionary<string, JObject> Results = new Dictionary<string, JObject>();
        }

        // Server settings: the version clients must run (null: the one the game ships) and the maintenance switch.
        public static string Version;
        public static bool Maintenance;

        private static List<Account> _accounts = new List<Account>();
        private static List<Challenge> _challenges = new List<Challenge>();
        private static Dictionary<string, KeyValuePair<string, int>> _league = new Dictionary<string, KeyValuePair<string, int>>();
        private static List<JObject> _gameEvents = new List<JObject>();
        private static HashSet<string> _gamesWeekEmails = new HashSet<string>();
        private static int _lastGuest, _lastChallenge;
        private static Random _random = new Random(42);
        private static string CloudFile
        {
            get { return Environment.GetEnvironmentVariable("CLOUD_FILE"); }
        }

        internal static void Reset()
        {
            _accounts.Clear();
            _challenges.Clear();
            _league.Clear();
            _gameEvents.Clear();
            _gamesWeekEmails.Clear();
            _lastGuest = _lastChallenge = 0;
            Version = null;
            Maintenance = false;
        }

        // An account of the league's web portal: its e-mail, password and credentials level (1 or more).
        public static void AddLeagueAccount(string email, string password, int credentials)
        {
            _league[email] = new KeyValuePair<string, int>(password, credentials);
        }

        // A game event (contest) as the operators publish it: Type, Title, Game (its id), TargetGame, StartDate...
        public static void AddGameEvent(string gameEventJson)
        {
            _gameEvents.Add(JSON.Parse(gameEventJson));
        }

        internal static bool HasFacebookId(string facebookId)
        {
            return Find(a => a.FacebookId == facebookId) != null;
        }

        internal static JObject Run(JSONClass request)
        {
            Load();
            JSONClass answer = new JSONClass();
            answer.Add("Command", request["Command"].Value);
            answer.Add("Result", Handle(request["Command"].Value, request, answer).ToString());
            Save();
            return answer;
        }

        // The cloud file as the last launch that named it left it (a missing file: the cloud as it is).
        internal static void Load()
        {
            if (string.IsNullOrEmpty(CloudFile) || !File.Exists(CloudFile))
                return;
            JObject cloud = JSON.Parse(File.ReadAllText(CloudFile));
            Reset();
            Version = cloud["Version"];
            Maintenance = cloud["Maintenance"].AsBool;
            _lastGuest = cloud["LastGuest"].AsInt;
            _lastChallenge = cloud["LastChallenge"].AsInt;
            foreach (JObject j in cloud["LeagueAccounts"].Childs)
                AddLeagueAccount(j["Email"].Value, j["Password"].Value, j["Credentials"].AsInt);
            foreach (JObject j in cloud["GameEvents"].Childs)
                _gameEvents.Add(j);
            foreach (JObject j in cloud["GamesWeekEmails"].Childs)
                _gamesWeekEmails.Add(j.Value);
            App42Cloud.Facebook.Clear();
            foreach (JObject j in cloud["FacebookAccounts"].Childs)
            {
                App42Cloud.FacebookAccount facebook = new App42Cloud.FacebookAccount();
                facebook.Name = j["Name"].Value;
                foreach (JObject friend in j["Friends"].Childs)
                    facebook.Friends.Add(friend.Value);
                App42Cloud.Facebook[j["Id"].Value] = facebook;
            }
            foreach (JObject j in cloud["Accounts"].Childs)
            {
                Account x = new Account();
                x.UserName = j["UserName"].Value;
                x.Password = j["Password"].Value;
                x.ProfileName = j["ProfileName"].Value;
                x.Email = j["Email"].Value;
                x.FacebookId = j["FacebookId"].Value;
                x.Team = j["Team"].Value;
                x.Player = j["Player"].Value;
                x.BoughtDunks = j["BoughtDunks"].Value;
                x.DeviceId = j["DeviceId"].Value;
                x.Phone = j["Phone"].Value;
                x.PushService = j["PushService"].Value;
                x.Credentials = j["ValbezaUser"].AsInt;
                x.Coins = j["Coins"].AsInt;
                x.Stats = j["Stats"];
                x.PlayersBought = j["PlayersBought"];
                foreach (KeyValuePair<string, JObject> e in j["GameEvents"].AsObject)
                    x.GameEvents[e.Key] = new string[] { e.Value[0].Value, e.Value[1].Value };
                App42Cloud.CreateUser(x.UserName, x.Password, string.Empty);
                _accounts.Add(x);
            }
            foreach (JObject j in cloud["Challenges"].Childs)
            {
                Challenge c = new Challenge();
                c.Id = j["IdChallenge"].AsInt;
                c.Challenger = Find(x => x.UserName == j["Challenger"].Value);
                c.Challenged = Find(x => x.UserName == j["Challenged"].Value);
                c.Game = j["Game"].Value;
                c.GameEvent = j["GameEvent"].Value;
                c.TeamChallenger = j["TeamChallenger"].Value;
                c.TeamChallenged = j["TeamChallenged"].Value;
                c.PlayerChallenger = j["PlayerChallenger"].Value;
                c.PlayerChallenged = j["PlayerChallenged"].Value;
                foreach (KeyValuePair<string, JObject> result in j["Result"].AsObject)
                    c.Results.Add(result.Key, result.Value);
                _challenges.Add(c);
            }
        }

        // Writes the cloud file whole, under a new name first, so that a launch reading it never sees half of it.
        private static void Save()
        {
            if (string.IsNullOrEmpty(CloudFile))
                return;
            JSONClass cloud = new JSONClass();
            if (Version != null)
                cloud.Add("Version", Version);
            cloud.Add("Maintenance", Maintenance ? "true" : "false");
            cloud.Add("LastGuest", _lastGuest.ToString());
            cloud.Add("LastChallenge", _lastChallenge.ToString());
            JArray list = new JArray();
            foreach (KeyValuePair<string, KeyValuePair<string, int>> league in _league)
            {
                JSONClass j = new JSONClass();
                j.Add("Email", league.Key);
                j.Add("Password", league.Value.Key);
                j.Add("Credentials", league.Value.Value.ToString());
                list.Add(j);
            }
            cloud.Add("LeagueAccounts", list);
            list = new JArray();
            foreach (JObject gameEvent in _gameEvents)
                list.Add(gameEvent);
            cloud.Add("GameEvents", list);
            list = new JArray();
            foreach (string email in _gamesWeekEmails)
                list.Add(email);
            cloud.Add("GamesWeekEmails", list);
            list = new JArray();
            foreach (KeyValuePair<string, App42Cloud.FacebookAccount> facebook in App42Cloud.Facebook)
            {
                JSONClass j = new JSONClass();
                j.Add("Id", facebook.Key);
                j.Add("Name", facebook.Value.Name);
                JArray friends = new JArray();
                foreach (string friend in facebook.Value.Friends)
                    friends.Add(friend);
                j.Add("Friends", friends);
                list.Add(j);
            }
            cloud.Add("FacebookAccounts", list);
            list = new JArray();
            foreach (Account x in _accounts)
            {
                JSONClass j = new JSONClass();
                Profile(j, x);
                j.Add("Email", x.Email);
                j.Add("DeviceId", x.DeviceId);
                j.Add("Phone", x.Phone);
                j.Add("PushService", x.PushService);
                JSONClass gameEvents = new JSONClass();
                foreach (KeyValuePair<string, string[]> e in x.GameEvents)
                {
                    JArray choice = new JArray();
                    choice.Add(e.Value[0]);
                    choice.Add(e.Value[1]);
                    gameEvents.Add(e.Key, choice);
                }
                j.Add("GameEvents", gameEvents);
                list.Add(j);
            }
            cloud.Add("Accounts", list);
            list = new JArray();
            foreach (Challenge c in _challenges)
                list.Add(DescribeWithResults(c));
            cloud.Add("Challenges", list);
            File.WriteAllText(CloudFile + "." + Environment.ProcessId, cloud.ToString());
            File.Move(CloudFile + "." + Environment.ProcessId, CloudFile, true);
        }

        private static Account Find(Predicate<Account> match)
        {
            return _accounts.Find(match);
        }

        private static int League(string email, string password)
        {
            KeyValuePair<string, int> account;
            return _league.TryGetValue(email, out account) && account.Key == password ? account.Value : 0;
        }

        private static string ServerVersion()
        {
            if (Version != null)
                return Version;
            UnityEngine.TextAsset shipped = UnityEngine.Resources.Load("version") as UnityEngine.TextAsset;
            return shipped != null ? JSON.Parse(shipped.text)["Version"].Value : string.Empty;
        }

        private static int Score(Account account, string game)
        {
            return Math.Max(account.Stats[game]["Training"]["BestScore"].AsInt, account.Stats[game]["MultiPlayer"]["BestScore"].AsInt);
        }

        private static int Position(Account account, string game)
        {
            return 1 + _accounts.FindAll(a => Score(a, game) > Score(account, game)).Count;
        }

        private static JArray Ranking(string game, Predicate<Account> match)
        {
            List<Account> ranked = _accounts.FindAll(match);
            ranked.Sort((a, b) => Score(b, game).CompareTo(Score(a, game)));
            JArray rows = new JArray();
            foreach (Account a in ranked)
            {
                JSONClass row = new JSONClass();
                row.Add("ProfileName", a.ProfileName);
                row.Add("UserName", a.UserName);
                row.Add("Game", game);
                row.Add("Team", a.Team);
                row.Add("Score", Score(a, game).ToString());
                row.Add("FacebookId", a.FacebookId);
                rows.Add(row);
            }
            return rows;
        }

        private static void Profile(JSONClass answer, Account account)
        {
            answer.Add("UserName", account.UserName);
            answer.Add("Password", account.Password);
            answer.Add("ProfileName", account.ProfileName);
            answer.Add("ValbezaUser", account.Credentials.ToString());
            answer.Add("FacebookId", account.FacebookId);
            answer.Add("Team", account.Team);
            answer.Add("Player", account.Player);
            answer.Add("Coins", account.Coins.ToString());
            answer.Add("Stats", account.Stats);
            answer.Add("PlayersBought", account.PlayersBought);
            answer.Add("BoughtDunks", account.BoughtDunks);
        }

        private static JSONClass Describe(Challenge c)
        {
            JSONClass j = new JSONClass();
            j.Add("IdChallenge", c.Id.ToString());
            j.Add("Challenger", c.Challenger.UserName);
            j.Add("Challenged", c.Challenged.UserName);
            j.Add("ChallengerName", c.Challenger.ProfileName);
            j.Add("ChallengedName", c.Challenged.ProfileName);
            j.Add("ChallengerFacebookId", c.Challenger.FacebookId);
            j.Add("ChallengedFacebookId", c.Challenged.FacebookId);
            j.Add("Game", c.Game);
            j.Add("GameEvent", c.GameEvent);
            j.Add("TeamChallenger", c.TeamChallenger);
            j.Add("TeamChallenged", c.TeamChallenged);
            j.Add("PlayerChallenger", c.PlayerChallenger);
            j.Add("PlayerChallenged", c.PlayerChallenged);
            return j;
        }

        private static JSONClass DescribeWithResults(Challenge c)
        {
            JSONClass j = Describe(c);
            JSONClass results = new JSONClass();
            foreach (KeyValuePair<string, JObject> result in c.Results)
                results.Add(result.Key, result.Value);
            j.Add("Result", results);
            return j;
        }

        // How many results the challenge still waits for (0: resolved). Last Possession is played in turns on one
        // shared state, sent as the challenger's, until its last step.
        private static int Pending(Challenge c)
        {
            bool challengerPlayed = c.Results.ContainsKey(c.Challenger.UserName);
            if (c.Game == "ultimaPosesion")
                return !challengerPlayed ? 2 : c.Results[c.Challenger.UserName]["LastStep"].Value == "1" ? 0 : 1;
            return (challengerPlayed ? 0 : 1) + (c.Results.ContainsKey(c.Challenged.UserName) ? 0 : 1);
        }

        private static int Handle(string command, JSONClass q, JSONClass a)
        {
            Account me = Find(x => x.UserName == q["UserName"].Value);
            switch (command)
            {
                case "GameInfo":
                    a.Add("Version", ServerVersion());
                    a.Add("Maintenance", Maintenance ? "true" : "false");
                    return 0;
                case "Reset":
                    return 0;
                case "NewGuestUser":
                    me = new Account();
                    me.UserName = "guest" + (++_lastGuest);
                    me.Password = Guid.NewGuid().ToString("N").Substring(0, 12);
                    me.ProfileName = "Guest" + _lastGuest;
                    App42Cloud.CreateUser(me.UserName, me.Password, string.Empty);
                    _accounts.Add(me);
                    a.Add("UserName", me.UserName);
                    a.Add("Password", me.Password);
                    return 0;
                case "IsUserAllowedToPlayGame":
                    return _gamesWeekEmails.Contains(q["Email"].Value) ? 4 : 0;
                case "RegisterGWUserWithScore":
                    return _gamesWeekEmails.Add(q["Email"].Value) ? 0 : 4;
                case "DeleteChallenge":
                    _challenges.RemoveAll(c => c.Id == q["IdChallenge"].AsInt);
                    return 0;
            }
            if (me == null)
                return 1;
            switch (command)
            {
                case "GetProfileName":
                    me.Credentials = me.Email.Length > 0 && me.Email == q["Email"].Value ? League(me.Email, q["Password"].Value) : 0;
                    Profile(a, me);
                    return 0;
                case "NewProfileName":
                    if (Find(x => x.ProfileName == q["ProfileName"].Value && x != me) != null)
                        return 1;
                    me.ProfileName = q["ProfileName"].Value;
                    a.Add("ProfileName", me.ProfileName);
                    return 0;
                case "UpdateCredentials":
                {
                    int credentials = League(q["Email"].Value, q["Password"].Value);
                    if (credentials == 0)
                        return 1;
                    Account owner = Find(x => x.Email == q["Email"].Value);
                    a.Add("NewUser", owner == null ? "1" : "0");
                    owner = owner ?? me;
                    owner.Email = q["Email"].Value;
                    owner.Credentials = credentials;
                    Profile(a, owner);
                    return 0;
                }
                case "LoginWithFacebook":
                {
                    Account owner = Find(x => x.FacebookId == q["FacebookId"].Value && x.FacebookId.Length > 0);
                    if (owner == null)
                        return 1;
                    a.Add("NewUser", "0");
                    Profile(a, owner);
                    return 0;
                }
                case "LinkFacebookUsers":
                {
                    Account owner = Find(x => x.FacebookId == q["FacebookId"].Value);
                    if (owner != null && owner != me)
                        return 2;
                    me.FacebookId = q["FacebookId"].Value;
                    return 0;
                }
                case "SubmitChallenge":
                case "SubmitFriendChallenge":
                case "SubmitFriendChallengeByNickName":
                case "SubmitFriendChallengeByFacebook":
                case "SubmitRandomChallenge":
                {
                    Account challenged;
                    if (command == "SubmitChallenge")
                        challenged = Find(x => x.UserName == q["Challenged"].Value);
                    else if (command == "SubmitFriendChallenge")
                        challenged = Find(x => x.Email == q["Email"].Value && x.Email.Length > 0);
                    else if (command == "SubmitFriendChallengeByNickName")
                        challenged = Find(x => x.ProfileName == q["ProfileName"].Value);
                    else if (command == "SubmitFriendChallengeByFacebook")
                        challenged = Find(x => x.FacebookId == q["FacebookId"].Value && x.FacebookId.Length > 0);
                    else
                    {
                        List<Account> others = _accounts.FindAll(x => x != me && x.Team.Length > 0);
                        challenged = others.Count > 0 ? others[_random.Next(others.Count)] : null;
                    }
                    if (challenged == null)
                        return -1;
                    Challenge c = new Challenge();
                    c.Id = ++_lastChallenge;
                    c.Challenger = me;
                    c.Challenged = challenged;
                    c.Game = q["Game"].Value;
                    c.GameEvent = q["GameEvent"].Value;
                    c.TeamChallenger = me.Team;
                    c.PlayerChallenger = me.Player;
                    c.TeamChallenged = challenged.Team;
                    c.PlayerChallenged = challenged.Player;
                    _challenges.Add(c);
                    foreach (KeyValuePair<string, JObject> field in Describe(c))
                        a.Add(field.Key, field.Value);
                    return 0;
                }
                case "SubmitChallengeResult":
                {
                    Challenge c = _challenges.Find(x => x.Id == q["IdChallenge"].AsInt);
                    if (c == null)
                        return -1;
                    c.Results[c.Game == "ultimaPosesion" ? c.Challenger.UserName : me.UserName] = q["Result"];
                    return 0;
                }
                case "GetChallenges":
                {
                    JArray list = new JArray();
                    foreach (Challenge c in _challenges.FindAll(x => x.Challenger == me || x.Challenged == me))
                    {
                        JSONClass j = DescribeWithResults(c);
                        j.Add("Pending", Pending(c).ToString());
                        list.Add(j);
                    }
                    a.Add("Ranking", list);
                    return 0;
                }
                case "GetGeneralRanking":
                    foreach (string game in GameNames)
                    {
                        JSONClass j = new JSONClass();
                        j.Add("MyPositionRanking", Position(me, game).ToString());
                        j.Add("Score", Score(me, game).ToString());
                        a.Add(game, j);
                    }
                    return 0;
                case "GetGameRanking":
                    for (int i = 0; i < q["Game"].Count; ++i)
                        a.Add(q["Game"][i].Value, Ranking(q["Game"][i].Value, x => true));
                    return 0;
                case "GetTeamRanking":
                {
                    Dictionary<string, int> teams = new Dictionary<string, int>();
                    foreach (Account x in _accounts.FindAll(x => x.Team.Length > 0))
                        foreach (string game in GameNames)
                            teams[x.Team] = (teams.ContainsKey(x.Team) ? teams[x.Team] : 0) + Score(x, game);
                    JArray rows = new JArray();
                    foreach (KeyValuePair<string, int> team in teams)
                    {
                        JSONClass row = new JSONClass();
                        row.Add("Team", team.Key);
                        row.Add("Score", team.Value.ToString());
                        rows.Add(row);
                    }
                    a.Add("Ranking", rows);
                    return 0;
                }
                case "GetGameEvents":
                {
                    JArray list = new JArray();
                    foreach (JObject gameEvent in _gameEvents)
                    {
                        string id = gameEvent["Game"].Value, game = gameEvent["TargetGame"].Value;
                        JSONClass ranking = new JSONClass();
                        JArray rows = new JArray();
                        foreach (Account x in _accounts.FindAll(x => x.GameEvents.ContainsKey(id)))
                        {
                            JSONClass user = new JSONClass();
                            user.Add("ProfileName", x.ProfileName);
                            user.Add("Team", x.GameEvents[id][0]);
                            JSONClass row = new JSONClass();
                            row.Add("UserName", user);
                            row.Add("Game", game);
                            row.Add("Score", Score(x, game).ToString());
                            rows.Add(row);
                        }
                        ranking.Add("Ranking", rows);
                        JSONClass mine = new JSONClass();
                        mine.Add("MyPositionRanking", Position(me, game).ToString());
                        mine.Add("Score", Score(me, game).ToString());
                        ranking.Add("UserRanking", mine);
                        JSONClass entry = new JSONClass();
                        entry.Add("GameEvent", gameEvent);
                        entry.Add("Ranking", ranking);
                        entry.Add("Team", me.GameEvents.ContainsKey(id) ? me.GameEvents[id][0] : string.Empty);
                        entry.Add("Player", me.GameEvents.ContainsKey(id) ? me.GameEvents[id][1] : "0");
                        list.Add(entry);
                    }
                    a.Add("GameEvents", list);
                    return 0;
                }
                case "RegisterForGameEvent":
                    me.GameEvents[q["GameEvent"].Value] = new string[] { q["Team"].Value, q["Player"].Value };
                    return 0;
                case "UpdateStats":
                    me.Stats = JSON.Parse(q["Stats"].Value);
                    me.Coins = q["Coins"].AsInt;
                    me.Team = q["Team"].Value;
                    return 0;
                case "UpdatePlayersBought":
                    me.PlayersBought = JSON.Parse(q["PlayersBought"].Value);
                    me.Coins = q["Coins"].AsInt;
                    return 0;
                case "UpdateBoughtDunks":
                    me.BoughtDunks = q["BoughtDunks"].Value;
                    me.Coins = q["Coins"].AsInt;
                    return 0;
                case "SetTeam":
                    me.Team = q["Team"].Value;
                    me.Player = q["Player"].Value;
                    return 0;
                case "SetDeviceId":
                    me.DeviceId = q["DeviceId"].Value;
                    me.Phone = q["Phone"].Value;
                    return 0;
                case "ChangePushService":
                    me.PushService = q["PushService"].Value;
                    return 0;
            }
            return 1;
        }
    }
}
