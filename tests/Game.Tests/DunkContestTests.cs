/*
 * Tests for the slam dunk contest, from choosing the dunks to the results screens. Start builds
 * the contest's screens under a Root object: a popup, a dialog, the dunk choice with a card
 * template, the HUD, and the game object with a PlayMakerFSM of four named states. It also builds
 * the two results screens, then adds the screen manager and runs a frame. StartContest opens the
 * choice through GameManager.Start("mates"), picks the three free dunks and presses Play. The
 * helpers then act as the graph and the dunk animations would. StartDunk sets the graph's
 * variables, Event sends an animation event name to the active player, RunUp taps the run bar and
 * Trace drags the mouse along a gesture. The scores are read back through GetFinalResultStats.
 */
using Framework.GUI;
using Framework.PlatformNetwork;
using HutongGames.PlayMaker;
using RalreVio;
using UnityEngine;
using Xunit;
using static Game.Tests.Scene;

namespace Game.Tests
{
    // The Slam Dunk contest as the game choice starts it: the dunk choice, then the HUD on the screens channel and the
    // game on the game board. The state machine graph and the dunk animations (with their events) are scene assets:
    // the tests play their part, sending the game and the player the messages they send.
    public class DunkContestTests
    {
        /// <summary>
        /// The contest's screen objects and the components that the helpers and assertions reach
        /// into.
        /// </summary>
        GameObject _dialogGo, _selectGo, _hudGo, _gameGo, _resultsGo, _vsGo;
        Screen_SelectDunk _select;
        Screen_DunkContestHUDBehaviour _hud;
        BasketballGameDunkContest _game;
        PlayMakerFSM _fsm;

        // A gesture's prefab is art: the placeholder gets its curve, meshes and particles; its path runs left to right,
        // 10 m in front of the 2D camera
        static void GesturePrefab(string id)
        {
            // Returns early when the loaded prefab already has a Gesture, so a second call leaves
            // it unchanged.
            var prefab = (GameObject)Resources.Load("Prefabs/Gestures/Gesture" + id);
            if (prefab.GetComponent<Gesture>() != null) return;
            prefab.layer = LayerMask.NameToLayer("Gestures");
            var gesture = prefab.AddComponent<Gesture>();
            gesture.Spline = Add<CatmullPath>(prefab, "Spline");
            gesture.Spline.ControlPoints = new Transform[4];
            for (int i = 0; i < 4; i++)
            {
                gesture.Spline.ControlPoints[i] = Child(gesture.Spline.gameObject, "Point" + i).transform;
                // The control points lie at x = -3, -1, 1 and 3, for i = 0 to 3, all at z = 10.
                gesture.Spline.ControlPoints[i].position = new Vector3(-3f + 2f * i, 0f, 10f);
            }
            gesture.Spline.Regenerate();
            gesture.CurveObject = Child(prefab, "Curve");
            gesture.CurveMeshObject = Add<MeshFilter>(gesture.CurveObject, "Object");
            gesture.CurveMeshObject.gameObject.AddComponent<MeshRenderer>();
            gesture.CurveMeshFrame = Add<MeshFilter>(gesture.CurveObject, "Frame");
            // The particle objects are created with no parent and given to the gesture as its OK,
            // fail and perfect prefabs.
            gesture.PrefabParticlesOK = Add<ParticleSystem>(null, "OK").gameObject;
            gesture.PrefabParticlesFail = Add<ParticleSystem>(null, "Fail").gameObject;
            gesture.PrefabParticlesPerfect = Add<ParticleSystem>(null, "Perfect").gameObject;
        }

