/*
 * Plays the 21 game against the computer through whole turns. Start21 builds the screens and the
 * court, opens them through the screen manager and sends the intro messages. ShootFrom takes the
 * state graph's part by setting its variables and firing its Shoot event. Release lets the ball go
 * and steps frames until it lands. Each test then reads the outcome from the final result stats,
 * the state machine's active state, the HUD and results labels or the stored player stats. The
 * human is stats index 0 and the computer index 1, as the score labels show.
 */
using HutongGames.PlayMaker;
using RalreVio;
using UnityEngine;
using Xunit;
using static Game.Tests.Scene;

namespace Game.Tests
{
    // The shot and the "21" game against the computer, started as the game choice starts it: the HUD on the screens
    // channel, the game screen on the game board. The state machine graph is a scene asset: the tests play its part,
    // sending the game the messages its states send.
    public class Game21Tests
    {
        /// <summary>
        /// _game carries the state machine and the game behaviours. _hud and _results are the
        /// screens whose labels and visibility the tests read.
        /// </summary>
        GameObject _root, _game, _hud, _results;
        BasketballGame21 _game21;
        PlayMakerFSM _fsm;

        /// <summary>
        /// Builds in this order: first the screens the game refers to, then the state machine, then
        /// the game behaviour wired to the court, the HUD and the easiness values. The screen
        /// manager comes last. One frame runs before the screens are opened and one after.
        /// OnPrepareGame and OnRoundsStart are then sent as the graph's intro would send them.
        /// </summary>
        BasketballGame21 Start21()
        {
            NewPlayer(GameManager.eGameType._21);
            Managers();
            _root = new GameObject("Root");

            _hud = Hidden(_root, "SCR_21HUD");
            var hud = _hud.AddComponent<Screen_21HUDBehaviour>();
            Fill(hud);
            // Puts the widget, label and animation components on the objects that Fill gave these
            // HUD fields.
            Get<GameObject>(hud, "_normalArrow").AddComponent<UIWidget>();
            Get<GameObject>(hud, "_animationScore").AddComponent<UILabel>();
            Get<GameObject>(hud, "_animationScore").AddComponent<Animation>();
            Get<UILabel>(hud, "_score").gameObject.AddComponent<Animation>();

            Fill(Hidden(_root, "SCR_TutorialPopUp").AddComponent<Screen_PopUp>());
            Fill(Hidden(_root, "SCR_Pause").AddComponent<Screen_Pause>());

            _results = Hidden(_root, "SCR_21MatchResult", "Btn_Back", "Btn_TryAgain", "Btn_ChangePlayer", "Btn_Twitter", "Btn_Facebook", "Btn_Multiplayer", "Btn_Accept");
            Fill(_results.AddComponent<Screen_21ResultsBehaviour>());

            // the court, with the half court and the free throw line 4.6 m out
            _game = Hidden(_root, "SCR_21Game");
            _fsm = _game.AddComponent<PlayMakerFSM>();
            // These are the state names the tests check through ActiveStateName. Each global
            // transition maps an event name to the state it enters, so Shot Made leads to Pick
            // Ball Freethrow and Shot Finished leads to Find Rebound.
            _fsm.Fsm.States.Add(new FsmState("Intro + Setup"));
            _fsm.Fsm.States.Add(new FsmState("Shoot"));
            _fsm.Fsm.States.Add(new FsmState("Find Rebound"));
            _fsm.Fsm.States.Add(new FsmState("Pick Ball Freethrow"));
            _fsm.Fsm.States.Add(new FsmState("21 Game Finished"));
            _fsm.Fsm.GlobalTransitions["Shoot"] = "Shoot";
            _fsm.Fsm.GlobalTransitions["Shot Finished"] = "Find Rebound";
            _fsm.Fsm.GlobalTransitions["Shot Made"] = "Pick Ball Freethrow";
            _fsm.Fsm.GlobalTransitions["21 Game Finished"] = "21 Game Finished";
            _game.AddComponent<Screen_21GameBehaviour>();
            _game21 = _game.AddComponent<BasketballGame21>();

            Court<Camera21Behaviour>(_game21);
            // With center (0,5,6) and half sizes (7.5,5,7), the box spans x from -7.5 to 7.5, y
            // from 0 to 10 and z from -1 to 13.
            _game21.HalfCourtCollider = Add<BoxCollider>(_game, "HalfCourt");
            _game21.HalfCourtCollider.size = new Vector3(15f, 10f, 14f);
            _game21.HalfCourtCollider.center = new Vector3(0f, 5f, 6f);
            _game21.FreethrowLine = Child(_game, "Freethrow").transform;
            _game21.FreethrowLine.position = new Vector3(0f, 0f, 4.6f);
            _game21.HudBehaviour = hud;
            // With these values, ten decreases of 0.05 take easiness from 1 down to the 0.5 limit.
            _game21.InitialShotEasyness = 1f;
            _game21.EasynessShotDecrease = 0.05f;
            _game21.LowestEasyness = 0.5f;
            Fill(_game21);
            Fill(_game21.Spectators);

            new GameObject("GameScreenManager").AddComponent<GameScreenManager>();
            EngineHost.Frame();
            // The HUD opens first, on channel 0, and the game opens on channel 2. The frame after
            // lets the opened screens run before the game messages are sent.
            GameScreenManager.Instance.GotoScreen((int)GameScreenManager.ScreenID.HUD21, 0);
            GameScreenManager.Instance.GotoScreen((int)GameScreenManager.ScreenID.Game21, 2);
            EngineHost.Frame();
            _game.SendMessage("OnPrepareGame");
            _game.SendMessage("OnRoundsStart");
            return _game21;
        }

