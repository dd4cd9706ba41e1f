/*
 * Holds a player's shot and game totals and copies them to and from a JSON object. serialize
 * writes each value as a string, and deserialize reads them back through AsInt or AsFloat under
 * the same keys.
 */
using System;
using Framework.Audio;
using Framework.Utils;
using SimpleJSON;
using RalreVio;

namespace RalreVio
{
	/// <summary>
	/// Fields are public and start at zero; only serialize and deserialize touch them here.
	/// </summary>
	public class PlayerStats
	{		
		public int  _shotsDone;
		public int  _shotsSuccess;
		public int  _totalScore;
		public int  _bestScore;
		public float _timePlayed;
		public int _maxSpell;
		public int 	_shotsClean;
		public int  _games;
		public int  _times21;
		
		
		public PlayerStats ()
		{
		}
		
		public void serialize(JSONClass jsonClass)
		{
			jsonClass.Add("ShotsDone", System.Convert.ToString(_shotsDone));
			jsonClass.Add("ShotsSuccess", System.Convert.ToString(_shotsSuccess));
			jsonClass.Add("TotalScore", System.Convert.ToString(_totalScore));
			jsonClass.Add("BestScore", System.Convert.ToString(_bestScore));
			// Stored under MaxConsecutiveShots, which deserialize reads back into _maxSpell.
			jsonClass.Add("MaxConsecutiveShots", System.Convert.ToString(_maxSpell));
			jsonClass.Add("TimePlayed", System.Convert.ToString(_timePlayed));
			jsonClass.Add("ShotsClean", System.Convert.ToString(_shotsClean));
			jsonClass.Add("Games", System.Convert.ToString(_games));
		}
		
		public void deserialize(JSONClass jsonClass)
		{
			_shotsDone = jsonClass["ShotsDone"].AsInt;
			_shotsSuccess = jsonClass["ShotsSuccess"].AsInt;
			_totalScore = jsonClass["TotalScore"].AsInt;
			_bestScore = jsonClass["BestScore"].AsInt;
			_maxSpell = jsonClass["MaxConsecutiveShots"].AsInt;;
			// TimePlayed is the only value read as a float.
			_timePlayed = jsonClass["TimePlayed"].AsFloat;
			_shotsClean = jsonClass["ShotsClean"].AsInt;
			_games = jsonClass["Games"].AsInt;		
		}

	}
}