        void Hud(GameObject root)
        {
            // The HUD screen, created inactive, with the skip-repetition button that the replay
            // test clicks.
            _hudGo = Hidden(root, "SCR_DunkContestHUD", "Btn_SkipRepetition");
            _hud = _hudGo.AddComponent<Screen_DunkContestHUDBehaviour>();
            Fill(_hud);
            // Both check boxes start hidden.
            Get<GameObject>(_hud, "DunkPerfectCheckBox").SetActive(false);
            Get<GameObject>(_hud, "DunkRealtimeCheckBox").SetActive(false);
            // After Fill, the HUD's objects get the Animation, tween, mesh and collider components
            // the tests add here.
            Get<UILabel>(_hud, "_GlobalScore").gameObject.AddComponent<Animation>();
            Get<GameObject>(_hud, "_animationScore").AddComponent<Animation>();
            Get<GameObject>(_hud, "_animationScore").AddComponent<UILabel>();
            Get<UISprite>(_hud, "_ChronometerFill").gameObject.AddComponent<TweenScale>();
            Get<GameObject>(_hud, "_GesturePreviewObject").AddComponent<MeshFilter>();
            Get<GameObject>(_hud, "_GesturePreviewFrame").AddComponent<MeshFilter>();
            _hud.InputRunBar.gameObject.AddComponent<BoxCollider>();
            // The difficulty bar and the run bar each get a border or MIN and MAX children.
            var bar = Get<Slamdunk_PercentBar>(_hud, "_DifficultyBar");
            Fill(bar);
            Add<UISprite>(bar.gameObject, "Background_Brd");
            Child(bar.gameObject, "MIN_Pt");
            Child(bar.gameObject, "MAX_Pt");
            var runBar = Get<Slamdunk_RunBar>(_hud, "_RunBar");
            Fill(runBar);
            Child(runBar.gameObject, "MIN_run");
            Child(runBar.gameObject, "MAX_run");
            _hud.InputGestures.gameObject.AddComponent<BoxCollider>();
        }

        void Game(GameObject root)
        {
            _gameGo = Hidden(root, "SCR_DunkContestGame");
            _fsm = _gameGo.AddComponent<PlayMakerFSM>();
            // Each state is also a global transition to itself, so the name of any state can be
            // sent as an event that jumps to it.
            foreach (string state in new[] { "Intro + Setup", "Walk In", "Dunk", "Exit Game Dunk Contest" })
            {
                _fsm.Fsm.States.Add(new FsmState(state));
                _fsm.Fsm.GlobalTransitions[state] = state;
            }
            // The end of a dunk, of an opponent's dunk or of a repetition all lead back to the
            // "Dunk" state.
            foreach (string ending in new[] { "Dunk End", "Dunk End With Opponent", "Repetition End" }) _fsm.Fsm.GlobalTransitions[ending] = "Dunk";
            _game = _gameGo.AddComponent<BasketballGameDunkContest>();
            // The screen behaviour is pointed at the contest component on the same object.
            Set(_gameGo.AddComponent<Screen_DunkContestGameBehaviour>(), "_gameDunkContest", _game);
            _game.Ball = Add<BallBehaviour>(_gameGo, "Ball");
            _game.Ball.gameObject.AddComponent<Rigidbody>();
            _game.Ball.gameObject.AddComponent<SphereCollider>();
            _game.Ball.gameObject.AddComponent<MeshRenderer>();
            _game.GestureCamera = Add<Camera>(_gameGo, "Camera 2D");
            _game.GestureCamera.orthographic = true;
            // Names of the dunk animation's three segment states, kept as the game refers to them.
            _game.DunkSegment1StateName = "Idle";
            _game.DunkSegment2StateName = "Palmando";
            _game.DunkSegment3StateName = "Mate";
            _game.PlayerLayerName = "Player";
            _game.PlayerDummyBallHelperName = "Dummy Ball";
            // One animator controller for each of the 13 dunks that the choice screen lists as
            // cards.
            _game.DunkControllers = new RuntimeAnimatorController[13];
            for (int i = 0; i < 13; i++) _game.DunkControllers[i] = new RuntimeAnimatorController();
            _game.HudBehaviour = _hud;
            Fill(_game);
            Fill(_game.Spectators);
            Fill(_game.ChangePhaseshoot);
            _game.ChangePhaseshoot.gameObject.AddComponent<UILabel>();
            _game.BasketDynamic.AddComponent<Animation>();
            _game.DunkCage.AddComponent<Animation>();
            _game.Fade.gameObject.AddComponent<Animation>();
            // The end-of-gesture feedback sits under the gestures' parent, with its three particle
            // objects and a feedback label.
            var glows = Add<GestureParticleEnd>(_game.GesturesParent.gameObject, "GestureFeedbackParticles");
            Fill(glows);
            foreach (string particles in new[] { "_particleGood", "_particleBad", "_particlePerfect" }) Get<GameObject>(glows, particles).AddComponent<ParticleSystem>();
            Get<GameObject>(glows, "_feedbackText").AddComponent<UILabel>();
        }

