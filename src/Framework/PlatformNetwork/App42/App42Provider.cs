/*
 * Adapts the App42 cloud SDK to the framework's IPlatformNetworkProvider contract, so callers use
 * one interface for users, games and scoreboards, push, social, storage, custom code and logging.
 * Init builds one service object per area from a ServiceAPI and can give most of them an admin
 * key. Every later request goes through those shared service fields, so Init must run with an API
 * key and a secret first. Each request wraps the caller's listener and transaction id in an
 * App42-specific callback, which converts SDK responses and errors back into framework types.
 * SetSessionUser copies a signed-in user's session onto the services, and Awake fills the storage
 * permission sets that InsertJSONDocument picks from.
 */
using UnityEngine;
using System.Collections.Generic;

using Framework.PlatformNetwork;
using Framework.PlatformNetwork.Listeners;
using com.shephertz.app42.paas.sdk.csharp;
using com.shephertz.app42.paas.sdk.csharp.user;
using com.shephertz.app42.paas.sdk.csharp.game;
using com.shephertz.app42.paas.sdk.csharp.storage;
using com.shephertz.app42.paas.sdk.csharp.social;
using com.shephertz.app42.paas.sdk.csharp.pushNotification;
using com.shephertz.app42.paas.sdk.csharp.customcode;
using com.shephertz.app42.paas.sdk.csharp.log;
using SimpleJSON;

namespace Framework.PlatformNetwork.App42
{
	public class App42Provider : IPlatformNetworkProvider
	{
		#region Private Variables
#pragma warning disable 0649 // assigned to in editor
		/// <summary>
		/// When false, Init never applies an admin key, even if one is passed in or set in the
		/// field below.
		/// </summary>
		[SerializeField] private bool _adminMode;
		/// <summary>
		/// These three keys are the fallbacks Init uses when its arguments are null or empty;
		/// HaveKeys looks only at these fields.
		/// </summary>
		[SerializeField] private string _adminKey = string.Empty;
		[SerializeField] private string _apiKey = string.Empty;
		[SerializeField] private string _secretKey = string.Empty;
		/// <summary>
		/// Handed to the Android push service through setProjectNo in RegisterPushNotification.
		/// </summary>
		[SerializeField] private string _googleProjectNo;
#pragma warning restore 0649
		/// <summary>
		/// Null until Init runs with a non-empty API key and secret; every service field below is
		/// built from it and stays null otherwise.
		/// </summary>
		private ServiceAPI _serviceAPI;
		private UserService _userService;
		private GameService _gameService;
		private ScoreBoardService _scoreBoardService;
		private PushNotificationService _pushNotificationService;
		private SocialService _socialService;
		private StorageService _storageService;
		private CustomCodeService _customCodeService;
		private LogService _logService;
		
		//Push notification internal Java class
		private AndroidJavaObject pushAndroidTestobj;
		/// <summary>
		/// Unity's current Android activity, fetched once and passed to the push service's instance
		/// factory; the push object above also acts as the marker that registration has already
		/// run.
		/// </summary>
		private AndroidJavaObject pushAndroidPlayerActivityContext;
		
		//Lists of storage permissions used when adding/updating JSON Objects
		HashSet<ACL> _aclOwnerRead = new HashSet<ACL>();
		/// <summary>
		/// Each of these four sets receives exactly one ACL entry in Awake, and InsertJSONDocument
		/// picks one by the requested NetworkPermissions; before Awake runs they are empty.
		/// </summary>
		HashSet<ACL> _aclOwnerWrite = new HashSet<ACL>();
		HashSet<ACL> _aclPublicRead = new HashSet<ACL>();
		HashSet<ACL> _aclPublicWrite = new HashSet<ACL>();
		#endregion

		#region Constructor
		/// <summary>
		/// Initializes a new instance of the <see cref="App42Provider"/> class.
		/// </summary>
		public App42Provider()
		{
		}
		#endregion
		
