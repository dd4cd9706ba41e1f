/*
 * Runs the game's network managers in-process and checks them end to end. Each test starts one or
 * more devices with StartDevice, which resets the engine host and persistence, points persistent
 * data at a per-device temp folder, builds the network object and screens, and waits for sign-in.
 * Tests then issue Cmd_ calls and pump frames with EngineHost.Frame, Frames or RunUntil until the
 * awaited callback or state appears. App42Cloud keeps its users across device starts within a
 * test, so restarting a device acts as relaunching the app against the same server. The
 * constructor empties App42Cloud, and Dispose undoes the environment variables, plug-in sessions
 * and network flag a test may change.
 */
using System;
using System.IO;
using System.Reflection;
using com.shephertz.app42.paas.sdk.csharp;
using Framework.Audio;
using Framework.PlatformNetwork;
using Framework.Stats;
using Prime31;
using RalreVio;
using UnityEngine;
using Xunit;
using static Game.Tests.Scene;

namespace Game.Tests
{
    // The network managers as the game's scene holds them, over the App42 stand-in; each device keeps its own files.
    public class ApplicationNetworkTests : IDisposable
    {
        /// <summary>
        /// A fresh id per test instance, formatted as 32 hex digits with no hyphens, so each test's
        /// device folders sit under their own temp directory network-&lt;id&gt;, which Dispose
        /// deletes as a whole.
        /// </summary>
        private readonly string _run = Guid.NewGuid().ToString("N");
        /// <summary>
        /// Set by Screens, so each StartDevice replaces these with the labels of the newest scene,
        /// which are the ones the assertions read.
        /// </summary>
        private UILabel _popUpMessage, _messageBoxText;

        public ApplicationNetworkTests()
        {
            // xUnit builds a new instance for each test, so every test starts with no cloud users
            // or Facebook accounts.
            App42Cloud.Reset();
        }

        public void Dispose()
        {
            // Static plug-in and engine state outlives the test instance, so each piece a test can
            // change is put back here; otherwise the next test would inherit a Facebook or Twitter
            // session or device account, a data path, an offline flag or a disabled network.
            FacebookCombo.logout();
            Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", null);
            Environment.SetEnvironmentVariable("NO_NETWORK", null);
            if (Directory.Exists(Path.Combine(Path.GetTempPath(), "network-" + _run)))
                Directory.Delete(Path.Combine(Path.GetTempPath(), "network-" + _run), true);
            EngineHost.NetworkAvailable = true;
            FacebookCombo.deviceAccountId = null;
            TwitterCombo.logout();
            TwitterCombo.deviceAccount = null;
        }

        private static bool RunUntil(Func<bool> done)
        {
            // Pumps at most 900 frames (30 × 30) and stops as soon as done holds; the final call
            // reports the state after the last frame, so false means the condition never held
            // within the cap.
            for (int frame = 0; frame < 30 * 30 && !done(); ++frame)
                EngineHost.Frame();
            return done();
        }

        // Starts the game on a device and waits for its sign-in; the device keeps its files from one start to the next.
        private ApplicationNetwork StartDevice(string device)
        {
            // The folder depends only on the run and the device name, so starting the same name
            // again reuses its saved files, and a new name acts as a fresh install.
            Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", Path.Combine(Path.GetTempPath(), "network-" + _run, device));
            EngineHost.Reset();
            // On the first start of a test there is no PersistenceManager yet, so its reset is
            // skipped.
            if (PersistenceManager.Instance != null)
                PersistenceManager.Reset();
            // A new launch: the plug-ins' events start with no listener
            foreach (FieldInfo field in typeof(FacebookManager).GetFields())
                field.SetValue(null, null);
            // SetValue with a null target works only for static fields, so this relies on every
            // public field of both managers being static.
            foreach (FieldInfo field in typeof(TwitterManager).GetFields())
                field.SetValue(null, null);
            GameObject go = new GameObject("Network");
            Network(go, 5f);
            // An empty provider array leaves AppStatsManager with no stats providers to call.
            Set(go.AddComponent<AppStatsManager>(), "_providers", new IAppStatsProvider[0]);
            go.AddComponent<FacebookValbeza>();
            go.AddComponent<Twitter>();
            ApplicationNetwork network = go.AddComponent<ApplicationNetwork>();
            go.AddComponent<ConnectionManager>();
            Screens();
            // The expected outcome follows the network flag: online, sign-in must finish within
            // RunUntil's frame cap; offline, it must not happen at all in that time.
            Assert.Equal(EngineHost.NetworkAvailable, RunUntil(network.IsLogged));
            return network;
        }

