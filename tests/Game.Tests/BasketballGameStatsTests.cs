/*
 * Adding two BasketballGameStats sums each counter field by field, and fields left unset count as
 * zero. For example, Shots3Attempted is 1 + 6 = 7 and Shots2Made is 0 + 2 = 2.
 */
using RalreVio;
using Xunit;

namespace Game.Tests
{
    public class BasketballGameStatsTests
    {
        [Fact]
        public void SessionStatsAddEachCounterOfTheGame()
        {
            var game = new BasketballGameStats { Shots1Made = 1, Shots2Made = 2, Shots3Made = 3, Shots1Attempted = 4, Shots2Attempted = 5, Shots3Attempted = 6 };
            var session = new BasketballGameStats { Shots1Made = 10, Shots3Attempted = 1 } + game;
            Assert.Equal(11, session.Shots1Made);
            Assert.Equal(2, session.Shots2Made);
            Assert.Equal(3, session.Shots3Made);
            Assert.Equal(4, session.Shots1Attempted);
            Assert.Equal(5, session.Shots2Attempted);
            Assert.Equal(7, session.Shots3Attempted);
        }
    }
}
