/*
 * Singleton component that forwards every platform call to the provider component set in the
 * inspector and gives each call a transaction number. Each wrapper pre-increments _transactions,
 * passes the new number to the provider with the caller's listener and returns it, so the caller
 * can relate later listener replies to the request. Awake resets the counter, so the first id is 1
 * and ids keep rising until the int overflows. Direct queries such as HaveKeys and IsValidSession
 * pass straight through without an id, while a few wrappers consume an id even though their
 * provider call takes none.
 */
using UnityEngine;
using System;
using Framework.Utils;
using Framework.PlatformNetwork.Listeners;
using SimpleJSON;

namespace Framework.PlatformNetwork
{
    [RequireComponent(typeof(PlatformNetworkManager))]
    public class PlatformNetworkManager : SingletonComponent<PlatformNetworkManager>
    {
        /// <summary>
        /// Access level passed through InsertJSONDocument to the provider's document storage.
        /// </summary>
        public enum NetworkPermissions { Public_Read, Public_Write, Owner_Read, Owner_Write}

        [SerializeField]
        private IPlatformNetworkProvider _provider;
        /// <summary>
        /// Last transaction id handed out; each wrapper increments it before use, so it equals the
        /// number of ids issued since Awake.
        /// </summary>
        private int _transactions;
        /// <summary>
        /// Ids issued here start at 1, so -1 and 0 never collide with them unless the counter wraps
        /// around.
        /// </summary>
        public const int InvalidTransactionId = -1;
        public const int ValidTransactionId = 0;
        [SerializeField]
        private string _appIdFacebook = string.Empty;

        protected override void Awake()
        {
            base.Awake();
            // Starting at 0 makes the first pre-incremented id 1.
            _transactions = 0;
		}
		
		private void OnEnable()
		{
		}
		
		private void OnDisable()
		{
		}

        /// <summary>
        /// Forwards the keys to the provider; HaveKeys then reports the provider's own answer.
        /// </summary>
        public void Init(string adminKey, string secretKey, string apiKey)
        {
            _provider.Init(adminKey, secretKey, apiKey);
        }

        public bool HaveKeys()
        {
            return _provider.HaveKeys();
        }

        public bool HaveNetworkConnection()
        {
            // NotReachable gives false; any other reachability, through carrier data or a local
            // area network, gives true. This only checks the device's connection, not whether the
            // back end answers.
            return (Application.internetReachability == NetworkReachability.NotReachable) ? false : true;
        }

        public int CreateUser(string name, string password, string email, IPlatformNetworkUserListener userListener)
        {
            // Pre-increment: with _transactions at 4, id becomes 5, the provider receives 5 and
            // the caller gets 5 back, so every call in this class gets a new number.
            int id = ++_transactions;
            _provider.CreateUser(name, password, email, userListener, id);
            return id;
        }

        public int GetUser(string name, IPlatformNetworkUserListener userListener)
        {
            int id = ++_transactions;
            _provider.GetUser(name, userListener, id);
            return id;
        }

        public int DeleteUser(string name, IPlatformNetworkUserListener userListener)
        {
            int id = ++_transactions;
            _provider.DeleteUser(name, userListener, id);
            return id;
        }

        public int AuthenticateUser(string name, string password, IPlatformNetworkUserListener userListener)
        {
            int id = ++_transactions;
            _provider.AuthenticateUser(name, password, userListener, id);
            return id;
        }

        public int LinkUserFacebookAccount( string userName, string accessToken, IPlatformNetworkSocialListener listener )
        {
            int id = ++_transactions;
            _provider.LinkUserFacebookAccount( userName, accessToken, listener, id );
            return id;
        }

        public int GetFacebookFriends( string accessToken, IPlatformNetworkSocialListener listener )
        {
            int id = ++ _transactions;
            _provider.GetFacebookFriends( accessToken, listener, id );
            return id;
        }

        public bool IsValidSession()
        {
            return _provider.IsValidSession();
        }

