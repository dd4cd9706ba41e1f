/*
 * Plays a camera take through the game's state machine and samples the camera halfway through and
 * again after the end. The take moves the camera along a Catmull spline through three points over
 * 2 seconds, aims it at the rim, and widens the field of view from 40 to 60. The state action
 * waits for the take and then fires FINISHED to move on to Game.
 */
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class CameraManagerTests
    {
        static Transform Point(string name, Vector3 position)
        {
            Transform point = new GameObject(name).transform;
            point.position = position;
            return point;
        }

        // An intro take, played by the game's state machine on the camera the game enumerated, as the 21 game does on reset
        [Fact]
        public void ATakeMovesTheCameraAlongItsPathToItsEnd()
        {
            EngineHost.Reset();
            GameObject managers = new GameObject("Managers");
            managers.AddComponent(typeof(GameScreenManager).Assembly.GetType("CameraManager"));
            Transform rim = Point("Rim", new Vector3(0f, 3f, 12f));
            CatmullPath path = new GameObject("Intro Path").AddComponent<CatmullPath>();
            path.ControlPoints = new[] { Point("A", new Vector3(0f, 3f, -10f)), Point("B", new Vector3(6f, 4f, -4f)), Point("C", new Vector3(10f, 3f, 0f)) };
            // Rebuilds the spline from the control points just set.
            path.Regenerate();
            Camera camera = new GameObject("Main Camera").AddComponent<Camera>();
            CameraTake take = camera.gameObject.AddComponent<CameraTake>();
            take.TakeName = "Intro";
            take.Duration = 2f;
            take.WaitEnd = 0.5f;
            take.OriginLinkType = CameraTake.LinkType.UseCatmullSpline;
            take.OriginCatmullPath = path;
            take.LookAtLinkType = CameraTake.LinkType.UseTransform;
            take.LookAtTransform = rim;
            take.KeepFOV = false;
            take.StartFOV = 40f;
            take.EndFOV = 60f;
            // The manager is enabled and enumerates the scene cameras only after the take is
            // attached, so the camera carrying the Intro take is already in the scene when they
            // are listed.
            managers.SendMessage("SetEnabled", true);
            managers.SendMessage("EnumerateSceneCameras");

            var play = new ActionPlayCameraTake
            {
                Camera = new FsmGameObject { Value = camera.gameObject }, TakeName = "Intro", WaitUntilFinished = new FsmBool { Value = true },
                DontExitTake = new FsmBool { Value = true }, FadeOutPrevious = new FsmBool(), FadeIn = new FsmBool(), FadeOut = new FsmBool(), FadeInNext = new FsmBool(),
                FadeInDuration = 0f, FadeOutDuration = 0f, ColorFadeIn = new FsmColor(), ColorFadeOut = new FsmColor()
            };
            var intro = new FsmState("Intro");
            intro.Actions.Add(play);
            intro.Transitions["FINISHED"] = "Game";
            PlayMakerFSM fsm = managers.AddComponent<PlayMakerFSM>();
            fsm.Fsm.States.AddRange(new[] { intro, new FsmState("Game") });

            // At 1 second, half of the 2-second take, the camera must be more than 3 units from
            // both ends of the path, with its field of view near the midpoint of 50.
            EngineHost.RunFor(1f);
            Assert.Equal("Intro", fsm.ActiveStateName);
            Assert.True(Vector3.Distance(camera.transform.position, path.ControlPoints[0].position) > 3f);
            Assert.True(Vector3.Distance(camera.transform.position, path.ControlPoints[2].position) > 3f);
            Assert.InRange(camera.fieldOfView, 45f, 55f);

            // By 2.6 seconds, the 2-second duration plus the 0.5-second end wait has passed. The
            // state is Game, the camera sits on the last point facing the rim, and it holds the
            // end FOV of 60.
            EngineHost.RunFor(1.6f);
            Assert.Equal("Game", fsm.ActiveStateName);
            Assert.True(Vector3.Distance(camera.transform.position, path.ControlPoints[2].position) < 0.001f);
            Assert.True(Vector3.Distance((rim.position - camera.transform.position).normalized, camera.transform.forward) < 0.001f);
            Assert.Equal(60f, camera.fieldOfView);
        }
    }
}
