// /////////////////////////////////////////////////////////////////
// OVERRIDE BasketballPlayerControllerLastPossession
// /////////////////////////////////////////////////////////////////

using UnityEngine;

namespace RalreVio
{
    /// <summary>
    /// Hides the shooting controller's static shot scoring so that this type has its own entry
    /// point, which for now passes the inputs to the base calculation and returns its result
    /// unchanged.
    /// </summary>
    public class BasketballPlayerControllerLastPossession : BasketballPlayerControllerShoot
    {
        public BasketballPlayerControllerLastPossession()
            : base() { }

        /// <summary>
        /// Because this hides rather than overrides, calls written as
        /// BasketballPlayerControllerShoot.GetShotResult still run the base method.
        /// </summary>
        new public static BallBehaviour.ShotResult GetShotResult(BasketballPlayer player, ShotDifficulty difficulty, Transform tfRim, Vector2 v2ShotInput)
        {
            BallBehaviour.ShotResult result = BasketballPlayerControllerShoot.GetShotResult(player, difficulty, tfRim, v2ShotInput);
            BasketballPlayerControllerLastPossession controller = player.GetController<BasketballPlayerControllerLastPossession>();

            // Whatever result the base calculation produced is returned as is.
            return result;
        }
    }
}