		#region Unity methods
		/// <summary>
		/// Adds one owner or public entry with one permission to each set, using the placeholder
		/// names exactly as written; an insert made before this runs would pass an empty set to
		/// SetAclList.
		/// </summary>
		void Awake () {
			//Use ACL attributes for defining permissions when modifying storage
			_aclOwnerRead.Add(new ACL("<Current User Name/Owner Name>", Permission.READ));
			_aclOwnerWrite.Add(new ACL("<Current User Name/Owner Name>", Permission.WRITE));
			_aclPublicRead.Add(new ACL("<PUBLIC>", Permission.READ));
			_aclPublicWrite.Add(new ACL("<PUBLIC>", Permission.WRITE));
		}

		// Use this for initialization
		void Start () {			
		}
		
		// Update is called once per frame
		void Update () {
		}
		#endregion
		
		#region Public interface methods and properties

		/// <summary>
		/// Read-only views of the serialized fields, so other code can see the configured mode and
		/// keys without changing them.
		/// </summary>
		public bool AdminMode
		{
			get { return _adminMode; }
		}
		
		public string AdminKey
		{
			get{ return _adminKey; }
		}

		public string ApiKey
		{
			get{ return _apiKey; }
		}

		public string SecretKey
		{
			get{ return _secretKey; }
		}

		public string GoogleProjectNo
		{
			get { return _googleProjectNo;}
		}

		/// <summary>
		/// Each argument that is null or empty falls back to its serialized field; for example
		/// Init("", "s", null) uses the stored admin and API keys but the secret "s". Services are
		/// built only when both the API key and the secret are non-empty; otherwise the service
		/// fields keep their earlier values, which are null on a first call.
		/// </summary>
		public override void Init (string adminKey, string secretKey, string apiKey)
		{
			string localApiKey=string.IsNullOrEmpty(apiKey) ? _apiKey : apiKey;
			string localSecretKey=string.IsNullOrEmpty(secretKey) ? _secretKey : secretKey;
			string localAdminKey=string.IsNullOrEmpty(adminKey) ? _adminKey : adminKey;
			if (localApiKey.Length > 0 && localSecretKey.Length > 0){
				_serviceAPI = new ServiceAPI(localApiKey, localSecretKey);
				_userService = _serviceAPI.BuildUserService();
				_gameService = _serviceAPI.BuildGameService();
				_scoreBoardService = _serviceAPI.BuildScoreBoardService();
				_pushNotificationService = _serviceAPI.BuildPushNotificationService();
				_socialService = _serviceAPI.BuildSocialService();
				_storageService = _serviceAPI.BuildStorageService();
				_customCodeService = _serviceAPI.BuildCustomCodeService();
				_logService = _serviceAPI.BuildLogService();
				
				//Enable admin rights
				if (_adminMode && localAdminKey.Length > 0)
				{
					_userService.SetAdminKey(localAdminKey);
					_gameService.SetAdminKey(localAdminKey);
					_scoreBoardService.SetAdminKey(localAdminKey);
					_pushNotificationService.SetAdminKey(localAdminKey);
					_socialService.SetAdminKey(localAdminKey);
					_storageService.SetAdminKey(localAdminKey);
					_customCodeService.SetAdminKey(localAdminKey);
				}
			}
		}
		
		public override bool HaveKeys()
		{
			// True only when all three serialized keys are non-empty; keys passed straight into
			// Init are not considered, and the admin key is required here even though Init builds
			// services without it.
			return !(string.IsNullOrEmpty(_apiKey) || string.IsNullOrEmpty(_secretKey) || string.IsNullOrEmpty(_adminKey));
		}

		/// <summary>
		/// Like the other user, game and score methods below, this uses the service without a null
		/// check, so it throws NullReferenceException if Init has not built services; the wrapper
		/// relays the result to userListener tagged with transactionId.
		/// </summary>
		public override void CreateUser(string name, string password, string email, IPlatformNetworkUserListener userListener, int transactionId)
		{

			App42UserListener app42UserListener = new App42UserListener(userListener, transactionId);
			_userService.CreateUser(name, password, email, app42UserListener);
		}


