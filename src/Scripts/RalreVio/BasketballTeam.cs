/*
 * Groups a team name with a player list and stats, both created empty at construction so neither
 * starts out null.
 */
using System.Collections.Generic;

namespace RalreVio
{
public class BasketballTeam
{
	public BasketballTeam(string name)
	{
		Name = name;
		Players = new List<BasketballPlayer>();
		TeamStats = new BasketballGameStats();
	}
	
	public string Name { get; set; }
	public List<BasketballPlayer> Players { get; set; }
	public BasketballGameStats TeamStats { get; set; }
}

}
