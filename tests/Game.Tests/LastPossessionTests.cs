/*
 * Plays Last Possession matches on a hand-built scene: the tactics screen sets a line-up, the game
 * resolves each round's pass, dribble or shot against the defence, and the results screen scores
 * the match. Start builds the player, managers and screens; PlayDefenceStep then plays the first
 * step, where the CPU attacks, and PlayAttackStep the second, where the player attacks. StartRound
 * and ResolveRound run one round by sending the messages and state-machine events the graph would,
 * in its order, with NextRoll fixing the roll the outcome depends on. Stats reads the results,
 * side 0 the player and side 1 the CPU.
 */
using System.Collections.Generic;
using Framework.GUI;
using HutongGames.PlayMaker;
using RalreVio;
using SimpleJSON;
using UnityEngine;
using Xunit;
using static Game.Tests.Scene;

namespace Game.Tests
{
    // Last Possession as the game choice starts it: the tactics screen, then the HUD on the screens channel and the game on
    // the game board. The state machine graph is a scene asset: the tests play its part, sending the game the messages its
    // states send and the events they answer with.
    public class LastPossessionTests
    {
        /// <summary>
        /// Set by Start through Tactics, Hud and Game, and read by every helper below; each test
        /// calls Start, directly or through a step helper, before using them.
        /// </summary>
        GameObject _tacticsGo, _hudGo, _gameGo, _resultsGo;
        Screen_LastPossessionTacticsBehaviour _tactics;
        Screen_LastPossessionHUDBehaviour _hud;
        BasketballGameLastPossession _game;
        PlayMakerFSM _fsm;

        /// <summary>
        /// A button here is a named child carrying a BoxCollider and nothing else.
        /// </summary>
        static GameObject Button(GameObject parent, string name)
        {
            return Add<BoxCollider>(parent, name).gameObject;
        }

