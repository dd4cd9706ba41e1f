using System;
using System.IO;
using com.shephertz.app42.paas.sdk.csharp;
using Framework.PlatformNetwork;
using Framework.PlatformNetwork.App42;
using Framework.Stats;
using RalreVio;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // The network managers as the game's scene holds them, over the App42 stand-in; each device keeps its own files.
    public class ApplicationNetworkTests : IDisposable
    {
        private readonly string _run = Guid.NewGuid().ToString("N");

        public ApplicationNetworkTests()
        {
            App42Cloud.Reset();
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", null);
        }

        private static bool RunUntil(Func<bool> done)
        {
            for (int frame = 0; frame < 30 * 30 && !done(); ++frame)
                EngineHost.Frame();
            return done();
        }

        // Starts the game on a device and waits for its sign-in; the device keeps its files from one start to the next.
        private ApplicationNetwork StartDevice(string device)
        {
            Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", Path.Combine(Path.GetTempPath(), "network-" + _run, device));
            EngineHost.Reset();
            if (PersistenceManager.Instance != null)
                PersistenceManager.Reset();
            GameObject go = new GameObject("Network");
            App42Provider provider = go.AddComponent<App42Provider>();
            AppStatsManagerTests.Set(provider, "_apiKey", "api-key");
            AppStatsManagerTests.Set(provider, "_secretKey", "secret-key");
            AppStatsManagerTests.Set(provider, "_adminKey", "admin-key");
            AppStatsManagerTests.Set(go.AddComponent<PlatformNetworkManager>(), "_provider", provider);
            ClientMessageScheduler scheduler = go.AddComponent<ClientMessageScheduler>();
            AppStatsManagerTests.Set(scheduler, "_msgIntervalSeconds", 0.1f);
            AppStatsManagerTests.Set(scheduler, "_msgRetrySeconds", 5f);
            AppStatsManagerTests.Set(scheduler, "_msgTimeoutSeconds", 10f);
            AppStatsManagerTests.Set(go.AddComponent<AppStatsManager>(), "_providers", new IAppStatsProvider[0]);
            go.AddComponent<FacebookValbeza>();
            go.AddComponent<Twitter>();
            ApplicationNetwork network = go.AddComponent<ApplicationNetwork>();
            go.AddComponent<ConnectionManager>();
            Assert.True(RunUntil(network.IsLogged));
            return network;
        }

        private void ChooseTeam(ApplicationNetwork network, int player)
        {
            Team team = TeamsData.Instance.Teams[0];
            PersistenceManager.Instance.Team = team.TeamName;
            PersistenceManager.Instance.PlayerDesc = team.Players[player];
            network.Cmd_SetTeam(team.TeamName, player);
            EngineHost.Frames(10);
        }

        // The popup screen as the scene holds it, under the screen manager; gives its message label.
        private static UILabel PopUpScreen()
        {
            GameObject screen = new GameObject("SCR_TutorialPopUp");
            screen.transform.parent = new GameObject("Root").transform;
            screen.SetActive(false);
            Screen_PopUp popUp = screen.AddComponent<Screen_PopUp>();
            UILabel message = new GameObject("Lbl_Message").AddComponent<UILabel>();
            message.transform.parent = screen.transform;
            AppStatsManagerTests.Set(popUp, "_message", message);
            AppStatsManagerTests.Set(popUp, "_title", new GameObject("Lbl_Title").AddComponent<UILabel>());
            AppStatsManagerTests.Set(popUp, "_background", new GameObject("Bkg_PopUp").AddComponent<UISprite>());
            AppStatsManagerTests.Set(popUp, "_btnAnchor", new GameObject("Anchor").AddComponent<UIAnchor>());
            AppStatsManagerTests.Set(popUp, "_tutorialButton", new GameObject("Btn_SkipTutorials"));
            new GameObject("GameScreenManager").AddComponent<GameScreenManager>();
            EngineHost.Frame();
            return message;
        }

        private static SimpleJSON.JSONClass Result21(int points, int opponentPoints)
        {
            BasketballGame21.ResultStats stats = new BasketballGame21.ResultStats();
            stats._stats[0]._nPoints = points;
            stats._stats[1]._nPoints = opponentPoints;
            return stats.serialize();
        }

        [Fact]
        public void NewInstallBecomesAGuestAndLogsIn()
        {
            ApplicationNetwork network = StartDevice("new");

            Assert.NotNull(App42Cloud.FindUser(network.GetUserName()));
            Assert.True(network.IsGuestUser());
            Assert.False(network.IsLoggedInRalreVio());
            Assert.False(string.IsNullOrEmpty(network.GetProfileName()));
        }

        [Fact]
        public void NicknameChangeComesBack()
        {
            ApplicationNetwork network = StartDevice("nick");
            string answered = null;
            network.OnProfileNameEvent += (success, writing, name) => answered = success && writing ? name : "refused";

            network.Cmd_SetProfileName("Rookie");

            Assert.True(RunUntil(() => answered != null));
            Assert.Equal("Rookie", answered);
            Assert.Equal("Rookie", network.GetProfileName());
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
            ChallengeManager.Instance.RequestChallenge("Ana", "21", null, ChallengeManager.eChallengeType.Nick, (success, code) => sent = success);
            Assert.True(RunUntil(() => sent != null));
            Assert.True(sent.Value);
            bob.Cmd_SubmitChallengeResult(Result21(11, 21));
            EngineHost.Frames(10);

            ana = StartDevice("ana");
            Challenge[] pending = null, resolved = null;
            ana.OnGetChallengesEvent += (code, p, r) => { pending = p; resolved = r; };
            ana.Cmd_GetChallenges();
            Assert.True(RunUntil(() => pending != null));
            Challenge challenge = Assert.Single(pending);
            Assert.Equal(bobUser, challenge.Challenger);
            PersistenceManager.Instance.CurrentChallenge = challenge;
            ana.Cmd_SubmitChallengeResult(Result21(21, 15));
            EngineHost.Frames(10);
            pending = null;
            ana.Cmd_GetChallenges();
            Assert.True(RunUntil(() => pending != null));

            Assert.Empty(pending);
            Assert.True(Assert.Single(resolved).imWinner());
        }

        [Fact]
        public void ChallengeToAnUnknownEmailSaysTheInvitationWasSent()
        {
            ApplicationNetwork network = StartDevice("mail");
            ChooseTeam(network, 0);
            UILabel message = PopUpScreen();

            GameManager.Instance.StartChallenge("friend@mail.example", "21", string.Empty, ChallengeManager.eChallengeType.Email);

            Assert.True(RunUntil(() => !ChallengeManager.Instance.IsRequestPending));
            Assert.True(message.transform.parent.gameObject.activeSelf);
            Assert.Equal(Localization.Get("_EMAIL_INVITATION_MSG"), message.text);
        }

        [Fact]
        public void OldClientVersionIsGated()
        {
            ApplicationNetwork network = StartDevice("old");
            int answers = 0;
            network.OnServerInfoReceivedEvent += code => ++answers;
            RalreVioNetworkAPI.Version = "999";

            network.Cmd_GetServerInfo();
            Assert.True(RunUntil(() => answers == 1));
            Assert.False(PersistenceManager.Instance.ValidVersion);

            RalreVioNetworkAPI.Version = null;
            network.Cmd_GetServerInfo();
            Assert.True(RunUntil(() => answers == 2));
            Assert.True(PersistenceManager.Instance.ValidVersion);
        }
    }
}
