/*
 * Holds one challenge between two players as plain properties, including each side's serialized
 * result, and decides whether the local player won. imWinner switches on Game and hands off to one
 * comparer per game type. Each comparer asks the network singleton whether the local player is
 * Challenger or Challenged, then deserializes the results into that game's ResultStats. The
 * last-possession comparer replays only ChallengerResult through the tactics screen and compares
 * both sides from its final step. An unrecognized Game logs an error and counts as a loss.
 */
using SimpleJSON;
using Framework.Utils;

namespace RalreVio
{
	public class Challenge {
		public Challenge () {
			ID = -1; //temporaly ID
		}
		
		//challenger
		public string Challenger { get; set; }
		public BasketballPlayerDesc ChallengedPlayer { get; set; }
		
		//challenged
		public string Challenged { get; set; }
		public BasketballPlayerDesc ChallengerPlayer { get; set; }

		public string ChallengerName { get; set; }
		public string ChallengedName { get; set; }
		
		public string ChallengerFacebookId { get; set; }
		public string ChallengedFacebookId { get; set; }
		
		public string Game { get; set; }
		public string GameEvent { get; set; }
		
		/// <summary>
		/// These hold raw JSON; each comparer deserializes them into that game's ResultStats.
		/// </summary>
		public JSONClass ChallengerResult { get; set; }
		public JSONClass ChallengedResult { get; set; }

		public string ChallengedTeam { get; set; }
		public string ChallengerTeam { get; set; }
		public int ID { get; set; }
		public int Result { get; set; }
		// Result is how many of the two results the server still waits for: Pending while neither side has played
		public static class ChallengeState
		{
			public const int Pending = 2;
		}
		public bool Viewed { get; set; }

		public bool imWinner()
		{
			// Game must match one of these strings exactly, including case.
			switch(Game)
			{
			case "triples":
				return get3PWinner();
			case "21":
				return get21Winner();
			case "ultimaPosesion":
				return getLPWinner();
			case "mates":
				return getDunkWinner();
			default:
				UnityEngine.Debug.LogError("Missing case statement for: "+Game);
				break;
			}
			return false;
		}
		bool get3PWinner()
		{
			// Here In is always the Challenger's result and Out the Challenged's, whoever is
			// local.
			BasketballGame3PShootout.ResultStats cResultIn 	= new BasketballGame3PShootout.ResultStats();
			BasketballGame3PShootout.ResultStats cResultOut	= new BasketballGame3PShootout.ResultStats();
			cResultIn.deserialize(ChallengerResult);
			cResultOut.deserialize(ChallengedResult);
			// The local side must have more final points, or equal points with less time played.
			// For example, 30 points in 50 s beats 30 points in 55 s. If the local player is
			// neither side, the result is false.
			return 	SingletonComponent<Framework.PlatformNetwork.ApplicationNetwork>.Instance.itsMe(Challenged) && (cResultOut._nFinalPoints > cResultIn._nFinalPoints || (cResultOut._nFinalPoints == cResultIn._nFinalPoints && cResultOut._fTimePlayed<cResultIn._fTimePlayed)) ||
							SingletonComponent<Framework.PlatformNetwork.ApplicationNetwork>.Instance.itsMe(Challenger) && (cResultIn._nFinalPoints > cResultOut._nFinalPoints || (cResultIn._nFinalPoints == cResultOut._nFinalPoints && cResultIn._fTimePlayed<cResultOut._fTimePlayed));
		}
		bool get21Winner()
		{
			BasketballGame21.ResultStats cResultIn 	= new BasketballGame21.ResultStats();
			BasketballGame21.ResultStats cResultOut	= new BasketballGame21.ResultStats();
			// From here on, In is the local player's result and Out the opponent's.
			if( SingletonComponent<Framework.PlatformNetwork.ApplicationNetwork>.Instance.itsMe(Challenger) )
			{
				cResultIn.deserialize(ChallengerResult);
				cResultOut.deserialize(ChallengedResult);
			} else
			{
				cResultIn.deserialize(ChallengedResult);
				cResultOut.deserialize(ChallengerResult);
			}
			
			// Because && binds tighter than ||, this is a win outright when my stats[0] points
			// exceed my stats[1] points while the opponent's stats[0] trails its stats[1]. Unless
			// the exact reverse holds, it falls back to comparing stats[0] max consecutive, then
			// final score. For example, my 21-15 against the opponent's 10-21 wins at once, while
			// equal points on both sides go to the tiebreak.
			return 
				cResultIn._stats[0]._nPoints>cResultIn._stats[1]._nPoints && cResultOut._stats[0]._nPoints<cResultOut._stats[1]._nPoints || 
				!(cResultIn._stats[0]._nPoints<cResultIn._stats[1]._nPoints && cResultOut._stats[0]._nPoints>cResultOut._stats[1]._nPoints) &&
				(cResultIn._stats[0]._nMaxConsecutive>cResultOut._stats[0]._nMaxConsecutive || cResultIn._stats[0]._nMaxConsecutive==cResultOut._stats[0]._nMaxConsecutive && cResultIn._stats[0]._nFinalScore > cResultOut._stats[0]._nFinalScore);
		}
		bool getLPWinner()
		{
			Screen_LastPossessionTacticsBehaviour cScreenTactics = SingletonComponent<GameScreenManager>.Instance.GetScreen( (int)GameScreenManager.ScreenID.TacticsLastPossession ).GetComponent<Screen_LastPossessionTacticsBehaviour>();
			// Only ChallengerResult is replayed. The final step's stats hold both sides, with
			// index 0 for the Challenger and 1 for the Challenged.
			cScreenTactics.ProcessStoredActions( ChallengerResult );
			Screen_LastPossessionTacticsBehaviour.StepActions cStep	=  cScreenTactics.GetStepActions( cScreenTactics.GetNumStepActions()-1 );
			bool amMain				= SingletonComponent<Framework.PlatformNetwork.ApplicationNetwork>.Instance.itsMe(Challenger);
			BasketballGameLastPossession.ResultStats.PlayerStats cResultIn;
			BasketballGameLastPossession.ResultStats.PlayerStats cResultOut;
			
			cResultIn  = amMain ? cStep._resultStats._stats[0] : cStep._resultStats._stats[1];
			cResultOut = amMain ? cStep._resultStats._stats[1] : cStep._resultStats._stats[0];
			
			// A tie on both points and final score counts as a loss here, unlike the dunk
			// comparer.
			bool won = cResultIn._nPoints > cResultOut._nPoints || ( cResultIn._nPoints == cResultOut._nPoints && cResultIn._nFinalScore > cResultOut._nFinalScore );
			
			return won;
		}
		bool getDunkWinner()
		{
			BasketballGameDunkContest.ResultStats cResultIn		= new BasketballGameDunkContest.ResultStats();
			BasketballGameDunkContest.ResultStats cResultOut	= new BasketballGameDunkContest.ResultStats();
			if( SingletonComponent<Framework.PlatformNetwork.ApplicationNetwork>.Instance.itsMe(Challenger) ) {
				cResultIn.deserialize(ChallengerResult);
				cResultOut.deserialize(ChallengedResult);
			} else {
				cResultIn.deserialize(ChallengedResult);
				cResultOut.deserialize(ChallengerResult);
			}
			return cResultIn._stats[0]._nFinalScore >= cResultOut._stats[0]._nFinalScore; // >= due to possibility where BOTH users don't reach to level (so we don't have points for making statistics / double returns).
		}
	}
}
