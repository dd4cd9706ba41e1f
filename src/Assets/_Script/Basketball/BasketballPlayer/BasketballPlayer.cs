/*
 * Abstract base for one player on one team side, holding its descriptor, owning game, side,
 * per-game stats and controller, with subclasses supplying the lifecycle callbacks.
 * InstantiatePlayer spawns the model from a Resources prefab and skins it with the team material
 * and the descriptor's face.
 */
using UnityEngine;

namespace RalreVio
{
    /// <summary>
    /// Represents a PLAYER playing as the BasketballTeamSide
    /// </summary>
    public abstract class BasketballPlayer
    {
        protected BasketballPlayerDesc _playerDesc;
        protected BasketballGame _game;
        protected BasketballTeamSide _teamSide;
        protected BasketballGameStats _gameStats;
        protected BasketballPlayerController _playerController;

// Events
        public abstract GameObject GetPlayerGameObject();
        
        public abstract void OnPlayerStart();
        public abstract void OnPlayerFixedUpdate();
        public abstract void OnPlayerUpdate();
        public abstract void OnPlayerLateUpdate();
        public abstract void OnPlayerEnd();

// Functions

        public BasketballPlayer(BasketballPlayerDesc playerDesc, BasketballGame game, BasketballTeamSide teamSide, BasketballPlayerController playerController)
        {
            _playerDesc = playerDesc;
            _game = game;
            _teamSide = teamSide;
            _gameStats = new BasketballGameStats();
            _playerController = playerController;
        }
        public static GameObject InstantiatePlayer(BasketballPlayerDesc playerDesc, Team team, Vector3 v3Position, Quaternion qRotation)
        {
            // Resources.Load returns null when no prefab exists at "Prefabs/" plus the name, and
            // instantiating null throws.
            GameObject player = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/" + playerDesc.PrefabName), v3Position, qRotation) as GameObject;

            // Uses the first SkinnedMeshRenderer in the hierarchy, which needs at least two
            // material slots: slot 0 gets the team material and slot 1 the face.
            Material[] materials = player.GetComponentsInChildren<SkinnedMeshRenderer>()[0].materials;

            materials[0] = team.Material;
            materials[1] = playerDesc.Face;
            // Renderer.materials returns a copy of the array, so the edited array has to be
            // assigned back for the swap to show.
            player.GetComponentsInChildren<SkinnedMeshRenderer>()[0].materials = materials;
            return player;
        }

        /// <summary>
        /// Returns null when the game is not of type T, since it uses an as-cast.
        /// </summary>
        public T GetGame<T>() where T : class {  return _game as T; }

        // Get the controller
        public T GetController<T>() where T : class { return _playerController as T; }

        public BasketballPlayerDesc GetPlayerDesc()
        {
            return _playerDesc;
        }
    }
}
