/*
 * Reports the user a request returned, or its HTTP and app error codes, by transaction id.
 */
namespace Framework.PlatformNetwork.Listeners
{
    public interface IPlatformNetworkUserListener
    {
        void OnSuccessUser(int transactionId, IPlatformNetworkUser user);
        void OnExceptionUser(int transactionId, int httpErrorCode, int appErrorCode, string message, string details);
    }
}