        // The three result cards and the totals of a results screen
        static void Results(GameObject go, params string[] cards)
        {
            foreach (string b in new[] { "Btn_Back", "Btn_TryAgain", "Btn_ChangePlayer", "Btn_Twitter", "Btn_Facebook", "Btn_Multiplayer", "Btn_Accept" }) Child(go, b);
            // The results screen's first ScreenBehaviour component; its stats-card arrays are
            // filled card by card.
            var screen = (MonoBehaviour)go.GetComponents<ScreenBehaviour>()[0];
            Fill(screen);
            foreach (string field in cards)
                foreach (SlamDunkStatsCard card in Get<SlamDunkStatsCard[]>(screen, field)) Fill(card);
        }

        void Start()
        {
            // The player is set up for the slam dunk game type, and the gesture prefabs "0", "1"
            // and "2" are prepared.
            NewPlayer(GameManager.eGameType._SlamDunks);
            for (int i = 0; i < 3; i++) GesturePrefab(i.ToString());

            var managers = Managers();
            // The message scheduler is added disabled.
            managers.AddComponent<ClientMessageScheduler>().enabled = false;
            Set(managers.GetComponent<ApplicationNetwork>(), "_loginInfo", new GuestUserData());      // a guest not signed in yet: the updates wait for the sign-in

            var root = new GameObject("Root");
            Child(root, "SCR_MainMenu").AddComponent<PlainScreen>();
            Fill(Hidden(root, "SCR_TutorialPopUp").AddComponent<Screen_PopUp>());
            _dialogGo = Hidden(root, "SCR_DialogYesNoCancel", "Btn_Yes", "Btn_No", "Btn_Cancel");
            Fill(_dialogGo.AddComponent<Screen_DialogBehaviour>());

            _selectGo = Hidden(root, "SCR_DunkContestSelection", "Btn_Back", "Btn_Play", "Btn_Slot_01", "Btn_Slot_02", "Btn_Slot_03");
            // The card template is built inactive and with no parent; the choice screen makes its
            // cards from it.
            var card = Child(null, "Card");
            card.SetActive(false);
            card.AddComponent<UISprite>();
            card.AddComponent<TweenHeight>();
            var cardBehaviour = card.AddComponent<SlamDunk_Card_Behavior>();
            card.AddComponent<ControlInput>();
            Fill(cardBehaviour);
            Get<UIButton>(cardBehaviour, "_btnSelect").gameObject.AddComponent<ControlInput>();
            // The description and price labels are moved under their own Description and Price
            // children; the description's parent also gets a TweenAlpha.
            Get<UILabel>(cardBehaviour, "_DunkDescript").transform.parent = Child(card, "Description").transform;
            Get<UILabel>(cardBehaviour, "_DunkDescript").transform.parent.gameObject.AddComponent<TweenAlpha>();
            Get<UILabel>(cardBehaviour, "_Price").transform.parent = Child(card, "Price").transform;
            _select = _selectGo.AddComponent<Screen_SelectDunk>();
            Set(_select, "_cardPrefab", cardBehaviour);
            Fill(_select);

            Hud(root);
            Game(root);
            _resultsGo = Hidden(root, "SCR_DunkContestMatchResult");
            _resultsGo.AddComponent<Screen_DunkResultsBehaviour>();
            Results(_resultsGo, "_slamDunkStatsCard");
            _vsGo = Hidden(root, "SCR_DunkContestMatchResultVS");
            _vsGo.AddComponent<Screen_DunkResultVSBehaviour>();
            Results(_vsGo, "_slamDunkStatsCardP1", "_slamDunkStatsCardP2");

            // The manager is added after every screen exists, then one frame runs.
            new GameObject("GameScreenManager").AddComponent<GameScreenManager>();
            EngineHost.Frame();
        }

        SlamDunk_Card_Behavior Card(int dunk)
        {
            // The choice screen's cards, in order; the index is the dunk's number, as in
            // PressSelect(3) for dunk "3".
            return Get<System.Collections.Generic.List<SlamDunk_Card_Behavior>>(_select, "_cards")[dunk];
        }

        void PressSelect(int dunk)
        {
            // A press on the card's select button either picks the dunk or, when it is locked,
            // opens the buy dialog.
            Get<UIButton>(Card(dunk), "_btnSelect").gameObject.SendMessage("OnPress", true);
        }

        // The dunk choice opened as the game choice opens it, for a challenge or not; three free dunks picked and the contest started
        void StartContest(Challenge challenge = null)
        {
            Start();
            // A challenge turns multiplayer on; without one the contest is played against the
            // computer.
            PersistenceManager.Instance.Multiplayer = challenge != null;
            PersistenceManager.Instance.CurrentChallenge = challenge;
            GameManager.Instance.Start("mates");
            EngineHost.Frame();
            for (int i = 0; i < 3; i++) PressSelect(i);
            Click(_selectGo, "Btn_Play");
            // Two frames after Play, the HUD and the game are shown and the game is running.
            EngineHost.Frames(2);
        }

