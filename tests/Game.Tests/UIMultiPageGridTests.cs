/*
 * Builds a UIMultiPageGrid with a UIGrid of 100-wide cells and a next button set into its private
 * _btnNext field, then pages through six items and checks which indices are refreshed and which
 * cells show.
 */
using System.Collections.Generic;
using System.Reflection;
using Framework.GUI;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class UIMultiPageGridTests
    {
        [Fact]
        public void NextButtonShowsTheNextPageOfItemsInTheGridCells()
        {
            EngineHost.Reset();
            var go = new GameObject("Grid");
            go.SetActive(false);
            go.AddComponent<UIGrid>().cellWidth = 100f;
            var pages = go.AddComponent<UIMultiPageGrid>();
            pages.GridItemPrefab = new GameObject("FriendItem");
            var next = new GameObject("Btn_Next");
            next.transform.parent = go.transform;
            typeof(UIMultiPageGrid).GetField("_btnNext", BindingFlags.Instance | BindingFlags.NonPublic)
                .SetValue(pages, next.AddComponent<UISprite>());
            next.AddComponent<ControlInput>();
            go.SetActive(true);

            var shown = new List<int>();
            pages.OnRefreshItemEvent += (item, index) => shown.Add(index);
            // With six items and four cells, the first page refreshes indices 0 to 3. The next
            // page puts 4 and 5 in cells 0 and 1, hides cells 2 and 3, and hides the next button
            // on the last page. Cell 1 sits at x 100, one cellWidth along.
            pages.TotalItems = 6;
            Assert.Equal(new[] { 0, 1, 2, 3 }, shown);

            shown.Clear();
            next.SendMessage("OnClick");
            Assert.Equal(1, pages.CurrentPage);
            Assert.Equal(new[] { 4, 5 }, shown);
            Assert.True(pages.GridItems[1].activeSelf);
            Assert.False(pages.GridItems[2].activeSelf);
            Assert.Equal(100f, pages.GridItems[1].transform.localPosition.x);
            Assert.False(next.activeSelf);
        }
    }
}
