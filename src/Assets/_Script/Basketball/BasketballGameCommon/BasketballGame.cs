/*
 * Abstract base for basketball game modes, which subclasses implement through the abstract
 * lifecycle, shot, pause and exit members. It keeps one static reference to the running game, set
 * by subclasses through NotifyCurrentGame and read anywhere through GetCurrentGame. It holds one
 * BasketballTeam per side in a dictionary keyed by the side object, filled by the constructor and
 * by AddPlayerToTeam, and emptied by RemovePlayers.
 */
using UnityEngine;
using System.Collections.Generic;
namespace RalreVio
{
    public abstract class BasketballGame : MonoBehaviour
    {
        public enum GameMode
        {
            Tutorial,
            Game,
        }

        public enum ShotResult
        {
            Empty,
            SuccessNormal,
            SuccessSpecial,
            SuccessNormalClean,
            SuccessSpecialClean,
            Fail,
        }

        /// <summary>
        /// Shared by every game instance; it stays null until a subclass calls NotifyCurrentGame.
        /// </summary>
        private static BasketballGame _gameCurrent = null;

        protected bool _bGameCancelled = false;
        public bool GameCancelled { get { return _bGameCancelled; } }

        Dictionary<BasketballTeamSide, BasketballTeam> _teams;

        // Events
        public abstract void GameStart(GameMode eGameMode);
        public abstract void GameReset();
        public abstract void GameEnd();

        public abstract GameMode GetGameMode();
        public abstract int GetSessionGamesPlayed();
        public abstract void OnShotBegin(BasketballPlayer player, RimBehaviour rim, BallBehaviour ball, BallBehaviour.ShotResult shotResult);
        public abstract void OnShotResult(BasketballPlayer player, RimBehaviour rim, BallBehaviour ball, BallBehaviour.ShotResult shotResult);
		public abstract ShotDifficulty GetShotDifficulty(BasketballPlayer player);
		
        public abstract void OnShotBlocked();
        public abstract void OnPassIntercepted();
        public abstract void OnPassReceived();

        // General game Control
        public abstract bool IsGameRunning();
        public abstract bool IsGamePaused();
        public abstract void TogglePauseGame();
        public abstract void ExitGame(bool bCancelled);

        //-------------------

        public BasketballGame(params BasketballTeamSide[] sides)
        {
            _teams = new Dictionary<BasketballTeamSide, BasketballTeam>();

            for (int i = 0; i < sides.Length; i++)
            {
                // The team is named after the runtime type name of the side object; passing the
                // same side twice makes Dictionary.Add throw.
                _teams.Add(sides[i], new BasketballTeam(sides[i].GetType().Name));
            }
        }
        public BasketballTeam GetBasketballTeam(BasketballTeamSide teamSide)
        {
            // Throws KeyNotFoundException for a side not given to the constructor, and for every
            // side after RemovePlayers has run.
            return _teams[teamSide];
        }

        public static BasketballGame GetCurrentGame() { return _gameCurrent; }

        protected void AddPlayerToTeam(BasketballTeamSide teamSide, BasketballPlayer player)
        {
            _teams[teamSide].Players.Add(player);
        }

        protected void RemovePlayers()
        {
            foreach (BasketballTeamSide side in _teams.Keys)
            {
                _teams[side].Players.Clear();
            }

            // The dictionary is cleared only after the loop, because changing it while enumerating
            // its keys would throw; after this, team lookups and AddPlayerToTeam fail until teams
            // are added again.
            _teams.Clear();
        }
		
        // Basic Shot Handling
        protected void DefaultHandleShot(BasketballPlayer player, RimBehaviour rim, BallBehaviour ball, BallBehaviour.ShotResult shotResult)
        {
        }
        protected static void NotifyCurrentGame(BasketballGame gameCurrent)
        {
            _gameCurrent = gameCurrent;
        }
    }
}
