/*
 * Groups some of a ScreenManager's screens into one channel. It holds an ordered list of screen
 * objects with the top last, a 2D or 3D type, a depth, and at most one ScreenAction per action
 * type. The channel counts as busy while any of those actions is working, and SetActiveScreen
 * switches a screen on or off.
 */
using System.Collections.Generic;
using UnityEngine;
using Framework.GUI.ScreenActions;

namespace Framework.GUI
{
	// A layer of screens (screens, HUD, game board, popups) holding its own stack
	public class ScreenChannel
	{
		public enum ChannelType
		{
			Channel_2D,
			Channel_3D
		}

		public ScreenChannel(ScreenManager screenManager, int id, ChannelType type, float depth)
		{
			_screenManager = screenManager;
			_id = id;
			_type = type;
			_depth = depth;

			// The GotoScreenInfo gets a back-reference to this channel.
			_gotoScreenInfo = new GotoScreenInfo(this);
		}

		// Screen fromTop places under the top one (0 is the top), null when there is none
		public GameObject PeekScreen(int fromTop)
		{
			// With 3 screens, fromTop 0 gives index 2 (the top) and fromTop 3 gives -1, so null; a
			// negative fromTop overshoots the end and also yields null.
			int index = _screens.Count - 1 - fromTop;
			return (index >= 0 && index < _screens.Count) ? _screens[index] : null;
		}

		public void SetActiveScreen(GameObject screen, bool active)
		{
			// A screen the ScreenManager reports as pending is not activated, while deactivation
			// always goes through.
			if (active && _screenManager.IsPending(screen))
			{
				return;
			}

			ScreenBehaviour screenBehav = screen.GetComponent<ScreenBehaviour>();
			if (screenBehav != null)
			{
				// ScreenBehaviour.SetActive sets the object's active state, the same as the
				// fallback below.
				screenBehav.SetActive(active);
			}
			else
			{
				screen.SetActive(active);
			}
		}

		// A screen action still running keeps the channel busy
		public bool IsBusy
		{
			get
			{
				foreach (ScreenAction action in _screenActions.Values)
				{
					if (action.Working)
					{
						return true;
					}
				}
				return false;
			}
		}

		#region Public Vars

		public ScreenManager ScreenManager
		{
			get { return _screenManager; }
		}

		public int ID
		{
			get { return _id; }
		}

		public float Depth
		{
			get { return _depth; }
		}

		public ChannelType Type
		{
			get { return _type; }
		}

		public GotoScreenInfo GotoScreenInfo
		{
			get { return _gotoScreenInfo; }
		}

		public Dictionary<ScreenAction.ScreenActionType, ScreenAction> ScreenActions
		{
			get { return _screenActions; }
		}

		// Bottom first, top last
		public List<GameObject> Screens
		{
			get { return _screens; }
		}

		#endregion Public Vars

		#region Private Vars

		private ScreenManager _screenManager;
		private int _id;
		private ChannelType _type;
		private float _depth;
		private GotoScreenInfo _gotoScreenInfo;
		private Dictionary<ScreenAction.ScreenActionType, ScreenAction> _screenActions = new Dictionary<ScreenAction.ScreenActionType, ScreenAction>();
		private List<GameObject> _screens = new List<GameObject>();

		#endregion Private Vars
	}
}
