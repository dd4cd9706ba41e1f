/*
 * Shooting-mode game with no team sides, adding access to the target rim and a per-player
 * shot-mode check.
 */
using UnityEngine;

namespace RalreVio
{
    public abstract class BasketballGameShoot : BasketballGame
    {
        public abstract RimBehaviour GetRim();
        public abstract bool IsPlayerCurrentlyInShotMode(BasketballPlayerShoot player);
        
        protected BasketballGameShoot()
            : base(new BasketballTeamSide[]{})
        {

        }
    }
}
