/*
 * Adapts an App42 Social result to IPlatformNetworkSocial, exposing the status, user name and
 * friends of a social response. GetFriendList wraps each SDK friend in App42Friends, keeping the
 * SDK's order. A null wrapped object gives an empty list and empty strings instead of an
 * exception.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using Framework.PlatformNetwork;
using com.shephertz.app42.paas.sdk.csharp.social;

namespace Framework.PlatformNetwork.App42
{
	public class App42Social : IPlatformNetworkSocial
	{
		private Social _app42Social;

		#region Constructor
		public App42Social(Social social)
		{
			_app42Social = social;
		}
		#endregion

	    public System.Collections.Generic.IList < IPlatformNetworkFriends > GetFriendList ()
        {
        	IList<IPlatformNetworkFriends> retList;
        	if (_app42Social != null){
            	// The capacity is set from the SDK count, so adding every friend in the loop below
            	// needs no resizing.
            	retList = new List<IPlatformNetworkFriends>(_app42Social.GetFriendList().Count);
				foreach (Social.Friends app42Friend in _app42Social.GetFriendList())
				{
					IPlatformNetworkFriends networkFriend = new App42Friends(app42Friend);
					retList.Add(networkFriend);
				}
			}else{
				retList = new List<IPlatformNetworkFriends>();
			}
			return retList;
        }

        public System.String GetStatus ()
        {
            if (_app42Social != null)
            	return _app42Social.GetStatus();
            return string.Empty;
        }

        public System.String GetUserName ()
        {
            if (_app42Social != null)
            	return _app42Social.GetUserName();
            return string.Empty;
        }
	}
}