        // The tactics screen: five player slots, ten attack spots on three lines, three defence zones with their three actions
        void Tactics(GameObject root)
        {
            _tacticsGo = Hidden(root, "SCR_LastPossessionTactics", "Btn_Back", "Btn_Log", "Btn_Play");
            var log = Add<UIPanel>(_tacticsGo, "Panel_Log");
            Button(log.gameObject, "Btn_LogClose");
            // Eight step buttons in the log; the log test picks Btn_Step2 to replay a step.
            for (int i = 1; i <= 8; i++) Button(log.gameObject, "Btn_Step" + i);
            var slots = new GameObject[5];
            var boxes = new UISprite[5];
            // Slot names are one-based, Player_01 to Player_05, which the attack helper relies on
            // when it clicks Player_02 to Player_04.
            for (int i = 0; i < 5; i++)
            {
                slots[i] = Button(_tacticsGo, "Player_0" + (i + 1));
                Add<UILabel>(slots[i], "Lbl_Name");
                Add<UISprite>(slots[i], "Team");
                Child(slots[i], "Active");
                foreach (string fill in new[] { "Fll_Defense", "Fll_Jump", "Fll_Shoot", "Fll_Speed" }) Add<UISprite>(slots[i], fill);
                foreach (string star in new[] { "Star_1", "Star_2", "Star_3" }) Child(slots[i], star);
                boxes[i] = Add<UISprite>(_tacticsGo, "Box_0" + (i + 1));
                boxes[i].gameObject.AddComponent<TweenColor>();
            }
            GameObject attack = Child(_tacticsGo, "Panel_Attack"), defense = Child(_tacticsGo, "Panel_Defense");
            GameObject field3DAttack = Child(_tacticsGo, "3D_Attack"), field3DDefense = Child(_tacticsGo, "3D_Defense");
            for (int i = 1; i <= 10; i++)
            {
                string n = "_" + i.ToString("00");
                GameObject spot = Child(attack, "Bkg_Position" + n);
                Child(spot, "Active").SetActive(false);
                Child(spot, "Available");
                Button(spot, "Btn_Back" + n);
                Button(spot, "Btn_Orange" + n).AddComponent<UISprite>();
                // With integer division, spot i sits at x = (i % 3 - 1) * 2 and z = 7.5 - 2.5 *
                // ((i - 1) / 3): spot 1 at (0, 7.5), spot 2 at (2, 7.5), spot 3 at (-2, 7.5), spot
                // 4 at (0, 5), spot 7 at (0, 2.5) and spot 10 at (0, 0).
                Child(field3DAttack, "Position" + n).transform.position = new Vector3((i % 3 - 1) * 2f, 0f, 7.5f - 2.5f * ((i - 1) / 3));
            }
            // skills[k] gathers the Skill k sprite of each zone, so each of the three fill arrays
            // set below holds one sprite per zone, zones in order.
            var skills = new List<UISprite>[] { new List<UISprite>(), new List<UISprite>(), new List<UISprite>() };
            for (int i = 1; i <= 3; i++)
            {
                string n = "_0" + i;
                GameObject zone = Child(defense, "Bkg_Zone" + n);
                Child(zone, "Active").SetActive(false);
                Child(zone, "Inactive");
                Button(zone, "Btn_Back_Def" + n);
                Button(zone, "Btn_Orange_Def" + n).AddComponent<UISprite>();
                Add<UISprite>(zone, "Fll_Hability");
                Add<UILabel>(zone, "Lbl_Action");
                // Bloqueo, Robo and Tapon each get a rotation tween and a toggle button named with
                // the zone suffix, such as Btn_Robo_03, which the first test switches on.
                foreach (string action in new[] { "Bloqueo", "Robo", "Tapon" })
                {
                    Add<TweenRotation>(zone, action + n);
                    GameObject toggle = Button(zone, "Btn_" + action + n);
                    toggle.AddComponent<UIButton>();
                    toggle.AddComponent<UIToggle>();
                }
                Child(field3DDefense, "Position" + n);
                for (int k = 0; k < 3; k++) skills[k].Add(Add<UISprite>(zone, "Skill" + k));
            }
            // The component is added only once its child objects exist; its private fields are
            // then set by name.
            _tactics = _tacticsGo.AddComponent<Screen_LastPossessionTacticsBehaviour>();
            Set(_tactics, "_playerSlots", slots);
            Set(_tactics, "_playerBoxes", boxes);
            Set(_tactics, "_blockFillSkills", skills[0].ToArray());
            Set(_tactics, "_interceptFillSkills", skills[1].ToArray());
            Set(_tactics, "_stealFillSkills", skills[2].ToArray());
            Set(_tactics, "_panelAttack", attack);
            Set(_tactics, "_panelDefense", defense);
            Set(_tactics, "_root3DAttack", field3DAttack);
            Set(_tactics, "_root3DDefense", field3DDefense);
            Set(_tactics, "_panelLog", log);
            Set(_tactics, "_Reflexion", Add<PlanarReflection>(_tacticsGo, "Floor Reflection").gameObject);
            Set(_tactics, "PlayerLayerName", "Default");
            Fill(_tactics);
        }

        // The HUD with its action buttons and the two minigames
        void Hud(GameObject root)
        {
            // The four action buttons are plain collider children; Dribble, Pass and the shot
            // round click them by name.
            _hudGo = Hidden(root, "SCR_LastPossessionHUD");
            _hud = _hudGo.AddComponent<Screen_LastPossessionHUDBehaviour>();
            Set(_hud, "_passButton", Button(_hudGo, "Btn_Pass"));
            Set(_hud, "_dribblingButton", Button(_hudGo, "Btn_Dribble"));
            Set(_hud, "_throwButton", Button(_hudGo, "Btn_Shoot"));
            Set(_hud, "_skipButton", Button(_hudGo, "Btn_SkipTutorial"));

            // Each minigame is added inactive; Dribble and Pass below wait for it, or check it, to
            // hide again once played.
            var dribbling = Add<DribblingMinigame>(_hudGo, "Dribbling");
            dribbling.gameObject.SetActive(false);
            Fill(dribbling);
            // These child references are read only after Fill, so the extra components go on here:
            // the ControlInput that Dribble taps on the step prefab and the collider that takes
            // the drag on the input panel.
            dribbling.StepPrefab.AddComponent<ControlInput>();
            dribbling.PanelInput.gameObject.AddComponent<BoxCollider>();
            dribbling.Step_Success.AddComponent<ParticleSystem>();
            Set(_hud, "_dribblingMinigame", dribbling);

            var pass = Add<PassMinigame>(_hudGo, "Pass");
            pass.gameObject.SetActive(false);
            Fill(pass);
            // The missed bar gets a height and a Tap input that Pass presses; the pass-button
            // prefab gets a panel and a Button input, the child Pass clicks under the chosen pass
            // button.
            pass.BarMissed.height = 200;
            Add<ControlInput>(pass.BarMissed.gameObject, "Tap");
            pass.PassButtonPrefab.AddComponent<UIPanel>();
            Add<ControlInput>(pass.PassButtonPrefab, "Button");
            Set(_hud, "_passMinigame", pass);

            Fill(_hud);
            // The arrow and score label are read back from the HUD only after Fill(_hud), so their
            // components are added last.
            Get<GameObject>(_hud, "_normalArrow").AddComponent<UIWidget>();
            Get<UILabel>(_hud, "_score").gameObject.AddComponent<Animation>();
        }

