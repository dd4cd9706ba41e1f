/*
 * Callbacks for the result of asking the platform network for the player's Facebook friends.
 */
using System.Collections.Generic;

namespace Framework.PlatformNetwork.Listeners
{
    public interface IPlatformNetworkSocialListener
    {
        void OnGetFriendsSuccess(List<FacebookFriend> friends);
        void OnGetFriendsFailed();
    }
}