        /// <summary>
        /// The player's stats are at index 0 and the opponent's at index 1.
        /// </summary>
        BasketballGameDunkContest.ResultStats Stats { get { return _game.GetFinalResultStats(1f, true, false); } }

        BasketballGameDunkContest.ResultStats.DunkStats MyDunk(int dunk) { return Stats._stats[0]._aDunkStats[dunk]; }

        // An animation event of the dunk being played
        void Event(string name)
        {
            // The event goes to the active player's GameObject, where the dunk animation's events
            // arrive.
            _game.GetActivePlayerDunkContest().GetPlayerGameObject().SendMessage(name);
        }

        // The graph's dunk state: the player's dunk or the opponent's, then the dunk animation starts
        void StartDunk(int dunk, bool opponent)
        {
            // The graph's variables are set before StartDunk, so the game reads whose turn it is
            // and which dunk to play.
            _fsm.FsmVariables.GetFsmBool("Is Opponent Turn Dunk").Value = opponent;
            _fsm.FsmVariables.GetFsmInt("Dunk Index").Value = dunk;
            _gameGo.SendMessage("StartDunk", dunk);
            Event("InicioMate");
        }

        // The run-up: taps on the run bar at its start, then when its time is nearly out
        void RunUp(int earlyTaps, int lateTaps)
        {
            Event("RunStart");
            for (int i = 0; i < earlyTaps; i++) _hud.InputRunBar.gameObject.SendMessage("OnPress", true);
            // Waits until the run is finished or the run timer reaches 2.8 s, for at most 200
            // frames, before the late taps. The next loop then waits up to 200 more frames for the
            // run to end.
            for (int n = 0; n < 200 && !Get<bool>(_game, "_bRunFinished") && Get<float>(_game, "_fRunGameTimer") < 2.8f; n++) EngineHost.Frame();
            for (int i = 0; i < lateTaps; i++) _hud.InputRunBar.gameObject.SendMessage("OnPress", true);
            for (int n = 0; n < 200 && !Get<bool>(_game, "_bRunFinished"); n++) EngineHost.Frame();
        }

        // A finger on the gesture window traced along the gesture's path, left to right or the wrong way; then the end effect
        void Trace(bool rightWay)
        {
            _hud.InputGestures.gameObject.SendMessage("OnPress", true);
            // The x values run from -3.2 to 3.2 in steps of 0.4, 17 points in all. They slightly
            // overshoot the path's ends at -3 and 3.
            for (float x = -3.2f; x < 3.3f; x += 0.4f)
            {
                // Screen x goes from 409.6 to 870.4 at y = 360; the wrong way gives the same
                // points in reverse, from 870.4 down to 409.6.
                Input.SetMouse(new Vector3(640f + (rightWay ? x : -x) * 72f, 360f, 0f), true);     // 72 pixels a metre through the 2D camera
                EngineHost.Frame();
            }
            Input.SetMouse(Input.mousePosition, false);
            _hud.InputGestures.gameObject.SendMessage("OnPress", false);
            // Runs for a second so the gesture's end effect plays out before the next gesture.
            EngineHost.RunFor(1f);
        }

        // The player's dunk: the run-up to its end, each gesture traced, then the dunk lands
        void PlayDunk(int dunk, params bool[] gestures)
        {
            StartDunk(dunk, false);
            // Ten taps at the start fill the run bar, which gives a perfect run.
            RunUp(10, 0);
            Event("FinA");
            foreach (bool rightWay in gestures) Trace(rightWay);
            Event("FinB");
            // The dunk lands only when its gesture phase did not fail.
            if (MyDunk(dunk)._resultPhase2 != BasketballGameDunkContest.ResultStats.DunkStats.PhaseResult.Fail) Event("Mate01");
            Event("DunkEnd");
            // Runs for 2.6 s so the game finishes the dunk before the next one starts.
            EngineHost.RunFor(2.6f);
        }