        // The court: the basket at 3.05 m over the origin facing +z; the three-point zone a 6.75 m disc
        void Game(GameObject root)
        {
            _gameGo = Hidden(root, "SCR_LastPossessionGame");
            _fsm = _gameGo.AddComponent<PlayMakerFSM>();
            // Every named state gets a global transition from the event of the same name, so
            // SendEvent with a state name jumps there from any state.
            foreach (string state in new[] { "Intro + Setup", "Walk In", "Get Actions Input", "Perform Player Actions", "Defender Reposition", "Last Possession Game Finished", "Exit Game Last Possession" })
            {
                _fsm.Fsm.States.Add(new FsmState(state));
                _fsm.Fsm.GlobalTransitions[state] = state;
            }
            // The three Finished events close the round loop: Get Actions Input, then Perform
            // Player Actions, then Defender Reposition, then back to Get Actions Input.
            _fsm.Fsm.GlobalTransitions["Get Actions Finished"] = "Perform Player Actions";
            _fsm.Fsm.GlobalTransitions["Perform Player Actions Finished"] = "Defender Reposition";
            _fsm.Fsm.GlobalTransitions["Defender Reposition Finished"] = "Get Actions Input";
            _gameGo.AddComponent<PlainScreen>();
            _game = _gameGo.AddComponent<BasketballGameLastPossession>();

            // The game keeps a reference to the HUD, so Hud must run before Game or HudBehaviour
            // would be set to null.
            Court<CameraLastPossessionBehaviour>(_game).InitialPosition = Child(_gameGo, "Camera Start").transform;
            _game.HudBehaviour = _hud;
            _game.PlayerLayerName = "Default";
            _game.ShotEasyness = 1f;
            _game.PlayerSpawnLocations = new Transform[3];
            _game.IASpawnLocations = new Transform[3];
            // Three spawn points per side, matching the three players a line-up puts on the court.
            for (int i = 0; i < 3; i++)
            {
                _game.PlayerSpawnLocations[i] = Child(_gameGo, "Spawn" + i).transform;
                _game.IASpawnLocations[i] = Child(_gameGo, "SpawnIA" + i).transform;
            }
            Fill(_game);
            Fill(_game.Spectators);
        }

        /// <summary>
        /// The player and managers come first, then the screens, then the GameScreenManager, with
        /// one frame afterwards so the new components run their start-up.
        /// </summary>
        void Start()
        {
            PersistenceManager pm = NewPlayer(GameManager.eGameType._Possession);
            Managers();
            // Each of the first three teams, the ones LineUp takes its players from, gets a
            // bought-players entry keyed by team name.
            for (int i = 0; i < 3; i++)
            {
                var bought = new Framework.IO.JSONClass();
                bought.Add("0", "0");
                pm.BoughtPlayers.Add(TeamsData.Instance.Teams[i].TeamName, bought);
            }

            var root = new GameObject("Root");
            Child(root, "SCR_MainMenu").AddComponent<PlainScreen>();
            Fill(Hidden(root, "SCR_TutorialPopUp").AddComponent<Screen_PopUp>());
            Tactics(root);
            Hud(root);
            Game(root);
            _resultsGo = Hidden(root, "SCR_LastPossessionMatchResult", "Btn_Back", "Btn_Accept");
            Fill(_resultsGo.AddComponent<Screen_LastPossessionResultsBehaviour>());

            new GameObject("GameScreenManager").AddComponent<GameScreenManager>();
            EngineHost.Frame();
        }

