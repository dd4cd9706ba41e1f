/*
 * Feeds a GetGameEvents server answer to the event manager's singleton and checks that each part
 * of the JSON lands on the one event it creates.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;
using Xunit;

namespace Game.Tests
{
    public class GameEventsTests
    {
        [Fact]
        public void GameEventsAnswerIsReadIntoTheEventList()
        {
            const string answer = "{\"Command\":\"GetGameEvents\",\"Result\":\"0\",\"GameEvents\":[{" +
                "\"GameEvent\":{\"Title\":\"Dunk Cup\",\"Game\":\"cup7\",\"TargetGame\":\"mates\",\"StartDate\":\"01/06/2026 10:00\",\"EndDate\":\"30/06/2026 22:00\"," +
                "\"TimeZone\":\"CET\",\"TeamFilter\":\"Halcones;Toros\",\"Ranking\":{\"Halcones\":\"40\"},\"TeamRanking\":{\"Halcones\":\"2\",\"Toros\":\"1\"}}," +
                "\"Ranking\":{\"Ranking\":[{\"UserName\":{\"ProfileName\":\"Ana\",\"Team\":\"Halcones\"},\"Game\":\"cup7\",\"Score\":\"30\"}],\"UserRanking\":{\"Score\":\"12\"}}," +
                "\"Team\":\"Toros\",\"Player\":\"2\"}]}";
            GameEventMgr.Instance.OnGetGameEvents(0, JSON.Parse(answer));

            GameEventMgr.GameEvent ge = Assert.Single(GameEventMgr.Instance.GameEvents);
            Assert.Same(ge, GameEventMgr.Instance.FindEvent("cup7"));
            Assert.Equal("A", ge.Type);
            Assert.Equal("Dunk Cup", ge.Title);
            Assert.Equal("mates", ge.TargetGame);
            // The day comes first in the date text, so 30/06 is 30 June; the expected value treats
            // 22:00 as UTC and shifts it to local time, as ToLocalTime does for an unspecified
            // kind.
            Assert.Equal(new DateTime(2026, 6, 30, 22, 0, 0).ToLocalTime(), ge.EndDate);
            // The semicolon-separated filter splits into its two names, in order.
            Assert.Equal(new List<string> { "Halcones", "Toros" }, ge.TeamFilter);
            Assert.Equal(2, ge.TeamRanking["Halcones"]);
            Assert.Equal(1, ge.TeamRanking["Toros"]);
            Assert.Equal("Ana", ge.JRanking[0]["UserName"]["ProfileName"].Value);
            Assert.Equal(12, ge.JUserRanking["Score"].AsInt);
            // This per-team figure comes from the Ranking object inside GameEvent, not from the
            // outer Ranking's UserRanking checked above.
            Assert.Equal(40, ge.JUserRankingByTeam["Halcones"].AsInt);
            Assert.Equal("Toros", ge.SelectedTeam);
            Assert.Equal(2, ge.SelectedPlayer);
        }
    }
}
