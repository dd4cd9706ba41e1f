/*
 * Wraps an App42 User behind IPlatformNetworkUser; each getter forwards to the SDK object or
 * returns an empty string when it is null. The provider's SetSessionUser reads getSessionId from
 * this type to put the services under that user's session.
 */
using System;
using Framework.PlatformNetwork;
using com.shephertz.app42.paas.sdk.csharp.user;

namespace Framework.PlatformNetwork.App42
{
	public class App42User :IPlatformNetworkUser
	{
		private User _app42User;
		
		#region Constructor
		public App42User(User user)
		{
			_app42User = user;
		}
		#endregion
		
		#region Public methods
		public System.String getEmail ()
		{
			if (_app42User != null)
				return _app42User.GetEmail();
			return string.Empty;
		}

		public System.String getPassword ()
		{
			if (_app42User != null)
				return _app42User.GetPassword();
			return string.Empty;
		}

		public System.String getSessionId ()
		{
			if (_app42User != null)
				return _app42User.GetSessionId();
			return string.Empty;
		}

		public System.String getUserName ()
		{
			if (_app42User != null)
				return _app42User.GetUserName();
			return string.Empty;
		}
		#endregion
	}
}
