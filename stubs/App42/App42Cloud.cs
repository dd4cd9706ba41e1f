// Stands in for the App42 cloud, a game's server: its users and sessions, games and scores, stored documents,
// Facebook accounts, and the delivery of every answer to the SDK's callbacks on a later frame, on the main thread.
using System;
using System.Collections.Generic;
using UnityEngine;
using com.shephertz.app42.paas.sdk.csharp.game;
using com.shephertz.app42.paas.sdk.csharp.storage;

namespace com.shephertz.app42.paas.sdk.csharp
{
    public static class App42Cloud
    {
        public class UserRecord
        {
            public string Password;
            public string Email;
        }

        public class FacebookAccount
        {
            public string Name;
            public string LinkedUser;
            public List<string> Friends = new List<string>();
        }

        /// <summary>
        /// Users, documents, games and the rest live in static fields of this process rather than
        /// on App42's servers.
        /// </summary>
        private static Dictionary<string, UserRecord> _users = new Dictionary<string, UserRecord>();
        private static Dictionary<string, List<Storage.JSONDocument>> _collections = new Dictionary<string, List<Storage.JSONDocument>>();
        public static readonly Dictionary<string, Game> Games = new Dictionary<string, Game>();
        public static readonly Dictionary<string, FacebookAccount> Facebook = new Dictionary<string, FacebookAccount>();
        public static readonly List<string> Posts = new List<string>();
        public static readonly List<string> Pushes = new List<string>();
        public static readonly List<string> Logs = new List<string>();

        private static List<KeyValuePair<int, Action>> _pending = new List<KeyValuePair<int, Action>>();
        private static int _frame;
        private static App42Delivery _delivery;

        // Empties the cloud: no users, no data, nothing on its way.
        public static void Reset()
        {
            _users.Clear();
            _collections.Clear();
            Games.Clear();
            Facebook.Clear();
            Posts.Clear();
            Pushes.Clear();
            Logs.Clear();
            _pending.Clear();
            RalreVioNetworkAPI.Reset();
        }

        internal static bool CreateUser(string name, string password, string email)
        {
            if (string.IsNullOrEmpty(name) || _users.ContainsKey(name))
                return false;
            UserRecord user = new UserRecord();
            user.Password = password;
            user.Email = email;
            _users.Add(name, user);
            return true;
        }

        // The users include the custom code's accounts that another launch sharing its cloud file has made.
        public static UserRecord FindUser(string name)
        {
            RalreVioNetworkAPI.Load();
            UserRecord user;
            return name != null && _users.TryGetValue(name, out user) ? user : null;
        }

        internal static void DeleteUser(string name)
        {
            _users.Remove(name);
        }

        internal static string NewSession()
        {
            return Guid.NewGuid().ToString("N");
        }

        internal static Game CreateGame(string name)
        {
            if (Games.ContainsKey(name))
                return null;
            Game game = new Game();
            Games.Add(name, game);
            return game;
        }

        internal static List<Storage.JSONDocument> Collection(string dbName, string collectionName)
        {
            List<Storage.JSONDocument> docs;
            if (!_collections.TryGetValue(dbName + "/" + collectionName, out docs))
                _collections.Add(dbName + "/" + collectionName, docs = new List<Storage.JSONDocument>());
            return docs;
        }

        // A Facebook account, friend of the given ones; its access token is FacebookToken(id).
        public static void AddFacebookAccount(string id, string name, params string[] friends)
        {
            FacebookAccount account = new FacebookAccount();
            account.Name = name;
            Facebook[id] = account;
            foreach (string friend in friends)
            {
                account.Friends.Add(friend);
                Facebook[friend].Friends.Add(id);
            }
        }

        // The Facebook accounts include those of the cloud file that the launches naming it share.
        public static FacebookAccount FindFacebookAccount(string id)
        {
            RalreVioNetworkAPI.Load();
            FacebookAccount account;
            return id != null && Facebook.TryGetValue(id, out account) ? account : null;
        }

        /// <summary>
        /// A token here is the id with a fixed prefix, whereas Facebook issues tokens at login that
        /// cannot be formed from the id.
        /// </summary>
        public static string FacebookToken(string id)
        {
            return "fb-token-" + id;
        }

        internal static FacebookAccount FacebookByToken(string accessToken)
        {
            foreach (KeyValuePair<string, FacebookAccount> account in Facebook)
                if (FacebookToken(account.Key) == accessToken)
                    return account.Value;
            return null;
        }

        internal static bool IsLinked(string facebookId)
        {
            return Facebook[facebookId].LinkedUser != null || RalreVioNetworkAPI.HasFacebookId(facebookId);
        }

        internal static void Answer(App42CallBack callBack, object response)
        {
            Later(() => callBack.OnSuccess(response));
        }

        internal static void Fail(App42CallBack callBack, int httpErrorCode, int appErrorCode, string message, string details)
        {
            Later(() => callBack.OnException(new App42Exception(httpErrorCode, appErrorCode, message, details)));
        }

        /// <summary>
        /// Every answer comes after a fixed number of frames rather than after a network round
        /// trip. An answer queued while _frame is 5 is skipped when Deliver raises _frame to 6, and
        /// is delivered when it raises _frame to 7, on the second Update after the request.
        /// </summary>
        private static void Later(Action call)
        {
            if (_delivery == null)
                _delivery = new GameObject("App42Cloud").AddComponent<App42Delivery>();
            _pending.Add(new KeyValuePair<int, Action>(_frame, call));
        }

        // Each frame, what was sent before the previous frame's delivery arrives.
        internal static void Deliver()
        {
            ++_frame;
            List<KeyValuePair<int, Action>> due = _pending.FindAll(p => p.Key < _frame - 1);
            _pending.RemoveAll(p => p.Key < _frame - 1);
            foreach (KeyValuePair<int, Action> p in due)
            {
                try
                {
                    p.Value();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }

    internal class App42Delivery : MonoBehaviour
    {
        private void Update()
        {
            App42Cloud.Deliver();
        }
    }
}
