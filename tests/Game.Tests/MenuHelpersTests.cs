using System.Collections.Generic;
using System.Reflection;
using Framework.GUI;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // The menus' helpers: the paged friends grid, the team scroll, the intro and the scrolling banners
    public class MenuHelpersTests
    {
        static GameObject Child(GameObject parent, string name)
        {
            var go = new GameObject(name);
            go.transform.parent = parent.transform;
            return go;
        }

        // The inspector's part: a serialized field
        static void Set(object target, string field, object value)
        {
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
        }

        [Fact]
        public void MultiPageGridShowsAPageOfItemsAndItsButtonsTurnThePages()
        {
            EngineHost.Reset();
            var scroll = new GameObject("Scroll");
            scroll.AddComponent<UIScrollView>();
            var gridObject = Child(scroll, "Grid");
            gridObject.SetActive(false);
            gridObject.AddComponent<UIGrid>();
            var prev = Child(gridObject, "Btn_Prev").AddComponent<UISprite>();
            var next = Child(gridObject, "Btn_Next").AddComponent<UISprite>();
            prev.gameObject.AddComponent<ControlInput>();
            next.gameObject.AddComponent<ControlInput>();
            Child(gridObject, "Old item");
            var grid = gridObject.AddComponent<UIMultiPageGrid>();
            grid.GridItemPrefab = new GameObject("Friend");
            Set(grid, "_btnPrev", prev);
            Set(grid, "_btnNext", next);
            gridObject.SetActive(true);
            EngineHost.Frame();

            var shown = new Dictionary<GameObject, int>();
            grid.OnRefreshItemEvent += (item, index) => shown[item] = index;
            grid.TotalItems = 10;
            Assert.Equal(3, grid.TotalPages);
            Assert.Equal(new[] { 0, 1, 2, 3 }, grid.GridItems.ConvertAll(item => shown[item]).ToArray());
            Assert.Null(gridObject.transform.Find("Old item"));
            Assert.False(prev.gameObject.activeSelf);

            next.gameObject.SendMessage("OnClick");
            next.gameObject.SendMessage("OnClick");
            Assert.Equal(2, grid.CurrentPage);
            Assert.Equal(new[] { 8, 9 }, new[] { shown[grid.GridItems[0]], shown[grid.GridItems[1]] });
            Assert.False(grid.GridItems[2].activeSelf);
            Assert.True(prev.gameObject.activeSelf);
            Assert.False(next.gameObject.activeSelf);

            prev.gameObject.SendMessage("OnClick");
            Assert.Equal(1, grid.CurrentPage);
            grid.NavigateNext();
            grid.NavigateNext();
            Assert.Equal(0, grid.CurrentPage);
        }

        [Fact]
        public void LettingGoOfTheTeamScrollTellsTheTeamNowInTheCentre()
        {
            EngineHost.Reset();
            var scroll = new GameObject("Panel_TeamScroll");
            var scrollView = scroll.AddComponent<UIScrollView>();
            scroll.AddComponent<UIPanel>();
            var grid = Child(scroll, "Grid");
            grid.AddComponent<UIGrid>();
            var teams = new[] { Child(grid, "Halcones"), Child(grid, "Lobos"), Child(grid, "Delfines") };
            var centre = grid.AddComponent<UICenterOnChild>();
            var manager = new GameObject("TeamScroll").AddComponent<ScrollPlayerTeamManager>();
            Set(manager, "_scrollViewTeam", scrollView);
            Set(manager, "_centerOnChildTeam", centre);
            GameObject told = null;
            manager.OnDragFinishTeamEvent += team => told = team;
            EngineHost.Frame();

            scroll.SendMessage("OnPress", true);
            scroll.SendMessage("OnDrag", new Vector2(-220f, 0f));
            scroll.SendMessage("OnPress", false);
            Assert.Same(teams[1], told);
            Assert.Same(teams[1], manager.CurrentTeam);
        }

        [Fact]
        public void ATapSkipsTheIntroToTheMenusSceneWhichThenReplacesTheIntro()
        {
            EngineHost.Reset();
            bool loaded = false;
            EngineHost.RegisterScene("Game3PShootout con menus", () => loaded = true);
            var intro = new GameObject("SCR_SceneIntro");
            var splash = Child(intro, "Splash").AddComponent<LaunchSplash>();
            splash._Fade = Child(intro, "Fade").AddComponent<UISprite>();
            splash.Loading = Child(intro, "Loading");
            Set(splash, "_fadeON_Launch", 5f);
            Set(splash, "_SceneLoad_LaunchStart", 8f);
            EngineHost.Frames(3);
            Assert.False(splash.Loading.activeSelf);

            Input.SetMouse(Vector3.zero, true);
            EngineHost.Frame();
            Assert.True(splash.Loading.activeSelf);
            EngineHost.Frames(2);
            Assert.True(loaded);
            Assert.Null(GameObject.Find("SCR_SceneIntro"));
        }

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
            EngineHost.RunFor(4f);

            Assert.Equal(0.5f + Time.time * 0.25f, horizontal.renderer.material.GetTextureOffset("_MainTex").x, 4);
            Assert.Equal(1f - 128f / 1024f, vertical.renderer.material.GetTextureOffset("_MainTex").y, 4);
        }
    }
}