        /// <summary>
        /// The provider's SetSessionUser takes no id, so the number returned here only advances the
        /// counter and belongs to no listener reply.
        /// </summary>
        public int SetSessionId(IPlatformNetworkUser user)
        {
            int id = ++_transactions;
            _provider.SetSessionUser(user);
            return id;
        }

        public int ChangeUserPassword(string name, string oldPassword, string newPassword, IPlatformNetworkUserListener userListener)
        {
            int id = ++_transactions;
            _provider.ChangeUserPassword(name, oldPassword, newPassword, userListener, id);
            return id;
        }

        public int ResetUserPassword(string name, string password, IPlatformNetworkUserListener userListener)
        {
            int id = ++_transactions;
            _provider.ResetUserPassword(name, password, userListener, id);
            return id;
        }

        public int ChangeUserEmail(string name, string newEmail, IPlatformNetworkUserListener userListener)
        {
            int id = ++_transactions;
            _provider.ChangeUserEmail(name, newEmail, userListener, id);
            return id;
        }

        public int CreateGame(string gameName, string gameDescription, IPlatformNetworkGameListener gameListener)
        {
            int id = ++_transactions;
            _provider.CreateGame(gameName, gameDescription, gameListener, id);
            return id;
        }

        public int GetAllGames(IPlatformNetworkGameListener gameListener)
        {
            int id = ++_transactions;
            _provider.GetAllGames(gameListener, id);
            return id;
        }

        public int GetGameByName(string gameName, IPlatformNetworkGameListener gameListener)
        {
            int id = ++_transactions;
            _provider.GetGameByName(gameName, gameListener, id);
            return id;
        }

        public int SaveUserScore(string gameName, string gameUserName, double gameScore, IPlatformNetworkGameListener gameListener)
        {
            int id = ++_transactions;
            _provider.SaveUserScore(gameName, gameUserName, gameScore, gameListener, id);
            return id;
        }

        public int GetScoresByUser(string gameName, string userName, IPlatformNetworkGameListener gameListener)
        {
            int id = ++_transactions;
            _provider.GetScoresByUser(gameName, userName, gameListener, id);
            return id;
        }

        public int GetHighestScoreByUser(string gameName, string userName, IPlatformNetworkGameListener gameListener)
        {
            int id = ++_transactions;
            _provider.GetHighestScoreByUser(gameName, userName, gameListener, id);
            return id;
        }

        public int GetLowestScoreByUser(string gameName, string userName, IPlatformNetworkGameListener gameListener)
        {
            int id = ++_transactions;
            _provider.GetLowestScoreByUser(gameName, userName, gameListener, id);
            return id;
        }

        public int GetTopRankings(string gameName, IPlatformNetworkGameListener gameListener)
        {
            int id = ++_transactions;
            _provider.GetTopRankings(gameName, gameListener, id);
            return id;
        }

        public int GetAverageScoreByUser(string gameName, string userName, IPlatformNetworkGameListener gameListener)
        {
            int id = ++_transactions;
            _provider.GetAverageScoreByUser(gameName, userName, gameListener, id);
            return id;
        }

        public int GetTopRankings(string gameName, System.DateTime startDate, System.DateTime endDate, IPlatformNetworkGameListener gameListener)
        {
            int id = ++_transactions;
            _provider.GetTopRankings(gameName, startDate, endDate, gameListener, id);
            return id;
        }

        /// <summary>
        /// max is passed on unchanged; this class does not check it.
        /// </summary>
        public int GetTopNRankings(string gameName, int max, IPlatformNetworkGameListener gameListener)
        {
            int id = ++_transactions;
            _provider.GetTopNRankings(gameName, max, gameListener, id);
            return id;
        }

        public int GetUserRanking(string gameName, string userName, IPlatformNetworkGameListener gameListener)
        {
            int id = ++_transactions;
            _provider.GetUserRanking(gameName, userName, gameListener, id);
            return id;
        }

