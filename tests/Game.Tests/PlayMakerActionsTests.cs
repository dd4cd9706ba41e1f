/*
 * Builds PlayMaker state machines in code on a fresh scene and steps them frame by frame through
 * EngineHost to check the custom actions. A test creates states, optionally with one action and a
 * FINISHED transition, and attaches them to a PlayMakerFSM on the "Game" object. It then advances
 * frames and inspects the results. Messages land in a Hooks component that records each call in
 * order, so the tests can assert exact sequences. Movement tests rely on RootMotion, which turns
 * the animator's "Run" float into forward motion; RunUntil waits, with a frame cap, for a named
 * state to become active.
 */
using System.Collections.Generic;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class PlayMakerActionsTests
    {
        // The game object's hooks that the state machine reaches by messages; a hook may answer back with an event
        class Hooks : MonoBehaviour
        {
            /// <summary>
            /// The tests compare whole sequences, so a message that is missing, extra or out of
            /// order fails the assert.
            /// </summary>
            public readonly List<string> Calls = new List<string>();

            /// <summary>
            /// Sending the event from inside the hook lets a single frame carry the machine through
            /// a transition and into the next state's action.
            /// </summary>
            void OnShoot(Vector3 target) { Calls.Add("OnShoot " + target); GetComponent<PlayMakerFSM>().SendEvent("Shot Finished"); }
            void ExitGame(bool bToMenu) { Calls.Add("ExitGame " + bToMenu); }
            void OnRelease() { Calls.Add("OnRelease"); }
            void Less() { Calls.Add("Less"); }
            void Equal() { Calls.Add("Equal"); }
            void Greater() { Calls.Add("Greater"); }
        }

        // Root motion: the animator's "Run" speed carries the character forward
        class RootMotion : MonoBehaviour
        {
            /// <summary>
            /// Three units per second at Run = 1. This is the only thing that moves the player in
            /// the move test.
            /// </summary>
            void Update() { transform.position += transform.forward * GetComponent<Animator>().GetFloat("Run") * 3f * Time.deltaTime; }
        }

        static GameObject NewScene()
        {
            EngineHost.Reset();
            return new GameObject("Game");
        }

        static FsmState State(string name, FsmStateAction action, string finishedTo = null)
        {
            var state = new FsmState(name);
            // A null action leaves the state empty. The tests use such states as end points to
            // wait for.
            if (action != null) state.Actions.Add(action);
            // A FINISHED transition exists only when a target is given; otherwise the state stays
            // active once its action finishes.
            if (finishedTo != null) state.Transitions["FINISHED"] = finishedTo;
            return state;
        }

        static PlayMakerFSM AddFsm(GameObject go, params FsmState[] states)
        {
            PlayMakerFSM fsm = go.AddComponent<PlayMakerFSM>();
            // The tests rely on the first state listed being the one that runs first.
            fsm.Fsm.States.AddRange(states);
            return fsm;
        }

        static FsmOwnerDefault Of(GameObject go)
        {
            // A default FsmOwnerDefault targets the FSM's own object, where Hooks sits. Of points
            // an action at some other object instead.
            return new FsmOwnerDefault { GameObject = new FsmGameObject { Value = go } };
        }

        static ActionSendMessageEx Send(string method, string parameterType = "None")
        {
            // EveryFrame is left at its default, and each hook is seen to be called only once.
            return new ActionSendMessageEx { Target = new FsmOwnerDefault(), EveryFrame = new FsmBool(), functionCall = new FunctionCall { FunctionName = method, ParameterType = parameterType } };
        }

        static void RunUntil(PlayMakerFSM fsm, string stateName)
        {
            // The 300-frame cap keeps a stuck machine from looping forever. The assert then
            // reports which state it stopped in.
            for (int i = 0; i < 300 && fsm.ActiveStateName != stateName; i++) EngineHost.Frame();
            Assert.Equal(stateName, fsm.ActiveStateName);
        }

        [Fact]
        public void SendMessageExCallsTheNamedMethodWithItsTypedParameter()
        {
            GameObject game = NewScene();
            Hooks hooks = game.AddComponent<Hooks>();
            ActionSendMessageEx shoot = Send("OnShoot", "Vector3");
            shoot.functionCall.Vector3Parameter = new FsmVector3 { Value = new Vector3(0f, 3f, 6f) };
            ActionSendMessageEx exit = Send("ExitGame", "bool");
            exit.functionCall.BoolParameter = new FsmBool { Value = true };
            AddFsm(game, State("Shoot", shoot), State("Exit Game 21", exit));
            // A global transition fires from any state, so the event sent by OnShoot moves the
            // machine straight to the exit state.
            game.GetComponent<PlayMakerFSM>().Fsm.GlobalTransitions["Shot Finished"] = "Exit Game 21";

            // One frame is enough: OnShoot, then its event, then the transition, then ExitGame's
            // action, all happen in order within it.
            EngineHost.Frame();

            Assert.Equal(new[] { "OnShoot " + new Vector3(0f, 3f, 6f), "ExitGame True" }, hooks.Calls);
        }

        /// <summary>
        /// With a tolerance of 0.1: 2.05 against 2 differs by 0.05, so it reports Equal; 1 reports
        /// Less; 3 reports Greater.
        /// </summary>
        [Theory]
        [InlineData(1f, 2f, "Less")]
        [InlineData(2.05f, 2f, "Equal")]
        [InlineData(3f, 2f, "Greater")]
        public void FloatCompareSendsTheMessageOfTheComparison(float value, float compareTo, string expected)
        {
            GameObject game = NewScene();
            Hooks hooks = game.AddComponent<Hooks>();
            var compare = new ActionFloatCompareSendMessage { Float1 = value, Float2 = compareTo, Tolerance = 0.1f, MessageTarget = new FsmOwnerDefault(), Equal = "Equal", LessThan = "Less", GreaterThan = "Greater" };
            AddFsm(game, State("Compare", compare));

            // Three frames but only one message, because without EveryFrame the action does not
            // repeat.
            EngineHost.Frames(3);

            Assert.Equal(new[] { expected }, hooks.Calls);
        }

        [Fact]
        public void FloatCompareEveryFrameSendsOnceUnlessKeepCalling()
        {
            GameObject game = NewScene();
            Hooks once = new GameObject("Once").AddComponent<Hooks>();
            Hooks keep = new GameObject("Keep").AddComponent<Hooks>();
            // Both actions share this FsmFloat, so changing time.Value changes both comparisons.
            FsmFloat time = 1f;
            FsmState state = State("Compare", new ActionFloatCompareSendMessage { Float1 = time, Float2 = 2f, MessageTarget = Of(once.gameObject), LessThan = "Less", GreaterThan = "Greater", EveryFrame = true });
            state.Actions.Add(new ActionFloatCompareSendMessage { Float1 = time, Float2 = 2f, MessageTarget = Of(keep.gameObject), LessThan = "Less", GreaterThan = "Greater", EveryFrame = true, KeepCalling = true });
            AddFsm(game, state);

            EngineHost.Frame();
            time.Value = 3f;
            EngineHost.Frame();

            // Without KeepCalling, the action stops after its first message, even once time
            // becomes 3 and the result turns to Greater.
            Assert.Equal(new[] { "Less" }, once.Calls);
            // With KeepCalling, the first frame yields two Less messages, and the second frame
            // yields Greater after time becomes 3.
            Assert.Equal(new[] { "Less", "Less", "Greater" }, keep.Calls);
        }

        [Fact]
        public void FloatLoopWrapsTheVariableIntoItsRange()
        {
            GameObject game = NewScene();
            FsmFloat angle = 370f;
            AddFsm(game, State("Loop", new FloatLoop { FloatVariable = angle, LoopRange = 360f, EveryFrame = true }));

            EngineHost.Frame();
            // 370 wrapped into a 360 range gives 10.
            Assert.Equal(10f, angle.Value, 3);
            angle.Value = -30f;
            EngineHost.Frame();
            // A negative value wraps to the top of the range: -30 becomes 330.
            Assert.Equal(330f, angle.Value, 3);
        }

        [Fact]
        public void EnableColliderSwitchesTheTargetsCollider()
        {
            GameObject game = NewScene();
            var rim = new GameObject("Rim");
            BoxCollider collider = rim.AddComponent<BoxCollider>();
            AddFsm(game, State("Ball In Flight", new ActionEnableCollider { Target = Of(rim), Enable = false, EveryFrame = true }));

            EngineHost.Frame();
            Assert.False(collider.enabled);
            // Re-enabling the collider by hand is undone on the next frame, because EveryFrame
            // applies Enable = false again.
            collider.enabled = true;
            EngineHost.Frame();
            Assert.False(collider.enabled);
        }

        [Fact]
        public void AnimatorActionsFireOnceTheStatePassesTheNormalizedTime()
        {
            GameObject game = NewScene();
            Hooks hooks = game.AddComponent<Hooks>();
            var player = new GameObject("Player");
            Animator animator = player.AddComponent<Animator>();
            animator.Play("Idle");
            // Sends OnRelease to Game once the "Base Layer.Shoot" state passes normalized time
            // 0.3. The action that follows raises "Shot Finished" at 0.45.
            var release = new ActionAnimatorNormalizedTimeGreaterThan { Character = Of(player), GameObjectMessage = new FsmGameObject { Value = game }, StringState = "Base Layer.Shoot", LayerState = new FsmInt(), TimeCompare = 0.3f, StringMessage = "OnRelease" };
            var shotEnd = new ActionAnimatorNormalizedTimeGreaterThanEvent { Character = Of(player), EventTarget = new FsmEventTarget(), SendEvent = new FsmEvent("Shot Finished"), StringState = "Base Layer.Shoot", LayerState = new FsmInt(), TimeCompare = 0.45f };
            FsmState shoot = State("Shoot", release);
            shoot.Actions.Add(shotEnd);
            shoot.Transitions["Shot Finished"] = "Find Rebound";
            PlayMakerFSM fsm = AddFsm(game, shoot, State("Find Rebound", null));

            // another state of the animator never fires
            EngineHost.Frames(20);
            // Both actions check the animator state by name, so twenty frames of Idle fire
            // nothing.
            Assert.Empty(hooks.Calls);

            animator.Play("Shoot");
            EngineHost.Frames(8);
            Assert.Empty(hooks.Calls);
            // OnRelease first appears within frames nine and ten after Shoot starts, while the
            // machine is still in Shoot.
            EngineHost.Frames(2);
            Assert.Equal(new[] { "OnRelease" }, hooks.Calls);
            Assert.Equal("Shoot", fsm.ActiveStateName);
            EngineHost.Frames(5);
            // Within five more frames the 0.45 event fires and moves the machine to "Find
            // Rebound". OnRelease has not been sent again.
            Assert.Equal("Find Rebound", fsm.ActiveStateName);
            Assert.Equal(new[] { "OnRelease" }, hooks.Calls);
        }

        [Fact]
        public void MoveActionsTurnTowardTheTargetAndFinishWhenItIsReached()
        {
            GameObject game = NewScene();
            var player = new GameObject("Player");
            Animator animator = player.AddComponent<Animator>();
            player.AddComponent<RootMotion>();
            var freethrow = new GameObject("Freethrow");
            freethrow.transform.position = new Vector3(6f, 0f, 0f);
            // DelayEnd adds a short wait after arrival before the FINISHED transition.
            var walkIn = new ActionMoveTo { Character = Of(player), Destination = new FsmGameObject { Value = freethrow }, SpeedName = "Run", DelayEnd = 0.2f };
            var walkOut = new ActionMoveToVector3 { Character = Of(player), Destination = new FsmVector3 { Value = new Vector3(6f, 0f, -4f) }, SpeedName = "Run" };
            PlayMakerFSM fsm = AddFsm(game, State("Walk In", walkIn, "Walk To Out Of Bounds"), State("Walk To Out Of Bounds", walkOut, "Pick Ball Out Of Bounds"), State("Pick Ball Out Of Bounds", null));

            EngineHost.Frame();
            // From the origin, the target at (6,0,0) lies along +X, so after one frame the player
            // must face Vector3.right.
            Assert.True(Vector3.Distance(Vector3.right, player.transform.forward) < 0.001f);
            RunUntil(fsm, "Walk To Out Of Bounds");
            // Arrival counts as within about 0.1 units of the target.
            Assert.True(Vector3.Distance(freethrow.transform.position, player.transform.position) < 0.11f);

            EngineHost.Frame();
            // The next target (6,0,-4) lies straight along -Z from (6,0,0). The looser 0.05
            // tolerance allows a turn that is not fully settled after one frame.
            Assert.True(Vector3.Distance(Vector3.back, player.transform.forward) < 0.05f);
            RunUntil(fsm, "Pick Ball Out Of Bounds");
            Assert.True(Vector3.Distance(new Vector3(6f, 0f, -4f), player.transform.position) < 0.11f);
            // Run is zeroed on arrival, which stops RootMotion from carrying the player further.
            Assert.Equal(0f, animator.GetFloat("Run"));
        }

        // The animator stand-in has no root motion (deltaPosition is zero): the walk is pinned to the start of the path
        [Fact]
        public void MoveThroughCatmullPathPinsTheCharacterToThePath()
        {
            GameObject game = NewScene();
            var player = new GameObject("Player");
            Animator animator = player.AddComponent<Animator>();
            player.transform.position = new Vector3(5f, 0f, 5f);
            CatmullPath path = new GameObject("Run Up").AddComponent<CatmullPath>();
            path.ControlPoints = new Transform[3];
            for (int i = 0; i < 3; i++)
            {
                path.ControlPoints[i] = new GameObject("Point").transform;
                // x = i*i and z = 2 + 4i give control points (0,0,2), (1,0,6) and (4,0,10).
                path.ControlPoints[i].position = new Vector3(i * i, 0f, 2f + 4f * i);
            }
            // Regenerate runs after all control points are placed, so the path is built from the
            // final positions.
            path.Regenerate();
            AddFsm(game, State("Run Up", new ActionMoveThroughCatmullPath { Character = new FsmGameObject { Value = player }, SpeedName = "Run", ObjectCatmullPath = new FsmGameObject { Value = path.gameObject } }));

            EngineHost.Frames(2);

            // The player starts at (5,0,5) and is moved onto the first control point, (0,0,2).
            Assert.True(Vector3.Distance(new Vector3(0f, 0f, 2f), player.transform.position) < 0.001f);
            // Forward matches the step from the first point to the second, (1,0,4), normalized.
            Assert.True(Vector3.Distance(new Vector3(1f, 0f, 4f).normalized, player.transform.forward) < 0.001f);
            Assert.Equal(1f, animator.GetFloat("Run"));
        }
    }
}
