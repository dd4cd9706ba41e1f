/*
 * Checks the UI input layer by sending engine input messages to button objects in the order the UI
 * would. It covers grouped tabs routed to a screen's change handlers, a drag cancelling the click
 * that follows it, and a long hold raising a sticky press.
 */
using Framework.GUI;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class ControlInputTests
    {
        // A screen with two game tabs, as the challenge screen binds them
        class TabScreen : ScreenBehaviour
        {
            public string Game;

            public override void Awake()
            {
                base.Awake();
                // Handlers are bound by child name, so these strings must match the tab objects'
                // names.
                RegisterOnChangeEvent("Tab_3PShoot", OnClickTab);
                RegisterOnChangeEvent("Tab_21", OnClickTab);
            }

            private void OnClickTab(GameObject go)
            {
                // Only a toggle that is now on sets Game, so a tab being switched off cannot
                // overwrite the choice.
                if (go.GetComponent<UIToggle>().value)
                    Game = go.name;
            }
        }

        static GameObject Tab(GameObject screen, string name)
        {
            var tab = new GameObject(name);
            tab.transform.parent = screen.transform;
            // Both tabs share group 1, which makes them exclusive: turning one on turns the other
            // off.
            tab.AddComponent<UIToggle>().group = 1;
            return tab;
        }

        [Fact]
        public void ClickedTabRunsTheScreensChangeHandlerAndTurnsTheOtherTabOff()
        {
            EngineHost.Reset();
            var go = new GameObject("SCR_NewChallenge");
            var tab3P = Tab(go, "Tab_3PShoot");
            var tab21 = Tab(go, "Tab_21");
            var screen = go.AddComponent<TabScreen>();
            // One frame lets the screen finish starting up before any click.
            EngineHost.Frame();

            tab3P.SendMessage("OnClick");
            Assert.Equal("Tab_3PShoot", screen.Game);

            tab21.SendMessage("OnClick");
            Assert.Equal("Tab_21", screen.Game);
            Assert.False(tab3P.GetComponent<UIToggle>().value);
        }

        [Fact]
        public void ReleaseAfterADragIsNotAClick()
        {
            EngineHost.Reset();
            var button = new GameObject("Btn_Team");
            var input = button.AddComponent<ControlInput>();
            int clicks = 0;
            Vector2 dragged = Vector2.zero;
            input.OnClickEvent += go => clicks++;
            input.OnDragEvent += (go, delta) => dragged += delta;

            // The sequence is press, a drag of 30 to the left, release, then click. The drag delta
            // reaches the handler, but the click after the drag is dropped.
            button.SendMessage("OnPress", true);
            button.SendMessage("OnDrag", new Vector2(-30f, 0f));
            button.SendMessage("OnPress", false);
            button.SendMessage("OnClick");
            Assert.Equal(0, clicks);
            Assert.Equal(-30f, dragged.x);

            // A press and release with no drag between them counts as one click.
            button.SendMessage("OnPress", true);
            button.SendMessage("OnPress", false);
            button.SendMessage("OnClick");
            Assert.Equal(1, clicks);
        }

        [Fact]
        public void PressHeldPastTheStickyTimeRaisesOneStickyPress()
        {
            EngineHost.Reset();
            var button = new GameObject("Btn_Shoot");
            var input = button.AddComponent<ControlInput>();
            int sticky = 0;
            input.OnStickyPressEvent += go => sticky++;

            // A half-second hold followed by release raises no sticky press. A 2.5-second hold
            // raises exactly one, even without a release.
            button.SendMessage("OnPress", true);
            EngineHost.RunFor(0.5f);
            button.SendMessage("OnPress", false);
            EngineHost.RunFor(1f);
            Assert.Equal(0, sticky);

            button.SendMessage("OnPress", true);
            EngineHost.RunFor(2.5f);
            Assert.Equal(1, sticky);
        }
    }
}