        // A line-up kept from an earlier match: players in slots 2 to 4 on the three lines, each defender with his action
        static Screen_LastPossessionTacticsBehaviour.PlayerSlotInfo[] LineUp(params BasketballGameLastPossession.eDefensiveSelect[] actions)
        {
            // Slots 0 and 4 stay empty; slot i + 1 takes team i with one star, attack spot index i
            // * 3 (0, 3, 6, the spots behind Btn_Orange_01, _04 and _07) and defence zone i with
            // actions[i], so at least three actions must be passed.
            var lineUp = new Screen_LastPossessionTacticsBehaviour.PlayerSlotInfo[5];
            lineUp[0] = new Screen_LastPossessionTacticsBehaviour.PlayerSlotInfo();
            lineUp[4] = new Screen_LastPossessionTacticsBehaviour.PlayerSlotInfo();
            for (int i = 0; i < 3; i++)
                lineUp[i + 1] = new Screen_LastPossessionTacticsBehaviour.PlayerSlotInfo
                {
                    _strTeam = TeamsData.Instance.Teams[i].TeamName,
                    _nStars = 1,
                    _attackSlotIdx = i * 3,
                    _defenseSlotIdx = i,
                    _defenseType = actions[i],
                };
            return lineUp;
        }


        const BasketballGameLastPossession.eDefensiveSelect Intercept = BasketballGameLastPossession.eDefensiveSelect.INTERCEPT;
        const BasketballGameLastPossession.eDefensiveSelect Steal = BasketballGameLastPossession.eDefensiveSelect.STEAL;
        const BasketballGameLastPossession.eDefensiveSelect Block = BasketballGameLastPossession.eDefensiveSelect.BLOCK;

        /// <summary>
        /// Calls the game on every read, so each test sees the current figures; the ints it keeps
        /// are copies to compare later reads against.
        /// </summary>
        BasketballGameLastPossession.ResultStats Stats { get { return _game.GetFinalResultStats(1, true, false); } }

        // The first step: the player's defence, which the CPU attacks
        void PlayDefenceStep()
        {
            // The kept line-up has an action on every line, so Btn_Play starts the game at once;
            // the two frames before it let GameManager.Start bring up the tactics screen.
            Start();
            PersistenceManager.Instance.LastPossesionData = LineUp(Steal, Block, Intercept);
            GameManager.Instance.Start("ultimaPosesion");
            EngineHost.Frames(2);
            Click(_tacticsGo, "Btn_Play");
            EngineHost.Frame();
        }

        // The graph's end of a step: the exit, then the HUD takes the player to the results
        void EndStep()
        {
            // Sends ExitGame as the graph's exit would; the three frames let the HUD bring up the
            // results screen.
            _gameGo.SendMessage("ExitGame", false);
            EngineHost.Frames(3);
        }

        // After the defence, the player attacks the CPU's defence (its choice, fixed here) with a player on each line
        void PlayAttackStep(params BasketballGameLastPossession.eDefensiveSelect[] cpuDefence)
        {
            PlayDefenceStep();
            EndStep();
            // Before Accept, step 1's defensive selections are overwritten with the given CPU
            // choice, so the attack faces that defence.
            _tactics.GetStepActions(1)._listDefensiveSelections = new List<BasketballGameLastPossession.eDefensiveSelect>(cpuDefence);
            Click(_resultsGo, "Btn_Accept");
            EngineHost.Frames(2);
            Assert.Equal(Screen_LastPossessionTacticsBehaviour.Mode.Attack, _tactics.GetCurrentMode());
            // For i = 0, 1, 2 this puts Player_02, _03 and _04 on spots 01, 04 and 07, one per
            // line.
            for (int i = 0; i < 3; i++)
            {
                Click(_tacticsGo, "Btn_Orange_" + (3 * i + 1).ToString("00"));
                Click(_tacticsGo, "Player_0" + (i + 2));
            }
            Click(_tacticsGo, "Btn_Play");
            EngineHost.Frame();
            // Walk In is entered through its global transition; the messages around it are the
            // ones the graph's states send, in their order.
            _gameGo.SendMessage("OnPrepareGame");
            _fsm.SendEvent("Walk In");
            _gameGo.SendMessage("OnWalkIn");
            _gameGo.SendMessage("OnForceInitialPlayerPositions");
        }

