/*
 * Passes the answers to App42 custom code requests on to an IPlatformNetworkCustomCodeListener,
 * tagging each with the transaction id given to Init. An error is split by App42Utils into its
 * HTTP code, app code, message and details. A success is parsed as JSON text, and only a JSON
 * object reaches the listener.
 */
using System;

using Framework.PlatformNetwork.Listeners;
using com.shephertz.app42.paas.sdk.csharp;
using SimpleJSON;

namespace Framework.PlatformNetwork.App42
{
	public class App42CustomCodeListener : App42CallBack
	{
		#region Private members
		private IPlatformNetworkCustomCodeListener _customCodeListener;
		private int _transactionId;
		#endregion

		#region Public methods
		/// <summary>
		/// Init has to be called before the SDK answers: until then _customCodeListener is null,
		/// and both callbacks drop the result without telling anyone.
		/// </summary>
		public void Init(IPlatformNetworkCustomCodeListener customCodeListener, int transactionId)
		{
			this._customCodeListener = customCodeListener;
			this._transactionId = transactionId;
		}
		#endregion

		#region App42CalBackMethods implemented
		public void OnException (Exception ex)
		{
			if (_customCodeListener != null)
			{
				int code;
				int appCode;
				string message;
				string details;
				App42Utils.GetExceptionParameters(ex.Message, out code, out appCode, out message, out details);
				_customCodeListener.OnExceptionRunCode(_transactionId, code, appCode, message, details);
			}
		}

		public void OnSuccess (object response)
		{
			if (_customCodeListener != null && response != null)
			{
				// A response whose text parses to an array or a plain value gives null here and is
				// dropped without calling the listener.
				JSONClass json = JSON.Parse(response.ToString()) as JSONClass;
				if (json != null)
					_customCodeListener.OnSuccessRunCode(_transactionId, json);
			}
		}
		#endregion
	}
}
