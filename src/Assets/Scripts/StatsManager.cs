/*
 * Holds separate player statistics for training and multiplayer, both created at construction so
 * neither starts null.
 */
using UnityEngine;
using Framework.Utils;

namespace RalreVio
{
	public class GameStats
	{
		public PlayerStats TrainingStats;
		public PlayerStats MultiplayerStats;
		
		public GameStats()
		{
			TrainingStats = new PlayerStats();
			MultiplayerStats = new PlayerStats();
		}
	}
}
