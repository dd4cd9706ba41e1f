/*
 * Declares the operations a platform back end must provide, as an abstract component that
 * PlatformNetworkManager holds and calls. Most operations return nothing and take a listener plus
 * the transaction id that the manager also returns to its caller, which lets a reply be matched to
 * its request when the provider passes the id on. A few calls, such as HaveKeys, IsValidSession
 * and SetSessionUser, answer directly or take no listener. Because the type derives from
 * MonoBehaviour, a concrete provider is a component that can be assigned in the inspector.
 */
using UnityEngine;
using Framework.PlatformNetwork.Listeners;
using SimpleJSON;

namespace Framework.PlatformNetwork
{
    public abstract class IPlatformNetworkProvider : MonoBehaviour
    {
        /// <summary>
        /// Receives the three keys from PlatformNetworkManager.Init; HaveKeys reports whether the
        /// provider has its keys.
        /// </summary>
        public abstract void Init(string adminKey, string secretKey, string apiKey);

        public abstract bool HaveKeys();

        /// <summary>
        /// User account operations that report through an IPlatformNetworkUserListener and receive
        /// the transaction id issued by the manager.
        /// </summary>
        public abstract void CreateUser(string name, string password, string email, IPlatformNetworkUserListener userListener, int transactionId);
        public abstract void GetUser(string name, IPlatformNetworkUserListener userListener, int transactionId);
        public abstract void DeleteUser(string name, IPlatformNetworkUserListener userListener, int transactionId);
        public abstract void AuthenticateUser(string name, string password, IPlatformNetworkUserListener userListener, int transactionId);
        /// <summary>
        /// Answers synchronously with a bool, so the manager passes its result straight back.
        /// </summary>
        public abstract bool IsValidSession();
        /// <summary>
        /// Takes no listener or transaction id, yet the manager still issues an id when it calls
        /// this.
        /// </summary>
        public abstract void SetSessionUser(IPlatformNetworkUser user);
        public abstract void ChangeUserPassword(string name, string oldPassword, string newPassword, IPlatformNetworkUserListener userListener, int transactionId);
        public abstract void ResetUserPassword(string name, string password, IPlatformNetworkUserListener userListener, int transactionId);
        public abstract void ChangeUserEmail(string name, string newEmail, IPlatformNetworkUserListener userListerner, int transactionId);

        /// <summary>
        /// Game and score operations that report through an IPlatformNetworkGameListener.
        /// </summary>
        public abstract void CreateGame(string gameName, string gameDescription, IPlatformNetworkGameListener gameListener, int transactionId);
        public abstract void GetAllGames(IPlatformNetworkGameListener gameListener, int transactionId);
        public abstract void GetGameByName(string gameName, IPlatformNetworkGameListener gameListener, int transactionId);
        public abstract void SaveUserScore(string gameName, string gameUserName, double gameScore, IPlatformNetworkGameListener gameListener, int transactionId);
        public abstract void GetScoresByUser(string gameName, string userName, IPlatformNetworkGameListener gameListener, int transactionId);

        public abstract void GetHighestScoreByUser(string gameName, string userName, IPlatformNetworkGameListener gameListener, int transactionId);
        public abstract void GetLowestScoreByUser(string gameName, string userName, IPlatformNetworkGameListener gameListener, int transactionId);
        public abstract void GetTopRankings(string gameName, IPlatformNetworkGameListener gameListener, int transactionId);
        public abstract void GetAverageScoreByUser(string gameName, string userName, IPlatformNetworkGameListener gameListener, int transactionId);
        /// <summary>
        /// Overload of GetTopRankings that also takes a start and an end date.
        /// </summary>
        public abstract void GetTopRankings(string gameName, System.DateTime startDate, System.DateTime endDate, IPlatformNetworkGameListener gameListener, int transactionId);
        /// <summary>
        /// Takes the number of rankings requested in max.
        /// </summary>
        public abstract void GetTopNRankings(string gameName, int max, IPlatformNetworkGameListener gameListener, int transactionId);

        public abstract void GetUserRanking(string gameName, string userName, IPlatformNetworkGameListener gameListener, int transactionId);

        /// <summary>
        /// Push notification calls take neither a listener nor a transaction id, so nothing in this
        /// interface reports their outcome.
        /// </summary>
        public abstract void RegisterPushNotification(string userName, string gameObject, string method);
        public abstract void SendUserNotifiaction(string userName, string message);



        // Facebook
        public abstract void GetFacebookFriends(string accessToken, IPlatformNetworkSocialListener socialListener, int transactionId);
        /// <summary>
        /// LinkUserFacebookAccount and UpdateFacebookStatus, like GetFacebookFriends above, report
        /// through an IPlatformNetworkSocialListener.
        /// </summary>
        public abstract void LinkUserFacebookAccount(string userName, string accessToken, IPlatformNetworkSocialListener socialListener, int transactionId);
        public abstract void UpdateFacebookStatus(string userName, string status, IPlatformNetworkSocialListener socialListener, int transactionId);

        /// <summary>
        /// JSON document storage addressed by database and collection name; documents are passed as
        /// JSON text, and only inserting takes a NetworkPermissions value.
        /// </summary>
        public abstract void InsertJSONDocument(string dbName, string collectionName, string json, PlatformNetworkManager.NetworkPermissions permissions, IPlatformNetworkStorageListener storageListener, int transactionId);
        public abstract void FindAllJSONDocuments(string dbName, string collectionName, IPlatformNetworkStorageListener storageListener, int transactionId);
        public abstract void FindJSONDocumentById(string dbName, string collectionName, string docId, IPlatformNetworkStorageListener storageListener, int transactionId);
        public abstract void FindJSONDocumentByKeyValue(string dbName, string collectionName, string key, string value, IPlatformNetworkStorageListener storageListener, int transactionId);
        public abstract void DeleteJSONDocument(string dbName, string collectionName, string docId, IPlatformNetworkStorageListener storageListener, int transactionId);
        public abstract void UpdateJSONDocument(string dbName, string collectionName, string docId, string newJSON, IPlatformNetworkStorageListener storageListener, int transactionId);

        /// <summary>
        /// Runs named server code with a JSON object as parameter; PlatformNetworkManager.RunCode
        /// parses a string into this object first.
        /// </summary>
        public abstract void RunCode(string codeName, JSONClass parameter, IPlatformNetworkCustomCodeListener customCodeListner, int transactionId);

        /// <summary>
        /// The log action type comes from App42LogListener.
        /// </summary>
        public abstract void LogMessage(string message, App42LogListener.LogAction action, string module, IPlatformNetworkLogListener logListener, int transactionId);
    }
}
