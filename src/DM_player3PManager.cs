/*
 * Shows three player models of the given team on the star slots. changePlayers first returns every
 * model to this object and hides it. Then, for team.Players 0, 1 and 2, it finds the child named
 * by PrefabName and activates it. It parents that child under the matching 1Star, 2Star or 3Star
 * child with zero local offset and rotation, and dresses it in the team material and the player's
 * face.
 */
using UnityEngine;
using RalreVio;

public class Choose3DPlayerManager : MonoBehaviour {

	[SerializeField]
	GameObject[] _players;

	/// <summary>
	/// Expects at least three players, and a first SkinnedMeshRenderer with two or more materials
	/// on each model.
	/// </summary>
	public void changePlayers(RalreVio.Team team){

		foreach (GameObject go in _players) {
				go.transform.parent = transform;
				go.gameObject.SetActive(false);	
		}

		Transform provTransform; 
		Material[] materials;
		//first player 3 pints
		provTransform = Framework.Utils.GameObjectUtils.SearchForChildByTransform(transform, team.Players[0].PrefabName);
		provTransform.gameObject.SetActive(true);
		provTransform.localPosition = Vector3.zero;
		provTransform.parent = Framework.Utils.GameObjectUtils.SearchForChildByTransform(transform, "1Star");
		provTransform.localPosition = Vector3.zero;
		provTransform.localRotation = Quaternion.identity;
		// Renderer.materials hands back an array, so slots 0 and 1 are edited in that array and
		// the array is assigned back for the change to take effect.
		materials = provTransform.GetComponentsInChildren<SkinnedMeshRenderer>()[0].materials;
		materials[0] = team.Material;
		materials[1] = team.Players[0].Face;
		provTransform.GetComponentsInChildren<SkinnedMeshRenderer>()[0].materials = materials;

		//second player 3 pints
		provTransform = Framework.Utils.GameObjectUtils.SearchForChildByTransform(transform, team.Players[1].PrefabName);
		provTransform.gameObject.SetActive(true);
		provTransform.parent = Framework.Utils.GameObjectUtils.SearchForChildByTransform(transform, "2Star");
		provTransform.localPosition = Vector3.zero;
		materials = provTransform.GetComponentsInChildren<SkinnedMeshRenderer>()[0].materials;
		materials[0] = team.Material;
		materials[1] = team.Players[1].Face;
		provTransform.GetComponentsInChildren<SkinnedMeshRenderer>()[0].materials = materials;
		provTransform.localRotation = Quaternion.identity;

		//third player 3 pints
		provTransform = Framework.Utils.GameObjectUtils.SearchForChildByTransform(transform, team.Players[2].PrefabName);
		provTransform.gameObject.SetActive(true);
		provTransform.parent = Framework.Utils.GameObjectUtils.SearchForChildByTransform(transform, "3Star");
		provTransform.localPosition = Vector3.zero;
		materials = provTransform.GetComponentsInChildren<SkinnedMeshRenderer>()[0].materials;
		materials[0] = team.Material;
		materials[1] = team.Players[2].Face;
		provTransform.GetComponentsInChildren<SkinnedMeshRenderer>()[0].materials = materials;
		provTransform.localRotation = Quaternion.identity;
	}
}
