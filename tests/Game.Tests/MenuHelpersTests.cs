/*
 * Drives the menus' small helper components frame by frame through the engine host and checks what
 * each one visibly does. Every test resets the host, builds the smallest object tree the helper
 * reads, then advances frames or time before asserting on the result. The results checked are the
 * team centred after a drag, the next scene loaded with the old root gone, and a scrolled texture
 * offset.
 */
using UnityEngine;
using Xunit;
using static Game.Tests.Scene;

namespace Game.Tests
{
    // The menus' helpers: the team scroll, the intro, the splash and the scrolling banners
    public class MenuHelpersTests
    {
        /// <summary>
        /// A drag-and-release over the team scroll must raise OnDragFinishTeamEvent with the child
        /// the centring settled on, and CurrentTeam must report the same object.
        /// </summary>
        [Fact]
        public void LettingGoOfTheTeamScrollTellsTheTeamNowInTheCentre()
        {
            // Reset empties the objects and registered scenes left by earlier tests, so Find and
            // the scene registry start clean.
            EngineHost.Reset();
            var scroll = new GameObject("Panel_TeamScroll");
            var scrollView = scroll.AddComponent<UIScrollView>();
            scroll.AddComponent<UIPanel>();
            var grid = Child(scroll, "Grid");
            grid.AddComponent<UIGrid>();
            // The three teams are children of the grid, so the centring component chooses among
            // them; after the drag the expected pick is teams[1].
            var teams = new[] { Child(grid, "Halcones"), Child(grid, "Lobos"), Child(grid, "Delfines") };
            var centre = grid.AddComponent<UICenterOnChild>();
            // The manager is created and given the scroll view and the centring component before
            // the first frame, so its startup already finds both.
            var manager = new GameObject("TeamScroll").AddComponent<ScrollPlayerTeamManager>();
            Set(manager, "_scrollViewTeam", scrollView);
            Set(manager, "_centerOnChildTeam", centre);
            GameObject told = null;
            manager.OnDragFinishTeamEvent += team => told = team;
            // This frame runs the components' startup before any input arrives.
            EngineHost.Frame();

            // Press, a drag of 220 to the left, then release: the release ends the drag, and the
            // event must then name the middle team rather than the first one that was centred
            // before.
            scroll.SendMessage("OnPress", true);
            scroll.SendMessage("OnDrag", new Vector2(-220f, 0f));
            scroll.SendMessage("OnPress", false);
            Assert.Same(teams[1], told);
            Assert.Same(teams[1], manager.CurrentTeam);
        }

        /// <summary>
        /// Without a tap the intro must keep Loading hidden; a tap shows Loading and leads to the
        /// menus scene, after which the intro root no longer exists.
        /// </summary>
        [Fact]
        public void ATapSkipsTheIntroToTheMenusSceneWhichThenReplacesTheIntro()
        {
            EngineHost.Reset();
            bool loaded = false;
            // The callback only records that the scene registered under this exact name was
            // loaded.
            EngineHost.RegisterScene("Game3PShootout con menus", () => loaded = true);
            var intro = new GameObject("SCR_SceneIntro");
            var splash = Child(intro, "Splash").AddComponent<LaunchSplash>();
            splash._Fade = Child(intro, "Fade").AddComponent<UISprite>();
            splash.Loading = Child(intro, "Loading");
            // These two timings are set so that three frames pass with Loading still hidden, which
            // makes the tap the only cause of the load that follows.
            Set(splash, "_fadeON_Launch", 5f);
            Set(splash, "_SceneLoad_LaunchStart", 8f);
            EngineHost.Frames(3);
            Assert.False(splash.Loading.activeSelf);

            // Holding the mouse button down at the origin is the tap.
            Input.SetMouse(Vector3.zero, true);
            EngineHost.Frame();
            Assert.True(splash.Loading.activeSelf);
            // Two more frames are needed before the load has happened and the intro root has been
            // destroyed.
            EngineHost.Frames(2);
            Assert.True(loaded);
            Assert.Null(GameObject.Find("SCR_SceneIntro"));
        }

        /// <summary>
        /// The splash must still exist after its first frame, then load the menus scene and remove
        /// both its own root and Camera_2D.
        /// </summary>
        [Fact]
        public void SplashLoadsTheMenusSceneAndThenRemovesItself()
        {
            EngineHost.Reset();
            bool loaded = false;
            EngineHost.RegisterScene("Game3PShootout con menus", () => loaded = true);
            // Camera_2D exists only so the test can check that the splash removes it as well.
            new GameObject("Camera_2D");
            new GameObject("SCR_Splash").AddComponent<SplashAnimation>();
            EngineHost.Frame();
            Assert.NotNull(GameObject.Find("SCR_Splash"));

            EngineHost.Frames(2);
            Assert.True(loaded);
            Assert.Null(GameObject.Find("SCR_Splash"));
            Assert.Null(GameObject.Find("Camera_2D"));
        }

        /// <summary>
        /// After four seconds the horizontal banner's U offset and the vertical banner's V offset
        /// must follow their speed and timing settings.
        /// </summary>
        [Fact]
        public void BannersScrollTheirTextureWithTime()
        {
            EngineHost.Reset();
            var horizontal = new GameObject("BannerH");
            horizontal.AddComponent<MeshRenderer>();
            var bannerH = horizontal.AddComponent<BannerHorizontal>();
            bannerH.USpeed = 0.25f;
            bannerH.UOffset = 0.5f;
            var vertical = new GameObject("BannerV");
            vertical.AddComponent<MeshRenderer>();
            var bannerV = vertical.AddComponent<BannerVertical>();
            bannerV.IdleDuration = 2f;
            bannerV.TransitionDuration = 1f;
            // RunFor advances game time by four seconds, so Time.time is read after that run.
            EngineHost.RunFor(4f);

            // Expected x is UOffset plus time times USpeed; at a time of 4 that is 0.5 + 4 × 0.25
            // = 1.5.
            Assert.Equal(0.5f + Time.time * 0.25f, horizontal.renderer.material.GetTextureOffset("_MainTex").x, 4);
            // Expected y is 1 - 128/1024 = 0.875 after four seconds with a two-second idle and a
            // one-second transition.
            Assert.Equal(1f - 128f / 1024f, vertical.renderer.material.GetTextureOffset("_MainTex").y, 4);
        }
    }
}
