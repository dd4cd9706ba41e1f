/*
 * A log listener interface that declares no callbacks.
 */
namespace Framework.PlatformNetwork.Listeners
{
    public interface IPlatformNetworkLogListener
    {
    }
}