        /// <summary>
        /// The two players as the game hands them out. ShootFrom compares against them to tell the
        /// shooter from the other player.
        /// </summary>
        BasketballPlayer21 Human { get { return _game21.GetPlayer21(); } }
        BasketballPlayer21 Computer { get { return _game21.GetPlayer21IA(); } }

        // The graph hands the ball to a player standing at a spot and enters the shot state
        void ShootFrom(BasketballPlayer21 shooter, Vector3 spot, bool bFreethrow = false)
        {
            // The two FSM variables name who shoots and who waits, as the graph sets them before
            // it enters Shoot. At Freethrow is true only for the free throw shots.
            BasketballPlayer21 other = shooter == Human ? Computer : Human;
            _fsm.FsmVariables.GetFsmGameObject("Active Player").Value = shooter.GetPlayerGameObject();
            _fsm.FsmVariables.GetFsmGameObject("Inactive Player").Value = other.GetPlayerGameObject();
            _fsm.FsmVariables.GetFsmBool("At Freethrow").Value = bFreethrow;
            shooter.GetPlayerGameObject().transform.position = spot;
            shooter.LookAt(_game21.Rim.transform.position);
            // Moves the other player to (3,0,2), away from the shooter's spot.
            other.GetPlayerGameObject().transform.position = new Vector3(3f, 0f, 2f);
            // Shoot is a global transition, so this event enters the Shoot state from any state.
            // OnShoot then goes to the game behaviours on the same object.
            _fsm.SendEvent("Shoot");
            _game.SendMessage("OnShoot");
        }

        // The player's release time in the shot animation: the graph lets the ball go, then it flies to its end
        BallBehaviour.ShotResult Release()
        {
            // The planned result is read before DetachBallAndShoot sends the ball off, so the
            // value returned is the outcome fixed before the flight.
            BallBehaviour.ShotResult planned = _game21.GetActivePlayer21().CurrentShotResult;
            _game.SendMessage("DetachBallAndShoot");
            // Steps at most 300 frames while the ball is in the air. The assert after it fails the
            // test if the ball is still flying at that point.
            for (int i = 0; i < 300 && _game21.IsBallInAir(); i++) EngineHost.Frame();
            Assert.False(_game21.IsBallInAir());
            return planned;
        }