        public int RegisterPushNotification(string userName, string gameObject, string method)
        {
            int id = ++_transactions;
            // As with SetSessionId, the provider takes no id here, so the returned number cannot
            // be matched to any reply.
            _provider.RegisterPushNotification(userName, gameObject, method);
            return id;
        }

        public int SendUserNotifiaction(string userName, string message)
        {
            int id = ++_transactions;
            // SendUserNotifiaction also takes no id or listener, so its outcome is not reported
            // through this class.
            _provider.SendUserNotifiaction(userName, message);
            return id;
        }


        public int InsertJSONDocument(string dbName, string collectionName, string json, NetworkPermissions permissions, IPlatformNetworkStorageListener storageListener)
        {
            int id = ++_transactions;
            _provider.InsertJSONDocument(dbName, collectionName, json, permissions, storageListener, id);
            return id;
        }

        public int FindAllJSONDocuments(string dbName, string collectionName, IPlatformNetworkStorageListener storageListener)
        {
            int id = ++_transactions;
            _provider.FindAllJSONDocuments(dbName, collectionName, storageListener, id);
            return id;
        }

        public int FindJSONDocumentById(string dbName, string collectionName, string docId, IPlatformNetworkStorageListener storageListener)
        {
            int id = ++_transactions;
            _provider.FindJSONDocumentById(dbName, collectionName, docId, storageListener, id);
            return id;
        }

        public int FindJSONDocumentByKeyValue(string dbName, string collectionName, string key, string value, IPlatformNetworkStorageListener storageListener)
        {
            int id = ++_transactions;
            _provider.FindJSONDocumentByKeyValue(dbName, collectionName, key, value, storageListener, id);
            return id;
        }

        public int DeleteJSONDocument(string dbName, string collectionName, string docId, IPlatformNetworkStorageListener storageListener)
        {
            int id = ++_transactions;
            _provider.DeleteJSONDocument(dbName, collectionName, docId, storageListener, id);
            return id;
        }

        public int UpdateJSONDocument(string dbName, string collectionName, string docId, string newJSON, IPlatformNetworkStorageListener storageListener)
        {
            int id = ++_transactions;
            _provider.UpdateJSONDocument(dbName, collectionName, docId, newJSON, storageListener, id);
            return id;
        }

        public int RunCode(string codeName, string parameter, IPlatformNetworkCustomCodeListener customCodelistener)
        {
            int id = ++_transactions;
            
            // The parameter text is parsed as JSON first. If parsing yields null, the provider is
            // never called and the listener is not handed on, yet the id is still consumed and
            // returned, so nothing answers for that id.
            JSONNode node = JSON.Parse(parameter);
            if(node != null)
            {
                // The as cast yields null when the parsed root is not a JSON object, for example
                // an array, and the provider then receives null.
                _provider.RunCode(codeName, node as JSONClass, customCodelistener, id);
            }
            return id;
        }

        /// <summary>
        /// Takes an already built JSON object, so there is no parsing step that could skip the
        /// provider call.
        /// </summary>
        public int RunCodeJSON(string codeName, JSONClass parameter, IPlatformNetworkCustomCodeListener customCodelistener)
        {
            int id = ++_transactions;
            _provider.RunCode(codeName, parameter, customCodelistener, id);
            
            return id;
        }

        public int LogMessage(string message, App42LogListener.LogAction action, string module, IPlatformNetworkLogListener logListener)
        {
            int id = ++_transactions;
            _provider.LogMessage(message, action, module, logListener, id);

            return id;
        }

        /// <summary>
        /// Exposes the provider itself; calls made directly on it bypass the transaction counter
        /// and get no id from this class, for example UpdateFacebookStatus, which has no wrapper
        /// here.
        /// </summary>
        public IPlatformNetworkProvider Provider
        {
            get
            {
                return _provider;
            }
        }

        public string AppIdFacebook
        {
            get
            {
                return _appIdFacebook;
            }
        }
	}
}
