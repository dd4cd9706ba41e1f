/*
 * Turns the result of an App42 asynchronous social call into calls on a platform social listener.
 * The listener and a transaction id are fixed at construction. On success, each App42 friend is
 * copied, in order, into a FacebookFriend. On failure, only OnGetFriendsFailed is called.
 */
using System;
using System.Collections.Generic;

using Framework.PlatformNetwork;
using Framework.PlatformNetwork.Listeners;
using com.shephertz.app42.paas.sdk.csharp;
using com.shephertz.app42.paas.sdk.csharp.social;

namespace Framework.PlatformNetwork.App42
{
	public class App42SocialListener : App42CallBack
	{
		
		private IPlatformNetworkSocialListener _socialListener;
		private int _transactionId;
		
		#region Constructor
		public App42SocialListener(IPlatformNetworkSocialListener socialListener, int transactionId)
		{
			this._socialListener = socialListener;
			this._transactionId = transactionId;
		}
		#endregion
		
		#region App42CallBack implementation
		public void OnException (Exception ex)
		{
			// With no listener, both outcomes are dropped without any call.
			if (_socialListener != null)
			{
				// The exception itself is not passed on, so the listener cannot tell failure
				// causes apart.
				_socialListener.OnGetFriendsFailed();
			}
		}

		public void OnSuccess (object response)
		{
			if (_socialListener != null)
			{
				Social social = response as Social;
				IList<Social.Friends> app42Friends = social.GetFriendList();
				if (app42Friends != null && app42Friends.Count > 0)
				{
					// Sized to the friend count, so adding friends never grows the list.
					List<FacebookFriend> friendsList  = new List<FacebookFriend>(app42Friends.Count);
					foreach (Social.Friends app42Friend in app42Friends)
					{
						FacebookFriend friend = new FacebookFriend();
						friend.id = app42Friend.GetId();
						friend.name = app42Friend.GetName();
						friend.picture = app42Friend.GetPicture();
						friend.installed = app42Friend.GetInstalled();
						friendsList.Add(friend);
					}
					_socialListener.OnGetFriendsSuccess(friendsList);
				}
				else
				{
					// A null or empty friend list still counts as success, and callers get an
					// empty list rather than null.
					_socialListener.OnGetFriendsSuccess(new List<FacebookFriend>());
				}
			}
		}
		#endregion
	}
}