        private void ChooseTeam(ApplicationNetwork network, int player)
        {
            // Uses the first team and saves the choice locally before sending it; the ten frames
            // are a fixed wait with no check that the request completed.
            Team team = TeamsData.Instance.Teams[0];
            PersistenceManager.Instance.Team = team.TeamName;
            PersistenceManager.Instance.PlayerDesc = team.Players[player];
            network.Cmd_SetTeam(team.TeamName, player);
            EngineHost.Frames(10);
        }

        private static UILabel Label(GameObject screen, string name)
        {
            UILabel label = new GameObject(name).AddComponent<UILabel>();
            label.transform.parent = screen.transform;
            return label;
        }

        // The popup and the message box as the scene holds them, under the screen manager.
        private void Screens()
        {
            // Both screens start inactive under one root, and GameScreenManager is created only
            // after they exist; the closing frame lets the new components run once before the test
            // continues.
            GameObject root = new GameObject("Root");
            GameObject screen = new GameObject("SCR_TutorialPopUp");
            screen.transform.parent = root.transform;
            screen.SetActive(false);
            Screen_PopUp popUp = screen.AddComponent<Screen_PopUp>();
            _popUpMessage = Label(screen, "Lbl_Message");
            Set(popUp, "_message", _popUpMessage);
            Set(popUp, "_title", Label(screen, "Lbl_Title"));
            Set(popUp, "_background", new GameObject("Bkg_PopUp").AddComponent<UISprite>());
            Set(popUp, "_btnAnchor", new GameObject("Anchor").AddComponent<UIAnchor>());
            Set(popUp, "_tutorialButton", new GameObject("Btn_SkipTutorials"));
            GameObject box = new GameObject("SCR_GenericMessageBox");
            box.transform.parent = root.transform;
            box.SetActive(false);
            _messageBoxText = Label(box, "Lbl_Message");
            Set(box.AddComponent<Screen_GenericMessageBoxBehaviour>(), "_label", _messageBoxText);
            new GameObject("GameScreenManager").AddComponent<GameScreenManager>();
            EngineHost.Frame();
        }

        private static SimpleJSON.JSONClass Result21(int points, int opponentPoints, int maxConsecutive = 0)
        {
            // Index 0 holds the submitting player's stats and index 1 the opponent's. For example,
            // Result21(11, 21, 5) reports a loss of 11 to 21 with a max consecutive of 5.
            BasketballGame21.ResultStats stats = new BasketballGame21.ResultStats();
            stats._stats[0]._nPoints = points;
            stats._stats[1]._nPoints = opponentPoints;
            stats._stats[0]._nMaxConsecutive = maxConsecutive;
            return stats.serialize();
        }

        [Fact]
        public void NewInstallBecomesAGuestAndLogsIn()
        {
            ApplicationNetwork network = StartDevice("new");

            // The guest account must exist on the App42 side, while the league sign-in stays off.
            Assert.NotNull(App42Cloud.FindUser(network.GetUserName()));
            Assert.True(network.IsGuestUser());
            Assert.False(network.IsLoggedInRalreVio());
            Assert.False(string.IsNullOrEmpty(network.GetProfileName()));
        }

        [Fact]
        public void DeviceWhoseAccountTheServerLostBecomesANewGuest()
        {
            StartDevice("lost").Cmd_SetProfileName("Lost");
            EngineHost.Frames(10);
            // Wipes the server's users while the device folder keeps its files, so the saved login
            // now names an account that no longer exists.
            App42Cloud.Reset();

            ApplicationNetwork network = StartDevice("lost");

            Assert.NotNull(App42Cloud.FindUser(network.GetUserName()));
            // A profile name other than "Lost" shows that the saved account was not reused.
            Assert.NotEqual("Lost", network.GetProfileName());
        }

        [Fact]
        public void NoAccountIsMadeWhileTheNetworkIsOff()
        {
            // Set before the start, so StartDevice's own check expects no sign-in unless the
            // engine still reports the network as on.
            Environment.SetEnvironmentVariable("NO_NETWORK", "1");

            ApplicationNetwork network = StartDevice("offline");

            Assert.False(network.HaveLogin());
        }

