/*
 * Drives one shooting player in a three-point shootout mode. Each per-frame hook forwards to the
 * injected player controller. Late update first copies the animator's root position and rotation
 * onto the game's player dummy, then runs the controller's late update. The dummy's ball helper
 * name comes from the game and is passed to the base constructor.
 */
using UnityEngine;
using RalreVio;

namespace RalreVio
{
    public class BasketballPlayer3PShootoutLanderex : BasketballPlayerShoot
    {
        /// <summary>
        /// Must match the name of a float parameter in the player's animator controller, because
        /// SetFloat looks the parameter up by this string.
        /// </summary>
        private const string ANIMATOR_VAR_FLOAT_PICKBALLSPEED = "Pick Ball Speed";

        // data members injected
        private BasketballGame3PShootoutLanderex _game;

        // constructor
        public BasketballPlayer3PShootoutLanderex(GameObject playerGameObject, BasketballPlayerController3PShootout playerController, BasketballPlayerDesc playerDesc,
                                   BasketballGame3PShootoutLanderex game, BasketballTeamSide teamSide)
            : base(playerGameObject, game.PlayerDummyBallHelperName, "", playerController, playerDesc, game, teamSide)
        {
            // Kept as the concrete game type so that late update can reach PlayerDummy.
            _game = game;
        }

        #region player update methods
        public override void OnPlayerStart()
        {
            _playerController.OnControllerStart();
        }

        public override void OnPlayerFixedUpdate()
        {
            _playerController.OnControllerFixedUpdate();
        }

        public override void OnPlayerUpdate()
        {
            _playerController.OnControllerUpdate();
        }

        public override void OnPlayerLateUpdate()
        {
            // The dummy is put on this frame's animated root pose before the controller's late
            // update, so anything that update reads from the dummy is already current.
            _game.PlayerDummy.transform.position = _animatorPlayer.rootPosition;
            _game.PlayerDummy.transform.rotation = _animatorPlayer.rootRotation;

            _playerController.OnControllerLateUpdate();
        }

        public override void OnPlayerEnd()
        {
            _playerController.OnControllerEnd();
        }
        #endregion player update methods
        
        /// <summary>
        /// Passes the speed straight to the animator parameter; the value is not clamped or scaled.
        /// </summary>
        public void SetAnimPickBallSpeed(float fSpeed)
        {
            _animatorPlayer.SetFloat(ANIMATOR_VAR_FLOAT_PICKBALLSPEED, fSpeed);
        }

    }
}