		public override void GetUser(string name, IPlatformNetworkUserListener userListener, int transactionId)
		{
			App42UserListener app42UserListener = new App42UserListener(userListener, transactionId);
			_userService.GetUser(name, app42UserListener);
		}


		public override void DeleteUser(string name,  IPlatformNetworkUserListener userListener, int transactionId)
		{

			App42UserListener app42UserListener = new App42UserListener(userListener, transactionId);
			_userService.DeleteUser(name, app42UserListener);
			
		}
		
		/// <summary>
		/// Unlike its neighbours, this checks for an unbuilt service and then reports at once
		/// through OnExceptionUser with code and app code -1 instead of throwing.
		/// </summary>
		public override void AuthenticateUser(string name, string password, IPlatformNetworkUserListener userListener, int transactionId)
		{
			App42UserListener app42UserListener = new App42UserListener(userListener, transactionId);
			if (_userService != null)
				_userService.Authenticate(name, password, app42UserListener);
			else
				userListener.OnExceptionUser(transactionId, -1, -1, "App42 not initialized", string.Empty);
		}

		/// <summary>
		/// Looks only at whether the service holds a non-empty session id; the server is not asked
		/// whether that session is still live.
		/// </summary>
		public override bool IsValidSession()
		{
			if (_userService != null)
			{
				string sessionId = _userService.GetSessionId();
				return (sessionId != null && sessionId != string.Empty);
			}else{
				return false;
			}
		}

		/// <summary>
		/// Copies the user's session id onto seven services so that later requests run as that
		/// user. Any IPlatformNetworkUser that is not an App42User is ignored without notice, and
		/// the services are used without null checks, so Init must have run first.
		/// </summary>
		public override void SetSessionUser(IPlatformNetworkUser user)
		{
			App42User app42User = user as App42User;
			if (app42User != null)
			{
				string sessionId = app42User.getSessionId();
				_customCodeService.SetSessionId(sessionId);
				_gameService.SetSessionId(sessionId);
				_pushNotificationService.SetSessionId(sessionId);
				_socialService.SetSessionId(sessionId);
				_userService.SetSessionId(sessionId);
				_scoreBoardService.SetSessionId(sessionId);
				_storageService.SetSessionId(sessionId);
			}
		}
		
		public override void ChangeUserPassword(string name, string oldPassword, string newPassword, IPlatformNetworkUserListener userListener, int transactionId)
		{
			App42UserListener app42UserListener = new App42UserListener(userListener, transactionId);
			_userService.ChangeUserPassword(name, oldPassword, newPassword, app42UserListener);
		}

		public override void ResetUserPassword(string name, string password,  IPlatformNetworkUserListener userListener, int transactionId)
		{
			App42UserListener app42UserListener = new App42UserListener(userListener, transactionId);
			_userService.ResetUserPassword(name, app42UserListener);
		}

		public override void ChangeUserEmail(string name, string newEmail, IPlatformNetworkUserListener userListerner, int transactionId)
		{
			App42UserListener app42UserListener = new App42UserListener(userListerner, transactionId);
			_userService.UpdateEmail(name, newEmail, app42UserListener);
		}
		
		/// <summary>
		/// Game and scoreboard requests all use App42GameListener, so one wrapper type carries
		/// every result shape, from game lists to rankings.
		/// </summary>
		public override void CreateGame(string gameName, string gameDescription, IPlatformNetworkGameListener gameListener, int transactionId)
		{
			App42GameListener app42GameListener = new App42GameListener(gameListener, transactionId);
			_gameService.CreateGame(gameName, gameDescription, app42GameListener);
		}
		
		public override void GetAllGames(IPlatformNetworkGameListener gameListener, int transactionId)
		{
			App42GameListener app42GameListener = new App42GameListener(gameListener, transactionId);
			_gameService.GetAllGames(app42GameListener);
		}
		