        [Fact]
        public void ProgressAndBoughtPlayersSurviveANewLogin()
        {
            ApplicationNetwork network = StartDevice("phone");
            Team team = TeamsData.Instance.Teams[0];
            Assert.True(PersistenceManager.Instance.buyPlayer(team.TeamName, 0));
            PersistenceManager.Instance.GameStatsDic["21"].TrainingStats._bestScore = 17;
            network.Cmd_UpdateStats();
            EngineHost.Frames(10);
            int coins = PersistenceManager.Instance.Coins;
            // Removing the local player file means the restart must recover coins, the bought
            // player and the best score of 17 without it.
            File.Delete(Path.Combine(Application.persistentDataPath, "PlayerInfo.json"));

            StartDevice("phone");

            Assert.Equal(coins, PersistenceManager.Instance.Coins);
            Assert.Equal("0", PersistenceManager.Instance.BoughtPlayers[team.TeamName]["0"].Value);
            Assert.Equal(17, PersistenceManager.Instance.GameStatsDic["21"].TrainingStats._bestScore);
        }

        [Fact]
        public void ChallengeSentByOneUserIsListedForTheOtherAndResolved()
        {
            ApplicationNetwork ana = StartDevice("ana");
            ana.Cmd_SetProfileName("Ana");
            ChooseTeam(ana, 0);
            ApplicationNetwork bob = StartDevice("bob");
            string bobUser = bob.GetUserName();
            ChooseTeam(bob, 1);
            bool? sent = null;
            // Bob's start replaced the scene, so this request comes from Bob and challenges the
            // profile named "Ana" in game "21".
            ChallengeManager.Instance.RequestChallenge("Ana", "21", null, ChallengeManager.eChallengeType.Nick, (success, code) => sent = success);
            Assert.True(RunUntil(() => sent != null));
            Assert.True(sent.Value);
            // Bob's side of the challenge is a loss of 11 to 21 with a streak of 5.
            bob.Cmd_SubmitChallengeResult(Result21(11, 21, 5));
            EngineHost.Frames(10);

            ana = StartDevice("ana");
            Challenge[] pending = null, resolved = null;
            ana.OnGetChallengesEvent += (code, p, r) => { pending = p; resolved = r; };
            ana.Cmd_GetChallenges();
            Assert.True(RunUntil(() => pending != null));
            Challenge challenge = Assert.Single(pending);
            Assert.Equal(bobUser, challenge.Challenger);
            // Ana's submitted result applies to this challenge; she wins 21 to 15.
            PersistenceManager.Instance.CurrentChallenge = challenge;
            ana.Cmd_SubmitChallengeResult(Result21(21, 15));
            EngineHost.Frames(10);
            // Cleared so RunUntil waits for the new answer instead of passing on the previous
            // list.
            pending = null;
            ana.Cmd_GetChallenges();
            Assert.True(RunUntil(() => pending != null));

            Assert.Empty(pending);
            Assert.True(Assert.Single(resolved).imWinner());
            // Kept so it can be checked again after Bob's device becomes the current one.
            challenge = resolved[0];

            ana.Cmd_DeleteChallenge(resolved[0]);
            EngineHost.Frames(10);
            // This time the wait is on resolved, because the deleted challenge should leave that
            // list empty.
            resolved = null;
            ana.Cmd_GetChallenges();
            Assert.True(RunUntil(() => resolved != null));
            Assert.Empty(resolved);

            // Bob lost his game and Ana won hers: his longer streak doesn't make him a winner too
            StartDevice("bob");
            Assert.False(challenge.imWinner());
        }

