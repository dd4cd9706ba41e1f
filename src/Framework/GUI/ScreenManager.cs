/*
 * Keeps screens by id and, per channel, a stack whose last element is the top. GotoScreen and
 * CloseScreen change a stack at once and enable or disable screens, but a pushed screen only gets
 * SetupScreen and becomes active on the next Update. RequestGotoScreenInfo hands out the channel's
 * GotoScreenInfo that GotoScreen takes. The per-channel screen actions are set up on a push or on
 * closing a top screen, and ticked every Update.
 */
using System.Collections.Generic;
using UnityEngine;
using Framework.GUI.ScreenActions;

namespace Framework.GUI
{
	// Keeps the screens and a stack of them per channel, and runs the screen actions
	public class ScreenManager
	{
		/// <summary>
		/// A second channel added under the same id replaces the first.
		/// </summary>
		private Dictionary<int, ScreenChannel> _channels = new Dictionary<int, ScreenChannel>();
		private Dictionary<int, GameObject> _screens = new Dictionary<int, GameObject>();
		private ScreenActionManager _screenActionManager = new ScreenActionManager();
		// Screens pushed since the last update: their callers configure them after GotoScreen returns
		private List<GameObject> _pendingScreens = new List<GameObject>();

		public void Update()
		{
			// Iterates a copy, since entries are removed in the loop; a screen pushed meanwhile
			// waits for the next update.
			foreach (GameObject screen in _pendingScreens.ToArray())
			{
				_pendingScreens.Remove(screen);
				ScreenBehaviour screenBehav = screen.GetComponent<ScreenBehaviour>();
				if (screenBehav != null)
				{
					screenBehav.SetupScreen();
				}
				screen.SetActive(true);
			}

			foreach (ScreenChannel channel in _channels.Values)
			{
				foreach (ScreenAction action in channel.ScreenActions.Values)
				{
					action.Update();
				}
			}

			// Back key (Android) goes to the top screen of the front channel
			if (Input.GetKeyDown(KeyCode.Escape))
			{
				GameObject screen = GetFrontScreen();
				if (screen != null)
				{
					screen.SendMessage("Back");
				}
			}
		}

		public void AddChannel(int id, ScreenChannel.ChannelType type, string name, float depth)
		{
			ScreenChannel channel = new ScreenChannel(this, id, type, depth);
			_screenActionManager.CreateScreenActionPool(channel);

			_channels[id] = channel;
		}

		public void AddScreen(int id, GameObject screen)
		{
			_screens[id] = screen;
		}

		public GameObject GetScreen(int id)
		{
			GameObject screen;
			_screens.TryGetValue(id, out screen);
			return screen;
		}

		public GameObject GetScreenByName(string screenName)
		{
			// Returns the first match in dictionary order; with duplicate names, which one is
			// returned is not defined.
			foreach (GameObject screen in _screens.Values)
			{
				if (screen.name == screenName)
				{
					return screen;
				}
			}
			return null;
		}

		// A pushed screen not shown yet: the next update sets it up and shows it
		public bool IsPending(GameObject screen)
		{
			return _pendingScreens.Contains(screen);
		}

		// The channel's request to fill, or null while the channel is busy
		public GotoScreenInfo RequestGotoScreenInfo(int channelID, int screenID)
		{
			ScreenChannel channel;
			// Also null for an unknown channel id.
			if (!_channels.TryGetValue(channelID, out channel) || channel.IsBusy)
			{
				return null;
			}

			channel.GotoScreenInfo.Reset();
			channel.GotoScreenInfo.ScreenID = screenID;
			return channel.GotoScreenInfo;
		}

