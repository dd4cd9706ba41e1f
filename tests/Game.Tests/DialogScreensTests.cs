/*
 * Tests that drive the game's dialog screens through the GameScreenManager. Start resets the
 * engine host and builds a Root object with one inactive GameObject per screen. Each screen gets
 * the buttons, labels and sprites its behaviour reads, and its private fields are set by name. The
 * manager is created last, after one frame. Each test opens a screen with GotoScreen or a screen's
 * static helper and advances frames with EngineHost.Frame so transitions run. It then clicks
 * buttons by name and checks activeSelf, label text and the calls that RecordingGame records.
 */
using System;
using System.IO;
using Framework.Audio;
using Framework.GUI.ScreenActions;
using RalreVio;
using UnityEngine;
using Xunit;
using static Game.Tests.Scene;

namespace Game.Tests
{
    // The popup, the dialogs, the pause and the confirmations, run through the screen system as the game opens them
    public class DialogScreensTests
    {
        // A running game that records what the pause and exit screens ask of it
        class RecordingGame : BasketballGame
        {
            /// <summary>
            /// Set by TogglePauseGame and returned by IsGamePaused, so the pause screen reads the
            /// state the test gave it.
            /// </summary>
            public bool Paused;
            /// <summary>
            /// Raised by each GameStart call and returned as the session's games played.
            /// </summary>
            public int Starts;
            /// <summary>
            /// Stays null until ExitGame is called, then holds its bCancelled argument, so a test
            /// can tell "never exited" from either kind of exit.
            /// </summary>
            public bool? Exited;

            /// <summary>
            /// Hands this instance to the base class's NotifyCurrentGame; RunningGame calls it
            /// right after creating the component.
            /// </summary>
            public void MakeCurrent() { NotifyCurrentGame(this); }
            public override void GameStart(GameMode eGameMode) { Starts++; }
            public override void GameReset() { }
            public override void GameEnd() { }
            public override GameMode GetGameMode() { return GameMode.Game; }
            public override int GetSessionGamesPlayed() { return Starts; }
            public override void OnShotBegin(BasketballPlayer player, RimBehaviour rim, BallBehaviour ball, BallBehaviour.ShotResult shotResult) { }
            public override void OnShotResult(BasketballPlayer player, RimBehaviour rim, BallBehaviour ball, BallBehaviour.ShotResult shotResult) { }
            public override ShotDifficulty GetShotDifficulty(BasketballPlayer player) { return null; }
            public override void OnShotBlocked() { }
            public override void OnPassIntercepted() { }
            public override void OnPassReceived() { }
            /// <summary>
            /// Always reports a running game, so the pause and exit screens act as they would
            /// during play.
            /// </summary>
            public override bool IsGameRunning() { return true; }
            public override bool IsGamePaused() { return Paused; }
            public override void TogglePauseGame() { Paused = !Paused; }
            public override void ExitGame(bool bCancelled) { Exited = bCancelled; }
        }

        /// <summary>
        /// The screen objects Start builds, kept so the tests can check which ones are shown and
        /// find their children by name.
        /// </summary>
        GameObject _root, _main, _lastPossession, _popUp, _dialog, _messageBox, _pause, _quitGame, _quitApp, _exitLP, _version;

        /// <summary>
        /// Adds a UIButton child with a BoxCollider beside it and returns the button.
        /// </summary>
        static UIButton Button(GameObject parent, string name)
        {
            var button = Add<UIButton>(parent, name);
            button.gameObject.AddComponent<BoxCollider>();
            return button;
        }

        // A screen object under Root, inactive until the manager shows it
        GameObject Screen(string name, params string[] buttons)
        {
            var go = Child(_root, name);
            // Deactivated at creation, so a screen only becomes active when the manager shows it.
            go.SetActive(false);
            foreach (string button in buttons)
                Button(go, button);
            return go;
        }

