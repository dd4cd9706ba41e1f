/*
 * Dunk-contest controller for one player. On start it fetches its player as a
 * BasketballPlayerDunkContest through GetPlayer. Its fixed update, update, late update and end
 * hooks are empty, so the calls BasketballPlayerDunkContest forwards to them do nothing further.
 */
using UnityEngine;
using Framework;
using Framework.Utils;

/**************************************************************************/ /*
	CScript:BasketballPlayerControllerDunkContest
/**************************************************************************/ /**
*/
namespace RalreVio
{
	public class BasketballPlayerControllerDunkContest : BasketballPlayerController
	{							
		/***************************************************************
		 *
		 *	Variables
		 *
		 ***************************************************************/									

		private BasketballPlayerDunkContest _playerDunk;

		/***************************************************************
	 *
	 *	Functions
	 *
	 ***************************************************************/
		
		public BasketballPlayerControllerDunkContest () { }

		public override void OnControllerStart () 
		{
			// Called from the player's OnPlayerStart; by then the player constructor has already
			// set this controller's Player.
			_playerDunk = GetPlayer<BasketballPlayerDunkContest>();
		}
		
		public override void OnControllerFixedUpdate() 
		{
		}

		public override void OnControllerUpdate() 
		{
		}
		
		public override void OnControllerLateUpdate() 
		{		
		}
		
		public override void OnControllerEnd() 
		{		
		}				
	}
}
