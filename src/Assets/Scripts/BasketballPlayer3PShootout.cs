/*
 * Drives a three-point shootout player by passing each lifecycle call (start, fixed update,
 * update, late update and end) on to its controller. In late update it first copies the animator's
 * root position and rotation onto the game's player dummy. Only then does the controller's late
 * update run. It also exposes a setter for the animator's pick-ball speed parameter.
 */
using UnityEngine;

using RalreVio;

namespace RalreVio {
	// class BasketballPlayer3PShootout
	public class BasketballPlayer3PShootout : BasketballPlayerShoot {
		// CONSTANTS ---------------------------------------------------------------------------------------------------
		private const string ANIMATOR_VAR_FLOAT_PICKBALLSPEED	= "Pick Ball Speed";

		private BasketballGame3PShootout _game;

		public BasketballPlayer3PShootout (UnityEngine.GameObject playerGameObject, BasketballPlayerController3PShootout playerController, BasketballPlayerDesc playerDesc, BasketballGame3PShootout game, BasketballTeamSide teamSide): base (playerGameObject, game.PlayerDummyBallHelperName, string.Empty, playerController, playerDesc, game, teamSide) { 
			_game = game;
		}
		
		// UPDATES -----------------------------------------------------------------------------------------------------
		public override void OnPlayerStart () {
			_playerController.OnControllerStart ();
		}

		public override void OnPlayerFixedUpdate () {
			_playerController.OnControllerFixedUpdate ();
		}

		public override void OnPlayerUpdate () {
			_playerController.OnControllerUpdate ();
		}

		public override void OnPlayerLateUpdate () {
			// The root pose is read in late update, after animation has been evaluated, so the
			// dummy holds this frame's pose before the controller's late update runs.
			_game.PlayerDummy.transform.position = _animatorPlayer.rootPosition;
			_game.PlayerDummy.transform.rotation = _animatorPlayer.rootRotation;
			
			_playerController.OnControllerLateUpdate ();
		}

		public override void OnPlayerEnd () {
			_playerController.OnControllerEnd ();
		}
		
		// FUNCTIONS ---------------------------------------------------------------------------------------------------
		public void SetAnimPickBallSpeed (float fSpeed) { 
			// Writes the named float parameter, which the animator can use to scale the pick-up
			// animation's speed.
			_animatorPlayer.SetFloat (ANIMATOR_VAR_FLOAT_PICKBALLSPEED, fSpeed);
		}
	}
}
