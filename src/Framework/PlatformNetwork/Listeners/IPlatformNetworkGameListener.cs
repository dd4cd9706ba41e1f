/*
 * A game listener interface that declares no callbacks.
 */
namespace Framework.PlatformNetwork.Listeners
{
    public interface IPlatformNetworkGameListener
    {
    }
}