        // The opponent's dunk, played from its results as its animation would
        void OpponentDunk(int dunk)
        {
            // The opponent's results are read before the dunk starts. A failed run skips FinB, and
            // a failed gesture phase skips Mate01.
            BasketballGameDunkContest.ResultStats.DunkStats stats = _game.GetIAOrRepetitionStats()._stats[0]._aDunkStats[dunk];
            StartDunk(dunk, true);
            Event("FinA");
            if (stats._resultPhase1 != BasketballGameDunkContest.ResultStats.DunkStats.PhaseResult.Fail) Event("FinB");
            if (stats._resultPhase2 != BasketballGameDunkContest.ResultStats.DunkStats.PhaseResult.Fail) Event("Mate01");
            Event("DunkEnd");
            EngineHost.RunFor(2.6f);
        }

        [Fact]
        public void ThreeDunksAreChosenALockedOneBoughtWithCoinsAndTheContestStartsAgainstTheComputer()
        {
            Start();
            // Opened straight through GameManager, with no contest started yet.
            GameManager.Instance.StartDunkContest();
            EngineHost.Frame();
            Assert.True(_selectGo.activeSelf);
            Assert.Equal(13, Get<System.Collections.Generic.List<SlamDunk_Card_Behavior>>(_select, "_cards").Count);
            // Dunks "0", "1" and "2" start as bought.
            Assert.Equal(new[] { "0", "1", "2" }, PersistenceManager.Instance.BoughtDunks.ToArray());

            // A locked dunk asks to be bought: without the coins it stays locked
            PersistenceManager.Instance.Coins = 100;
            PressSelect(3);
            EngineHost.Frame();
            Assert.True(_dialogGo.activeSelf);
            Click(_dialogGo, "Btn_Yes");
            Assert.False(PersistenceManager.Instance.isDunkBought("3"));

            PersistenceManager.Instance.Coins = 1000;
            PressSelect(3);
            EngineHost.Frame();
            Click(_dialogGo, "Btn_Yes");
            Assert.True(PersistenceManager.Instance.isDunkBought("3"));
            // Buying dunk "3" took 300 of the 1000 coins.
            Assert.Equal(700, PersistenceManager.Instance.Coins);

            PressSelect(3);
            PressSelect(0);
            Click(_selectGo, "Btn_Play");
            // Play is refused while fewer than three dunks are chosen.
            Assert.True(_selectGo.activeSelf);      // two dunks are not enough
            PressSelect(1);
            PressSelect(2);                         // all three slots are taken
            Assert.Equal(new[] { "3", "0", "1" }, PersistenceManager.Instance.SelectedDunks.ToArray());
            // Choosing slot 02 makes the next pick replace the dunk in that slot: "3", "0", "1"
            // becomes "3", "2", "1".
            Click(_selectGo, "Btn_Slot_02");
            PressSelect(2);
            Assert.Equal(new[] { "3", "2", "1" }, PersistenceManager.Instance.SelectedDunks.ToArray());

            Click(_selectGo, "Btn_Play");
            // Input stays locked from the Play click until the game starts.
            Assert.True(_select.IsInputLocked());
            EngineHost.Frames(2);
            Assert.True(_hudGo.activeSelf);
            Assert.True(_gameGo.activeSelf);
            Assert.True(_game.IsGameRunning());
            BasketballGameDunkContest.ResultStats opponent = _game.GetIAOrRepetitionStats();
            // The computer's three dunks all have different ids.
            Assert.Equal(3, System.Linq.Enumerable.Count(System.Linq.Enumerable.Distinct(System.Linq.Enumerable.Select(opponent._stats[0]._aDunkStats, d => d._strDunk))));
        }
        /// <summary>
        /// Zero early taps with 3 late ones fail, with 7 late ones pass, and 10 early taps give a
        /// perfect run.
        /// </summary>
        [Theory]
        [InlineData(0, 3, BasketballGameDunkContest.ResultStats.DunkStats.PhaseResult.Fail)]
        [InlineData(0, 7, BasketballGameDunkContest.ResultStats.DunkStats.PhaseResult.OK)]
        [InlineData(10, 0, BasketballGameDunkContest.ResultStats.DunkStats.PhaseResult.Perfect)]
        public void RunUpTapsGiveFailOkOrPerfectAndTheirPoints(int earlyTaps, int lateTaps, BasketballGameDunkContest.ResultStats.DunkStats.PhaseResult result)
        {
            StartContest();
            StartDunk(0, false);
            RunUp(earlyTaps, lateTaps);

            DunkDef def = DunkData.Instance.GetDunkDef("0");
            Assert.Equal(result, MyDunk(0)._resultPhase1);
            Assert.Equal(1f, Time.timeScale);
            if (result == BasketballGameDunkContest.ResultStats.DunkStats.PhaseResult.Perfect)
            {
                // The bar filled before the time was out: full points and a bonus for each second left
                Assert.Equal(100f, _hud.RunPercent);
                // The bonus is RunTimeBonus times the seconds between the run timer and
                // RunGameDuration, rounded.
                int bonus = Mathf.RoundToInt(def.RunTimeBonus * (def.RunGameDuration - Get<float>(_game, "_fRunGameTimer")));
                Assert.True(bonus > 250);
                Assert.Equal(def.RunPerfectPoints + bonus, MyDunk(0)._nScorePhase1);
            }
            else
            {
                // Each late tap adds about 10 percent: 3 taps give 20 to 30 percent and 7 give 60
                // to 70. The points are that share of RunSuccessPoints, rounded.
                Assert.InRange(_hud.RunPercent, lateTaps * 10f - 10f, lateTaps * 10f);
                Assert.Equal(Mathf.RoundToInt(_hud.RunPercent / 100f * def.RunSuccessPoints), MyDunk(0)._nScorePhase1);
            }
            // Only the run phase has been played, so the final score is its points alone.
            Assert.Equal(MyDunk(0)._nScorePhase1, Stats._stats[0]._nFinalScore);

            // A failed run-up skips the gestures
            Event("FinA");
            Assert.Equal(result != BasketballGameDunkContest.ResultStats.DunkStats.PhaseResult.Fail, _hud.GesturePreviewWindowRoot.activeSelf);
        }

