/*
 * Tests for the game's screen manager, run over four screens built under a Root object. Start
 * resets the engine host, builds the screens, adds the manager and runs one frame; every test
 * calls it first, so each test starts from the main menu alone. The tests then push screens and
 * close them with the manager, the back key or a button click. They check which screens are shown
 * and enabled after each step. They also check that a push shows its screen only on the next
 * frame, and that a slide blocks the channel until the slide ends.
 */
using Framework.GUI;
using Framework.GUI.ScreenActions;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class ScreenSystemTests
    {
        // A screen as the game writes them: its back button and the back key close it
        class ClosingScreen : ScreenBehaviour
        {
            public override void Awake()
            {
                base.Awake();
                // The name matches the Btn_Back child that Screen puts under Panel; the click test
                // sends OnClick to that child and expects this handler to close the screen.
                RegisterOnClickEvent("Btn_Back", OnClickBackButton);
            }

            /// <summary>
            /// Runs on the back key: the tests hold Escape for a frame and expect the front screen
            /// to close.
            /// </summary>
            protected override void Back()
            {
                GameScreenManager.Instance.CloseScreen(gameObject);
            }

            private void OnClickBackButton(GameObject go)
            {
                GameScreenManager.Instance.CloseScreen(gameObject);
            }
        }

        /// <summary>
        /// Set by Start in each test; xUnit makes a new instance of the class for every test, so
        /// these never carry over.
        /// </summary>
        GameObject _main, _selectGame, _profile, _quitApp;

        /// <summary>
        /// Builds name/Panel/Btn_Back under Root, and adds the ClosingScreen only once the button
        /// is in place.
        /// </summary>
        GameObject Screen(GameObject root, string name)
        {
            var go = new GameObject(name);
            go.transform.parent = root.transform;
            var panel = new GameObject("Panel");
            panel.transform.parent = go.transform;
            new GameObject("Btn_Back").transform.parent = panel.transform;
            go.AddComponent<ClosingScreen>();
            return go;
        }

        /// <summary>
        /// The screens' names are the ones the ScreenID values passed to GotoScreen reach. The
        /// frame lets the manager show the main menu before Instance is read.
        /// </summary>
        GameScreenManager Start()
        {
            EngineHost.Reset();
            var root = new GameObject("Root");
            _main = Screen(root, "SCR_MainMenu");
            _selectGame = Screen(root, "SCR_SelectGame");
            _profile = Screen(root, "SCR_Profile");
            _quitApp = Screen(root, "SCR_ExitAppConfirmation");
            new GameObject("GameScreenManager").AddComponent<GameScreenManager>();
            EngineHost.Frame();
            return GameScreenManager.Instance;
        }

        [Fact]
        public void MainMenuIsShownOnTheScreensChannelAtStart()
        {
            Start();
            Assert.True(_main.activeSelf);
            Assert.True(_main.GetComponent<ScreenBehaviour>().Enable);
            Assert.Equal((int)GameScreenManager.ChannelID.Screens, _main.GetComponent<ScreenBehaviour>().ChannelID);
            Assert.False(_selectGame.activeSelf);
        }

        [Fact]
        public void PushedScreenCoversTheMenuUntilClosedOrBack()
        {
            var manager = Start();
            // GotoScreen returns true at once, but the screen only appears after the next frame.
            Assert.True(manager.GotoScreen((int)GameScreenManager.ScreenID.SelectGame, 0));
            Assert.False(_selectGame.activeSelf);
            EngineHost.Frame();
            Assert.True(_selectGame.activeSelf);
            Assert.False(_main.activeSelf);

            Assert.True(manager.CloseScreen(_selectGame));
            Assert.False(_selectGame.activeSelf);
            Assert.True(_main.activeSelf);

            manager.GotoScreen((int)GameScreenManager.ScreenID.Profile, 0);
            // Escape held through the frame runs ClosingScreen.Back on Profile, and the main menu
            // comes back.
            Input.SetKey(KeyCode.Escape, true);
            EngineHost.Frame();
            Assert.False(_profile.activeSelf);
            Assert.True(_main.activeSelf);
        }

        [Fact]
        public void BackKeyGoesToTheFrontChannelAndAModalPushLeavesTheScreenBelowShown()
        {
            var manager = Start();
            // QuitApp goes on the PopUp channel and Profile on channel 0, both pushed with
            // Channel_Block. The main menu stays shown but is disabled under Profile. The back key
            // then closes the popup's screen first, so Profile remains.
            manager.GotoScreen((int)GameScreenManager.ScreenID.QuitApp, (int)GameScreenManager.ChannelID.PopUp,
                GotoScreenInfo.GotoScreenMode.PUSH_Top, 1, GotoScreenInfo.ModalMode.Channel_Block);
            manager.GotoScreen((int)GameScreenManager.ScreenID.Profile, 0, GotoScreenInfo.GotoScreenMode.PUSH_Top, 1,
                GotoScreenInfo.ModalMode.Channel_Block);
            Assert.True(_main.activeSelf);
            Assert.False(_main.GetComponent<ScreenBehaviour>().Enable);

            Input.SetKey(KeyCode.Escape, true);
            EngineHost.Frame();
            Assert.False(_quitApp.activeSelf);
            Assert.True(_profile.activeSelf);
        }

        [Fact]
        public void PushRemoveAllEmptiesTheChannel()
        {
            var manager = Start();
            manager.GotoScreen((int)GameScreenManager.ScreenID.SelectGame, 0);
            // PUSH_Remove_All drops the main menu and SelectGame from the channel, so closing
            // Profile leaves nothing to show.
            manager.GotoScreen((int)GameScreenManager.ScreenID.Profile, 0, GotoScreenInfo.GotoScreenMode.PUSH_Remove_All);
            Assert.False(_main.activeSelf);
            Assert.False(_selectGame.activeSelf);

            manager.CloseScreen(_profile);
            Assert.False(_main.activeSelf);
            Assert.False(_selectGame.activeSelf);
        }

        [Fact]
        public void ASlideKeepsTheChannelBusyAndHidesTheOldScreenAtItsEnd()
        {
            var manager = Start();
            // During the Transition_Right slide the old screen stays shown and a second GotoScreen
            // returns false. After one second the main menu is hidden, SelectGame rests at x 0,
            // and pushes are accepted again.
            Assert.True(manager.GotoScreen((int)GameScreenManager.ScreenID.SelectGame, 0, GotoScreenInfo.GotoScreenMode.PUSH_Top,
                (int)ScreenAction.ScreenActionID.Transition_Right));
            Assert.True(_main.activeSelf);
            Assert.False(manager.GotoScreen((int)GameScreenManager.ScreenID.Profile, 0));

            EngineHost.RunFor(1f);
            Assert.False(_main.activeSelf);
            Assert.Equal(0f, _selectGame.transform.localPosition.x);
            Assert.True(manager.GotoScreen((int)GameScreenManager.ScreenID.Profile, 0));
        }

        [Fact]
        public void ButtonBoundWithRegisterOnClickEventRunsTheScreensHandler()
        {
            var manager = Start();
            manager.GotoScreen((int)GameScreenManager.ScreenID.SelectGame, 0);
            EngineHost.Frame();
            // The click reaches the handler bound by RegisterOnClickEvent through an OnClick
            // message to the button's own object.
            _selectGame.transform.Find("Panel").Find("Btn_Back").gameObject.SendMessage("OnClick");
            Assert.False(_selectGame.activeSelf);
            Assert.True(_main.activeSelf);
        }
    }
}