        [Fact]
        public void LeagueCredentialsSignInOnlyToAnAccountTheLeagueHolds()
        {
            RalreVioNetworkAPI.AddLeagueAccount("ana@league.example", "secret", 1);
            ApplicationNetwork phone = StartDevice("phone");
            string account = phone.GetUserName();
            int? result = null;
            bool newUser = false;
            // Captures the answer; result is cleared before each request so every RunUntil waits
            // for a fresh reply.
            phone.OnUpdateCredentialsEvent += (isNew, code) => { newUser = isNew; result = code; };
            phone.setLoginInfo("ana@league.example", "guess");
            phone.Cmd_UpdateCredentials();
            Assert.True(RunUntil(() => result != null));
            // A wrong password must give a nonzero code and leave the league sign-in off.
            Assert.NotEqual(0, result);
            Assert.False(phone.IsLoggedInRalreVio());

            result = null;
            phone.setLoginInfo("ana@league.example", "secret");
            phone.Cmd_UpdateCredentials();
            Assert.True(RunUntil(() => result != null));
            // The first successful sign-in with these credentials reports a new user.
            Assert.True(newUser);
            Assert.True(phone.IsLoggedInRalreVio());
            Assert.Equal(1, PersistenceManager.Instance.getNumPlayersBought());

            ApplicationNetwork tablet = StartDevice("tablet");
            result = null;
            // newUser is still true from the phone, so the false asserted below must come from the
            // tablet's own answer.
            tablet.OnUpdateCredentialsEvent += (isNew, code) => { newUser = isNew; result = code; };
            tablet.setLoginInfo("ana@league.example", "secret");
            tablet.Cmd_UpdateCredentials();
            Assert.True(RunUntil(() => result != null));
            Assert.False(newUser);
            // The tablet takes over the phone's account instead of keeping its own guest account.
            Assert.Equal(account, tablet.GetUserName());

            // After logging out, the device signs in again under a different account, as a guest.
            tablet.LogOut();
            Assert.True(RunUntil(tablet.IsLogged));
            Assert.NotEqual(account, tablet.GetUserName());
            Assert.False(tablet.IsLoggedInRalreVio());
        }

        [Fact]
        public void FacebookLoginLinksTheAccountAndListsTheFriends()
        {
            // Ana's account "200" lists Bob's "100" as a friend, and the device's Facebook session
            // uses Ana's account.
            App42Cloud.AddFacebookAccount("100", "Bob");
            App42Cloud.AddFacebookAccount("200", "Ana", "100");
            FacebookCombo.deviceAccountId = "200";
            RalreVioNetworkAPI.AddLeagueAccount("ana@league.example", "secret", 1);
            ApplicationNetwork network = StartDevice("facebook");
            network.setLoginInfo("ana@league.example", "secret");
            network.Cmd_UpdateCredentials();
            // Signs in to the league first; the Facebook login follows once that has finished.
            Assert.True(RunUntil(network.IsLoggedInRalreVio));
            bool? friends = null;
            FacebookValbeza.Instance.OnFacebookFriendsReceived = success => friends = success;

            FacebookValbeza.Instance.Login();

            Assert.True(RunUntil(() => friends == true && network.GetFacebookId() == "200"));
            FacebookFriend bob = Assert.Single(FacebookValbeza.Instance.GetFriends());
            Assert.Equal("Bob", bob.name);
            Assert.False(bob.installed);

            // the next launch finds the session open and the account linked to it
            network = StartDevice("facebook");
            // The same device folder is restarted without a Facebook logout, so the earlier
            // session is still open.
            EngineHost.Frames(10);
            Assert.True(FacebookValbeza.Instance.isLoggedIn());
            Assert.Equal("200", network.GetFacebookId());

            // an account without friends is told so: its list is empty
            App42Cloud.AddFacebookAccount("300", "Eve");
            FacebookCombo.deviceAccountId = "300";
            StartDevice("friendless");
            friends = null;
            FacebookValbeza.Instance.OnFacebookFriendsReceived = success => friends = success;
            FacebookValbeza.Instance.Login();
            Assert.True(RunUntil(() => friends == true));
            // A friendless account still gets a successful callback, only with an empty list.
            Assert.Empty(FacebookValbeza.Instance.GetFriends());

            // offline, the friend list never arrives, and the listener is told so
            FacebookValbeza.Instance.Logout();
            EngineHost.NetworkAvailable = false;
            friends = null;
            FacebookValbeza.Instance.Login();
            Assert.True(RunUntil(() => friends == false));
        }

        [Fact]
        public void SharesArePostedOnFacebookAndTwitter()
        {
            App42Cloud.AddFacebookAccount("200", "Ana");
            FacebookCombo.deviceAccountId = "200";
            TwitterCombo.deviceAccount = "ana";
            StartDevice("share");
            FacebookValbeza.Instance.Login();

            FacebookValbeza.Instance.SharePlayerBuy();
            Twitter.Instance.SharePlayerBuy();

            // Checks the picture URL of the most recently shown Facebook dialog.
            Assert.Equal("http://www.studio.example/league/facebook/banners/facebook_playerbuy.png", FacebookCombo.shownDialogs[FacebookCombo.shownDialogs.Count - 1]["picture"]);
            Assert.Equal(Localization.Get("_FACEBOOK_POST_OK"), _messageBoxText.text);
            // The tweet's image name is expected last, inside closing brackets.
            Assert.EndsWith("twitter_playerbuy.png]", TwitterCombo.posts[TwitterCombo.posts.Count - 1]);
        }

