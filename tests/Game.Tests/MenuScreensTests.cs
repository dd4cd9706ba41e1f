/*
 * Runs the menu screens end to end, the way a player reaches them from the main menu. Each test
 * wipes the host and the singletons, then builds managers, an inactive network object and the
 * screen objects under Root. Activating the network and adding GameScreenManager then starts
 * everything, and the setup waits for the login. Tests click buttons by SendMessage and assert on
 * labels, sprites, which screens are active and what the network or persistence kept. Reflection
 * helpers read and write private fields, and Wire plays the inspector by filling empty serialized
 * references with generated children.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using com.shephertz.app42.paas.sdk.csharp;
using Framework.Audio;
using Framework.GUI;
using Framework.GUI.ScreenActions;
using Framework.PlatformNetwork;
using Framework.Stats;
using RalreVio;
using UnityEngine;
using Xunit;
using static Game.Tests.Scene;

namespace Game.Tests
{
    // The menus, run through the screen system on the game's server stand-in, as the player reaches them from the main menu
    public class MenuScreensTests
    {
        /// <summary>
        /// Parent of every screen made by Screen&lt;T&gt;; StartGame sets it again for each test,
        /// and xUnit makes a new instance of the class per test.
        /// </summary>
        GameObject _root;

        /// <summary>
        /// Walks up the base types because GetField does not return private fields declared on a
        /// base class. It stops at the first match and returns null if no class in the chain
        /// declares the name, so Set and Get then fail on a misspelt field.
        /// </summary>
        static FieldInfo Field(Type type, string field)
        {
            FieldInfo info = null;
            for (Type t = type; info == null && t != null; t = t.BaseType)
                info = t.GetField(field, BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public);
            return info;
        }

        static void Set(object target, string field, object value)
        {
            Field(target.GetType(), field).SetValue(target, value);
        }

        static T Get<T>(object target, string field)
        {
            // The cast throws if the field holds a different type, which makes a wrong field name
            // or type show up at once in the test.
            return (T)Field(target.GetType(), field).GetValue(target);
        }

        // The inspector's part: each serialized reference left empty gets a child named after its field (an array four)
        static void Wire(Component component)
        {
            // The walk stops at ScreenBehaviour or MonoBehaviour, so only fields declared by the
            // component's own classes are filled and the framework's base fields are left as they
            // are.
            for (Type t = component.GetType(); t != typeof(ScreenBehaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Only public or [SerializeField] fields that are still null are filled;
                    // references the test set before calling Wire are kept, which is why Set calls
                    // come before Wire throughout.
                    if ((!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) || f.GetValue(component) != null)
                        continue;
                    // For an array the element type decides what gets made, so a GameObject[] gets
                    // GameObjects and a UILabel[] gets UILabels.
                    Type type = f.FieldType.IsArray ? f.FieldType.GetElementType() : f.FieldType;
                    // Fields of other types, such as strings, numbers or non-scene classes, are
                    // skipped.
                    if (!typeof(GameObject).IsAssignableFrom(type) && !typeof(Component).IsAssignableFrom(type))
                        continue;
                    if (!f.FieldType.IsArray)
                    {
                        f.SetValue(component, Made(component.gameObject, f.Name, type));
                        continue;
                    }
                    // Arrays always get four items, named after the field plus an index, e.g.
                    // _StatePanels0 to _StatePanels3; the help test relies on exactly these four
                    // pages.
                    Array items = Array.CreateInstance(type, 4);
                    for (int i = 0; i < 4; i++)
                        items.SetValue(Made(component.gameObject, f.Name + i, type), i);
                    f.SetValue(component, items);
                }
        }

        static object Made(GameObject parent, string name, Type type)
        {
            // The new object is a named child of parent, so Find and the named lookups in the
            // tests reach it by the field's name.
            GameObject go = Child(parent, name);
            // GameObject and Transform fields take the child itself instead of a new component.
            if (type == typeof(GameObject))
                return go;
            if (type == typeof(Transform))
                return go.transform;
            // A UIButton child is given a BoxCollider before the button component is added.
            if (type == typeof(UIButton))
                go.AddComponent<BoxCollider>();
            Component made = go.AddComponent(type);
            // Components from the game's own assembly are wired in turn, so nested game components
            // get their references too; engine and framework components are not.
            if (type.Assembly == typeof(GameManager).Assembly)
                Wire(made);
            return made;
        }

        // A screen object under Root, inactive until the manager shows it
        T Screen<T>(string name, params string[] buttons) where T : Component
        {
            // Hidden builds the screen object under Root with the listed button children, and the
            // screen component is added last.
            return Hidden(_root, name, buttons).AddComponent<T>();
        }

        static GameObject Find(Component screen, string name)
        {
            // Finds a child by name anywhere under the screen, so button names must be unique
            // within a screen.
            return Framework.Utils.GameObjectUtils.SearchForChildByGameObject(screen.gameObject, name);
        }

        static void Click(Component screen, string button)
        {
            // One frame after the click lets changes made on the next update show before the
            // asserts run.
            Find(screen, button).SendMessage("OnClick");
            EngineHost.Frame();
        }

        static GameObject Shown(int screen)
        {
            // Returns the screen's object whether or not it is active; IsShown is the check for
            // activeSelf.
            return GameScreenManager.Instance.GetScreen(screen);
        }

        static bool IsShown(GameScreenManager.ScreenID screen)
        {
            return GameScreenManager.Instance.GetScreen((int)screen).activeSelf;
        }

        static string PopUpText()
        {
            // Reads the popup's private _message label; the asserts compare it with the raw
            // localization keys.
            return Get<UILabel>(Screen_PopUp.Instance, "_message").text;
        }

        // The 3D players the menus show: one per star, dressed by team
        static GameObject Players(GameObject parent, string name)
        {
            // Builds children 1Star to 3Star and Player_1Star to Player_3Star, each model with a
            // Body whose skinned renderer has two material slots. _players keeps the models in
            // star order, so index 0 is the one-star model.
            var players = Child(parent, name);
            var models = new GameObject[3];
            for (int i = 0; i < 3; i++)
            {
                Child(players, (i + 1) + "Star");
                models[i] = Child(players, "Player_" + (i + 1) + "Star");
                Child(models[i], "Body").AddComponent<SkinnedMeshRenderer>().materials = new Material[2];
            }
            Set(players.AddComponent<Choose3DPlayerManager>(), "_players", models);
            return players;
        }

        // A fresh install: no saved progress, no server state, a new game process
        static void NewInstall()
        {
            // The host reset comes first so no old scene object survives into the new one.
            EngineHost.Reset();
            // Clearing App42Cloud drops the server-side accounts and data of earlier tests.
            App42Cloud.Reset();
            // Nulling each _instance makes the next Instance access build a fresh singleton
            // instead of reusing one from an earlier test.
            foreach (Type type in new[] { typeof(PersistenceManager), typeof(GameEventMgr), typeof(ChallengeManager), typeof(TutorialManager), typeof(GamesWeekUserInfo), typeof(GameManager) })
                Field(type, "_instance").SetValue(null, null);
        }

        // The scene: the managers, the network, and the screens the game shows on every path (popup, dialogs, message box)
        void StartGame(Action screens)
        {
            var managers = new GameObject("Managers");
            managers.AddComponent<AudioManager>();
            var stats = managers.AddComponent<AppStatsManager>();
            // An empty blacklist and a single provider route every stats event to
            // GA.API.Design.Events, which is cleared next so event counts start at zero for each
            // test.
            Set(stats, "_pageBlackListUser", new string[0]);
            Set(stats, "_providers", new IAppStatsProvider[] { managers.AddComponent<AppStatsGameAnalytics>() });
            GA.API.Design.Events.Clear();
            var network = new GameObject("Network");
            // While the network object is inactive, its components' Awake does not run, so they
            // only start when it is activated after all screens exist.
            network.SetActive(false);
            Network(network, 2f);
            network.AddComponent<ApplicationNetwork>();
            network.AddComponent<FacebookValbeza>();
            network.AddComponent<RalreVio.Twitter>();
            network.AddComponent<ConnectionManager>();

            _root = new GameObject("Root");
            // The popup, the yes/no/cancel dialog and the generic message box are made for every
            // test because the menus open them on many paths.
            var popUp = Screen<Screen_PopUp>("SCR_TutorialPopUp", "Bkg_CrystalBackground", "Btn_SkipTutorials");
            // The tutorial button is set before Wire, so Wire keeps it instead of making an empty
            // child.
            Set(popUp, "_tutorialButton", Find(popUp, "Btn_SkipTutorials"));
            Wire(popUp);
            // The popup's background gets a collider once Wire has made it.
            Get<UISprite>(popUp, "_background").gameObject.AddComponent<BoxCollider>();
            var dialog = Screen<Screen_DialogBehaviour>("SCR_DialogYesNoCancel", "Btn_Yes", "Btn_No", "Btn_Cancel");
            Set(dialog, "_yesButton", Find(dialog, "Btn_Yes"));
            Set(dialog, "_noButton", Find(dialog, "Btn_No"));
            Set(dialog, "_cancelButton", Find(dialog, "Btn_Cancel"));
            Wire(dialog);
            Wire(Screen<Screen_GenericMessageBoxBehaviour>("SCR_GenericMessageBox", "Btn_Button"));
            // The test's own screens are added under Root here, before the network starts and
            // before GameScreenManager is added.
            screens();

            network.SetActive(true);
            // The screen manager is added last, so every screen is already under Root when it
            // starts.
            new GameObject("GameScreenManager").AddComponent<GameScreenManager>();
            // Waits up to 600 frames for the login; the test fails here if the login never
            // completes.
            Assert.True(RunUntil(() => ApplicationNetwork.Instance.IsLogged()));
        }

        static bool RunUntil(Func<bool> done)
        {
            // Checks before each frame, so an already true condition costs no frame; 600 frames is
            // the limit.
            for (int frame = 0; frame < 600 && !done(); frame++)
                EngineHost.Frame();
            // The condition is evaluated once more after the loop, so the result reflects the
            // state after the last frame run.
            return done();
        }

        // Signs in with an account of the league's portal, as the login form does
        static void SignIn(string email, int credentials)
        {
            // Registers a league account with the given credentials level, then logs in with it as
            // the login form would.
            RalreVioNetworkAPI.AddLeagueAccount(email, "secret", credentials);
            ApplicationNetwork.Instance.setLoginInfo(email, "secret");
            ApplicationNetwork.Instance.Cmd_UpdateCredentials();
            // Two seconds give the credential request time to be answered before the caller goes
            // on.
            EngineHost.RunFor(2f);
        }

        // The player's own: a player bought and chosen, as the team dialog leaves them
        static void ChoosePlayer(string team, int player)
        {
            // The player's price is added first so the purchase is covered whatever the balance.
            PersistenceManager.Instance.Coins += TeamsData.Instance.getTeam(team).Players[player].Price;
            PersistenceManager.Instance.buyPlayer(team, player);
            PersistenceManager.Instance.Team = team;
            // Sets both the team and the player description, as the team dialog does once a player
            // is chosen.
            PersistenceManager.Instance.PlayerDesc = TeamsData.Instance.getTeam(team).Players[player];
        }

        T Other<T>(string name, params string[] buttons) where T : ScreenBehaviour
        {
            // Builds the screen and then wires every reference it still lacks.
            T screen = Screen<T>(name, buttons);
            Wire(screen);
            return screen;
        }

        Screen_SelectGame2 SelectGame()
        {
            var select = Other<Screen_SelectGame2>("SCR_SelectGame", "Btn_3PShoot", "Btn_21", "Btn_Posesion", "Btn_SlamDunk", "Btn_Back", "Btn_Play", "3D_Activated", "Btn_Info");
            // These four fields were made by Wire as plain GameObjects, so each one gets a
            // UITexture.
            foreach (string image in new[] { "_3PImg", "_21Img", "_PossessionImg", "_SlamdunkImg" })
                Get<GameObject>(select, image).AddComponent<UITexture>();
            return select;
        }

        void GameScreens()
        {
            // Plain screens for the destinations the menus open, so GotoScreen and IsShown find an
            // object for each of them.
            foreach (string name in new[] { "SCR_3PHUD", "SCR_3PGame", "SCR_21HUD", "SCR_21Game", "SCR_Multiplayer", "SCR_Rankings", "SCR_VersionMessageBox" })
                Screen<Scene.PlainScreen>(name);
        }

        Screen_MainMenu3DBehaviour MainMenu()
        {
            var menu = Screen<Screen_MainMenu3DBehaviour>("SCR_MainMenu", "Btn_Training", "Btn_Multiplayer", "Btn_Rankings", "Btn_Events",
                "Btn_Profile", "Btn_Teams", "Btn_Enjoy", "Btn_Help", "Btn_Rate", "Btn_Start");
            // The 3D player set is built and assigned before Wire, so Wire keeps it instead of
            // making an empty child.
            var player = Players(menu.gameObject, "_Player");
            Set(menu, "_Player", player);
            Wire(menu);
            // The logo gets an Animation component.
            Get<GameObject>(menu, "_Logo").AddComponent<Animation>();
            return menu;
        }

        Screen_TeamBehaviour TeamDialog()
        {
            // The Star_1 to Star_3 buttons pick a player by star within the centred team, and the
            // arrows move the team scroll.
            var team = Screen<Screen_TeamBehaviour>("SCR_SelectTeam", "Btn_Choose", "Btn_Back", "Btn_ArrowUp", "Btn_ArrowDown",
                "Star_1", "Star_2", "Star_3", "Tab_YourPlayers", "Tab_AllPlayers", "_AVAILABLE");
            Players(team.gameObject, "Players");
            // This path, Panel/TeamScroll/Panel_TeamScroll/Grid, is the one the owned-player test
            // reads the team rows from.
            var scroll = Child(Child(Child(team.gameObject, "Panel"), "TeamScroll"), "Panel_TeamScroll");
            var scrollView = scroll.AddComponent<UIScrollView>();
            scroll.AddComponent<UIPanel>();
            var grid = Child(scroll, "Grid");
            grid.AddComponent<UIGrid>();
            var manager = Child(team.gameObject, "_teamScroll").AddComponent<ScrollPlayerTeamManager>();
            Set(manager, "_scrollViewTeam", scrollView);
            Set(manager, "_centerOnChildTeam", grid.AddComponent<UICenterOnChild>());
            Set(team, "_teamScroll", manager);
            // An inactive holder keeps the row prefab's components from starting; the screen makes
            // copies of it into the grid, one per team.
            var prefabs = new GameObject("Prefabs");
            prefabs.SetActive(false);
            var prefab = Child(prefabs, "TeamGridItem");
            prefab.AddComponent<UISprite>();
            prefab.AddComponent<TeamGrid>().StarSprites = new[] { Child(prefab, "S1"), Child(prefab, "S2"), Child(prefab, "S3") };
            Set(team, "_teamGridPrefab", prefab);
            Wire(team);
            // Wire made _PlayerCamera a plain GameObject, so the camera component is added here.
            Get<GameObject>(team, "_PlayerCamera").AddComponent<Camera>();
            Get<UISprite>(team, "_backgroundButton").gameObject.AddComponent<UIButton>();
            // With playOnAwake off, the particle system only plays when the team change starts it,
            // which the owned-player test checks.
            Get<ParticleSystem>(team, "_ChangeTeamShoot").playOnAwake = false;
            return team;
        }

        /// <summary>
        /// The main menu shows the coins, the chosen player with his team emblem, star sprite and
        /// model, and the rate button until the app is rated.
        /// </summary>
        [Fact]
        public void MainMenuShowsCoinsAndTheChosenPlayerWithHisTeamAndStars()
        {
            NewInstall();
            Screen_MainMenu3DBehaviour menu = null;
            StartGame(() => menu = MainMenu());
            // A fresh install shows 1100 coins and the empty-player button.
            Assert.Equal("1100", Get<UILabel>(menu, "_coins").text);
            Assert.True(Get<GameObject>(menu, "_playerEmptyButton").activeSelf);

            // 5000 coins, minus the price of Lobos' second player, leaves the 1500 asserted below.
            PersistenceManager.Instance.Coins = 5000;
            PersistenceManager.Instance.buyPlayer("Lobos", 1);
            PersistenceManager.Instance.Team = "Lobos";
            // Players[1] is the two-star player, so the menu shows Icn_Star_Mini2 and activates
            // Player_2Star.
            PersistenceManager.Instance.PlayerDesc = TeamsData.Instance.getTeam("Lobos").Players[1];
            EngineHost.Frame();

            Assert.True(menu.gameObject.activeSelf);
            Assert.Equal("1500", Get<UILabel>(menu, "_coins").text);
            Assert.Equal("R. Espina", Get<UILabel>(menu, "_Player_Name").text);
            Assert.Equal("Logo_Lobos", Get<UISprite>(menu, "_TeamEmblemPlayer").spriteName);
            Assert.Equal("Icn_Star_Mini2", Get<UISprite>(menu, "_Stars").spriteName);
            Assert.True(Find(menu, "Player_2Star").activeSelf);
            Assert.False(Get<GameObject>(menu, "_playerEmptyButton").activeSelf);

            Assert.True(Get<GameObject>(menu, "_RateBtn").activeSelf);
            // Rating sets HasRateApp in persistence and hides the rate button.
            Click(menu, "Btn_Rate");
            Assert.True(PersistenceManager.Instance.HasRateApp);
            Assert.False(Get<GameObject>(menu, "_RateBtn").activeSelf);
        }
        /// <summary>
        /// Multiplayer, events and rankings need credentials; rankings are also refused during
        /// server maintenance and when the server version doesn't match.
        /// </summary>
        [Fact]
        public void OnlineScreensOpenOnlyWithCredentialsAMatchingServerVersionAndNoMaintenance()
        {
            NewInstall();
            Screen_MainMenu3DBehaviour menu = null;
            StartGame(() =>
            {
                menu = MainMenu();
                GameScreens();
                Other<Screen_ActiveEventsBehaviour>("SCR_ActiveEvents", "Btn_Back", "Btn_Play");
            });
            // A guest without credentials: the multiplayer button is disabled and the click opens
            // nothing.
            Click(menu, "Btn_Multiplayer");
            Assert.False(Get<UIButton>(menu, "_multiButton").isEnabled);
            Assert.False(IsShown(GameScreenManager.ScreenID.MultiPlayer));

            // Credentials level 1 enables the button.
            SignIn("fan@league.example", 1);
            Assert.True(Get<UIButton>(menu, "_multiButton").isEnabled);
            Click(menu, "Btn_Multiplayer");
            Assert.True(IsShown(GameScreenManager.ScreenID.MultiPlayer));
            // The multiplayer screen is closed before the next click, so the events screen opens
            // from the menu.
            GameScreenManager.Instance.CloseScreen(Shown((int)GameScreenManager.ScreenID.MultiPlayer));
            Click(menu, "Btn_Events");
            Assert.True(IsShown(GameScreenManager.ScreenID.ActiveEvents));
            // PUSH_Remove_All returns to the main menu with the screen stack cleared.
            GameScreenManager.Instance.GotoScreen((int)GameScreenManager.ScreenID.Main, 0, GotoScreenInfo.GotoScreenMode.PUSH_Remove_All);

            // The maintenance flag is only seen once server info is fetched again; one second is
            // given for the reply.
            RalreVioNetworkAPI.Maintenance = true;
            ApplicationNetwork.Instance.Cmd_GetServerInfo();
            EngineHost.RunFor(1f);
            Click(menu, "Btn_Rankings");
            Assert.False(IsShown(GameScreenManager.ScreenID.Ranking));
            Assert.Equal("_SERVER_MAINTENANCE_MSG", PopUpText());

            // Maintenance is still set here, yet with version 1.0.0 the click opens the version
            // message box instead of the rankings.
            RalreVioNetworkAPI.Version = "1.0.0";
            ApplicationNetwork.Instance.Cmd_GetServerInfo();
            EngineHost.RunFor(1f);
            Click(menu, "Btn_Rankings");
            Assert.False(IsShown(GameScreenManager.ScreenID.Ranking));
            Assert.True(IsShown(GameScreenManager.ScreenID.VersionMessageBox));
        }

        /// <summary>
        /// Play without a chosen player leads to the team screen; after a choice, Possession is
        /// refused for one owned player, and 21 starts its game.
        /// </summary>
        [Fact]
        public void GameChoiceStartsTheChosenGameAfterAPlayerIsChosen()
        {
            NewInstall();
            Screen_MainMenu3DBehaviour menu = null;
            Screen_SelectGame2 select = null;
            StartGame(() =>
            {
                menu = MainMenu();
                select = SelectGame();
                TeamDialog();
                GameScreens();
            });
            // Training opens the game choice screen.
            Click(menu, "Btn_Training");
            Assert.True(select.gameObject.activeSelf);
            // With no player chosen yet, Play sends the player to the team screen with the
            // _PICK_TEAM popup.
            Click(select, "Btn_Play");
            Assert.True(IsShown(GameScreenManager.ScreenID.SelectTeam));
            Assert.Equal("_PICK_TEAM", PopUpText());

            ChoosePlayer("Toros", 0);
            // Back to the game choice with the stack cleared; the frame lets it show before the
            // clicks.
            GameScreenManager.Instance.GotoScreen((int)GameScreenManager.ScreenID.SelectGame, 0, GotoScreenInfo.GotoScreenMode.PUSH_Remove_All);
            EngineHost.Frame();
            Click(select, "Btn_Posesion");
            Click(select, "Btn_Play");
            // Only one player is owned, and Possession is refused with the three-players message.
            Assert.Equal("_3PLAYERS_TO_PLAY", PopUpText());

            Click(select, "Btn_21");
            Click(select, "Btn_Play");
            // 21 opens its HUD and game screens, hides the game choice and stops the menu music
            // loop.
            Assert.True(IsShown(GameScreenManager.ScreenID.HUD21));
            Assert.True(IsShown(GameScreenManager.ScreenID.Game21));
            Assert.False(select.gameObject.activeSelf);
            Assert.False(AudioManager.Instance.IsAudioPlaying(GlobalParams._sndMenuMusicLoop01, GlobalParams._sndChannelMenuMusic));
        }

        /// <summary>
        /// Used as a dialog, the game choice hides its 3D switch and answers the callback with the
        /// chosen game; Escape answers _None even with a game selected.
        /// </summary>
        [Fact]
        public void GameChoiceAsADialogAnswersItsCallerAndTheBackKeyCancels()
        {
            NewInstall();
            Screen_SelectGame2 select = null;
            StartGame(() =>
            {
                MainMenu();
                select = SelectGame();
            });
            var answers = new List<GameManager.eGameType>();
            // The callback receives each answer, so the list records them in order.
            Screen_SelectGame2.StartDialog(answers.Add);
            EngineHost.Frame();
            Assert.False(Get<GameObject>(select, "_3dMode").activeSelf);
            Click(select, "Btn_SlamDunk");
            Click(select, "Btn_Play");
            // Play answers _SlamDunks and closes the dialog.
            Assert.False(select.gameObject.activeSelf);

            Screen_SelectGame2.StartDialog(answers.Add);
            EngineHost.Frame();
            Click(select, "Btn_21");
            // Escape counts as back: the answer is _None although 21 was selected.
            Input.SetKey(KeyCode.Escape, true);
            EngineHost.Frame();
            Assert.Equal(new[] { GameManager.eGameType._SlamDunks, GameManager.eGameType._None }, answers.ToArray());
            Assert.False(select.gameObject.activeSelf);
        }

        /// <summary>
        /// The 3D switch asks for confirmation; Yes opens the head-tracked team screen, hides the
        /// game choice and turns the screen to LandscapeLeft.
        /// </summary>
        [Fact]
        public void ThreeDButtonAsksThenOpensTheHeadTrackedTeamChoice()
        {
            NewInstall();
            Screen_SelectGame2 select = null;
            StartGame(() =>
            {
                MainMenu();
                select = SelectGame();
                Other<LanderexScreen_SelectTeamBehaviour>("SCR_SelectTeam_Landerex");
                // The camera manager is made before the network starts, so it exists when the mode
                // is launched.
                new GameObject("LanderexCamera").AddComponent<LanderexCameraManager>();
            });
            GameScreenManager.Instance.GotoScreen((int)GameScreenManager.ScreenID.SelectGame, 0);
            EngineHost.Frame();
            Click(select, "3D_Activated");
            var dialog = Shown((int)GameScreenManager.ScreenID.DialogYesNoCancel).GetComponent<ScreenBehaviour>();
            // The dialog is found through the screen manager and its private _text label holds the
            // launch message key.
            Assert.Equal("_LANDEREX_MSG_LAUNCH_MODE", Get<UILabel>(dialog, "_text").text);
            Click(dialog, "Btn_Yes");
            // One second lets the switch to the head-tracked screen finish.
            EngineHost.RunFor(1f);
            Assert.True(IsShown(GameScreenManager.ScreenID.ScreenLanderex_SelectTeam));
            Assert.False(select.gameObject.activeSelf);
            Assert.Equal(ScreenOrientation.LandscapeLeft, UnityEngine.Screen.orientation);
        }

        /// <summary>
        /// The older game choice screen has no Play button: the game button itself starts the
        /// shootout, once a player is chosen.
        /// </summary>
        [Fact]
        public void FirstGameChoiceScreenStartsTheShootoutWithTheChosenPlayer()
        {
            NewInstall();
            Screen_SelectGame select = null;
            StartGame(() =>
            {
                MainMenu();
                select = Other<Screen_SelectGame>("SCR_SelectGame", "Btn_3PShoot", "Btn_21", "Btn_Posesion", "Btn_SlamDunk", "Btn_Back");
                TeamDialog();
                GameScreens();
            });
            GameScreenManager.Instance.GotoScreen((int)GameScreenManager.ScreenID.SelectGame, 0);
            EngineHost.Frame();
            // With no player chosen, the shootout button leads to the team screen.
            Click(select, "Btn_3PShoot");
            Assert.True(IsShown(GameScreenManager.ScreenID.SelectTeam));

            ChoosePlayer("Halcones", 0);
            GameScreenManager.Instance.GotoScreen((int)GameScreenManager.ScreenID.SelectGame, 0, GotoScreenInfo.GotoScreenMode.PUSH_Remove_All);
            EngineHost.Frame();
            Click(select, "Btn_3PShoot");
            // After a choice the same click opens the shootout's HUD and game screens.
            Assert.True(IsShown(GameScreenManager.ScreenID.HUD3P));
            Assert.True(IsShown(GameScreenManager.ScreenID.TripleGame));
        }

        /// <summary>
        /// Choosing an owned player answers true, closes the dialog, returns to the menu and saves
        /// the choice.
        /// </summary>
        [Fact]
        public void ChoosingAnOwnedPlayerSavesHimAndAnswersTheCaller()
        {
            NewInstall();
            Screen_MainMenu3DBehaviour menu = null;
            Screen_TeamBehaviour team = null;
            StartGame(() =>
            {
                menu = MainMenu();
                team = TeamDialog();
            });
            // Lobos' first player is owned before the dialog opens, so choosing him needs no
            // purchase.
            PersistenceManager.Instance.buyPlayer("Lobos", 0);
            var answers = new List<bool>();
            // The teams are given unsorted, and the grid must list them ordered by name with the
            // first one centred.
            Screen_TeamBehaviour.ShowDialog(GotoScreenInfo.GotoScreenMode.PUSH_Top, ScreenAction.ScreenActionID.Transition_Center, answers.Add,
                new List<string> { "Toros", "Lobos", "Halcones" });
            EngineHost.Frames(2);
            Transform grid = team.transform.Find("Panel/TeamScroll/Panel_TeamScroll/Grid");
            // Toros, Lobos and Halcones come out as Halcones, Lobos and Toros, with exactly three
            // rows.
            Assert.Equal(new[] { "Halcones", "Lobos", "Toros" }, new[] { grid.GetChild(0).name, grid.GetChild(1).name, grid.GetChild(2).name });
            Assert.Equal(3, grid.childCount);
            Assert.Equal("Halcones del Norte", Get<UILabel>(team, "_currentTeamName").text);
            var changeTeam = Get<ParticleSystem>(team, "_ChangeTeamShoot");
            Assert.False(changeTeam.isPlaying);

            // The up arrow moves the scroll one team on and starts the team-change particles.
            Click(team, "Btn_ArrowUp");
            EngineHost.Frame();
            Assert.Equal("Lobos de la Sierra", Get<UILabel>(team, "_currentTeamName").text);
            Assert.True(changeTeam.isPlaying);
            // Star_1 picks the team's first player.
            Click(team, "Star_1");
            Assert.Equal("P. Duran", Get<UILabel>(team, "_currentPlayerName").text);
            Click(team, "Btn_Choose");
            // One second lets the dialog close and the main menu return.
            EngineHost.RunFor(1f);

            Assert.Equal(new[] { true }, answers.ToArray());
            Assert.False(team.gameObject.activeSelf);
            Assert.True(menu.gameObject.activeSelf);
            Assert.Same(TeamsData.Instance.getTeam("Lobos").Players[0], team.GetSelectedPlayerDesc());
            // Clearing the singleton makes Instance load again, so the checks below read the saved
            // choice rather than the object in memory.
            Field(typeof(PersistenceManager), "_instance").SetValue(null, null);
            Assert.Equal("Lobos", PersistenceManager.Instance.Team);
            Assert.Equal("P. Duran", PersistenceManager.Instance.PlayerDesc.Name);
        }

        /// <summary>
        /// Reopening the team screen starts on the player's team, and the arrow moves on from that
        /// team.
        /// </summary>
        [Fact]
        public void TheTeamScreenOpenedAgainStartsOnThePlayersTeamAndMovesFromIt()
        {
            NewInstall();
            Screen_TeamBehaviour team = null;
            StartGame(() =>
            {
                MainMenu();
                team = TeamDialog();
            });
            ChoosePlayer("Lobos", 0);
            Screen_TeamBehaviour.ShowDialog(GotoScreenInfo.GotoScreenMode.PUSH_Top);
            EngineHost.Frames(2);
            // Back closes the first visit, and one second lets the close finish before the screen
            // is opened again.
            Click(team, "Btn_Back");
            EngineHost.RunFor(1f);

            Screen_TeamBehaviour.ShowDialog(GotoScreenInfo.GotoScreenMode.PUSH_Top);
            EngineHost.Frames(2);
            // The second visit opens on Lobos, the chosen player's team.
            Assert.Equal("Lobos de la Sierra", Get<UILabel>(team, "_currentTeamName").text);
            Click(team, "Btn_ArrowUp");
            EngineHost.Frame();
            // From Lobos, the up arrow moves on to Delfines in this team list.
            Assert.Equal("Delfines del Puerto", Get<UILabel>(team, "_currentTeamName").text);
        }

        /// <summary>
        /// An unowned player is bought through the confirmation screen; after a paid purchase the
        /// new-player screen congratulates, and Back answers false.
        /// </summary>
        [Fact]
        public void AnUnownedPlayerGoesToTheBuyConfirmationAndABoughtOneIsCelebrated()
        {
            NewInstall();
            Screen_TeamBehaviour team = null;
            Screen_NewPlayer newPlayer = null;
            StartGame(() =>
            {
                MainMenu();
                team = TeamDialog();
                Other<Screen_BuyConfirmationBheaviour>("SCR_BuyConfirmation", "Btn_Button", "Btn_Back");
                newPlayer = Other<Screen_NewPlayer>("SCR_NewPlayer", "Btn_Button", "Btn_Facebook", "Btn_Twitter");
            });
            var answers = new List<bool>();
            Screen_TeamBehaviour.ShowDialog(GotoScreenInfo.GotoScreenMode.PUSH_Top, ScreenAction.ScreenActionID.Transition_Center, answers.Add);
            EngineHost.Frame();
            // The second player of the first team is unowned: the icon shows unlocked and the
            // price is 3500.
            Click(team, "Star_2");
            Assert.Equal("Icn_Unlocked", Get<UISprite>(team, "_selectPlayerIcon").spriteName);
            Assert.Equal("3500", Get<UILabel>(team, "_ballCoins").text);
            Click(team, "Btn_Choose");
            Assert.True(IsShown(GameScreenManager.ScreenID.Buy));
            // Choosing an unowned player only opens the buy confirmation, and the caller gets no
            // answer yet.
            Assert.Empty(answers);

            // 4000 coins minus the 3500 price leaves the 500 asserted below.
            PersistenceManager.Instance.Coins = 4000;
            Click(Shown((int)GameScreenManager.ScreenID.Buy).GetComponent<ScreenBehaviour>(), "Btn_Button");
            Assert.True(PersistenceManager.Instance.isPlayerBought("Halcones", 1));
            Assert.Equal(500, PersistenceManager.Instance.Coins);
            // Once bought, the player's icon turns to accept.
            Assert.Equal("Icn_Accept", Get<UISprite>(team, "_selectPlayerIcon").spriteName);
            Assert.True(newPlayer.gameObject.activeSelf);
            // The congratulation text is the localized format filled with the team name.
            Assert.Equal(string.Format(Localization.Get("_CONGRATULATIONS_NEW_PLAYER"), "Halcones"), Get<UILabel>(newPlayer, "_message").text);
            Click(newPlayer, "Btn_Button");
            Assert.False(newPlayer.gameObject.activeSelf);

            Click(team, "Btn_Back");
            // Leaving with Back answers false.
            Assert.Equal(new[] { false }, answers.ToArray());
        }

        Screen_ProfileBehaviour Profile()
        {
            // The profile's game indicators use a grid whose single child is named 0.
            var profile = Screen<Screen_ProfileBehaviour>("SCR_Profile", "Btn_Register", "Btn_Back", "Btn_Logout", "Btn_ArrowBack", "Btn_ArrowNext", "Btn_Multiplayer", "Btn_Training");
            var indicators = Child(profile.gameObject, "Indicators");
            Child(indicators, "0").AddComponent<UISprite>();
            Set(profile, "_uiGridInd", indicators.AddComponent<UIGrid>());
            // The ranking label sits under a Ranking parent, which the profile hides for training
            // stats.
            Set(profile, "_rankingPos", Child(Child(profile.gameObject, "Ranking"), "Lbl_Position").AddComponent<UILabel>());
            Wire(profile);
            // The stats tab buttons get sprites set after Wire, on the children made for the
            // buttons.
            Set(profile, "_TrainingStatsBtn", Find(profile, "Btn_Training").AddComponent<UISprite>());
            Set(profile, "_MultiStatsBtn", Find(profile, "Btn_Multiplayer").AddComponent<UISprite>());
            return profile;
        }

        /// <summary>
        /// The profile shows each game's training stats, with time, games, effectiveness and best
        /// score, and multiplayer games with the ranking position.
        /// </summary>
        [Fact]
        public void ProfileShowsTrainingAndMultiplayerStatsOfEachGame()
        {
            NewInstall();
            Screen_MainMenu3DBehaviour menu = null;
            Screen_ProfileBehaviour profile = null;
            StartGame(() =>
            {
                menu = MainMenu();
                profile = Profile();
            });
            SignIn("fan@league.example", 1);
            ChoosePlayer("Delfines", 0);
            PlayerStats training = PersistenceManager.Instance.GameStatsDic["21"].TrainingStats;
            // 3725 seconds is 1 hour, 2 minutes and 5 seconds (3600 + 120 + 5), shown as "1h 2m
            // 5s".
            training._timePlayed = 3725f;
            training._games = 4;
            training._shotsDone = 8;
            // 6 good shots out of 8 give the 75.0% asserted below.
            training._shotsSuccess = 6;
            training._bestScore = 21;
            PersistenceManager.Instance.GameStatsDic["21"].MultiplayerStats._games = 2;
            // The ranking position is kept per game type, so this 7 belongs to 21.
            PersistenceManager.Instance.RankingPosition[(int)GameManager.eGameType._21] = 7;

            Click(menu, "Btn_Profile");
            Assert.Equal("Logo_Delfines", Get<UISprite>(profile, "_TeamEmblemProfile").spriteName);
            // The profile opens on the shootout, and ArrowNext moves to 21.
            Assert.Equal("Icn_3PShoot", Get<UISprite>(profile, "_GameIcon").spriteName);
            Click(profile, "Btn_ArrowNext");
            Assert.Equal("Icn_21", Get<UISprite>(profile, "_GameIcon").spriteName);
            Assert.Equal("1h 2m 5s", Get<UILabel>(profile, "_lblTime").text);
            Assert.Equal("4", Get<UILabel>(profile, "_lblGames").text);
            Assert.Equal(string.Format("{0:0.0}%", 75f), Get<UILabel>(profile, "_lblEffectiveness").text);
            Assert.Equal("21", Get<UILabel>(profile, "_lblPoints").text);
            // In the training tab the ranking row is hidden through its parent.
            Assert.False(Get<UILabel>(profile, "_rankingPos").transform.parent.gameObject.activeSelf);

            Click(profile, "Btn_Multiplayer");
            Assert.Equal("2", Get<UILabel>(profile, "_lblGames").text);
            Assert.Equal("7", Get<UILabel>(profile, "_rankingPos").text);
            Click(profile, "Btn_ArrowBack");
            Click(profile, "Btn_ArrowBack");
            Assert.Equal("Icn_3PShoot", Get<UISprite>(profile, "_GameIcon").spriteName);
        }

        /// <summary>
        /// A nickname over twenty characters is refused with a popup and leaves the label
        /// unchanged; a shorter one is sent and logged as one rename event.
        /// </summary>
        [Fact]
        public void ANicknameOverTwentyCharactersIsRefusedAndAShorterOneIsSent()
        {
            NewInstall();
            Screen_ProfileBehaviour profile = null;
            StartGame(() =>
            {
                MainMenu();
                profile = Profile();
            });
            ChoosePlayer("Delfines", 0);
            GameScreenManager.Instance.GotoScreen((int)GameScreenManager.ScreenID.Profile, 0);
            EngineHost.Frame();
            var input = Get<UIInput>(profile, "_profileNameInput");
            input.label = Get<UILabel>(profile, "_profileName");
            // The input's change event is hooked up here, so setting value calls OnNickChanged.
            EventDelegate.Add(input.onChange, profile.OnNickChanged);
            string name = ApplicationNetwork.Instance.GetProfileName();

            // This value has 23 characters, over the limit of twenty.
            input.value = "A nickname far too long";
            Assert.Equal("_ERROR_NICK_LARGE", PopUpText());
            Assert.Equal(name, input.label.text);

            input.value = "Triplista";
            // "Triplista" has 9 characters and is sent; one second lets the server answer.
            EngineHost.RunFor(1f);
            Assert.Equal("Triplista", ApplicationNetwork.Instance.GetProfileName());
            Predicate<KeyValuePair<string, float>> renamed = e => e.Key == "Login usuario:Cambio nombre:OK";
            // Rename events are counted from here, so the next change must add exactly one.
            int renames = GA.API.Design.Events.FindAll(renamed).Count;
            input.value = "Pivot";
            EngineHost.RunFor(1f);
            Assert.Equal("Pivot", ApplicationNetwork.Instance.GetProfileName());
            Assert.Equal(renames + 1, GA.API.Design.Events.FindAll(renamed).Count);
        }

        /// <summary>
        /// The help arrows wrap around the four pages, and Back closes the help screen.
        /// </summary>
        [Fact]
        public void HelpArrowsLoopThroughThePages()
        {
            NewInstall();
            Screen_MainMenu3DBehaviour menu = null;
            Screen_MenuHelpBehaviour help = null;
            StartGame(() =>
            {
                menu = MainMenu();
                help = Other<Screen_MenuHelpBehaviour>("SCR_Help", "Btn_Back", "Btn_Register", "Btn_ArrowBack", "Btn_ArrowNext");
            });
            // Wire made four pages, so back from page 0 wraps to page 3.
            var pages = Get<GameObject[]>(help, "_StatePanels");
            Click(menu, "Btn_Help");
            Assert.True(help.gameObject.activeSelf);
            Assert.True(Get<GameObject>(help, "_register").activeSelf);
            Assert.True(pages[0].activeSelf);
            Click(help, "Btn_ArrowBack");
            Assert.True(pages[3].activeSelf);
            Assert.False(pages[0].activeSelf);
            Click(help, "Btn_ArrowNext");
            // Two steps on from page 3 wrap through page 0 to page 1.
            Click(help, "Btn_ArrowNext");
            Assert.True(pages[1].activeSelf);
            Click(help, "Btn_Back");
            Assert.False(help.gameObject.activeSelf);
        }

        /// <summary>
        /// The login form refuses empty fields with a message box, and a correct account logs in
        /// with the email stored in lower case.
        /// </summary>
        [Fact]
        public void LoginFormRefusesEmptyFieldsAndSignsInWithTheLeagueAccount()
        {
            NewInstall();
            Screen_MainMenu3DBehaviour menu = null;
            Screen_MessageBox login = null;
            StartGame(() =>
            {
                menu = MainMenu();
                login = Other<Screen_MessageBox>("SCR_MessageBox", "Btn_Back", "Btn_Register", "Btn_Login");
            });
            RalreVioNetworkAPI.AddLeagueAccount("fan@league.example", "secret", 2);
            Click(menu, "Btn_Enjoy");
            Assert.True(login.gameObject.activeSelf);
            Click(login, "Btn_Login");
            Assert.True(IsShown(GameScreenManager.ScreenID.GenericMessageBox));
            // Empty fields open the generic message box with the data error key.
            Assert.Equal("_ERROR_DATA_LOGIN", Get<UILabel>(Shown((int)GameScreenManager.ScreenID.GenericMessageBox).GetComponent<Screen_GenericMessageBoxBehaviour>(), "_label").text);
            GameScreenManager.Instance.CloseScreen(Shown((int)GameScreenManager.ScreenID.GenericMessageBox));

            // The email is typed in mixed case yet matches the lower-case league account.
            Get<UIInput>(login, "_email").value = "Fan@League.example";
            Get<UIInput>(login, "_pass").value = "secret";
            Click(login, "Btn_Login");
            EngineHost.RunFor(2f);
            // The account's credentials level 2 is now the network's, and both the stored email
            // and the input are lower case.
            Assert.Equal(2, ApplicationNetwork.Instance.GetCredentials());
            Assert.Equal("fan@league.example", ApplicationNetwork.Instance.getEmail());
            Assert.Equal("fan@league.example", Get<UIInput>(login, "_email").value);
            Assert.Equal("SCR_MessageBox", login.name);
            Assert.False(login.gameObject.activeSelf);
            Assert.True(menu.gameObject.activeSelf);
        }

        /// <summary>
        /// The competition form refuses missing fields and a bad email, then asks to accept the
        /// privacy policy before going to the team screen with the user's data kept.
        /// </summary>
        [Fact]
        public void GamesWeekFormChecksItsFieldsThePrivacyPolicyAndTheEligibility()
        {
            NewInstall();
            Screen_GamesWeekCompetitionForm form = null;
            StartGame(() =>
            {
                MainMenu();
                form = Other<Screen_GamesWeekCompetitionForm>("SCR_GamesWeekCompetitionForm", "Btn_Login", "Btn_Back");
                TeamDialog();
            });
            // The generic message box is fetched before the form opens; every error below reuses
            // the same object.
            var messageBox = Shown((int)GameScreenManager.ScreenID.GenericMessageBox).GetComponent<Screen_GenericMessageBoxBehaviour>();
            GameScreenManager.Instance.GotoScreen((int)GameScreenManager.ScreenID.GamesWeekCompetitionForm, 0);
            EngineHost.Frame();
            Get<UIInput>(form, "_name").value = "Ana";
            Get<UIInput>(form, "_surname").value = "Ruiz";
            // Name and surname alone are not enough: the data error key is shown.
            Click(form, "Btn_Login");
            Assert.Equal("_ERROR_DATA_LOGIN", Get<UILabel>(messageBox, "_label").text);
            Click(messageBox, "Btn_Button");

            Get<UIInput>(form, "_nick").value = "anar";
            // An address without an at sign gets the email error key.
            Get<UIInput>(form, "_email").value = "ana.league.example";
            Click(form, "Btn_Login");
            Assert.Equal("_ERROR_DATA_EMAIL", Get<UILabel>(messageBox, "_label").text);
            Click(messageBox, "Btn_Button");

            // The accepted email is kept in GamesWeekUserInfo exactly as typed, case included.
            Get<UIInput>(form, "_email").value = "Ana@Example.com";
            Click(form, "Btn_Login");
            var dialog = Shown((int)GameScreenManager.ScreenID.DialogYesNoCancel).GetComponent<ScreenBehaviour>();
            Assert.True(dialog.gameObject.activeSelf);
            // Accepting the dialog leads, after one second, to the team screen.
            Click(dialog, "Btn_Yes");
            EngineHost.RunFor(1f);
            Assert.True(IsShown(GameScreenManager.ScreenID.SelectTeam));
            Assert.Equal("Ana@Example.com", GamesWeekUserInfo.Instance.Email);
            Assert.Equal("anar", GamesWeekUserInfo.Instance.Nick);
        }

        /// <summary>
        /// The contest menu turns the shootout tutorial off; training goes through the team dialog
        /// with retry on and back to the contest menu, and the contest itself goes to the game
        /// choice with retry off.
        /// </summary>
        [Fact]
        public void ContestMenuTrainsThroughTheTeamDialogAndComesBackToItself()
        {
            NewInstall();
            Screen_MainMenuContest contest = null;
            Screen_TeamBehaviour team = null;
            Screen_Pause pause = null;
            StartGame(() =>
            {
                MainMenu();
                contest = Other<Screen_MainMenuContest>("SCR_MainMenuContest", "Btn_Contest", "Btn_Rankings", "Btn_Training", "Btn_Help", "Btn_Options");
                team = TeamDialog();
                SelectGame();
                pause = Other<Screen_Pause>("SCR_Pause");
            });
            GameScreenManager.Instance.GotoScreen((int)GameScreenManager.ScreenID.MainMenuContest, 0, GotoScreenInfo.GotoScreenMode.PUSH_Remove_All);
            EngineHost.Frame();
            // Opening the contest menu alone has switched off the shootout tutorial.
            Assert.False(PersistenceManager.Instance.TutorialEnabled[(int)GameManager.eGameType._3PShoot]);

            Click(contest, "Btn_Training");
            Assert.True(team.gameObject.activeSelf);
            // Training enables retry on the pause screen.
            Assert.True(Get<bool>(pause, "_retryEnabled"));
            Click(team, "Btn_Back");
            EngineHost.RunFor(1f);
            Assert.True(contest.gameObject.activeSelf);

            // The contest button opens the game choice and switches retry off.
            Click(contest, "Btn_Contest");
            Assert.True(IsShown(GameScreenManager.ScreenID.SelectGame));
            Assert.False(Get<bool>(pause, "_retryEnabled"));
        }

        /// <summary>
        /// A challenge to the player's own address is refused even in different case; an unknown
        /// address goes through the game choice and ends in the email invitation popup.
        /// </summary>
        [Fact]
        public void NewChallengeRefusesYourOwnAddressAndInvitesAnUnknownFriendAfterTheGameChoice()
        {
            NewInstall();
            Screen_NewChallenge challenge = null;
            Screen_SelectGame2 select = null;
            StartGame(() =>
            {
                MainMenu();
                challenge = Screen<Screen_NewChallenge>("SCR_NewMatch", "Btn_Back", "Btn_FriendMatch", "Btn_Facebook", "Btn_FacebookMatch", "Tab_3PShoot", "Tab_21", "Tab_Possession", "Tab_FB_Invites");
                var friends = Child(challenge.gameObject, "_fbFriendsGrid");
                // The friends grid stays inactive while its components are added and is switched
                // on after Wire.
                friends.SetActive(false);
                friends.AddComponent<UIGrid>();
                var prefabs = new GameObject("Prefabs");
                // The friend row prefab sits in an inactive holder, so its components do not
                // start.
                prefabs.SetActive(false);
                Child(prefabs, "Friend").AddComponent<UISprite>();
                var friend = prefabs.transform.Find("Friend").gameObject.AddComponent<FacebookGrid>();
                Wire(friend);
                friends.AddComponent<UIMultiPageGrid>().GridItemPrefab = friend.gameObject;
                friends.AddComponent<UICenterOnChild>();
                Set(challenge, "_fbFriendsGrid", friends.GetComponent<UIGrid>());
                Wire(challenge);
                friends.SetActive(true);
                Get<UIPanel>(challenge, "_ScrollFacebook").gameObject.AddComponent<UIScrollView>();
                Get<GameObject>(challenge, "_TXTInviteFbFriends").AddComponent<UILocalize>();
                select = SelectGame();
                GameScreens();
            });
            SignIn("fan@league.example", 1);
            ChoosePlayer("Lobos", 0);
            GameScreenManager.Instance.GotoScreen((int)GameScreenManager.ScreenID.NewChallenge, 0);
            EngineHost.Frame();
            var friend = Get<UILabel>(challenge, "_friendMail");

            // Differs only in case from the signed-in address and is still refused, with the game
            // choice left hidden.
            friend.text = "Fan@League.example";
            Click(challenge, "Btn_FriendMatch");
            Assert.Equal("_ERROR_CHALLENGE", PopUpText());
            Assert.False(select.gameObject.activeSelf);

            friend.text = "friend@league.example";
            Click(challenge, "Btn_FriendMatch");
            // An unknown address opens the game choice first.
            Assert.True(select.gameObject.activeSelf);
            Click(select, "Btn_Play");
            // Two seconds let the invitation request complete before the popup is checked.
            EngineHost.RunFor(2f);
            Assert.Equal("_EMAIL_INVITATION_MSG", PopUpText());
        }

        /// <summary>
        /// After sign-in both new events are presented, each only once; the events screen opens on
        /// the requested event, steps through the rest and leaves to the main menu.
        /// </summary>
        [Fact]
        public void ANewEventIsPresentedOnceAndTheEventsScreenPlaysTheAskedOneAgainstARandomOpponent()
        {
            NewInstall();
            Screen_ActiveEventsBehaviour events = null;
            Screen_DialogContestBehaviour contest = null;
            Screen_MainMenu3DBehaviour menu = null;
            StartGame(() =>
            {
                menu = MainMenu();
                events = Other<Screen_ActiveEventsBehaviour>("SCR_ActiveEvents", "Btn_Back", "Btn_ArrowBack", "Btn_ArrowNext", "Btn_Info", "Btn_Play");
                contest = Other<Screen_DialogContestBehaviour>("SCR_DialogContest", "Btn_Button", "Btn_Legal");
                GameScreens();
            });
            // Two events are added: one targets 21, the other the shootout.
            RalreVioNetworkAPI.AddGameEvent("{\"Game\":\"copa\",\"TargetGame\":\"21\",\"Title\":\"Copa\",\"ShortDesc\":\"Play 21\",\"StartDate\":\"01/12/2026 10:00\",\"EndDate\":\"31/12/2026 22:00\"}");
            RalreVioNetworkAPI.AddGameEvent("{\"Game\":\"liga\",\"TargetGame\":\"triples\",\"Title\":\"Liga\",\"ShortDesc\":\"Shoot threes\",\"StartDate\":\"01/12/2026 10:00\",\"EndDate\":\"31/12/2026 22:00\"}");
            SignIn("fan@league.example", 1);
            ChoosePlayer("Lobos", 0);
            // Both events must be marked as presented within 600 frames, and the contest dialog is
            // showing.
            Assert.True(RunUntil(() => PersistenceManager.Instance.GameEvents_IsPopupWasDisplayed("liga")));
            Assert.True(PersistenceManager.Instance.GameEvents_IsPopupWasDisplayed("copa"));
            Assert.True(contest.gameObject.activeSelf);
            Click(contest, "Btn_Button");
            // A fresh update after closing must not show the dialog again, since both events are
            // already marked as presented.
            GameEventMgr.Instance.RequestUpdate(menu.OnGameEventsReceived);
            EngineHost.RunFor(1f);
            Assert.False(contest.gameObject.activeSelf);
            Assert.Equal(2, GameEventMgr.Instance.GameEvents.Count);

            // ShowScreen opens on the named event, whatever its place in the list.
            Screen_ActiveEventsBehaviour.ShowScreen("liga");
            EngineHost.Frame();
            Assert.True(events.gameObject.activeSelf);
            Assert.Equal("Liga", Get<UILabel>(events, "_title").text);
            Assert.Equal("Icn_3PShoot", Get<UISprite>(events, "_gameIcon").spriteName);
            // The next arrow moves to the other event, whose target 21 gives the Icn_21 icon.
            Click(events, "Btn_ArrowNext");
            Assert.Equal("Copa", Get<UILabel>(events, "_title").text);
            Assert.Equal("Icn_21", Get<UISprite>(events, "_gameIcon").spriteName);

            Click(events, "Btn_Play");
            EngineHost.RunFor(2f);
            // Playing the event ends in the challenge error popup after two seconds.
            Assert.Equal("_ERROR_CHALLENGE", PopUpText());
            Click(events, "Btn_Back");
            Assert.True(IsShown(GameScreenManager.ScreenID.Main));
        }

        /// <summary>
        /// Each tutorial message is shown once, and none in multiplayer.
        /// </summary>
        [Fact]
        public void TutorialPopupShowsEachMessageOnceAndNeverInMultiplayer()
        {
            NewInstall();
            StartGame(() => MainMenu());
            TutorialManager.Instance.Initialize();
            // The first request for a message returns true and shows it; the same message asked
            // again returns false.
            Assert.True(TutorialManager.Instance.ShowTutorialPopup("_TUTORIAL", "_TUTORIAL_21_SHOOT", GameManager.eGameType._21));
            EngineHost.Frame();
            Assert.True(TutorialManager.IsTutorialPopupVisible());
            Assert.True(Screen_PopUp.Instance.TutorialEnabled);
            Assert.Equal("_TUTORIAL_21_SHOOT", PopUpText());
            Assert.False(TutorialManager.Instance.ShowTutorialPopup("_TUTORIAL", "_TUTORIAL_21_SHOOT", GameManager.eGameType._21));

            // With Multiplayer set, even a new message is refused.
            PersistenceManager.Instance.Multiplayer = true;
            Assert.False(TutorialManager.Instance.ShowTutorialPopup("_TUTORIAL", "_TUTORIAL_21_PASS", GameManager.eGameType._21));
        }

        /// <summary>
        /// Back on the logout confirmation keeps the session; confirming closes the profile, clears
        /// the chosen player and logs in again as a new guest without credentials.
        /// </summary>
        [Fact]
        public void LogoutConfirmationSignsOutToANewGuestAndShowsTheMainMenu()
        {
            NewInstall();
            Screen_MainMenu3DBehaviour menu = null;
            Screen_ProfileBehaviour profile = null;
            Screen_LogoutConfirmation logout = null;
            StartGame(() =>
            {
                menu = MainMenu();
                profile = Profile();
                logout = Other<Screen_LogoutConfirmation>("SCR_LogoutConfirmation", "Btn_Button", "Btn_Back");
            });
            SignIn("fan@league.example", 1);
            ChoosePlayer("Delfines", 0);
            Click(menu, "Btn_Profile");
            Click(profile, "Btn_Logout");
            Assert.True(logout.gameObject.activeSelf);
            // Back closes only the confirmation, and credentials stay at level 1.
            Click(logout, "Btn_Back");
            Assert.False(logout.gameObject.activeSelf);
            Assert.Equal(1, ApplicationNetwork.Instance.GetCredentials());

            Click(profile, "Btn_Logout");
            Find(logout, "Btn_Button").SendMessage("OnClick");
            EngineHost.Frame();
            Assert.False(logout.gameObject.activeSelf);
            Assert.False(profile.gameObject.activeSelf);
            Assert.True(menu.gameObject.activeSelf);
            // The chosen player is cleared by the logout.
            Assert.Null(PersistenceManager.Instance.PlayerDesc);
            // Waits up to 600 frames for the new guest login, which has credentials 0.
            Assert.True(RunUntil(() => ApplicationNetwork.Instance.IsLogged()));
            Assert.Equal(0, ApplicationNetwork.Instance.GetCredentials());
        }

        /// <summary>
        /// Sharing a ranking opens a confirmation for each network: Back posts nothing, and
        /// confirming posts the share screen's text and picture.
        /// </summary>
        [Fact]
        public void ARankingIsPublishedOnFacebookAndTwitterOnceConfirmed()
        {
            NewInstall();
            // The plug-ins' events outlive the scene: only this scene's listeners hear them
            foreach (Type type in new[] { typeof(Prime31.FacebookManager), typeof(Prime31.TwitterManager) })
                foreach (FieldInfo f in type.GetFields(BindingFlags.Public | BindingFlags.Static))
                    f.SetValue(null, null);
            Screen_ShareRanking share = null;
            ScreenBehaviour facebook = null, twitter = null;
            StartGame(() =>
            {
                MainMenu();
                share = Other<Screen_ShareRanking>("SCR_Share", "Btn_Back", "Btn_Facebook", "Btn_Twitter");
                facebook = Other<Screen_PublishFacebookConfirmationBehaviour>("SCR_PublishFacebookConfirmation", "Btn_Button", "Btn_Back");
                twitter = Other<Screen_PublishTwitterConfirmationBehaviour>("SCR_PublishTwitterConfirmation", "Btn_Button", "Btn_Back");
            });
            // A Facebook account and device accounts for both networks are set up, then Facebook
            // is logged in with one second for the reply.
            App42Cloud.AddFacebookAccount("fb-fan", "Fan");
            Prime31.FacebookCombo.deviceAccountId = "fb-fan";
            Prime31.TwitterCombo.deviceAccount = "fan";
            FacebookValbeza.Instance.Login();
            EngineHost.RunFor(1f);
            // Counts are taken before sharing, so the checks below only look at dialogs and posts
            // added by this test.
            int dialogs = Prime31.FacebookCombo.shownDialogs.Count, posts = Prime31.TwitterCombo.posts.Count;

            GameScreenManager.Instance.GotoScreen((int)GameScreenManager.ScreenID.ShareRanking, 3);
            EngineHost.Frame();
            share.Message = "estoy el #3 en el ranking de RalreVio!";
            share.PîctureURL = "http://www.studio.example/league/facebook/logos/logo100.png";
            Click(share, "Btn_Facebook");
            // The Facebook button closes the share screen and opens its confirmation.
            Assert.False(share.gameObject.activeSelf);
            Assert.True(facebook.gameObject.activeSelf);
            Click(facebook, "Btn_Back");
            Assert.False(facebook.gameObject.activeSelf);
            // Back from the confirmation shows no dialog.
            Assert.Equal(dialogs, Prime31.FacebookCombo.shownDialogs.Count);

            GameScreenManager.Instance.GotoScreen((int)GameScreenManager.ScreenID.ShareRanking, 3);
            EngineHost.Frame();
            Click(share, "Btn_Facebook");
            Click(facebook, "Btn_Button");
            Assert.False(facebook.gameObject.activeSelf);
            // Confirming shows one dialog whose caption and picture are the share screen's message
            // and picture URL.
            Assert.Equal(share.Message, Prime31.FacebookCombo.shownDialogs[dialogs]["caption"]);
            Assert.Equal(share.PîctureURL, Prime31.FacebookCombo.shownDialogs[dialogs]["picture"]);

            GameScreenManager.Instance.GotoScreen((int)GameScreenManager.ScreenID.ShareRanking, 3);
            EngineHost.Frame();
            Click(share, "Btn_Twitter");
            Click(twitter, "Btn_Button");
            Assert.False(twitter.gameObject.activeSelf);
            // Confirming on Twitter adds exactly one post, starting with a fixed text and not the
            // share message.
            Assert.Equal(posts + 1, Prime31.TwitterCombo.posts.Count);
            Assert.StartsWith("¡Voy escalando puestos", Prime31.TwitterCombo.posts[posts]);
            // Both logouts leave the networks signed out at the end of the test.
            Prime31.FacebookCombo.logout();
            Prime31.TwitterCombo.logout();
        }

        // The rankings: the grid's rows made from the row prefab, whose share button runs the row's click
        Screen_RankingBehaviour Rankings()
        {
            var rankings = Screen<Screen_RankingBehaviour>("SCR_Rankings", "Btn_Back", "Btn_ArrowBack", "Btn_ArrowNext");
            var prefabs = new GameObject("Prefabs");
            prefabs.SetActive(false);
            var row = Child(prefabs, "PlayerGrid");
            row.AddComponent<UISprite>();
            var player = row.AddComponent<PlayerGrid>();
            var button = Child(row, "Btn_Icon");
            button.AddComponent<BoxCollider>();
            // The button's onClick runs the row's OnClicked, as the inspector would wire it.
            EventDelegate.Add(button.AddComponent<UIButton>().onClick, player.OnClicked);
            Set(player, "_icon", Child(button, "Icon").AddComponent<UISprite>());
            Set(player, "_team", Child(row, "_team").AddComponent<UISprite>());
            foreach (string label in new[] { "_name", "_points", "_position" })
                Set(player, label, Child(row, label).AddComponent<UILabel>());
            // The row prefab is set before Wire, so the screen copies rows from it.
            Set(rankings, "_playerGridPrefab", row);
            Wire(rankings);
            return rankings;
        }

        /// <summary>
        /// Rankings list players by best score, highest first and numbered from 1, and sharing from
        /// a row goes through the share screen to a post.
        /// </summary>
        [Fact]
        public void RankingsListThePlayersByTheirScoreAndTheOwnRowIsShared()
        {
            NewInstall();
            // Clears the Twitter plug-in's static events, which otherwise keep listeners from
            // earlier scenes.
            foreach (FieldInfo f in typeof(Prime31.TwitterManager).GetFields(BindingFlags.Public | BindingFlags.Static))
                f.SetValue(null, null);
            Screen_MainMenu3DBehaviour menu = null;
            Screen_RankingBehaviour rankings = null;
            Screen_ShareRanking share = null;
            ScreenBehaviour twitter = null;
            StartGame(() =>
            {
                menu = MainMenu();
                rankings = Rankings();
                share = Other<Screen_ShareRanking>("SCR_Share", "Btn_Back", "Btn_Facebook", "Btn_Twitter");
                twitter = Other<Screen_PublishTwitterConfirmationBehaviour>("SCR_PublishTwitterConfirmation", "Btn_Button", "Btn_Back");
            });
            // another player: the first guest, 12 in the shootout; then this device's league account, 17
            PersistenceManager.Instance.GameStatsDic["triples"].TrainingStats._bestScore = 12;
            ApplicationNetwork.Instance.Cmd_UpdateStats();
            EngineHost.RunFor(1f);
            // Logging out and asking for a new guest starts a second user before the league
            // sign-in.
            ApplicationNetwork.Instance.LogOut();
            ApplicationNetwork.Instance.Cmd_NewGuestUser();
            Assert.True(RunUntil(() => ApplicationNetwork.Instance.IsLogged()));
            SignIn("fan@league.example", 1);
            PersistenceManager.Instance.GameStatsDic["triples"].TrainingStats._bestScore = 17;
            ApplicationNetwork.Instance.Cmd_UpdateStats();
            EngineHost.RunFor(1f);

            Click(menu, "Btn_Rankings");
            EngineHost.RunFor(1f);
            Transform grid = Get<UIGrid>(rankings, "_rankingGrid").transform;
            // Two players are listed: the league account with 17 in place 1, then Guest1 with 12
            // in place 2.
            Assert.Equal(2, grid.childCount);
            PlayerGrid first = grid.GetChild(0).GetComponent<PlayerGrid>(), second = grid.GetChild(1).GetComponent<PlayerGrid>();
            Assert.Equal(new[] { ApplicationNetwork.Instance.GetProfileName(), "17", "1" }, new[] { Get<UILabel>(first, "_name").text, Get<UILabel>(first, "_points").text, Get<UILabel>(first, "_position").text });
            Assert.Equal(new[] { "Guest1", "12", "2" }, new[] { Get<UILabel>(second, "_name").text, Get<UILabel>(second, "_points").text, Get<UILabel>(second, "_position").text });

            Prime31.TwitterCombo.deviceAccount = "fan";
            // Posts are counted before the share, so exactly one new post must follow.
            int posts = Prime31.TwitterCombo.posts.Count;
            // The row's icon button opens the share screen through the row's click.
            Click(first, "Btn_Icon");
            Assert.True(share.gameObject.activeSelf);
            Click(share, "Btn_Twitter");
            Click(twitter, "Btn_Button");
            Assert.Equal(posts + 1, Prime31.TwitterCombo.posts.Count);
            Prime31.TwitterCombo.logout();
        }

        /// <summary>
        /// Accepting the 3D dialog opens the head-tracked team screen on its glasses message with
        /// Continue on the right button, on a second visit as well.
        /// </summary>
        [Fact]
        public void TheHeadTrackedModeOpensOnItsGlassesMessageOnceItsDialogIsAccepted()
        {
            NewInstall();
            Screen_SelectGame2 select = null;
            LanderexScreen_SelectTeamBehaviour landerex = null;
            StartGame(() =>
            {
                MainMenu();
                select = SelectGame();
                landerex = Other<LanderexScreen_SelectTeamBehaviour>("SCR_SelectTeam_Landerex");
                // Wire made _popUpObject a plain GameObject, so the message label is added as its
                // child here.
                Child(Get<GameObject>(landerex, "_popUpObject"), "Lbl_Message").AddComponent<UILabel>();
                new GameObject("LanderexCamera").AddComponent<LanderexCameraManager>();
            });
            // a second visit too, after the mode was left
            for (int visit = 0; visit < 2; visit++)
            {
                // Each visit starts from the game choice with the stack cleared.
                GameScreenManager.Instance.GotoScreen((int)GameScreenManager.ScreenID.SelectGame, 0, GotoScreenInfo.GotoScreenMode.PUSH_Remove_All);
                EngineHost.Frame();
                Click(select, "3D_Activated");
                Click(Shown((int)GameScreenManager.ScreenID.DialogYesNoCancel).GetComponent<ScreenBehaviour>(), "Btn_Yes");
                EngineHost.RunFor(1f);

                Assert.True(landerex.gameObject.activeSelf);
                Assert.False(select.gameObject.activeSelf);
                // The popup shows the glasses message key, and the right button reads _CONTINUE.
                Assert.Equal("_LANDEREX_MSG_PUSH_GLASSES", Get<GameObject>(landerex, "_popUpObject").GetComponentInChildren<UILabel>().text);
                Assert.Equal("_CONTINUE", Get<UILabel>(landerex, "_Button_R").text);
            }
        }
    }
}
