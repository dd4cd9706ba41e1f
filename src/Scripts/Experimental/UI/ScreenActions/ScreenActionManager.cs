/*
 * Creates and prepares the effect objects kept in each ScreenChannel's ScreenActions dictionary.
 * CreateScreenActionPool adds a ScreenTransition and a ScreenFade, skipping types already present,
 * so repeat calls add nothing. It must run before SetupScreenActions, whose lookup by type throws
 * KeyNotFoundException for a missing type. SetupScreenActions resets every action, then calls
 * Setup on each action that the channel's GotoScreenInfo names, so actions left out of the request
 * stay idle.
 */
using System.Collections.Generic;

namespace Framework.GUI.ScreenActions
{
	public class ScreenActionManager
	{
		public void CreateScreenActionPool(ScreenChannel channel)
		{	
			CreateScreenAction(channel, ScreenAction.ScreenActionType.Transition);
			CreateScreenAction(channel, ScreenAction.ScreenActionType.Fade);
		}
		
		public void SetupScreenActions(ScreenChannel channel)
		{
			
			foreach (KeyValuePair<ScreenAction.ScreenActionType, ScreenAction> entry in channel.ScreenActions)
			{
				// Reset states
				entry.Value.Reset();
			}
			
			foreach (KeyValuePair<ScreenAction.ScreenActionType, ScreenAction.ScreenActionID> entry in channel.GotoScreenInfo.ScreenActions)
			{
				ScreenAction.ScreenActionType type = entry.Key;
				ScreenAction.ScreenActionID  id = entry.Value;
				
				ScreenAction action = channel.ScreenActions[type];
				
				action.Setup(id, channel);
			}
		}
		
		#region Helpers
		
		private void CreateScreenAction(ScreenChannel channel, ScreenAction.ScreenActionType type)
		{
			if (channel.ScreenActions.ContainsKey(type) == false)
			{
				ScreenAction action = null;

				switch (type)
				{
					case ScreenAction.ScreenActionType.Transition:
					{
						action = new ScreenTransition();
					}break;

					case ScreenAction.ScreenActionType.Fade:
					{
						action = new ScreenFade();
					}break;
				}

				if (action != null)
				{
					channel.ScreenActions.Add(type, action);
				}
				
			}
		}
		
		#endregion Helpers
	}
}
