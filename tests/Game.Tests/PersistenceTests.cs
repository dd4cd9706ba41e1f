/*
 * Checks that saved player progress and guest account data survive a save followed by a fresh
 * load. The player-progress tests call Launch to drop the cached PersistenceManager, so the next
 * Instance access builds a new manager from what was stored, the way a restart would. Changes
 * reach that next launch only through storePlayer, so it must run before the second Launch. Guest
 * data skips the manager and goes through JSONSerializer's save and load under one file name.
 */
using System.Reflection;
using Framework.IO;
using Framework.PlatformNetwork;
using RalreVio;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class PersistenceTests
    {
        // A new launch of the game: the next PersistenceManager.Instance loads the player's file.
        private static PersistenceManager Launch()
        {
            // The field is static, so the target object is null. If the field were renamed,
            // GetField would return null and this line would throw a NullReferenceException.
            typeof(PersistenceManager).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            return PersistenceManager.Instance;
        }

        [Fact]
        public void ProgressStoredIsLoadedBackByTheNextLaunch()
        {
            // Resetting the host first gives every test the same starting state before its first
            // launch.
            EngineHost.Reset();
            PersistenceManager saved = Launch();
            Team team = TeamsData.Instance.Teams[1];
            saved.Team = team.TeamName;
            saved.PlayerDesc = team.Players[2];
            saved.Coins = 2300;
            JSONClass owned = new JSONClass();
            owned.Add("2", "2");
            saved.BoughtPlayers.Add(team.TeamName, owned);
            saved.TutorialEnabled[(int)GameManager.eGameType._3PShoot] = false;
            // GameStatsDic is keyed by game name. One training stat and one multiplayer stat are
            // set so the test covers both kinds of record.
            saved.GameStatsDic["21"].TrainingStats._bestScore = 17;
            saved.GameStatsDic["mates"].MultiplayerStats._games = 4;
            // Without this call, the second launch would load no edits.
            saved.storePlayer();

            PersistenceManager loaded = Launch();

            Assert.NotSame(saved, loaded);
            Assert.Equal(team.TeamName, loaded.Team);
            // Same rather than Equal: the loaded descriptor must be the very object held in
            // TeamsData, not a copy built from the file.
            Assert.Same(team.Players[2], loaded.PlayerDesc);
            Assert.Equal(2300, loaded.Coins);
            Assert.True(loaded.isPlayerBought(team.TeamName, 2));
            // Only index 2 was marked bought, so index 1 must stay false. This shows the check
            // reads the stored entry for the team, not just whether the team has any entry.
            Assert.False(loaded.isPlayerBought(team.TeamName, 1));
            Assert.False(loaded.TutorialEnabled[(int)GameManager.eGameType._3PShoot]);
            // Only the _3PShoot flag was cleared. The _21 flag still reading true shows the flags
            // are saved per game type.
            Assert.True(loaded.TutorialEnabled[(int)GameManager.eGameType._21]);
            Assert.Equal(17, loaded.GameStatsDic["21"].TrainingStats._bestScore);
            Assert.Equal(4, loaded.GameStatsDic["mates"].MultiplayerStats._games);
        }

        [Fact]
        public void NewPlayerWithNoTeamStillHasNoneAfterALaunch()
        {
            EngineHost.Reset();
            Launch().storePlayer();

            PersistenceManager loaded = Launch();

            Assert.True(string.IsNullOrEmpty(loaded.Team));
            // With no team stored, the loaded manager has no player descriptor and starts from
            // DEFAULT_COINS.
            Assert.Null(loaded.PlayerDesc);
            Assert.Equal(PersistenceManager.DEFAULT_COINS, loaded.Coins);
        }

        [Fact]
        public void GuestDataSavedIsLoadedBackWhole()
        {
            EngineHost.Reset();
            GuestUserData saved = new GuestUserData { PlatformUser = "guest_17", Password = "s3cret", Email = "ana@mail.example", ProfileName = "Ana", FacebookId = "100042", ValbezaPass = "league" };
            Assert.Equal(JSONSerializerResult.Success, JSONSerializer.SaveJSONObjectToFile("UserGuestData.json", saved));

            GuestUserData loaded = new GuestUserData();
            Assert.Equal(JSONSerializerResult.Success, JSONSerializer.LoadJSONObjectFromFile("UserGuestData.json", loaded));
            Assert.Equal("guest_17", loaded.PlatformUser);
            Assert.Equal("s3cret", loaded.Password);
            Assert.Equal("ana@mail.example", loaded.Email);
            Assert.Equal("Ana", loaded.ProfileName);
            Assert.Equal("100042", loaded.FacebookId);
            Assert.Equal("league", loaded.ValbezaPass);
            // UniqueGuid is never set in the initializer, yet the value the saved object holds
            // must come back unchanged.
            Assert.Equal(saved.UniqueGuid, loaded.UniqueGuid);
        }
    }
}
