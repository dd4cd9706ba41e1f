using UnityEngine;

namespace Framework.Utils
{
	public class SingletonComponent<T> : MonoBehaviour where T : MonoBehaviour
	{
		// The one component of this type in the scene, registered on Awake (or found, for a plug-in's component)
		public static T _Instance = null;

		public static T Instance
		{
			get
			{
				if (_Instance == null)
					_Instance = (T)FindObjectOfType(typeof(T));
				return _Instance;
			}
		}

		protected virtual void Awake()
		{
			_Instance = this as T;
		}
	}
}