        [Fact]
        public void AGestureTracedThroughItsCollidersInOrderScoresAndOneTracedTheWrongWayFails()
        {
            StartContest();
            StartDunk(0, false);
            RunUp(10, 0);
            int runPoints = Stats._stats[0]._nFinalScore;
            Event("FinA");
            // FinA slows time to a tenth while the gestures are traced, against 1 after the run.
            Assert.Equal(0.1f, Time.timeScale, 3);

            // The gestures of dunk 0, the first dunk chosen; it has two.
            var gestures = Get<System.Collections.Generic.List<System.Collections.Generic.List<Gesture>>>(_game, "_listlistDunkGestures")[0];
            Assert.Equal(2, gestures.Count);
            Assert.True(gestures[0].gameObject.activeSelf);
            Trace(true);
            DunkDef def = DunkData.Instance.GetDunkDef("0");
            // A perfect first gesture scores its PerfectScore plus the chain bonus at index 1.
            int perfect = gestures[0].Def.PerfectScore + def.GestureChainBonus[1];
            Assert.Equal(perfect, MyDunk(0)._nScorePhase2);
            // One gesture of two done puts the game bar at 50 percent.
            Assert.Equal(50f, _hud.GameBarPercent);
            Assert.False(gestures[0].gameObject.activeSelf);
            Assert.True(gestures[1].gameObject.activeSelf);

            Trace(false);
            // For example, a MaxScore of 800 gives 50 points for the wrong-way trace.
            int wrong = Mathf.RoundToInt(gestures[1].Def.MaxScore / 16f);     // only the first of its 16 colliders hit counts
            // The wrong-way trace ends the chain, so the longest run of good gestures is the first
            // one alone.
            Assert.Equal(1, MyDunk(0)._nMaxConsecutiveGestures);

            // Both gestures done before their time: the seconds left are the gestures' bonus
            Assert.True(MyDunk(0)._nScorePhase2 > perfect + wrong);
            Assert.Equal(runPoints + MyDunk(0)._nScorePhase2, Stats._stats[0]._nFinalScore);
            Event("FinB");
            // A gesture phase with one good and one failed gesture ends as OK.
            Assert.Equal(BasketballGameDunkContest.ResultStats.DunkStats.PhaseResult.OK, MyDunk(0)._resultPhase2);
        }
        // The sum of a player's result cards on a results screen
        static int CardsTotal(MonoBehaviour screen, string cards)
        {
            int total = 0;
            // Each card's TotalScore is added up, so the tests can compare it with the stats'
            // final score.
            foreach (SlamDunkStatsCard card in Get<SlamDunkStatsCard[]>(screen, cards)) total += card.TotalScore;
            return total;
        }