        // A shot aimed straight (made) or short (missed), its outcome decided by the controller from that input
        void Shot(BasketballPlayer21 shooter, Vector3 spot, bool bMade, bool bFreethrow = false)
        {
            ShootFrom(shooter, spot, bFreethrow);
            // Zero input aims straight and a downward 0.7 aims short. Shot then asserts that the
            // planned outcome matches bMade.
            Vector2 input = bMade ? Vector2.zero : new Vector2(0f, -0.7f);
            shooter.GetController<BasketballPlayerControllerShoot>().AutomaticShot(input);
            Assert.Equal(bMade, Release().IsSuccess());
        }

        /// <summary>
        /// The final result stats for the match: _stats[0] is the human and _stats[1] is the
        /// computer.
        /// </summary>
        BasketballGame21.ResultStats Stats { get { return _game21.GetFinalResultStats(1, true, false); } }

        [Fact]
        public void ADragOnTheInputGivesAShotThatEndsWithTheOutcomeChosenAtRelease()
        {
            Start21();
            // Stands the human on the free throw spot 4.6 m out, marked as a free throw, before
            // the drag.
            ShootFrom(Human, new Vector3(0f, 0f, 4.6f), true);
            GameObject input = _game21.InputShootControl.gameObject;

            // press, flick up a third of the screen (half the strength: straight at the rim), then stop: the shot goes off
            Flick(input);
            // Once the flick ends, the controller no longer accepts a shot, which shows the shot
            // is already under way.
            Assert.False(Human.GetController<BasketballPlayerControllerShoot>().CanShoot());

            BallBehaviour.ShotResult planned = Release();
            Assert.Equal(BallBehaviour.ShotType.Success_Clean, planned._shotType);
            // This clean free throw is the match's first, so it scores 2 points.
            Assert.Equal(1, Stats._stats[0]._nShotsClean);
            Assert.Equal(2, Stats._stats[0]._nPoints);
        }

        [Fact]
        public void MadeShotsScoreByWhereTheyAreTakenFrom()
        {
            Start21();
            Shot(Human, new Vector3(0f, 0f, 4.6f), true, true);     // the first free throw of the match: 2
            Shot(Human, new Vector3(0f, 0f, 4.6f), true, true);     // a free throw: 1
            Shot(Human, new Vector3(1f, 0f, 3f), true);             // inside the line: 2
            Shot(Human, new Vector3(0f, 0f, 7.5f), true);           // beyond the line: 3
            // 2 + 1 + 2 + 3 = 8 points, from two free throws, one three and four made shots in
            // all.
            Assert.Equal(8, Stats._stats[0]._nPoints);
            Assert.Equal(2, Stats._stats[0]._nFreethrows);
            Assert.Equal(1, Stats._stats[0]._nShots3P);
            Assert.Equal(4, Stats._stats[0]._nShotsSuccess);

            // the HUD shows the score each frame
            EngineHost.Frame();
            Assert.Equal("8", Get<UILabel>(_hud.GetComponent<Screen_21HUDBehaviour>(), "_P1Score").text);
        }

        [Fact]
        public void AMissPassesTheTurnAndIsChargedToTheShooter()
        {
            Start21();
            // The computer makes its opening free throw and misses the second, so the turn passes
            // to the human. Both attempts count for the computer (index 1) and none for the human.
            Shot(Computer, new Vector3(0f, 0f, 4.6f), true, true);
            Shot(Computer, new Vector3(0f, 0f, 4.6f), false, true);
            Assert.Equal(Human, _game21.GetActivePlayer21());
            Assert.Equal(2, Stats._stats[1]._nShotsAttempted);
            Assert.Equal(1, Stats._stats[1]._nShotsSuccess);
            Assert.Equal(0, Stats._stats[0]._nShotsAttempted);
        }