		public override void GetGameByName(string gameName, IPlatformNetworkGameListener gameListener, int transactionId)
		{
			App42GameListener app42GameListener = new App42GameListener(gameListener, transactionId);
			_gameService.GetGameByName(gameName, app42GameListener);
		}
		
		public override void SaveUserScore(string gameName, string gameUserName, double gameScore, IPlatformNetworkGameListener gameListener, int transactionId)
		{
			App42GameListener app42GameListener = new App42GameListener(gameListener, transactionId);
			_scoreBoardService.SaveUserScore(gameName, gameUserName, gameScore, app42GameListener);
		}
		
		public override void GetScoresByUser(string gameName, string userName, IPlatformNetworkGameListener gameListener, int transactionId)
		{
			App42GameListener app42GameListener = new App42GameListener(gameListener, transactionId);
			_scoreBoardService.GetScoresByUser(gameName, userName, app42GameListener);
		}
		
		public override void GetHighestScoreByUser(string gameName, string userName, IPlatformNetworkGameListener gameListener, int transactionId)
		{
			App42GameListener app42GameListener = new App42GameListener(gameListener, transactionId);
			_scoreBoardService.GetHighestScoreByUser(gameName, userName, app42GameListener);
		}
		
		public override void GetLowestScoreByUser(string gameName, string userName, IPlatformNetworkGameListener gameListener, int transactionId)
		{
			App42GameListener app42GameListener = new App42GameListener(gameListener, transactionId);
			_scoreBoardService.GetLowestScoreByUser(gameName, userName, app42GameListener);
		}
		
		public override void GetTopRankings(string gameName, IPlatformNetworkGameListener gameListener, int transactionId)
		{
			App42GameListener app42GameListener = new App42GameListener(gameListener, transactionId);
			_scoreBoardService.GetTopRankings(gameName, app42GameListener);			
		}
		
		public override void GetAverageScoreByUser(string gameName, string userName, IPlatformNetworkGameListener gameListener, int transactionId)
		{
			App42GameListener app42GameListener = new App42GameListener(gameListener, transactionId);
			_scoreBoardService.GetAverageScoreByUser(gameName, userName, app42GameListener);
		}
		
		/// <summary>
		/// Overload that limits the rankings to scores between startDate and endDate; the overload
		/// above sends no date range.
		/// </summary>
		public override void GetTopRankings(string gameName, System.DateTime startDate, System.DateTime endDate, IPlatformNetworkGameListener gameListener, int transactionId)
		{
			App42GameListener app42GameListener = new App42GameListener(gameListener, transactionId);
			_scoreBoardService.GetTopRankings(gameName, startDate, endDate, app42GameListener);
		}
		
		/// <summary>
		/// max is forwarded unchanged as the number of top entries requested.
		/// </summary>
		public override void GetTopNRankings(string gameName, int max, IPlatformNetworkGameListener gameListener, int transactionId)
		{
			App42GameListener app42GameListener = new App42GameListener(gameListener, transactionId);
			_scoreBoardService.GetTopNRankings(gameName, max, app42GameListener);
		}
		
		public override void GetUserRanking(string gameName, string userName, IPlatformNetworkGameListener gameListener, int transactionId)
		{
			App42GameListener app42GameListener = new App42GameListener(gameListener, transactionId);
			_scoreBoardService.GetUserRanking(gameName, userName, app42GameListener);
		}
		