        [Fact]
        public void GeneralRankingGivesThePlayersPositionInEachGame()
        {
            ApplicationNetwork best = StartDevice("best");
            // Only the "best" device uploads a score of 17, so the fresh "ranking" device is
            // expected to come second in game 21.
            PersistenceManager.Instance.GameStatsDic["21"].TrainingStats._bestScore = 17;
            best.Cmd_UpdateStats();
            EngineHost.Frames(10);

            ApplicationNetwork network = StartDevice("ranking");
            int? answer = null;
            network.OnGetGeneralRankinEvent += (code, table) => answer = code;

            network.Cmd_GetGeneralRanking();

            Assert.True(RunUntil(() => answer != null));
            Assert.Equal(2, PersistenceManager.Instance.RankingPosition[(int)GameManager.eGameType._21]);
        }

        [Fact]
        public void GameEventsAreListedAndAGamesWeekEmailRegistersOnce()
        {
            // The event's Game is "cup1" and its TargetGame is "21"; the lookup by "21" below
            // therefore matches on TargetGame.
            RalreVioNetworkAPI.AddGameEvent("{\"Type\":\"A\",\"Title\":\"Summer Cup\",\"Game\":\"cup1\",\"TargetGame\":\"21\",\"StartDate\":\"01/06/2026 00:00\",\"EndDate\":\"30/06/2026 23:59\",\"TeamFilter\":\"\"}");
            ApplicationNetwork network = StartDevice("events");
            bool listed = false;
            GameEventMgr.Instance.RequestUpdate(() => listed = true);
            Assert.True(RunUntil(() => listed));
            Assert.Equal("Summer Cup", GameEventMgr.Instance.FindEventByGame("21").Title);

            ApplicationNetwork.eNetworkResultCode? allowed = null;
            network.OnUserAllowedToPlayGameEvent += code => allowed = code;
            network.Cmd_IsUserAllowedToPlayGame("ana@mail.example");
            Assert.True(RunUntil(() => allowed != null));
            // An email that has not yet registered is allowed to play.
            Assert.Equal(ApplicationNetwork.eNetworkResultCode.SUCCESS, allowed);
            GamesWeekUserInfo.Instance.Email = "ana@mail.example";
            // Registers the email set just above, with the score for game "21".
            network.Cmd_RegisterGWUserWithScore("21");
            EngineHost.Frames(10);
            allowed = null;
            network.Cmd_IsUserAllowedToPlayGame("ana@mail.example");
            Assert.True(RunUntil(() => allowed != null));
            // The same email is refused once it has registered.
            Assert.Equal(ApplicationNetwork.eNetworkResultCode.ERROR_USER_ALREADY_REGISTERED, allowed);
        }

        [Fact]
        public void LostConnectionIsShownUntilTheStudioSiteAnswersAgain()
        {
            ApplicationNetwork network = StartDevice("offline");
            new GameObject("AudioManager").AddComponent<AudioManager>();
            EngineHost.NetworkAvailable = false;

            // The network is turned off before the check starts, so the first check already finds
            // no connection.
            network.StartNetworkCheckCoroutine();

            Assert.True(RunUntil(() => !network.HaveNetworkConnection()));
            // One more frame lets the popup show the lost-connection message before its text is
            // read.
            EngineHost.Frame();
            Assert.Equal(Localization.Get("_NO_INTERNET_PROGRESS"), _popUpMessage.text);
            EngineHost.NetworkAvailable = true;
            Assert.True(RunUntil(network.HaveNetworkConnection));
        }

        [Fact]
        public void OldClientVersionIsGated()
        {
            ApplicationNetwork network = StartDevice("old");
            int answers = 0;
            // Counting the answers lets each RunUntil wait for its own reply.
            network.OnServerInfoReceivedEvent += code => ++answers;
            // With the server reporting version "999", the client version is marked invalid.
            RalreVioNetworkAPI.Version = "999";

            network.Cmd_GetServerInfo();
            Assert.True(RunUntil(() => answers == 1));
            Assert.False(PersistenceManager.Instance.ValidVersion);

            RalreVioNetworkAPI.Version = null;
            network.Cmd_GetServerInfo();
            Assert.True(RunUntil(() => answers == 2));
            // With Version set back to null, the same check marks the client version valid again.
            Assert.True(PersistenceManager.Instance.ValidVersion);
        }
    }
}