        GameScreenManager Start()
        {
            // Each test calls Start first, so this reset runs before any of the test's objects are
            // made.
            EngineHost.Reset();
            PersistenceManager.Instance.Multiplayer = false;
            new GameObject("AudioManager").AddComponent<AudioManager>();
            _root = new GameObject("Root");

            // The main menu and last-possession screens need no behaviour of their own beyond
            // PlainScreen; the tests only check whether they are shown.
            _main = Screen("SCR_MainMenu");
            _main.AddComponent<Scene.PlainScreen>();
            _lastPossession = Screen("SCR_LastPossessionGame");
            _lastPossession.AddComponent<Scene.PlainScreen>();

            _popUp = Screen("SCR_TutorialPopUp", "Bkg_CrystalBackground", "Btn_SkipTutorials");
            var popUp = _popUp.AddComponent<Screen_PopUp>();
            Set(popUp, "_message", Add<UILabel>(_popUp, "Lbl_Message"));
            Set(popUp, "_title", Add<UILabel>(_popUp, "Lbl_Title"));
            var background = Add<UISprite>(_popUp, "Bkg_PopUp");
            background.gameObject.AddComponent<BoxCollider>();
            Set(popUp, "_background", background);
            Set(popUp, "_btnAnchor", Add<UIAnchor>(_popUp, "Anchor"));
            // The tutorial button field is given the GameObject found by name, while the pause
            // screen's button fields are given its UIButton component.
            Set(popUp, "_tutorialButton", Find(_popUp, "Btn_SkipTutorials"));

            _dialog = Screen("SCR_DialogYesNoCancel");
            // The three dialog buttons sit under a grid object, which becomes the dialog's
            // _buttonsGrid; the yes/no test checks that Yes and No share an x position.
            var buttons = Child(_dialog, "Grid_Buttons");
            Button(buttons, "Btn_Yes");
            Button(buttons, "Btn_No");
            Button(buttons, "Btn_Cancel");
            var dialog = _dialog.AddComponent<Screen_DialogBehaviour>();
            Set(dialog, "_title", Add<UILabel>(_dialog, "Lbl_Title"));
            Set(dialog, "_text", Add<UILabel>(_dialog, "Lbl_Text"));
            Set(dialog, "_background", Add<UISprite>(_dialog, "Bkg_Dialog"));
            Set(dialog, "_buttonsGrid", buttons.AddComponent<UIGrid>());
            Set(dialog, "_yesButton", Find(buttons, "Btn_Yes"));
            Set(dialog, "_noButton", Find(buttons, "Btn_No"));
            Set(dialog, "_cancelButton", Find(buttons, "Btn_Cancel"));

            _messageBox = Screen("SCR_GenericMessageBox", "Btn_Button");
            // The message box's only wired field is its label; its Btn_Button child is what the
            // test clicks to close it.
            Set(_messageBox.AddComponent<Screen_GenericMessageBoxBehaviour>(), "_label", Add<UILabel>(_messageBox, "Lbl_Message"));

            // Five buttons are created but only Continue, Retry and MainMenu are wired to fields,
            // plus the help anchor.
            _pause = Screen("SCR_Pause", "Btn_MainMenu", "Btn_Retry", "Btn_Options", "Btn_Help", "Btn_Continue");
            var pause = _pause.AddComponent<Screen_Pause>();
            Set(pause, "_helpAnchor", Add<UIAnchor>(_pause, "Anchor"));
            Set(pause, "_continueButton", Find(_pause, "Btn_Continue").GetComponent<UIButton>());
            Set(pause, "_retryButton", Find(_pause, "Btn_Retry").GetComponent<UIButton>());
            Set(pause, "_exitButton", Find(_pause, "Btn_MainMenu").GetComponent<UIButton>());

            // Each confirmation screen has an accept button, Btn_Button, and a Btn_Back.
            _quitGame = Screen("SCR_ExitGameConfirmation", "Btn_Button", "Btn_Back");
            Set(_quitGame.AddComponent<Screen_ExitGameConfirmationBheaviour>(), "_popupText", Add<UILabel>(_quitGame, "Lbl_Text"));
            _exitLP = Screen("SCR_ExitLPConfirmation", "Btn_Button", "Btn_Back");
            Set(_exitLP.AddComponent<Screen_ExitLPConfirmation>(), "_popupText", Add<UILabel>(_exitLP, "Lbl_Text"));
            _quitApp = Screen("SCR_ExitAppConfirmation", "Btn_Button", "Btn_Back");
            _quitApp.AddComponent<Screen_ExitAppConfirmationBheaviour>();
            _version = Screen("SCR_VersionMessageBox", "Btn_Button", "Btn_Back");
            _version.AddComponent<Screen_VersionMessageBox>();

            // Created after every screen exists; the one frame that follows lets it start before
            // the instance is returned.
            new GameObject("GameScreenManager").AddComponent<GameScreenManager>();
            EngineHost.Frame();
            return GameScreenManager.Instance;
        }