		public bool GotoScreen(GotoScreenInfo info)
		{
			if (info.Mode == GotoScreenInfo.GotoScreenMode.REMOVE_Screen)
			{
				return CloseScreen(info);
			}

			ScreenChannel channel = info.Channel;
			GameObject screen = GetScreen(info.ScreenID);
			if (screen == null)
			{
				// An unknown screen id fails before anything is changed.
				return false;
			}
			info.Screen = screen;

			// A screen already in the stack moves to the top
			channel.Screens.Remove(screen);
			// This is read after the removal, so if the screen was already on top, oldTop is the
			// one under it.
			GameObject oldTop = channel.PeekScreen(0);
			_pendingScreens.Remove(screen);
			_pendingScreens.Add(screen);

			ScreenBehaviour screenBehav = screen.GetComponent<ScreenBehaviour>();
			if (screenBehav != null)
			{
				screenBehav.ScreenID = info.ScreenID;
				screenBehav.ChannelID = channel.ID;
				screenBehav.Modal = info.Modal;
			}

			_screenActionManager.SetupScreenActions(channel);

			// A sliding transition hides the old top itself when it ends
			bool modal = info.Modal != GotoScreenInfo.ModalMode.None;
			// IsBusy is read after the actions are set up, and a modal push never slides.
			bool slideOut = channel.IsBusy && !modal;

			List<GameObject> removed = new List<GameObject>();
			switch (info.Mode)
			{
				case GotoScreenInfo.GotoScreenMode.PUSH_Remove_All:
				{
					removed.AddRange(channel.Screens);
				}break;

				case GotoScreenInfo.GotoScreenMode.PUSH_Remove_Current:
				{
					if (oldTop != null)
					{
						removed.Add(oldTop);
					}
				}break;

				case GotoScreenInfo.GotoScreenMode.PUSH_Remove_Till_ID:
				{
					// Walks down from the top to the first screen whose id equals ExtraInfo, and
					// that screen stays. With A(1), B(2), C(3) and ExtraInfo 1, C and B go; with
					// no match, all go. Other modes, such as PUSH_Top, remove nothing here.
					for (int i = channel.Screens.Count - 1; i >= 0 && GetScreenID(channel.Screens[i]) != info.ExtraInfo; i--)
					{
						removed.Add(channel.Screens[i]);
					}
				}break;
			}

			foreach (GameObject removedScreen in removed)
			{
				channel.Screens.Remove(removedScreen);
				_pendingScreens.Remove(removedScreen);
				SetEnable(removedScreen, false);
				// Only the old top skips SetActiveScreen here, and only when sliding out.
				if (removedScreen != oldTop || !slideOut)
				{
					channel.SetActiveScreen(removedScreen, false);
				}
			}

			// An old top left in the stack is disabled, and it is deactivated here only when the
			// push is neither modal nor sliding.
			if (oldTop != null && !removed.Contains(oldTop))
			{
				SetEnable(oldTop, false);
				if (!modal && !slideOut)
				{
					_pendingScreens.Remove(oldTop);
					channel.SetActiveScreen(oldTop, false);
				}
			}

			channel.Screens.Add(screen);
			// The screen is enabled now, but SetActive(true) comes with the next Update.
			SetEnable(screen, true);

			return true;
		}

		public bool CloseScreen(GotoScreenInfo info)
		{
			ScreenChannel channel = info.Channel;
			GameObject screen = GetScreen(info.ScreenID);
			// Fails for an unknown id or for a screen that is not in this channel's stack.
			if (screen == null || !channel.Screens.Contains(screen))
			{
				return false;
			}

			bool slideOut = false;
			// Only closing the top runs the screen actions; a lower screen is deactivated at once.
			if (screen == channel.PeekScreen(0))
			{
				_screenActionManager.SetupScreenActions(channel);
				slideOut = channel.IsBusy;
			}

			channel.Screens.Remove(screen);
			_pendingScreens.Remove(screen);
			SetEnable(screen, false);
			if (!slideOut)
			{
				channel.SetActiveScreen(screen, false);
			}

			// The screen below comes back
			GameObject top = channel.PeekScreen(0);
			if (top != null)
			{
				// Runs even when a lower screen was closed and the top did not change.
				channel.SetActiveScreen(top, true);
				SetEnable(top, true);
			}
			return true;
		}

		#region Helpers

		// Top screen of the front-most channel holding screens
		private GameObject GetFrontScreen()
		{
			GameObject front = null;
			float frontDepth = 0.0f;

			foreach (ScreenChannel channel in _channels.Values)
			{
				GameObject top = channel.PeekScreen(0);
				// A smaller depth is nearer the front; empty stacks are skipped and ties keep the
				// first found. Depths 5 and 2 give the depth-2 channel's top.
				if (top != null && (front == null || channel.Depth < frontDepth))
				{
					front = top;
					frontDepth = channel.Depth;
				}
			}
			return front;
		}

		private int GetScreenID(GameObject screen)
		{
			ScreenBehaviour screenBehav = screen.GetComponent<ScreenBehaviour>();
			return (screenBehav != null) ? screenBehav.ScreenID : -1;
		}

		private void SetEnable(GameObject screen, bool enable)
		{
			ScreenBehaviour screenBehav = screen.GetComponent<ScreenBehaviour>();
			if (screenBehav != null)
			{
				screenBehav.Enable = enable;
			}
		}

		#endregion Helpers
	}
}
