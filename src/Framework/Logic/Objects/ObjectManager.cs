/*
 * Tracks instances by root and finds them again by GameObject name, so the name given at creation
 * is how callers reach an instance later.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Framework.Logic.Objects
{
	// Objects made from prefabs (loaded through Resources), kept per root: a released object waits, inactive, for the next
	// one of its prefab created under that root; releasing the root destroys all it holds
	public class ObjectManager : IObjectProxy
	{
		/// <summary>
		/// One instance with the prefab path it came from; _free marks it as waiting for reuse.
		/// </summary>
		private class PooledObject
		{
			public string _prefab;
			public GameObject _object;
			public bool _free;
		}

		private Dictionary<GameObject, List<PooledObject>> _roots = new Dictionary<GameObject, List<PooledObject>>();

		public GameObject CreateObject(string prefab, GameObject root, Quaternion rotation, Vector3 position, Vector3 scale, GameObject parent, string instanceName = "")
		{
			RegisterRoot(root);
			// Only a free instance of the same prefab under this root is reused, the first one
			// listed.
			PooledObject pooled = _roots[root].Find(p => p._free && p._prefab == prefab);
			if (pooled == null)
			{
				pooled = new PooledObject { _prefab = prefab, _object = (GameObject)Object.Instantiate(Resources.Load(prefab)) };
				_roots[root].Add(pooled);
			}
			pooled._free = false;

			Transform t = pooled._object.transform;
			// Position and rotation are set in world space after parenting; scale is local.
			t.parent = (parent != null ? parent : root).transform;
			t.position = position;
			t.rotation = rotation;
			t.localScale = scale;
			// Without a name, a reused instance keeps the name it last had, which is what
			// GetObject and ReleaseObject match.
			if (!string.IsNullOrEmpty(instanceName))
				pooled._object.name = instanceName;
			pooled._object.SetActive(true);
			return pooled._object;
		}

		public GameObject GetObject(string instance, GameObject parent)
		{
			foreach (List<PooledObject> objects in _roots.Values)
			{
				PooledObject pooled = Find(objects, instance, parent);
				if (pooled != null)
					return pooled._object;
			}
			return null;
		}

		public void ReleaseObject(string instance, GameObject root, GameObject parent = null)
		{
			if (!_roots.ContainsKey(root))
				return;

			// Unlike GetObject, looks only under the given root. A null parent matches any parent,
			// and only the first match is freed.
			PooledObject pooled = Find(_roots[root], instance, parent);
			if (pooled != null)
			{
				pooled._free = true;
				pooled._object.SetActive(false);
			}
		}

		public void RegisterRoot(GameObject root)
		{
			if (!_roots.ContainsKey(root))
				_roots.Add(root, new List<PooledObject>());
		}

		public void ReleaseRoot(GameObject root)
		{
			if (!_roots.ContainsKey(root))
				return;

			// Free instances are destroyed too, and the root is forgotten.
			foreach (PooledObject pooled in _roots[root])
				Object.Destroy(pooled._object);
			_roots.Remove(root);
		}

		private PooledObject Find(List<PooledObject> objects, string instance, GameObject parent)
		{
			return objects.Find(p => !p._free && p._object.name == instance && (parent == null || p._object.transform.parent == parent.transform));
		}
	}
}
