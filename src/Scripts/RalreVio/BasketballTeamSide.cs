/*
 * Side of a player: Own, as the shootout creates its player, or Other.
 */
namespace RalreVio
{
public enum BasketballTeamSide
{
	Own,
	Other,
}

}
