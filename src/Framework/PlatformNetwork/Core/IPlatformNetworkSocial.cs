/*
 * Three interfaces, for social, friends and score, declaring no members.
 */
namespace Framework.PlatformNetwork
{
    public interface IPlatformNetworkSocial
    {
    }

    public interface IPlatformNetworkFriends
    {
    }

    public interface IPlatformNetworkScore
    {
    }
}