        // A round of the graph: the HUD offers the actions, then the chosen one is resolved into the round's actions
        void StartRound(int round)
        {
            // Action Index tells the game which round it is; the event moves the graph to Get
            // Actions Input before the game is told the round has started.
            _fsm.FsmVariables.GetFsmInt("Action Index").Value = round;
            _fsm.SendEvent("Get Actions Input");
            _gameGo.SendMessage("OnActionsRoundStart");
        }

        // The dice the game rolls against the precision
        static void NextRoll(float value)
        {
            // Tries seeds from 0 until the first Random.value is within 0.05 of the wanted roll,
            // then sets that seed again, because reading the value moved the generator on; the
            // game's next Random.value is then that value. The loop has no bound and returns only
            // on a match.
            for (int seed = 0; ; seed++)
            {
                UnityEngine.Random.seed = seed;
                if (Mathf.Abs(UnityEngine.Random.value - value) < 0.05f) { UnityEngine.Random.seed = seed; return; }
            }
        }

        void ResolveRound(float roll)
        {
            NextRoll(roll);
            _gameGo.SendMessage("OnGetActionsInput");
            // OnGetActionsInput may leave the graph in another state; only when it reached Perform
            // Player Actions is that state's message sent.
            if (_fsm.ActiveStateName == "Perform Player Actions") _gameGo.SendMessage("OnPerformPlayerActions");
        }

        // The dribbling minigame: a swipe, then every footstep tapped while it shows
        float Dribble()
        {
            // The swipe is a leftward drag of 20 units on the input panel; the loop then taps the
            // step prefab on each frame it shows, stopping when the minigame hides or after 2000
            // frames.
            Click(_hudGo, "Btn_Dribble");
            DribblingMinigame minigame = Get<DribblingMinigame>(_hud, "_dribblingMinigame");
            EngineHost.Frame();
            minigame.PanelInput.gameObject.SendMessage("OnDrag", new Vector2(-20f, 0f));
            for (int i = 0; i < 2000 && minigame.gameObject.activeSelf; i++)
            {
                EngineHost.Frame();
                if (minigame.StepPrefab.activeSelf) minigame.StepPrefab.SendMessage("OnPress", true);
            }
            // The minigame must leave time at normal speed when it ends.
            Assert.Equal(1f, Time.timeScale);
            return minigame.FinalSuccessPercent;
        }

        // The pass minigame: the receiver picked, then a tap when the moving arrow crosses the bar's centre
        float Pass(int receiver)
        {
            // Receiver 0 clicks the Button child of m_PassButton0 and any other value that of
            // m_PassButton1; a frame follows each click.
            Click(_hudGo, "Btn_Pass");
            PassMinigame minigame = Get<PassMinigame>(_hud, "_passMinigame");
            EngineHost.Frame();
            Find(Get<GameObject>(minigame, receiver == 0 ? "m_PassButton0" : "m_PassButton1"), "Button").SendMessage("OnClick");
            EngineHost.Frame();
            while (Mathf.Abs(minigame.BarArrow.transform.localPosition.x) > 5f) EngineHost.Frame();
            // The loop above ran frames until the arrow sat within 5 units of the bar's centre;
            // the tap there gives the full precision the attack test expects and must close the
            // minigame.
            minigame.BarMissed.GetComponentInChildren<ControlInput>().gameObject.SendMessage("OnPress", true);
            Assert.False(minigame.gameObject.activeSelf);
            return minigame.FinalSuccessPercent;
        }

