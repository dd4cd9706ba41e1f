/*
 * Drives the head-tracked team-selection screen through whole engine frames. A head rig turns its
 * camera towards a team object or away from it, and the team object answers the gaze with its glow
 * and scale. Synthetic taps on the screen's right and left sides switch the pop-up and the button
 * labels. The scene is built by hand, with the screen's private fields set by name before its
 * set-up methods run.
 */
using Framework.Audio;
using UnityEngine;
using Xunit;
using static Game.Tests.Scene;

namespace Game.Tests
{
    // The head-tracked team choice: the head rig's camera gazes through the input manager, the screen answers the side touches
    public class LanderexTests
    {
        /// <summary>
        /// A full tap at horizontal position x: a Began frame, an Ended frame, then a frame with no
        /// touches, so the next tap starts with none held.
        /// </summary>
        static void Touch(float x)
        {
            foreach (TouchPhase phase in new[] { TouchPhase.Began, TouchPhase.Ended })
            {
                Input.SetTouches(new Touch { position = new Vector2(x, 360f), phase = phase });
                EngineHost.Frame();
            }
            Input.SetTouches();
            EngineHost.Frame();
        }

        [Fact]
        public void GazeEntersAndLeavesATeamAndSideTouchesReachTheScreen()
        {
            EngineHost.Reset();
            new GameObject("Managers").AddComponent<AudioManager>();
            new GameObject("Landerex").AddComponent<LanderexCameraManager>();
            GameObject head = new GameObject("Landerex Camera");
            GameObject eye = Child(head, "Camera");
            head.transform.position = new Vector3(0f, 1.7f, 0f);
            eye.AddComponent<Camera>();
            LanderexInputManager input = eye.AddComponent<LanderexInputManager>();
            LanderexCameraBehaviour rig = head.AddComponent<LanderexCameraBehaviour>();

            GameObject team = new GameObject("Team");
            team.transform.position = new Vector3(3f, 1.5f, 6f);
            // The team gets a collider on the LanderexInput layer for the gaze to land on, and a
            // Glow child that the scale component switches.
            team.layer = LayerMask.NameToLayer("LanderexInput");
            team.AddComponent<BoxCollider>();
            team.AddComponent<Animation>();
            GameObject glow = Child(team, "Glow");
            Set(team.AddComponent<LanderexScaleVisualComponent>(), "_Glow", glow);
            Transform away = new GameObject("Away").transform;
            away.position = new Vector3(-6f, 1.7f, 0f);

            GameObject go = new GameObject("SCR_SelectTeam_Landerex");
            // The screen object stays inactive while its fields are wired, and its pop-up and
            // set-up methods are called directly instead of through activation.
            go.SetActive(false);
            var screen = go.AddComponent<LanderexScreen_SelectTeamBehaviour>();
            Set(screen, "_landerexInput", input);
            GameObject popUp = Child(go, "PopUp");
            Child(popUp, "Text").AddComponent<UILabel>();
            Set(screen, "_popUpObject", popUp);
            UILabel left = Child(go, "Button_L").AddComponent<UILabel>(), right = Child(go, "Button_R").AddComponent<UILabel>();
            Set(screen, "_Button_L", left);
            Set(screen, "_Button_R", right);
            Set(screen, "SpamPlayerParticle", Child(go, "Spam"));
            Set(screen, "_playerSpawnPositionObject", Child(go, "Spawn"));
            screen.ShowLanderexGlassesPopUp();
            screen.SetupScreen();
            Assert.True(popUp.activeSelf);

            rig.LookAt(team.transform);
            EngineHost.RunFor(0.5f);
            Assert.True(glow.activeSelf);
            // Half a second of gaze is enough for the enter reaction: glow on and scale grown to
            // 1.2 on each axis, within a thousandth.
            Assert.True(Vector3.Distance(Vector3.one * 1.2f, team.transform.localScale) < 0.001f);

            // x = 1000 lands on the right side: the pop-up closes and the right button now offers
            // team selection; x = 200 on the left side reopens it as an exit prompt with a cancel
            // button.
            Touch(1000f);
            Assert.False(popUp.activeSelf);
            Assert.Equal(Localization.Get("_SELECT_TEAM"), right.text);

            Touch(200f);
            Assert.True(popUp.activeSelf);
            Assert.Equal(Localization.Get("_LANDEREX_MSG_EXIT_MODE"), popUp.GetComponentInChildren<UILabel>().text);
            Assert.Equal(Localization.Get("_CANCELAR"), left.text);

            // Looking at a point six metres to the side ends the gaze: the glow goes off and the
            // scale settles at 0.9.
            rig.LookAt(away);
            EngineHost.RunFor(0.5f);
            Assert.False(glow.activeSelf);
            Assert.True(Vector3.Distance(Vector3.one * 0.9f, team.transform.localScale) < 0.001f);
        }
    }
}
