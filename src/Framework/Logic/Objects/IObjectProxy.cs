using UnityEngine;

namespace Framework.Logic.Objects
{
	// Creates, finds and releases the objects kept under a root
	public interface IObjectProxy
	{
		GameObject CreateObject(string prefab, GameObject root, Quaternion rotation, Vector3 position, Vector3 scale, GameObject parent, string instanceName = "");
		GameObject GetObject(string instance, GameObject parent);
		void ReleaseObject(string instance, GameObject root, GameObject parent = null);
		void RegisterRoot(GameObject root);
		void ReleaseRoot(GameObject root);
	}
}
