/*
 * Holds one request to change what a ScreenChannel shows. It records which screen (by ID or
 * object), how the screen stack changes (Mode), a modal level, a spare integer, an optional start
 * position, and at most one ScreenActionID per ScreenActionType. SetupScreenActions turns a bit
 * mask of ScreenActionID flags into that per-type dictionary, which
 * ScreenActionManager.SetupScreenActions later reads to set up the channel's actions. Reset
 * restores every default and empties the dictionary, so one instance can serve request after
 * request.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Framework.GUI.ScreenActions
{
	public class GotoScreenInfo
	{
		public enum GotoScreenMode
		{
			PUSH_Top = 0,
			PUSH_Remove_All,
			PUSH_Remove_Current,
			PUSH_Remove_Till_ID,
			REMOVE_Screen
		};
		
		public enum ModalMode
		{
			None = 0,
			Channel_Block,
			Complete_Block
		}

		/// <summary>
		/// The dictionary must exist before Reset runs, because Reset clears it.
		/// </summary>
		public GotoScreenInfo(ScreenChannel channel)
		{
			_channel = channel;
			_actions = new Dictionary<ScreenAction.ScreenActionType, ScreenAction.ScreenActionID>();

			Reset();
		}

		public void Reset()
		{
			// Defaults are a screen ID and extra info of -1, push on top, not modal, and a zero
			// position, which ScreenTransition treats as having no explicit start point.
			_screenID = -1;
			_screen = null;
			_mode = GotoScreenMode.PUSH_Top;
			_modal = ModalMode.None;
			_extraInfo = -1;

			_position = Vector2.zero;

			ResetActionList();
		}

		/// <summary>
		/// Call this, directly or through Reset, before reusing an instance, because
		/// SetupScreenActions only adds entries and never replaces one.
		/// </summary>
		public void ResetActionList()
		{
			_actions.Clear();
		}

		/// <summary>
		/// Flags are checked in a fixed order: Center, Left, Right, Top, Bottom, then Fade_In.
		/// Because only the first ID of each type is kept, the earliest transition in that order
		/// wins. Example: mask 6 (Left|Right) adds only Left. Mask 32 (Fade_In) adds the fade, and
		/// then the fallback below adds Center.
		/// </summary>
		public void SetupScreenActions(int screenActions)
		{
			if ((screenActions & (int)ScreenAction.ScreenActionID.Transition_Center) == (int)ScreenAction.ScreenActionID.Transition_Center)
			{
				AddScreenAction(ScreenAction.ScreenActionID.Transition_Center);
			}

			if ((screenActions & (int)ScreenAction.ScreenActionID.Transition_Left) == (int)ScreenAction.ScreenActionID.Transition_Left)
			{
				AddScreenAction(ScreenAction.ScreenActionID.Transition_Left);
			}

			if ((screenActions & (int)ScreenAction.ScreenActionID.Transition_Right) == (int)ScreenAction.ScreenActionID.Transition_Right)
			{
				AddScreenAction(ScreenAction.ScreenActionID.Transition_Right);
			}

			if ((screenActions & (int)ScreenAction.ScreenActionID.Transition_Top) == (int)ScreenAction.ScreenActionID.Transition_Top)
			{
				AddScreenAction(ScreenAction.ScreenActionID.Transition_Top);
			}

			if ((screenActions & (int)ScreenAction.ScreenActionID.Transition_Bottom) == (int)ScreenAction.ScreenActionID.Transition_Bottom)
			{
				AddScreenAction(ScreenAction.ScreenActionID.Transition_Bottom);
			}

			if ((screenActions & (int)ScreenAction.ScreenActionID.Fade_In) == (int)ScreenAction.ScreenActionID.Fade_In)
			{
				AddScreenAction(ScreenAction.ScreenActionID.Fade_In);
			}

			// Every request ends up with a transition entry, Center if none was set, including for
			// mask 0.
			if (_actions.ContainsKey(ScreenAction.ScreenActionType.Transition) == false)
			{
				AddScreenAction(ScreenAction.ScreenActionID.Transition_Center);
			}
		}

		private void AddScreenAction(ScreenAction.ScreenActionID screenActionId)
		{
			ScreenAction.ScreenActionType type = ScreenAction.ScreenActionType.Transition;

			switch (screenActionId)
			{
				case ScreenAction.ScreenActionID.Transition_Center:
				case ScreenAction.ScreenActionID.Transition_Left:
				case ScreenAction.ScreenActionID.Transition_Right:
				case ScreenAction.ScreenActionID.Transition_Top:
				case ScreenAction.ScreenActionID.Transition_Bottom:
				{
					type = ScreenAction.ScreenActionType.Transition;
				}break;

				case ScreenAction.ScreenActionID.Fade_In:
				{
					type = ScreenAction.ScreenActionType.Fade;
				}break;
			}

			AddScreenAction(screenActionId, type);
		}

		private void AddScreenAction(ScreenAction.ScreenActionID screenActionId, ScreenAction.ScreenActionType screenActionType)
		{
			if (_actions.ContainsKey(screenActionType) == false)
			{
				_actions.Add(screenActionType, screenActionId);
			}
			else
			{
				// NOTE : Only actions that have different type can be setup by the caller to the same channel
				//		  The caller action would be ignored
			}
		}

		#region Public Vars

		public ScreenChannel Channel
		{
			get { return _channel; }
			private set { _channel = value; }
		}

		public GotoScreenMode Mode
		{
			get { return _mode; }
			set { _mode = value; }
		}
		
		public int ScreenID
		{
			get { return _screenID; }
			set { _screenID = value; }
		}

		/// <summary>
		/// Returns the live dictionary, so changes made through it alter this request.
		/// </summary>
		public Dictionary<ScreenAction.ScreenActionType, ScreenAction.ScreenActionID> ScreenActions
		{
			get { return _actions; }
		}

		public ModalMode Modal
		{
			get { return _modal; }
			set { _modal = value; }
		}

		public int ExtraInfo
		{
			get { return _extraInfo; }
			set { _extraInfo = value; }
		}

		public GameObject Screen
		{
			get { return _screen; }
			set { _screen = value; }
		}

		public Vector2 Position
		{
			get { return _position; }
			set { _position = value; }
		}

		#endregion Public Vars

		#region Private Vars

		private ScreenChannel _channel;
		private int _screenID;
		private GameObject _screen;
		private GotoScreenMode _mode;
		private ModalMode _modal;
		private int _extraInfo;
		private Vector2 _position;
		private Dictionary<ScreenAction.ScreenActionType, ScreenAction.ScreenActionID> _actions;

		#endregion Private Vars

	}
}