        static int PhasesTotal(BasketballGameDunkContest.ResultStats.PlayerStats stats)
        {
            int total = 0;
            // Adds the three phase scores of each dunk of one player.
            foreach (BasketballGameDunkContest.ResultStats.DunkStats dunk in stats._aDunkStats) total += dunk._nScorePhase1 + dunk._nScorePhase2 + dunk._nScorePhase3;
            return total;
        }

        void PlayContest(bool opponent)
        {
            for (int i = 0; i < 3; i++)
            {
                // The player traces both gestures the right way in each of the three dunks; the
                // opponent's dunk follows when there is one.
                PlayDunk(i, true, true);
                if (opponent) OpponentDunk(i);
            }
        }

        // The graph's end: the game exits and the HUD takes the player to the results
        BasketballGameDunkContest.ResultStats EndContest()
        {
            // The stats are read before ExitGame. After three frames the game screen has closed
            // and the results are shown.
            BasketballGameDunkContest.ResultStats stats = Stats;
            _gameGo.SendMessage("ExitGame", false);
            EngineHost.Frames(3);
            Assert.False(_gameGo.activeSelf);
            return stats;
        }

        [Fact]
        public void AContestAgainstTheComputerAddsItsPhasesUpAndTheVSResultsShowBothPlayers()
        {
            StartContest();
            int coins = PersistenceManager.Instance.Coins;
            PlayContest(true);
            BasketballGameDunkContest.ResultStats stats = EndContest();

            Assert.True(_vsGo.activeSelf);
            var vs = _vsGo.GetComponent<Screen_DunkResultVSBehaviour>();
            Assert.Equal(PhasesTotal(stats._stats[0]), stats._stats[0]._nFinalScore);
            // The opponent's final score also equals the sum of its phases.
            Assert.Equal(PhasesTotal(_game.GetIAOrRepetitionStats()._stats[0]), stats._stats[1]._nFinalScore);
            Assert.Equal(stats._stats[0]._nFinalScore.ToString(), Get<UILabel>(vs, "_totalPointsP1").text);
            Assert.Equal(stats._stats[1]._nFinalScore.ToString(), Get<UILabel>(vs, "_totalPointsP2").text);
            Assert.Equal(stats._stats[0]._nFinalScore, CardsTotal(vs, "_slamDunkStatsCardP1"));
            Assert.Equal(stats._stats[1]._nFinalScore, CardsTotal(vs, "_slamDunkStatsCardP2"));
            // The player-one medal shows only when the player scored more than the opponent.
            Assert.Equal(stats._stats[0]._nFinalScore > stats._stats[1]._nFinalScore, Get<GameObject>(vs, "_p1Medal").activeSelf);

            // Credits are the final score divided by 95, with the remainder dropped: 1000 points
            // give 10 credits.
            Assert.Equal(stats._stats[0]._nFinalScore / 95, stats._stats[0]._nFinalCredits);
            Assert.Equal(coins + stats._stats[0]._nFinalCredits, PersistenceManager.Instance.Coins);
            // A game against the computer counts as one training game for "mates".
            Assert.Equal(1, PersistenceManager.Instance.GameStatsDic["mates"].TrainingStats._games);
        }

        [Fact]
        public void AStartedChallengeIsPlayedAloneItsResultsScreenShowsTheDunksAndTheResultGoesToTheChallenge()
        {
            var challenge = new Challenge { Game = "mates", Challenger = "rival", ChallengerName = "Rival" };
            StartContest(challenge);
            // A new challenge has no opponent to play against.
            Assert.Null(_game.GetIAOrRepetitionStats());
            PlayContest(false);
            BasketballGameDunkContest.ResultStats stats = EndContest();

            Assert.True(_resultsGo.activeSelf);
            var results = _resultsGo.GetComponent<Screen_DunkResultsBehaviour>();
            // With no opponent, the second player's final score is -1.
            Assert.Equal(-1, stats._stats[1]._nFinalScore);
            Assert.Equal(stats._stats[0]._nFinalScore.ToString(), Get<UILabel>(results, "_totalPoints").text);
            Assert.Equal(PhasesTotal(stats._stats[0]), CardsTotal(results, "_slamDunkStatsCard"));
            SlamDunkStatsCard first = Get<SlamDunkStatsCard[]>(results, "_slamDunkStatsCard")[0];
            // The first card's third stage label shows the first dunk's phase-3 points.
            Assert.Equal(stats._stats[0]._aDunkStats[0]._nScorePhase3.ToString(), Get<UILabel[]>(first, "_lblStagePoints")[2].text);
            Assert.True(Get<GameObject>(results, "_buttonMultiplayer").activeSelf);
            Assert.Equal(1, PersistenceManager.Instance.GameStatsDic["mates"].MultiplayerStats._games);
            // The player's final score is written into the challenge's ChallengedResult.
            Assert.Equal(stats._stats[0]._nFinalScore, challenge.ChallengedResult["ListResults"][0]["FinalScore"].AsInt);
        }

