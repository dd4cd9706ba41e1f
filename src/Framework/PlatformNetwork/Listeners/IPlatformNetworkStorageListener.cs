/*
 * Reports storage requests by transaction id. It gives an inserted document's id, plain success
 * for delete and update, document ids mapped to JSON for a find, or a failure's codes.
 */
using System.Collections.Generic;

namespace Framework.PlatformNetwork.Listeners
{
    public interface IPlatformNetworkStorageListener
    {
        void OnInsertSuccess(int transactionId, string docId);
        void OnDeleteSuccess(int transactionId);
        void OnUpdateSuccess(int transactionId);
        void OnFindSuccess(int transactionId, Dictionary<string, string> docIdToJson);
        void OnExceptionStorage(int transactionId, int httpErrorCode, int appErrorCode, string message, string details);
    }
}