		/// <summary>
		/// Android only: gets Unity's current activity through the UnityPlayer Java class, creates
		/// the App42 push service instance with it, sets the project number and registers, naming
		/// gameObject and method as the callback target. Runs at most once per provider, because
		/// later calls find pushAndroidTestobj set and do nothing.
		/// </summary>
		public override void RegisterPushNotification(string userName, string gameObject, string method)
		{
			// Java calls take their arguments as object arrays: one element for setProjectNo and
			// three for registerForNotification.
			object[] objArray = { _googleProjectNo };

			//Parameters for method
			object[] parameters = { "Success", gameObject, method};

			//Register for push notification
			if (pushAndroidTestobj == null) { //check whether push object is initialized or not
				// The using blocks dispose only the Java class handles; the activity and push
				// objects fetched through them are kept in fields for later use.
				using(AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) { //Get Android player class
					//we need player activity context to pass the device toke for push notifcation
					pushAndroidPlayerActivityContext = jc.GetStatic<AndroidJavaObject>("currentActivity");
					
					//Get push service class object for later use
					using (AndroidJavaClass push = new AndroidJavaClass("com.shephertz.app42.android.pushservice.App42PushService")) {
						if(push != null){
							pushAndroidTestobj =
								push.CallStatic<AndroidJavaObject>("instance",pushAndroidPlayerActivityContext);
							pushAndroidTestobj.Call("setProjectNo", objArray);
							pushAndroidTestobj.Call("registerForNotification", parameters);
						}		
					}
				}
			}
			
		}
		
		/// <summary>
		/// Its name matches the "Success" string passed in the registration parameters; it logs the
		/// message only when it is non-null.
		/// </summary>
		public void Success(string msg){
			if (msg != null) {
				Debug.Log ("Push Message is Here: " + msg);
				
			}
		}
		
		/// <summary>
		/// Fire and forget: no listener is passed, and nothing happens when the push service has
		/// not been built.
		/// </summary>
		public override void SendUserNotifiaction(string userName, string message)
		{
			if (_pushNotificationService != null)
				_pushNotificationService.SendPushMessageToUser(userName, message);
		}
		
		//Social methods
		public override void GetFacebookFriends(string accessToken,  IPlatformNetworkSocialListener socialListener, int transactionId)
		{
			// Each social method does nothing when Init has not run, so socialListener gets no
			// callback at all in that case.
			if (_socialService != null)
			{
				App42SocialListener app42SocialListener = new App42SocialListener(socialListener, transactionId);
				_socialService.GetFacebookFriendsFromAccessToken(accessToken, app42SocialListener);	
			}
		}
		
		public override void LinkUserFacebookAccount(string userName, string accessToken,  IPlatformNetworkSocialListener socialListener, int transactionId)
		{
			if (_socialService != null)
			{
				App42SocialListener app42SocialListener = new App42SocialListener(socialListener, transactionId);
				_socialService.LinkUserFacebookAccount(userName, accessToken, app42SocialListener);
			}
		}
		
		public override void UpdateFacebookStatus(string userName, string status,  IPlatformNetworkSocialListener socialListener, int transactionId)
		{
			if (_socialService != null)
			{
				App42SocialListener app42SocialListener = new App42SocialListener(socialListener, transactionId);
				_socialService.UpdateFacebookStatus(userName, status, app42SocialListener);
			}
		}
		
		//Storage methods
		public override void InsertJSONDocument(string dbName, string collectionName, string json, PlatformNetworkManager.NetworkPermissions permissions, IPlatformNetworkStorageListener storageListener, int transactionId)
		{
			// Maps the requested permission to one of the four ACL sets and hands it to the shared
			// storage service before inserting; a value that matches none of the four cases makes
			// no SetAclList call.
			if (_storageService != null)
			{
				App42StorageListener app42StorageListener = new App42StorageListener(storageListener, App42StorageListener.StorageAction.InsertJSON, transactionId);
				HashSet<ACL> aclList = null;
				
				//Set storage Permissions
				switch(permissions){
				case PlatformNetworkManager.NetworkPermissions.Owner_Read: aclList = _aclOwnerRead;
					break;
				case PlatformNetworkManager.NetworkPermissions.Owner_Write: aclList = _aclOwnerWrite;
					break;
				case PlatformNetworkManager.NetworkPermissions.Public_Read: aclList = _aclPublicRead;
					break;
				case PlatformNetworkManager.NetworkPermissions.Public_Write: aclList = _aclPublicWrite;
					break;
				}
				
				if (aclList != null)
					_storageService.SetAclList(aclList);
				
				_storageService.InsertJSONDocument(dbName, collectionName, json, app42StorageListener);
			}			
		}

