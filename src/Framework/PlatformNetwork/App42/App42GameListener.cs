/*
 * App42 callback for game requests, bound at construction to an IPlatformNetworkGameListener and
 * the transaction id it is to report with.
 */
using System;

using Framework.PlatformNetwork.Listeners;
using com.shephertz.app42.paas.sdk.csharp;

namespace Framework.PlatformNetwork.App42
{
	public class App42GameListener : App42CallBack
	{
		#region Private members
		private IPlatformNetworkGameListener _gameListener;
		private int _transactionId;
		#endregion

		#region Constructor
		public App42GameListener(IPlatformNetworkGameListener gameListener, int transactionId)
		{
			this._gameListener = gameListener;
			this._transactionId = transactionId;
		}
		#endregion

		#region App42CalBackMethods implemented
		public void OnException (Exception ex)
		{
		}

		public void OnSuccess (object response)
		{
		}
		#endregion
	}
}
