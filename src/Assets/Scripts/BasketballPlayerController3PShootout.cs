/*
 * Adjusts shot results for the three-point shootout according to the cart number last given to
 * SetCurrentCart.
 */
using UnityEngine;

using RalreVio;

namespace RalreVio {
	// class BasketballPlayerController3PShootout
	public class BasketballPlayerController3PShootout : BasketballPlayerControllerShoot {
        private int _nCart;
		
		public BasketballPlayerController3PShootout () : base () {
        }

        public void SetCurrentCart(int nCart)
        {
            _nCart = nCart;
        }
        
		/// <summary>
		/// Because of `new`, this hides the base static method instead of overriding it, so only
		/// calls made through this class get the cart rule.
		/// </summary>
		public new static BallBehaviour.ShotResult GetShotResult (BasketballPlayer player, ShotDifficulty difficulty, Transform tfRim, Vector2 v2ShotInput) {
            BallBehaviour.ShotResult shotResult = BasketballPlayerControllerShoot.GetShotResult(player, difficulty, tfRim, v2ShotInput);
            // On carts 1 and 5, a shot off the board, made or missed, becomes an air ball.
            if(player.GetController<BasketballPlayerController3PShootout>()._nCart == 1 || player.GetController<BasketballPlayerController3PShootout>()._nCart == 5)
            {
                if (shotResult._shotType == BallBehaviour.ShotType.Miss_Board || shotResult._shotType == BallBehaviour.ShotType.Miss_BoardRim ||
                shotResult._shotType == BallBehaviour.ShotType.Success_Board || shotResult._shotType == BallBehaviour.ShotType.Success_BoardRim)
                {
                    shotResult._shotType = BallBehaviour.ShotType.Miss_Air;
                }
            }
            
            return shotResult;
		}
	}
}
