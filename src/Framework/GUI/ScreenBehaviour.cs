using UnityEngine;
using Framework.GUI.ScreenActions;
using Framework.Utils;

namespace Framework.GUI
{
	public class ScreenBehaviour : MonoBehaviour
	{
		private int _screenID = -1;
		private int _channelID = -1;
		private GotoScreenInfo.ModalMode _modal = GotoScreenInfo.ModalMode.None;
		private bool _enable = false;

		#region Public Vars

		// Set by the ScreenManager when the screen is pushed on a channel
		public int ScreenID
		{
			get { return _screenID; }
			internal set { _screenID = value; }
		}

		public int ChannelID
		{
			get { return _channelID; }
			internal set { _channelID = value; }
		}

		// Modal mode the screen was pushed with
		public GotoScreenInfo.ModalMode Modal
		{
			get { return _modal; }
			internal set { _modal = value; }
		}

		// True while the screen is the top of its channel
		public bool Enable
		{
			get { return _enable; }
			internal set { _enable = value; }
		}

		public bool IsActive
		{
			get { return gameObject.activeSelf; }
		}

		#endregion Public Vars

		#region MonoBehaviour functions

		public virtual void Awake()
		{
		}

		public virtual void Start()
		{
		}

		public virtual void Update()
		{
		}

		public virtual void OnEnable()
		{
		}

		public virtual void OnDisable()
		{
		}

		#endregion

		// Called by the ScreenManager each time the screen is pushed
		public virtual void SetupScreen()
		{
		}

		public void SetActive(bool active)
		{
			gameObject.SetActive(active);
		}

		// Called by the ScreenManager on the top screen when the back key is pressed
		protected virtual void Back()
		{
		}

		protected void RegisterOnClickEvent(string childName, ControlInput.OnClickDelegate handler)
		{
			ControlInput input = GetControlInput(childName);
			if (input != null)
			{
				input.OnClickEvent -= handler;
				input.OnClickEvent += handler;
			}
		}

		protected void RegisterOnChangeEvent(string childName, ControlInput.OnChangeDelegate handler)
		{
			ControlInput input = GetControlInput(childName);
			if (input != null)
			{
				input.OnChangeEvent -= handler;
				input.OnChangeEvent += handler;
			}
		}

		private ControlInput GetControlInput(string childName)
		{
			GameObject child = gameObject.SearchForChildByGameObject(childName);
			if (child == null)
			{
				Debug.LogWarning(name + ": no control named " + childName);
				return null;
			}

			ControlInput input = child.GetComponent<ControlInput>();
			if (input == null)
			{
				input = child.AddComponent<ControlInput>();
			}
			return input;
		}
	}
}