        [Fact]
        public void AContinuedChallengeIsPlayedAgainstTheChallengersDunksAndTheHigherScoreWins()
        {
            var rival = new BasketballGameDunkContest.ResultStats();
            rival._stats[0]._strTeamPlayer = TeamsData.Instance.Teams[1].TeamName;
            rival._stats[0]._nStarsPlayer = 2;
            for (int i = 0; i < 3; i++)
            {
                BasketballGameDunkContest.ResultStats.DunkStats dunk = rival._stats[0]._aDunkStats[i];
                // The challenger's dunks are "3", "4" and "5"; the test checks that the second
                // one, "4", is the opponent's second dunk.
                dunk._strDunk = (i + 3).ToString();
                dunk._resultPhase1 = dunk._resultPhase2 = dunk._resultPhase3 = BasketballGameDunkContest.ResultStats.DunkStats.PhaseResult.OK;
                dunk._nScorePhase1 = 100;
                dunk._nScorePhase2 = 200;
                dunk._nScorePhase3 = 50;
            }
            // Each dunk scores 100 + 200 + 50 = 350, so three dunks give the 1050 written here.
            rival._stats[0]._strFinalScore = "1050";
            var challenge = new Challenge { Game = "mates", Challenger = "rival", ChallengerName = "Rival", ChallengerResult = rival.serialize() };
            StartContest(challenge);
            Assert.Equal("4", _game.GetIAOrRepetitionStats()._stats[0]._aDunkStats[1]._strDunk);

            PlayContest(true);
            Assert.Equal(1050, Stats._stats[1]._nFinalScore);       // the challenger's score, each phase of each dunk added as it is played
            BasketballGameDunkContest.ResultStats stats = EndContest();
            Assert.True(_vsGo.activeSelf);
            Assert.Equal("1050", Get<UILabel>(_vsGo.GetComponent<Screen_DunkResultVSBehaviour>(), "_totalPointsP2").text);
            Assert.True(stats._stats[0]._nFinalScore > 1050);
            // The player wins with more than 1050; after the challenger's score is set to one
            // above the player's, imWinner turns false.
            Assert.True(challenge.imWinner());

            rival._stats[0]._strFinalScore = (stats._stats[0]._nFinalScore + 1).ToString();
            challenge.ChallengerResult = rival.serialize();
            Assert.False(challenge.imWinner());
        }
        [Fact]
        public void ADunkIsReplayedFromItsResultCardAndTheSkipButtonReturnsToTheResults()
        {
            StartContest();
            PlayDunk(0, true, true);
            BasketballGameDunkContest.ResultStats stats = EndContest();
            int coins = PersistenceManager.Instance.Coins;

            SlamDunkStatsCard card = Get<SlamDunkStatsCard[]>(_vsGo.GetComponent<Screen_DunkResultVSBehaviour>(), "_slamDunkStatsCardP1")[0];
            // A press on the first card's button starts a replay of that dunk.
            Get<ControlInput>(card, "_buttonControlInput").gameObject.SendMessage("OnPress", true);
            EngineHost.Frames(2);
            Assert.True(_gameGo.activeSelf);
            Assert.True(_game.IsRepetition());
            StartDunk(2, false);
            // Although dunk 2 is asked for, the replay stays on dunk 0, the dunk whose card was
            // pressed.
            Assert.Equal(0, Get<int>(_game, "_nCurrentDunk"));
            Event("FinA");
            Assert.Equal(BasketballGameDunkContest.ResultStats.DunkStats.PhaseResult.Perfect, _game.GetIAOrRepetitionStats()._stats[0]._aDunkStats[0]._resultPhase1);
            Assert.False(_hud.GesturePreviewWindowRoot.activeSelf);      // a replay plays the stored results: no minigame

            Click(_hudGo, "Btn_SkipRepetition");
            EngineHost.Frames(3);
            Assert.True(_vsGo.activeSelf);
            // Skipping the replay goes back to the same results, without new stats or coins.
            Assert.Same(stats, Stats);
            Assert.Equal(coins, PersistenceManager.Instance.Coins);
        }
    }
}