        [Fact]
        public void TheLineUpStartsTheGameOnlyOnceEachLineHasADefenderWithAnAction()
        {
            Start();
            PersistenceManager.Instance.LastPossesionData = LineUp(BasketballGameLastPossession.eDefensiveSelect.STEAL, BasketballGameLastPossession.eDefensiveSelect.BLOCK, BasketballGameLastPossession.eDefensiveSelect.NONE);
            GameManager.Instance.Start("ultimaPosesion");
            EngineHost.Frames(2);
            Assert.True(_tacticsGo.activeSelf);
            Assert.Equal(Screen_LastPossessionTacticsBehaviour.Mode.Defense, _tactics.GetCurrentMode());
            // The planar reflection renders from the tactics screen's own camera.
            Assert.Equal(Get<Camera>(_tactics, "_TacticsCam"), Find(_tacticsGo, "Floor Reflection").GetComponent<PlanarReflection>().MainCamera);

            // the third defender has no action yet: the play button only warns
            Click(_tacticsGo, "Btn_Play");
            Assert.False(_gameGo.activeSelf);

            // Switching zone 03's Robo toggle on gives the third defender the steal action, as the
            // stored selections below show.
            Find(_tacticsGo, "Btn_Robo_03").GetComponent<UIToggle>().value = true;
            Click(_tacticsGo, "Btn_Play");
            EngineHost.Frame();
            Assert.True(_gameGo.activeSelf);
            Assert.True(_hudGo.activeSelf);
            Assert.True(_game.IsGameRunning());

            // the CPU attacks the player's defence, stored on the line-up's step
            Assert.Equal(1, _tactics.GetCurrentStep());
            Assert.Equal(new[] { BasketballGameLastPossession.eDefensiveSelect.STEAL, BasketballGameLastPossession.eDefensiveSelect.BLOCK, BasketballGameLastPossession.eDefensiveSelect.STEAL },
                _tactics.GetStepActions(0)._listDefensiveSelections.ToArray());
            // Slot 3 holds team 2's first player, and the game keeps that player at index 2.
            Assert.Equal(TeamsData.Instance.Teams[2].Players[0], _game.GetPlayer(2).GetPlayerDesc());
        }
    
        [Fact]
        public void AnAttackPassesDribblesAndShootsAgainstTheDefenceAndScores()
        {
            // The CPU defends with a block on the first line and intercepts on the other two; the
            // score and points kept here measure the gains below.
            PlayAttackStep(Block, Intercept, Intercept);
            int score = Stats._stats[0]._nFinalScore, points = Stats._stats[0]._nPoints;

            // a pass to the middle line, against a block that can't stop it
            StartRound(1);
            float precision = Pass(0);
            Assert.Equal(1f, precision);
            ResolveRound(0.7f);
            // [0][0] is the first round's entry for player 0, the ball holder.
            Assert.Equal(BasketballGameLastPossession.ACTION_ATTACK_PASSMEDIUM_SUCCESS, _game.GetStepActions()._listActionsAttackPlayers[0][0]);
            Assert.Equal(1, Stats._stats[0]._nPasses);
            // Called as the catch would call it; that adds the 2000 and hands the ball to player
            // 1.
            _game.OnPassReceived();
            Assert.Equal(score + 2000, Stats._stats[0]._nFinalScore);
            Assert.Equal(1, _game.GetActivePlayerIdx());

            // a dribble past the middle line's defender
            _fsm.SendEvent("Get Actions Finished");
            StartRound(2);
            precision = Dribble();
            Assert.True(precision > 0.8f);
            ResolveRound(0.5f);
            Assert.Equal(1, Stats._stats[0]._nDribblings);
            // The graph's reposition state and its message credit the dribble: 2000 more, 4000 in
            // all.
            _fsm.SendEvent("Defender Reposition");
            _gameGo.SendMessage("OnDefenderReposition");
            Assert.Equal(score + 4000, Stats._stats[0]._nFinalScore);

            // the shot: a flick on the shot input from the middle line, inside the three-point line
            _fsm.SendEvent("Defender Reposition Finished");
            StartRound(3);
            Click(_hudGo, "Btn_Shoot");
            GameObject input = _game.InputShootControl.gameObject;
            Flick(input);
            EngineHost.Frame();
            ResolveRound(0.5f);
            // [2][1] is the third round's entry for player 1, the ball holder since the pass.
            Assert.Equal(BasketballGameLastPossession.ACTION_ATTACK_SHOOT_SUCCESS, _game.GetStepActions()._listActionsAttackPlayers[2][1]);
            EngineHost.Frame();
            _gameGo.SendMessage("OnPerformPlayerActions");
            // the player's animator controller, an asset, plays the shot on the shot trigger
            _game.GetActivePlayerLastPossession().GetPlayerGameObject().GetComponent<Animator>().Play(_game.AnimShootStateName);
            // Up to 300 frames let the shot play out until the graph reaches its finished state;
            // the basket is worth 2 points and at least 1500 score.
            for (int i = 0; i < 300 && _fsm.ActiveStateName != "Last Possession Game Finished"; i++) EngineHost.Frame();
            Assert.Equal("Last Possession Game Finished", _fsm.ActiveStateName);
            Assert.Equal(2, Stats._stats[0]._nPoints - points);
            Assert.True(Stats._stats[0]._nFinalScore >= score + 4000 + 1500);

            // ahead on points after the second step: the match is over, the leader gets the bonus and the results show it
            int cpuPoints = Stats._stats[1]._nPoints;
            EndStep();
            Assert.True(_resultsGo.activeSelf);
            var results = _resultsGo.GetComponent<Screen_LastPossessionResultsBehaviour>();
            // The player's total shown is the CPU's points plus the 2 just scored.
            Assert.Equal((cpuPoints + 2).ToString(), Get<UILabel>(results, "_p1TotalPoints").text);
            Assert.Equal(cpuPoints.ToString(), Get<UILabel>(results, "_p2TotalPoints").text);
            Assert.Equal(Stats._stats[0]._nFinalScore.ToString(), Get<UILabel>(results, "_p1FinalScore").text);
            // The leader's bonus adds at least 25000 to the final score; the coins shown are the
            // integer quotient of that score by 173.
            Assert.True(Stats._stats[0]._nFinalScore >= score + 4000 + 1500 + 25000);
            Assert.Equal((Stats._stats[0]._nFinalScore / 173).ToString(), Get<UILabel>(results, "_p1Coins").text);
            Assert.True(Get<GameObject>(results, "_p1Medal").activeSelf);
            Assert.False(Get<GameObject>(results, "_p2Medal").activeSelf);
            // The finished match is counted once in the stored training stats for ultimaPosesion.
            Assert.Equal(1, PersistenceManager.Instance.GameStatsDic["ultimaPosesion"].TrainingStats._games);

            // Accepting the results of a finished match leaves the tactics screen closed.
            Click(_resultsGo, "Btn_Accept");
            EngineHost.Frames(2);
            Assert.False(_tacticsGo.activeSelf);
        }

