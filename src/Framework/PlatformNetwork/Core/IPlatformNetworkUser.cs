/*
 * A user interface with no members; the user listener's success callback passes one.
 */
namespace Framework.PlatformNetwork
{
    public interface IPlatformNetworkUser
    {
    }
}