        [Fact]
        public void TheComputersStreakEarnsItsOwnBonus()
        {
            Start21();
            Shot(Human, new Vector3(1f, 0f, 3f), true);
            Shot(Human, new Vector3(1f, 0f, 3f), false);
            // Takes the computer's score before its run, so the assert measures only what the five
            // shots add.
            int score = Stats._stats[1]._nFinalScore;
            for (int i = 0; i < 5; i++) Shot(Computer, new Vector3(1f, 0f, 3f), true);
            // five clean twos: 5 x 500 clean, 2500 at three in a row with a clean one, 5500 at five
            Assert.Equal(score + 5 * 500 + 2500 + 5500, Stats._stats[1]._nFinalScore);
            Assert.Equal(5, Stats._stats[1]._nMaxConsecutive);
        }

        [Fact]
        public void TwentyOnePointsEndTheGameAndTheResultsShowAndStoreBothPlayers()
        {
            Start21();
            // The computer makes a two and then misses, which gives the human the ball with the
            // computer on 2.
            Shot(Computer, new Vector3(1f, 0f, 3f), true);
            Shot(Computer, new Vector3(1f, 0f, 3f), false);
            // Six threes from 7.5 m bring the human to 18, and each one enters Pick Ball Freethrow
            // through Shot Made. The seventh three reaches 21 and ends the game.
            for (int i = 0; i < 6; i++) Shot(Human, new Vector3(0f, 0f, 7.5f), true);
            Assert.Equal("Pick Ball Freethrow", _fsm.ActiveStateName);
            Shot(Human, new Vector3(0f, 0f, 7.5f), true);
            Assert.Equal("21 Game Finished", _fsm.ActiveStateName);

            // the graph's end: the exit, then the HUD takes the player to the results
            _game.SendMessage("ExitGame", false);
            // Three frames let the HUD move the player from the game screen to the results screen.
            EngineHost.Frames(3);
            Assert.True(_results.activeSelf);
            Assert.False(_game.activeSelf);
            Assert.Equal("21", Get<UILabel>(_results.GetComponent<Screen_21ResultsBehaviour>(), "_p1TotalPoints").text);
            Assert.Equal("2", Get<UILabel>(_results.GetComponent<Screen_21ResultsBehaviour>(), "_p2TotalPoints").text);
            Assert.Equal("1", Get<UILabel>(_results.GetComponent<Screen_21ResultsBehaviour>(), "_p2Streak").text);

            // Under the "21" key: one game played, one game that reached 21, and the human's seven
            // made shots.
            PlayerStats stored = PersistenceManager.Instance.GameStatsDic["21"].TrainingStats;
            Assert.Equal(1, stored._games);
            Assert.Equal(1, stored._times21);
            Assert.Equal(7, stored._shotsSuccess);
        }

        [Fact]
        public void TheBackKeyPausesTheGameUnderThePauseScreenAndContinueResumesIt()
        {
            Start21();
            // The key is held for two frames before the pause screen and the paused state are
            // checked.
            Input.SetKey(KeyCode.Escape, true);
            EngineHost.Frames(2);
            var pause = GameScreenManager.Instance.GetScreen((int)GameScreenManager.ScreenID.Pause);
            Assert.True(pause.activeSelf);
            Assert.True(_game21.IsGamePaused());

            // Continue hides the pause screen and resumes the game at once, with no frame in
            // between.
            pause.GetComponent<Screen_Pause>().OnClickContinue();
            Assert.False(pause.activeSelf);
            Assert.False(_game21.IsGamePaused());
        }

        [Fact]
        public void TheBackKeyOnThePauseScreenResumesTheGame()
        {
            Start21();
            Input.SetKey(KeyCode.Escape, true);
            EngineHost.Frames(2);
            // The key is released for one frame and then pressed again, so the second press is new
            // input on the pause screen and not the first press still held.
            Input.SetKey(KeyCode.Escape, false);
            EngineHost.Frame();
            Input.SetKey(KeyCode.Escape, true);
            EngineHost.Frame();
            Assert.False(GameScreenManager.Instance.GetScreen((int)GameScreenManager.ScreenID.Pause).activeSelf);
            Assert.False(_game21.IsGamePaused());
        }
    }
}