        [Fact]
        public void ADribbleAgainstAStealFailsOnARollThatWouldPassUnchallenged()
        {
            // The steal sits on the first line, where the ball holder starts; the same 0.7 roll
            // that let the pass through a block in the attack test now loses the ball.
            PlayAttackStep(Steal, Intercept, Intercept);
            StartRound(1);
            float precision = Dribble();
            Assert.True(precision > 0.8f);
            ResolveRound(0.7f);
            // The failed dribble to the left and the CPU's steal to the right share the first
            // round's player-0 entry in their lists; no dribble is counted and the CPU gets the
            // steal.
            Assert.Equal(BasketballGameLastPossession.ACTION_ATTACK_DRIBBLELEFT_FAIL, _game.GetStepActions()._listActionsAttackPlayers[0][0]);
            Assert.Equal(BasketballGameLastPossession.ACTION_DEFENSE_STEAL_RIGHT_SUCCESS, _game.GetStepActions()._listActionsDefPlayers[0][0]);
            Assert.Equal(0, Stats._stats[0]._nDribblings);
            Assert.Equal(1, Stats._stats[1]._nSteals);
        }

        [Fact]
        public void AStepPickedFromTheLogReplaysItsActionsAndLeavesTheMatchAsItWas()
        {
            PlayAttackStep(Steal, Intercept, Intercept);
            StartRound(1);
            Dribble();
            ResolveRound(0.7f);
            // After this step, Accept leads back to the tactics screen in Defense mode, not to the
            // end of the match.
            EndStep();
            Click(_resultsGo, "Btn_Accept");
            EngineHost.Frames(2);
            Assert.True(_tacticsGo.activeSelf);
            Assert.Equal(Screen_LastPossessionTacticsBehaviour.Mode.Defense, _tactics.GetCurrentMode());

            // Picking Btn_Step2 from the log starts a repetition of a stored step.
            Click(_tacticsGo, "Btn_Log");
            Click(_tacticsGo, "Btn_Step2");
            EngineHost.Frame();
            Assert.True(_game.IsRepetition());
            StartRound(1);
            // In a repetition the HUD shows the skip button and hides the dribble button.
            Assert.True(Find(_hudGo, "Btn_SkipTutorial").activeSelf);
            Assert.False(Find(_hudGo, "Btn_Dribble").activeSelf);

            // the stored round plays again: the dribble and the steal that took the ball
            ResolveRound(0f);
            Assert.Equal("Perform Player Actions", _fsm.ActiveStateName);
            // The steal count stays at 1: the replay shows the steal again without adding to the
            // match.
            Assert.Equal(1, Stats._stats[1]._nSteals);

            // Skipping ends the replay and returns to the tactics screen without the results; step
            // 2 still holds a single entry of attack actions.
            Click(_hudGo, "Btn_SkipTutorial");
            EngineHost.Frames(3);
            Assert.True(_tacticsGo.activeSelf);
            Assert.False(_resultsGo.activeSelf);
            Assert.Single(_tactics.GetStepActions(2)._listActionsAttackPlayers);
        }

