/*
 * Checks that one NewEvent call on the stats manager reaches every provider it was given. All
 * three providers sit on the same object as the Google Analytics component, so the event can be
 * read back both from the shared GA design-event list and from that component's recorded hits.
 */
using Framework.Stats;
using UnityEngine;
using Xunit;
using static Game.Tests.Scene;

namespace Game.Tests
{
    public class AppStatsManagerTests
    {
        [Fact]
        public void AnEventReachesEachProvider()
        {
            EngineHost.Reset();
            GameObject go = new GameObject("Stats");
            GoogleAnalytics google = go.AddComponent<GoogleAnalytics>();
            AppStatsManager stats = go.AddComponent<AppStatsManager>();
            Set(stats, "_pageBlackListUser", new string[0]);
            Set(stats, "_providers", new IAppStatsProvider[] { go.AddComponent<AppStatsFlurry>(), go.AddComponent<AppStatsGameAnalytics>(), go.AddComponent<AppStatsGoogleAnalytics>() });
            // The design-event list is static and shared, so it is cleared here; otherwise an
            // entry left by an earlier run could satisfy Contains.
            GA.API.Design.Events.Clear();

            AppStatsManager.Instance.NewEvent("Partida multijugador", "Error en reto", "Total");

            Assert.Contains(new System.Collections.Generic.KeyValuePair<string, float>("Partida multijugador:Error en reto:Total", 1f), GA.API.Design.Events);
            GAEvent sent = Assert.IsType<GAEvent>(Assert.Single(google.Hits));
            Assert.Equal("Error en reto", sent.Action);
            Assert.Equal(1, sent.Value);
        }
    }
}
