// Stands in for the App42 SDK's social service: Facebook friends come from the Facebook accounts App42Cloud holds;
// with the device's network off the friend list never arrives.
using System.Collections.Generic;

namespace com.shephertz.app42.paas.sdk.csharp.social
{
    /// <summary>
    /// Builds App42 Social results in memory from the Facebook accounts held by App42Cloud, then
    /// answers or fails the given callback through App42Cloud without contacting any server. A
    /// friend counts as installed when App42Cloud.IsLinked reports a link for that friend's
    /// Facebook id.
    /// </summary>
    public class Social
    {
        public class Friends
        {
            private string _id;
            private string _name;
            private string _picture;
            private bool _installed;

            internal Friends(string id, string name, string picture, bool installed)
            {
                _id = id;
                _name = name;
                _picture = picture;
                _installed = installed;
            }

            public string GetId() { return _id; }
            public string GetName() { return _name; }
            public string GetPicture() { return _picture; }
            public bool GetInstalled() { return _installed; }
        }

        internal string _userName;
        internal string _status;
        internal List<Friends> _friends = new List<Friends>();

        public IList<Friends> GetFriendList() { return _friends; }
        public string GetStatus() { return _status; }
        public string GetUserName() { return _userName; }
    }

    public class SocialService : App42Service
    {
        public void GetFacebookFriendsFromAccessToken(string accessToken, App42CallBack callBack)
        {
            if (!UnityEngine.EngineHost.NetworkAvailable)
            {
                App42Cloud.Fail(callBack, 0, 0, "Network unreachable", "Could not resolve host: network unreachable");
                return;
            }
            App42Cloud.FacebookAccount account = App42Cloud.FacebookByToken(accessToken);
            if (account == null)
            {
                App42Cloud.Fail(callBack, 401, 3901, "Unauthorized", "The Facebook access token is not valid.");
                return;
            }
            Social social = new Social();
            foreach (string id in account.Friends)
            {
                App42Cloud.FacebookAccount friend = App42Cloud.Facebook[id];
                social._friends.Add(new Social.Friends(id, friend.Name, "http://graph.facebook.com/" + id + "/picture", App42Cloud.IsLinked(id)));
            }
            App42Cloud.Answer(callBack, social);
        }

        public void LinkUserFacebookAccount(string userName, string accessToken, App42CallBack callBack)
        {
            App42Cloud.FacebookAccount account = App42Cloud.FacebookByToken(accessToken);
            if (account == null)
            {
                App42Cloud.Fail(callBack, 401, 3901, "Unauthorized", "The Facebook access token is not valid.");
                return;
            }
            account.LinkedUser = userName;
            Social social = new Social();
            social._userName = userName;
            App42Cloud.Answer(callBack, social);
        }

        public void UpdateFacebookStatus(string userName, string status, App42CallBack callBack)
        {
            Social social = new Social();
            social._userName = userName;
            social._status = status;
            App42Cloud.Posts.Add(userName + ": " + status);
            App42Cloud.Answer(callBack, social);
        }
    }
}
