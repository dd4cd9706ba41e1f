using UnityEngine;
using Framework.Utils;
using Framework.GUI.ScreenActions;

namespace RalreVio
{
    // The 3-point shootout seen through the head-tracked camera: the player chosen on the Landerex team screen
    public class BasketballGame3PShootoutLanderex : BasketballGame3PShootout
    {
        public BasketballPlayer3PShootoutLanderex GetPlayer3PShootout()
        {
            return _player as BasketballPlayer3PShootoutLanderex;
        }

        // The player's pose on the results, by the same thresholds as the results' feedback
        public BasketballPlayerShoot.AnimationState GetAnimationStateByScore()
        {
            Screen_ResultsBehaviour resultScreen = SingletonComponent<GameScreenManager>.Instance.GetScreen((int)GameScreenManager.ScreenID.IndResult).GetComponent<Screen_ResultsBehaviour>();
            ResultStats stats = GetFinalResultStats(1, true, false);

            if (stats._nMaxConsecutive == resultScreen.ShotsPerfect)
                return BasketballPlayerShoot.AnimationState.VictoryHi;
            else if (stats._nFinalScore <= resultScreen.PointsForMessage1)
                return BasketballPlayerShoot.AnimationState.Fail;
            else if (stats._nFinalScore <= resultScreen.PointsForMessage2)
                return BasketballPlayerShoot.AnimationState.VictoryLow;
            return BasketballPlayerShoot.AnimationState.VictoryMid;
        }

        // A round starts when its HUD shows: after the team screen, or on a retry from the results
        protected override bool IsReadyToStart()
        {
            return SingletonComponent<GameScreenManager>.Instance.GetScreen((int)GameScreenManager.ScreenID.ScreenLanderex_3PGame_HUD).activeSelf;
        }

        protected override BasketballPlayerDesc GetPlayerDesc()
        {
            LanderexScreen_3PGameBehaviour screenGame = GetComponent<LanderexScreen_3PGameBehaviour>();
            return screenGame.PlayerTeam.Players[screenGame.PlayerIndex];
        }

        protected override Team GetPlayerTeam()
        {
            return GetComponent<LanderexScreen_3PGameBehaviour>().PlayerTeam;
        }

        protected override BasketballPlayerShoot CreatePlayer(GameObject player, BasketballPlayerController3PShootout playerController, BasketballPlayerDesc playerDesc)
        {
            BasketballPlayer3PShootoutLanderex playerLanderex = new BasketballPlayer3PShootoutLanderex(player, playerController, playerDesc, this, BasketballTeamSide.Own);
            playerLanderex.SetAnimPickBallSpeed(PickBallAnimSpeed);
            return playerLanderex;
        }

        // The court stays behind the results, where the player is shown, and the next round waits for the HUD
        protected override void GotoResults(bool bCancelled)
        {
            SingletonComponent<GameScreenManager>.Instance.GotoScreen((int)GameScreenManager.ScreenID.ScreenLanderex_3PResult, 0, GotoScreenInfo.GotoScreenMode.PUSH_Remove_Current);
            _bStartPending = true;
        }
    }
}