		/// <summary>
		/// All three find methods use StorageAction.FindJSON, so their listener reports every match
		/// as a map from doc id to JSON text.
		/// </summary>
		public override void FindAllJSONDocuments(string dbName, string collectionName, IPlatformNetworkStorageListener storageListener, int transactionId)
		{
			if (_storageService != null)
			{
				App42StorageListener app42StorageListener = new App42StorageListener(storageListener, App42StorageListener.StorageAction.FindJSON, transactionId);
				_storageService.FindAllDocuments(dbName, collectionName, app42StorageListener);
			}
		}
		
		public override void FindJSONDocumentById(string dbName, string collectionName, string docId, IPlatformNetworkStorageListener storageListener, int transactionId)
		{
			if (_storageService != null)
			{
				App42StorageListener app42StorageListener = new App42StorageListener(storageListener, App42StorageListener.StorageAction.FindJSON, transactionId);
				_storageService.FindDocumentById(dbName, collectionName, docId, app42StorageListener);
			}
		}
		
		public override void FindJSONDocumentByKeyValue(string dbName, string collectionName, string key, string value, IPlatformNetworkStorageListener storageListener, int transactionId)
		{
			if (_storageService != null)
			{
				App42StorageListener app42StorageListener = new App42StorageListener(storageListener, App42StorageListener.StorageAction.FindJSON, transactionId);
				_storageService.FindDocumentByKeyValue(dbName, collectionName, key, value, app42StorageListener);
			}
		}
		
		/// <summary>
		/// DeleteJSON makes the listener report only the transaction id on success, with no
		/// document data.
		/// </summary>
		public override void DeleteJSONDocument(string dbName, string collectionName, string docId, IPlatformNetworkStorageListener storageListener, int transactionId)
		{
			if (_storageService != null)
			{
				App42StorageListener app42StorageListener = new App42StorageListener(storageListener, App42StorageListener.StorageAction.DeleteJSON, transactionId);
				_storageService.DeleteDocumentById(dbName, collectionName, docId, app42StorageListener);
			}
		}
		
		public override void UpdateJSONDocument(string dbName, string collectionName, string docId, string newJSON, IPlatformNetworkStorageListener storageListener, int transactionId)
		{
			if (_storageService != null)
			{
				App42StorageListener app42StorageListener = new App42StorageListener(storageListener, App42StorageListener.StorageAction.UpdateJSON, transactionId);
				_storageService.UpdateDocumentByDocId(dbName, collectionName, docId, newJSON, app42StorageListener);
			}
		}
		
		/// <summary>
		/// This wrapper is built with no arguments and set up through Init instead; the SimpleJSON
		/// object is handed to RunJavaCode as it is.
		/// </summary>
		public override void RunCode(string codeName, JSONClass parameter, IPlatformNetworkCustomCodeListener customCodeListener, int transactionId)
		{
			if (_customCodeService != null)
			{
				App42CustomCodeListener app42CustomCodeListener = new App42CustomCodeListener();
				app42CustomCodeListener.Init(customCodeListener, transactionId);
				_customCodeService.RunJavaCode(codeName, parameter, app42CustomCodeListener);
			}
		}
		
		/// <summary>
		/// Sends the message at the log level that matches action; an action outside the four cases
		/// makes no call, so logListener is never notified.
		/// </summary>
		public override void LogMessage(string message, App42LogListener.LogAction action, string module, IPlatformNetworkLogListener logListener, int transactionId)
		{
			if (_logService != null)
			{
				App42LogListener app42LogListener = new App42LogListener(logListener, action, transactionId);
				switch(action)
				{
				case App42LogListener.LogAction.Debug:
					_logService.Debug(message, module, app42LogListener);
					break;
				case App42LogListener.LogAction.Error:
					_logService.Error(message, module, app42LogListener);
					break;
				case App42LogListener.LogAction.Fatal:
					_logService.Fatal(message, module, app42LogListener);
					break;
				case App42LogListener.LogAction.Info:
					_logService.Info(message, module, app42LogListener);
					break;
				}
			}
		}
		#endregion
	}
}
