/*
 * Reports a code run's JSON result or its error codes, tied to the request by transaction id.
 */
using SimpleJSON;

namespace Framework.PlatformNetwork.Listeners
{
    public interface IPlatformNetworkCustomCodeListener
    {
        void OnSuccessRunCode(int transactionId, JSONClass json);
        void OnExceptionRunCode(int transactionId, int httpErrorCode, int appErrorCode, string message, string details);
    }
}