        RecordingGame RunningGame()
        {
            var game = new GameObject("Game").AddComponent<RecordingGame>();
            game.MakeCurrent();
            return game;
        }

        static void Language(string name, string text)
        {
            // Writes the text to Resources/Localization/<name>.txt under the test's base
            // directory, then points Localization.language at that resource path, without the
            // extension. Each line has the form "KEY = text".
            string folder = Path.Combine(AppContext.BaseDirectory, "Resources", "Localization");
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, name + ".txt"), text);
            Localization.language = "Localization/" + name;
        }

        [Fact]
        public void PopupShowsItsLocalizedMessageAndClosesOnATap()
        {
            Start();
            // Loaded after Start, so the popup reads this table when it is shown.
            Language("PopUpTest", "_TITLE = Pick a team\n_PICK_TEAM = Choose your player first");

            // The popup shows one frame later, with both keys translated through the table written
            // above.
            Screen_PopUp.ShowPopup("_TITLE", "_PICK_TEAM", GotoScreenInfo.GotoScreenMode.PUSH_Remove_Current, ScreenAction.ScreenActionID.Transition_Center);
            EngineHost.Frame();
            Assert.True(_popUp.activeSelf);
            Assert.Equal("Choose your player first", Find(_popUp, "Lbl_Message").GetComponent<UILabel>().text);
            Assert.Equal("Pick a team", Find(_popUp, "Lbl_Title").GetComponent<UILabel>().text);
            // A plain popup leaves the tutorial flag off, which is what the skip-tutorials test
            // contrasts with.
            Assert.False(Screen_PopUp.Instance.TutorialEnabled);
            Assert.False(Screen_PopUp.Instance.Closed);

            // A tap on the crystal background closes the popup at once, with no frame in between.
            Click(_popUp, "Bkg_CrystalBackground");
            Assert.True(Screen_PopUp.Instance.Closed);
            Assert.False(_popUp.activeSelf);
        }

        [Fact]
        public void TutorialPopupSkipTurnsTheGamesTutorialOffAndLeavesTheGame()
        {
            var manager = Start();
            var game = RunningGame();
            // The last-possession screen is entered and its tutorial flag turned on before the
            // tutorial popup opens.
            manager.GotoScreen((int)GameScreenManager.ScreenID.GameLastPossession, 2);
            PersistenceManager.Instance.TutorialEnabled[(int)GameManager.eGameType._Possession] = true;

            Screen_PopUp.ShowTutorialPopup("_TITLE", "_TUTORIAL");
            EngineHost.Frame();
            Assert.True(Screen_PopUp.Instance.TutorialEnabled);
            Click(_popUp, "Btn_SkipTutorials");

            Assert.False(_popUp.activeSelf);
            Assert.False(PersistenceManager.Instance.TutorialEnabled[(int)GameManager.eGameType._Possession]);
            // ExitGame was called with true as its argument.
            Assert.Equal(true, game.Exited);
        }

        [Fact]
        public void YesNoDialogShowsTheAskedButtonsAndGivesTheAnswerToItsCaller()
        {
            Start();
            Screen_DialogBehaviour.eDialogResult? answer = null;
            // The title is empty and no language table is loaded, so the text label shows the key
            // itself. The last argument, 970, becomes the background sprite's height.
            Screen_DialogBehaviour.StartDialog(string.Empty, "_PRIVACY_POLICY", result => answer = result,
                Screen_DialogBehaviour.eDialogFlags.ShowYes | Screen_DialogBehaviour.eDialogFlags.ShowNo | Screen_DialogBehaviour.eDialogFlags.AlignVertical, 730, 970);
            EngineHost.Frame();

            Assert.True(_dialog.activeSelf);
            Assert.Equal("_PRIVACY_POLICY", Find(_dialog, "Lbl_Text").GetComponent<UILabel>().text);
            Assert.Equal(970, Find(_dialog, "Bkg_Dialog").GetComponent<UISprite>().height);
            Assert.True(Find(_dialog, "Btn_No").activeSelf);
            Assert.False(Find(_dialog, "Btn_Cancel").activeSelf);
            // With AlignVertical, Yes and No end up with the same x position.
            Assert.Equal(Find(_dialog, "Btn_Yes").transform.localPosition.x, Find(_dialog, "Btn_No").transform.localPosition.x);
            Assert.Null(answer);

            Click(_dialog, "Btn_No");
            Assert.Equal(Screen_DialogBehaviour.eDialogResult.NO, answer);
            Assert.False(_dialog.activeSelf);
            // Once the dialog closes, the main menu is shown again.
            Assert.True(_main.activeSelf);
        }

        [Fact]
        public void BackKeyOnADialogAnswersCancelAndAPopUpDialogLeavesTheScreenBelowShown()
        {
            var manager = Start();
            // The message box is opened first; the IsPopUp flag in the dialog that follows keeps
            // it shown underneath.
            manager.GotoScreen((int)GameScreenManager.ScreenID.GenericMessageBox, 3);
            Screen_DialogBehaviour.eDialogResult? answer = null;
            Screen_DialogBehaviour.StartDialog(string.Empty, "_BUY_DUNK_CONFIRMAION", result => answer = result,
                Screen_DialogBehaviour.eDialogFlags.ShowYes | Screen_DialogBehaviour.eDialogFlags.ShowCancel | Screen_DialogBehaviour.eDialogFlags.IsPopUp, 730, 516);
            EngineHost.Frame();
            Assert.True(_messageBox.activeSelf);

            // The key is held for the next frame, in which the dialog reads it as a back press.
            Input.SetKey(KeyCode.Escape, true);
            EngineHost.Frame();
            Assert.Equal(Screen_DialogBehaviour.eDialogResult.CANCEL, answer);
            Assert.False(_dialog.activeSelf);
            Assert.True(_messageBox.activeSelf);
        }

        [Fact]
        public void GenericMessageBoxShowsItsMessageAndClosesOnItsButton()
        {
            var manager = Start();
            // The message is set on the screen's component before the screen is pushed, and
            // GotoScreen reports success.
            manager.GetScreen((int)GameScreenManager.ScreenID.GenericMessageBox).GetComponent<Screen_GenericMessageBoxBehaviour>().ShowMessage("Fill in every field");
            Assert.True(manager.GotoScreen((int)GameScreenManager.ScreenID.GenericMessageBox, 3, GotoScreenInfo.GotoScreenMode.PUSH_Top, 32));
            EngineHost.Frame();

            Assert.True(_messageBox.activeSelf);
            Assert.Equal("Fill in every field", Find(_messageBox, "Lbl_Message").GetComponent<UILabel>().text);
            Click(_messageBox, "Btn_Button");
            Assert.False(_messageBox.activeSelf);
        }

        [Fact]
        public void PauseMenusExitAsksFirstAndACancelGoesBackToThePauseMenu()
        {
            Start();
            var game = RunningGame();
            // Paused before the menu opens, so the tests can check that backing out of the
            // confirmation leaves the game still paused.
            game.TogglePauseGame();
            Screen_Pause.ShowDialog();
            EngineHost.Frame();
            Click(_pause, "Btn_MainMenu");
            // The move from the pause menu to the confirmation shows only after a frame.
            EngineHost.Frame();
            Assert.False(_pause.activeSelf);
            Assert.True(_quitGame.activeSelf);

            Click(_quitGame, "Btn_Back");
            EngineHost.Frame();
            Assert.False(_quitGame.activeSelf);
            Assert.True(_pause.activeSelf);
            // Back on the confirmation returns to the pause menu without calling ExitGame or
            // unpausing.
            Assert.True(game.Paused);
            Assert.Null(game.Exited);

            Click(_pause, "Btn_MainMenu");
            EngineHost.Frame();
            // The accept button exits the game with true as ExitGame's argument.
            Click(_quitGame, "Btn_Button");
            Assert.False(_quitGame.activeSelf);
            Assert.Equal(true, game.Exited);
        }

        [Fact]
        public void RetryStaysOffWhenTheContestMenuTurnedItOff()
        {
            var manager = Start();
            RunningGame();
            // The flag is cleared on the pause component before ShowDialog; two frames later the
            // Retry button is disabled.
            manager.GetScreen((int)GameScreenManager.ScreenID.Pause).GetComponent<Screen_Pause>().RetryButtonEnabled = false;

            Screen_Pause.ShowDialog();
            EngineHost.Frames(2);
            Assert.False(Find(_pause, "Btn_Retry").GetComponent<UIButton>().isEnabled);
        }

        [Fact]
        public void ExitAppConfirmationQuitsOnAcceptAndClosesOnBack()
        {
            var manager = Start();
            manager.GotoScreen((int)GameScreenManager.ScreenID.QuitApp, 3);
            EngineHost.Frame();
            Click(_quitApp, "Btn_Back");
            Assert.False(_quitApp.activeSelf);
            // Back closes the confirmation without asking the host to quit; accepting, below, sets
            // QuitRequested.
            Assert.False(EngineHost.QuitRequested);

            manager.GotoScreen((int)GameScreenManager.ScreenID.QuitApp, 3);
            EngineHost.Frame();
            Click(_quitApp, "Btn_Button");
            Assert.True(EngineHost.QuitRequested);
        }

        [Fact]
        public void ExitLastPossessionConfirmationGoesBackToTheMainMenu()
        {
            var manager = Start();
            manager.GotoScreen((int)GameScreenManager.ScreenID.GameLastPossession, 0);
            manager.GotoScreen((int)GameScreenManager.ScreenID.ExitLPConfirmation, 3);
            EngineHost.Frame();
            // Over the last-possession screen, the main menu stays hidden until the confirmation
            // is accepted.
            Assert.False(_main.activeSelf);

            Click(_exitLP, "Btn_Button");
            EngineHost.Frame();
            Assert.False(_exitLP.activeSelf);
            Assert.False(_lastPossession.activeSelf);
            Assert.True(_main.activeSelf);
        }

        [Fact]
        public void VersionMessageClosesFromBothButtons()
        {
            var manager = Start();
            manager.GotoScreen((int)GameScreenManager.ScreenID.VersionMessageBox, 3);
            // Both buttons close the message at once, with no frame needed.
            Click(_version, "Btn_Button");
            Assert.False(_version.activeSelf);

            manager.GotoScreen((int)GameScreenManager.ScreenID.VersionMessageBox, 3);
            Click(_version, "Btn_Back");
            Assert.False(_version.activeSelf);
        }
    }
}
