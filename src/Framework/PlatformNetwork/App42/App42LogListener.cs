/*
 * App42 callback for log requests, declared outside any namespace. It is bound at construction to
 * an IPlatformNetworkLogListener, a LogAction (Debug, Error, Fatal or Info) and a transaction id.
 */
using System;

using com.shephertz.app42.paas.sdk.csharp;
using Framework.PlatformNetwork.Listeners;

public class App42LogListener : App42CallBack
{
	public enum LogAction{
		Debug,
		Error,
		Fatal,
		Info
	}

	#region Private members
	private IPlatformNetworkLogListener _logListener;
	private LogAction _action;
	private int _transactionId;
	#endregion

	#region Constructor
	public App42LogListener(IPlatformNetworkLogListener logListener, LogAction action, int transactionId)
	{
		this._logListener = logListener;
		this._action = action;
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
