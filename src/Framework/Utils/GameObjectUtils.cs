/*
 * Extension helpers over a transform hierarchy. They find a descendant by name at any depth, and
 * set one layer on an object and all its descendants.
 */
using UnityEngine;

namespace Framework.Utils
{
	public static class GameObjectUtils
	{
		// Depth-first search of the children of root for the first one called name
		public static Transform SearchForChildByTransform(this Transform root, string name)
		{
			for (int i = 0; i < root.childCount; i++)
			{
				Transform child = root.GetChild(i);

				if (child.name == name)
				{
					return child;
				}

				// Each child's subtree is searched before its next sibling, and root itself is
				// never matched.
				Transform found = SearchForChildByTransform(child, name);
				if (found != null)
				{
					return found;
				}
			}
			return null;
		}

		public static GameObject SearchForChildByGameObject(this GameObject root, string name)
		{
			Transform child = SearchForChildByTransform(root.transform, name);
			return (child != null) ? child.gameObject : null;
		}

		public static void SetLayerRecursively(this GameObject go, int layer)
		{
			go.layer = layer;

			for (int i = 0; i < go.transform.childCount; i++)
			{
				SetLayerRecursively(go.transform.GetChild(i).gameObject, layer);
			}
		}
	}
}
