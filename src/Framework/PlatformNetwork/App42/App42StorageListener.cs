/*
 * Bridges App42 storage callbacks to an IPlatformNetworkStorageListener, choosing how to report a
 * success from the StorageAction fixed at construction. The provider creates one per request, so
 * the action and transaction id always match the call that produced the response. Errors are
 * decoded from the exception message by App42Utils into an HTTP code, an app code, a message and
 * details.
 */
using System;
using System.Collections.Generic;

using com.shephertz.app42.paas.sdk.csharp;
using com.shephertz.app42.paas.sdk.csharp.storage;
using Framework.PlatformNetwork.Listeners;

public class App42StorageListener : App42CallBack
{
	/// <summary>
	/// Chooses the success callback: an insert reports a doc id, a delete or update reports only
	/// the transaction, and a find reports a map of documents.
	/// </summary>
	public enum StorageAction{
		InsertJSON,
		UpdateJSON,
		DeleteJSON,
		FindJSON
	}
	
	#region Private members
	private IPlatformNetworkStorageListener _storageListener;
	private StorageAction _action;
	private int _transactionId;
	#endregion
	
	#region Constructor
	public App42StorageListener(IPlatformNetworkStorageListener storageListener, StorageAction action, int transactionId)
	{
		this._storageListener = storageListener;
		this._action = action;
		this._transactionId = transactionId;
	}
	#endregion
	
	#region App42CalBackMethods implemented
	public void OnException (Exception ex)
	{
		int code;
		int appCode;
		string message;
		string details;
		App42Utils.GetExceptionParameters(ex.Message, out code, out appCode, out message, out details);
		_storageListener.OnExceptionStorage(_transactionId, code, appCode, message, details);
	}
	
	public void OnSuccess (object response)
	{
		if (_storageListener != null && response is Storage)
		{
			Storage storage = response as Storage;
			switch(_action){
				case StorageAction.InsertJSON:
					//What is the Document, by now we only insert one
					string docId = storage.GetJsonDocList()[0].GetDocId();
					_storageListener.OnInsertSuccess(_transactionId, docId);
					break;
				case StorageAction.DeleteJSON:
					_storageListener.OnDeleteSuccess(_transactionId);
					break;
				case StorageAction.UpdateJSON:
					_storageListener.OnUpdateSuccess(_transactionId);
					break;
				case StorageAction.FindJSON:
					// Keyed by doc id; Dictionary.Add throws ArgumentException if two documents
					// share an id.
					Dictionary<string, string> jsonDocs=new Dictionary<string, string>(storage.GetJsonDocList().Count);
					foreach (Storage.JSONDocument jsonDoc in storage.GetJsonDocList())
					{
						jsonDocs.Add(jsonDoc.GetDocId(), jsonDoc.GetJsonDoc());
					}
					_storageListener.OnFindSuccess(_transactionId, jsonDocs);
					break;
			}
		}
	}
	#endregion
}
