/*
 * Counts of made and attempted shots in three categories, kept as a value type so a default
 * instance is all zeros and copies are independent; the + operator adds them field by field, so
 * one game's stats can be added into a session total.
 */
namespace RalreVio
{
    /// <summary>
    /// Structure holding the game stats for the player in the current game or for the whole session
    /// </summary>
    public struct BasketballGameStats
    {
        public int Shots1Made { get; set; }
        public int Shots2Made { get; set; }
        public int Shots3Made { get; set; }
        public int Shots1Attempted { get; set; }
        public int Shots2Attempted { get; set; }
        public int Shots3Attempted { get; set; }
        

        /// <summary>
        /// Returns a new value and leaves both operands unchanged; for example, 2 made of 5
        /// attempted plus 1 made of 3 gives 3 made of 8.
        /// </summary>
        public static BasketballGameStats operator +(BasketballGameStats stats1, BasketballGameStats stats2)
        {
            return new BasketballGameStats()
            {
                Shots1Made = stats1.Shots1Made + stats2.Shots1Made,
                Shots2Made = stats1.Shots2Made + stats2.Shots2Made,
                Shots3Made = stats1.Shots3Made + stats2.Shots3Made,
                Shots1Attempted = stats1.Shots1Attempted + stats2.Shots1Attempted,
                Shots2Attempted = stats1.Shots2Attempted + stats2.Shots2Attempted,
                Shots3Attempted = stats1.Shots3Attempted + stats2.Shots3Attempted
            };
        }
    }
}
