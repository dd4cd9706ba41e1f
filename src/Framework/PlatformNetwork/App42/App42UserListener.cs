/*
 * Relays App42 user-service callbacks to an IPlatformNetworkUserListener, together with the
 * transaction id fixed at construction. Successes are reported only when the response is a User,
 * which is wrapped as an App42User; any other response type produces no callback. Failures are
 * decoded by App42Utils from the exception message into code, app code, message and details before
 * OnExceptionUser is called.
 */
using System;

using Framework.PlatformNetwork;
using Framework.PlatformNetwork.Listeners;
using com.shephertz.app42.paas.sdk.csharp;
using com.shephertz.app42.paas.sdk.csharp.user;

namespace Framework.PlatformNetwork.App42
{
	public class App42UserListener : App42CallBack
	{
		#region Private members
		private IPlatformNetworkUserListener _userListener;
		private int _transactionId;
		#endregion
		
		#region Constructor
		public App42UserListener(IPlatformNetworkUserListener userListener, int transactionId)
		{
			this._userListener = userListener;
			this._transactionId = transactionId;
		}
		#endregion
		
		#region App42CalBackMethods implemented
		public void OnException (Exception ex)
		{
			if (_userListener != null)
			{
				int code;
				int appCode;
				string message;
				string details;
				App42Utils.GetExceptionParameters(ex.Message, out code, out appCode, out message, out details);
				_userListener.OnExceptionUser(_transactionId, code, appCode, message, details);
			}
		}

		public void OnSuccess (object response)
		{
			if (_userListener != null && response is User)
			{
				App42User app42User = new App42User(response as User);
				_userListener.OnSuccessUser(_transactionId, app42User);
			}
		}
		#endregion
	}
}