        [Fact]
        public void TheShotClockEndsThePossessionAfterTwentyFourSeconds()
        {
            // In the defence step the CPU holds the ball, and side 1 is the one whose time played
            // is checked below.
            PlayDefenceStep();
            StartRound(1);
            // With no input the graph is still in Get Actions Input at 23 s and finished by 24.5
            // s; the CPU's time played then equals the possession duration exactly.
            EngineHost.RunFor(23f);
            Assert.Equal("Get Actions Input", _fsm.ActiveStateName);
            EngineHost.RunFor(1.5f);
            Assert.Equal("Last Possession Game Finished", _fsm.ActiveStateName);
            Assert.Equal(BasketballGameLastPossession.POSSESSION_DURATION, Stats._stats[1]._fTimePlayed);
        }

        [Fact]
        public void AStepsActionsSurviveTheChallengeMessageAndTheChallengeGoesToTheBetterSide()
        {
            Start();
            // The game is started from the tactics screen directly, with no line-up chosen and no
            // match played.
            _tactics.StartGame(true, false, false);
            var message = new JSONClass();
            // Two steps, each serialized under its index, with step 1 marked last; points level at
            // 70, side 0 at 4000 and side 1 at 4000 in step 0 and 6000 in step 1.
            for (int step = 0; step < 2; step++)
            {
                var actions = new Screen_LastPossessionTacticsBehaviour.StepActions();
                actions._nStep = step;
                actions._bIsLastStep = step == 1;
                actions._listDefensiveSelections.AddRange(new[] { Steal, Block, Intercept });
                actions._listActionsAttackPlayers.Add(new List<int> { BasketballGameLastPossession.ACTION_ATTACK_PASSMEDIUM_SUCCESS, -1, -1 });
                actions._listActionsDefPlayers.Add(new List<int> { BasketballGameLastPossession.ACTION_DEFENSE_BLOCK_FAIL, -1, -1 });
                actions._resultStats = new BasketballGameLastPossession.ResultStats();
                actions._resultStats._stats[0]._nPoints = 70;
                actions._resultStats._stats[1]._nPoints = 70;
                actions._resultStats._stats[0]._nFinalScore = 4000;
                actions._resultStats._stats[1]._nFinalScore = 4000 + 2000 * step;
                message.Add(step.ToString(), actions.serialize());
            }
            // The step count goes in beside the indexed steps.
            message.Add("nSteps", "2");

            // the challenger's result as the server hands it back; the player here is the challenged one
            var challenge = new Challenge { Game = "ultimaPosesion", Challenger = "rival", ChallengerResult = (JSONClass)JSON.Parse(message.ToString()) };
            // With points level, side 1's higher score in the last step decides for the challenged
            // player; after the check the tactics screen holds step 1 as read back from the
            // message.
            Assert.True(challenge.imWinner());
            Screen_LastPossessionTacticsBehaviour.StepActions last = _tactics.GetStepActions(1);
            Assert.True(last._bIsLastStep);
            Assert.Equal(new[] { Steal, Block, Intercept }, last._listDefensiveSelections.ToArray());
            Assert.Equal(BasketballGameLastPossession.ACTION_ATTACK_PASSMEDIUM_SUCCESS, last._listActionsAttackPlayers[0][0]);
            Assert.Equal(BasketballGameLastPossession.ACTION_DEFENSE_BLOCK_FAIL, last._listActionsDefPlayers[0][0]);
            Assert.Equal(6000, last._resultStats._stats[1]._nFinalScore);

            // ahead on points beats a better score
            last._resultStats._stats[0]._nPoints = 72;
            // Adding under key 1 again replaces the last step with the raised points, and the new
            // parse hands it to the challenge; 72 to 70 now decides against the challenged player
            // although side 1 still scores 6000.
            message.Add("1", last.serialize());
            challenge.ChallengerResult = (JSONClass)JSON.Parse(message.ToString());
            Assert.False(challenge.imWinner());
        }
    }
}
