/*
 * Keeps the client's account state and talks to the game server by building JSON command messages
 * and handing them to ClientMessageScheduler. The server's replies come back through
 * OnSuccessRunCode, which reads the "Command" field and routes each reply to a handler. Each
 * handler updates the stored guest data or PersistenceManager and then raises a C# event for the
 * screens. Login runs in a fixed order: Init loads UserGuestData.json, Login authenticates through
 * PlatformNetworkManager, OnSuccessUser requests the profile, and OnGetProfileName restores the
 * player's state and flushes any commands queued while no session existed. Network availability is
 * tracked by a coroutine that Update reads to show a one-off "no internet" popup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Framework;
using Framework.Audio;
using Framework.GUI.ScreenActions;
using Framework.IO;
using Framework.PlatformNetwork;
using Framework.PlatformNetwork.App42;
using Framework.PlatformNetwork.Listeners;
using Framework.Utils;
using RalreVio;
using SimpleJSON;
using UnityEngine;
using JSONClass = SimpleJSON.JSONClass;

namespace Framework.PlatformNetwork
{
    /// <summary>
    /// Singleton MonoBehaviour that also receives user callbacks from PlatformNetworkManager,
    /// because Login passes `this` as the listener. Most public Cmd_ methods either send at once
    /// when IsLogged() is true or queue the message until the profile has been fetched.
    /// </summary>
    public class ApplicationNetwork : SingletonComponent<ApplicationNetwork>, IPlatformNetworkUserListener
    {
        // Network Managing
        private readonly LinkedList<JSONClass> _pendingForUserMessages = new LinkedList<JSONClass>();

        /// <summary>
        /// Set when the "no internet" popup has been shown, so Update shows it only once per
        /// outage.
        /// </summary>
        private bool _bInternetProgressMessageShown;
        /// <summary>
        /// Written by NetworkCheckCoroutine and read by HaveNetworkConnection. It starts as true,
        /// so no popup appears before the first check finishes.
        /// </summary>
        private bool _isNetworkOn = true;

        private int _myGetFriendsTransactionId = -1;
        /// <summary>
        /// Guards OnSuccessUser so that it requests the profile only while this still equals
        /// InvalidTransactionId.
        /// </summary>
        private int _myGetProfileTransactionId = -1;

        // Client variables
        private GuestUserData _loginInfo;

        /// <summary>
        /// Re-entrancy guard for Cmd_NewGuestUser. OnReceiveNewGuestUser and OnExceptionRunCode
        /// clear it.
        /// </summary>
        private bool _signUpProcessIsRunning;
        /// <summary>
        /// Re-entrancy guard for Login. It is cleared when the profile reply is handled, when
        /// authentication fails, or when any run-code call fails.
        /// </summary>
        private bool _loginProcessIsRunning;

        // Server Commands
        public const string GAME_3P = "triples";
        public const string GAME_21 = "21";
        public const string GAME_LASTPOSSESSION = "ultimaPosesion";
        public const string GAME_DUNKCONTEST = "mates";
        public const string GAME_3P_LANDEREX = "tripleslanderex";
        public const bool GAMESWEEK = false;

        // Server Commands
        public const string k_Command_Command = "Command";
        public const string k_Command_ChangePushService = "ChangePushService";
        public const string k_Command_DeleteChallenge = "DeleteChallenge";
        public const string k_Command_GameInfo = "GameInfo";
        public const string k_Command_GetChallenges = "GetChallenges";
        public const string k_Command_GetGeneralRanking = "GetGeneralRanking";
        public const string k_Command_GetGameRanking = "GetGameRanking";
        public const string k_Command_GetProfileName = "GetProfileName";
        public const string k_Command_GetTeamRanking = "GetTeamRanking";
        public const string k_Command_LinkFacebookUsers = "LinkFacebookUsers";
        public const string k_Command_NewGuestUser = "NewGuestUser";
        public const string k_Command_NewProfileName = "NewProfileName";
        public const string k_Command_Reset = "Reset";
        public const string k_Command_SetDeviceId = "SetDeviceId";
        public const string k_Command_SetTeam = "SetTeam";
        public const string k_Command_SubmitChallenge = "SubmitChallenge";
        public const string k_Command_SubmitChallengeResult = "SubmitChallengeResult";
        public const string k_Command_SubmitFriendChallenge = "SubmitFriendChallenge";
        public const string k_Command_SubmitFriendChallengeByNickName = "SubmitFriendChallengeByNickName";
        public const string k_Command_SubmitFriendChallengeByFacebook = "SubmitFriendChallengeByFacebook";
        public const string k_Command_SubmitRandomChallenge = "SubmitRandomChallenge";
        public const string k_Command_UpdateCredentials = "UpdateCredentials";
        public const string k_Command_IsUserAllowedToPlayGame = "IsUserAllowedToPlayGame";
        public const string k_Command_RegisterGWUserWithScore = "RegisterGWUserWithScore";
        public const string k_Command_UpdatePlayersBought = "UpdatePlayersBought";
        public const string k_Command_UpdateBoughtDunks = "UpdateBoughtDunks";
        public const string k_Command_UpdateStats ="UpdateStats";
        public const string k_Command_CheckFacebookUsers = "CheckFacebookUsers";
        public const string k_Command_LoginWithFacebook = "LoginWithFacebook";
        public const string k_Command_GetGameEvents = "GetGameEvents";
        public const string k_Command_RegisterForGameEvent = "RegisterForGameEvent";

        /// <summary>
        /// Attribute keys used both when building requests and when reading server replies.
        /// </summary>
        public const string k_Attrib_AccessToken = "AccessToken";
        public const string k_Attrib_Challenged = "Challenged";
        public const string k_Attrib_ChallengedName = "ChallengedName";
        public const string k_Attrib_Challenger = "Challenger";
        public const string k_Attrib_ChallengerName = "ChallengerName";
        public const string k_Attrib_Coins = "Coins";
        public const string k_Attrib_DeviceId = "DeviceId";
        public const string k_Attrib_Email = "Email";
        public const string k_Attrib_ValbezaUser = "ValbezaUser";
        public const string k_Attrib_FacebookId = "FacebookId";
        public const string k_Attrib_FacebookName = "FacebookName";
        public const string k_Attrib_Friends = "Friends";
        public const string k_Attrib_Game = "Game";
        public const string k_Attrib_IdChallenge = "IdChallenge";
        public const string k_Attrib_Installed = "Installed";
        public const string k_Attrib_Maintenance = "Maintenance";
        public const string k_Attrib_MyPositionRanking = "MyPositionRanking";
        public const string k_Attrib_UserRanking = "UserRanking";
        public const string k_Attrib_NewUser = "NewUser";
        public const string k_Attrib_Password = "Password";
        public const string k_Attrib_Pending = "Pending";
        public const string k_Attrib_PersistentID = "PersistentID";
        public const string k_Attrib_Phone = "Phone";
        public const string k_Attrib_Picture = "Picture";
        public const string k_Attrib_Player = "Player";
        public const string k_Attrib_PlayersBought = "PlayersBought";
        public const string k_Attrib_BoughtDunks = "BoughtDunks";
        public const string k_Attrib_ProfileName = "ProfileName";
        public const string k_Attrib_Name = "Name";
        public const string k_Attrib_Surname = "Surname";
        public const string k_Attrib_PushService = "PushService";
        public const string k_Attrib_Ranking = "Ranking";
        public const string k_Attrib_Challenges = "Challenges";
        public const string k_Attrib_Result = "Result";
        public const string k_Attrib_Reutilizable = "Reutilizable";
        public const string k_Attrib_Score = "Score";
        public const string k_Attrib_Stats = "Stats";
        public const string k_Attrib_Team = "Team";
        public const string k_Attrib_TeamChallenged = "TeamChallenged";
        public const string k_Attrib_TeamChallenger = "TeamChallenger";
        public const string k_Attrib_PlayerChallenged = "PlayerChallenged";
        public const string k_Attrib_PlayerChallenger = "PlayerChallenger";
        public const string k_Attrib_ChallengerFacebookId = "ChallengerFacebookId";
        public const string k_Attrib_ChallengedFacebookId = "ChallengedFacebookId";
        public const string k_Attrib_GameEvents = "GameEvents";
        public const string k_Attrib_GameEvent = "GameEvent";
        public const string k_Attrib_Title = "Title";
        public const string k_Attrib_LegalLink = "LegalLink";
        public const string k_Attrib_Desc = "Desc";
        public const string k_Attrib_ShortDesc = "ShortDesc";
        public const string k_Attrib_TargetGame = "TargetGame";
        public const string k_Attrib_StartDate = "StartDate";
        public const string k_Attrib_EndDate = "EndDate";
        public const string k_Attrib_TimeZone = "TimeZone";
        public const string k_Attrib_TeamFilter = "TeamFilter";
        public const string k_Attrib_Time = "Time";
        public const string k_Attrib_UpNumber = "UpNumber";
        public const string k_Attrib_UserName = "UserName";
        public const string k_Attrib_Version = "Version";
        public const string k_Attrib_Guid = "Guid";

        /// <summary>
        /// Sentinel held by _myGetProfileTransactionId when no profile request is tracked.
        /// </summary>
        public const int InvalidTransactionId = -1;
        public const int ValidTransactionId = 0;

        // Events Handlers
        public delegate void FacebookLoginEventHandler(bool success);
        /// <summary>
        /// Raised with success and the friends array, following the pattern of the other result
        /// events.
        /// </summary>
        public delegate void GetFriendsEventHandler(bool success, JArray friends);
        public delegate void LoginEventHandler(bool success);
        public delegate void NewGuestUserEventHandler(bool success);
        /// <summary>
        /// writing is true when the event comes from setting a new name, and false when it comes
        /// from reading the profile at login.
        /// </summary>
        public delegate void ProfileNameEventHandler(bool success, bool writing, string profileName);

        // Event Listeners
        public event UserAllowedToPlayGameHandler OnUserAllowedToPlayGameEvent;
        public event RegisterGWUserWithScoreHandler OnRegisterGWUserWithScoreEvent;
        public event LoginEventHandler OnLoginEvent;
        public event NewGuestUserEventHandler OnNewGuestUserEvent;
        public event ProfileNameEventHandler OnProfileNameEvent;
        public event GetFriendsEventHandler OnGetFriendsEvent;
        public event FacebookLoginEventHandler OnLoginFacebookEvent;
        public event UpdateCredentialsEventHandler OnUpdateCredentialsEvent;

        /// <summary>
        /// Result codes cast from the server's integer Result field. ERROR_GAME_EVENT_NOT_ACTIVE
        /// has no explicit value, so it takes 5, one past ERROR_USER_ALREADY_REGISTERED.
        /// </summary>
        public enum eNetworkResultCode
        {
            ERROR = -1,
            SUCCESS = 0,
            ERROR_FACEBOOKID_NOT_FOUND = 1,
            ERROR_FACEBOOKID_USED = 2,
            ERROR_FACEBOOKID_ALREADY_LINKED = 3,
            ERROR_USER_ALREADY_REGISTERED = 4,
            ERROR_GAME_EVENT_NOT_ACTIVE
        }

        // Events Handlers
        public delegate void UserAllowedToPlayGameHandler(eNetworkResultCode result);

        public delegate void RegisterGWUserWithScoreHandler(bool success);

        public delegate void FacebookLoginFinishedHandler(bool success);

        /// <summary>
        /// newUser comes from the NewUser attribute. result is the raw server Result, where 0 means
        /// success.
        /// </summary>
        public delegate void UpdateCredentialsEventHandler(bool newUser, int result);

        public event GetChallengesHandler OnGetChallengesEvent;

        /// <summary>
        /// On a non-zero response code both arrays are null. On success they hold the pending and
        /// the resolved challenges.
        /// </summary>
        public delegate void GetChallengesHandler(
            int responseCode, Challenge[] pending, Challenge[] resolve);

        public event GetGeneralRankingHandler OnGetGeneralRankinEvent;

        public delegate void GetRankingsHandler(int responseCode, JObject table);

        public delegate void GetGeneralRankingHandler(int responseCode, JObject table);

        public event GetTeamRankingHandler OnGetTeamRankinEvent;

        public delegate void GetTeamRankingHandler(int responseCode, JObject table);

        public event GetGameRankingHandler OnGetGameRankinEvent;

        public delegate void GetGameRankingHandler(int responseCode, JObject table);

        public event GetGameEventsHandler OnGetGameEventsEvent;

        public delegate void GetGameEventsHandler(int responseCode, JObject table);

        public event NewChallengeHandler OnNewChallengeEvent;

        public delegate void NewChallengeHandler(bool success, int responseCode);

        public event RegisterForGameEventHandler OnRegisterForGameEventEvent;

        public delegate void RegisterForGameEventHandler(int responseCode);

        public event OnServerInfoReceivedHandler OnServerInfoReceivedEvent;

        public delegate void OnServerInfoReceivedHandler(int responseCode);

        // Unity Virtual Functions

        protected override void Awake()
        {
            // Calls the singleton base so that Instance is registered.
            base.Awake();
        }


        private void Update()
        {
            // Runs every frame, but it only shows the popup on the first frame after the
            // connection drops. The flag is reset once the connection returns, so the next outage
            // shows the popup again.
            if (!HaveNetworkConnection())
            {
                if (!_bInternetProgressMessageShown)
                {
                    _bInternetProgressMessageShown = true;

                    // Pushes the popup on top of the current screen with a fixed 512x300 size,
                    // centred at 0,0, and plays the menu confirmation sound.
                    Screen_PopUp.ShowPopup(string.Empty, "_NO_INTERNET_PROGRESS", GotoScreenInfo.GotoScreenMode.PUSH_Top, ScreenAction.ScreenActionID.Transition_Center);
                    Screen_PopUp.Instance.PopUpHeight = 300;
                    Screen_PopUp.Instance.PopUpWidth = 512;
                    Screen_PopUp.Instance.PopUpXPosition = 0;
                    Screen_PopUp.Instance.PopUpYPosition = 0;
                    AudioManager.Instance.CreateAudioAndPlay(GlobalParams._sndMenuOK, GlobalParams._sndChannelMenuFX, false, null);
                }
            }
            else
            {
                _bInternetProgressMessageShown = false;
            }
        }

        /// <summary>
        /// Must be called before any command, because the accessors below and most Cmd_ methods
        /// read _loginInfo. The guest-data setup runs only on the first call, while _loginInfo is
        /// still null.
        /// </summary>
        public void Init(string adminKey, string secretKey, string apiKey)
        {
            PlatformNetworkManager.Instance.Init(adminKey, secretKey, apiKey);

            if (_loginInfo == null)
            {
                _loginInfo = new GuestUserData();
                _loginProcessIsRunning = false;
                _signUpProcessIsRunning = false;
                // Saves the GUID that the new, empty GuestUserData holds before the file can
                // overwrite it.
                string backupGuid = _loginInfo.UniqueGuid;
                // If the file cannot be loaded, the fresh record is written out instead. If that
                // write also fails, the GUID is cleared so an unsaved identity is not used.
                if (JSONSerializer.LoadJSONObjectFromFile("UserGuestData.json", _loginInfo) ==
                    JSONSerializerResult.Failed)
                {
                    if (
                        JSONSerializer.SaveJSONObjectToFile("UserGuestData.json", _loginInfo) ==
                        JSONSerializerResult.Failed)
                    {
                        _loginInfo.UniqueGuid = string.Empty;
                    }
                }
                else if (_loginInfo.UniqueGuid == string.Empty)
                {
                    _loginInfo.UniqueGuid = backupGuid;

                    if (JSONSerializer.SaveJSONObjectToFile("UserGuestData.json", _loginInfo) ==
                        JSONSerializerResult.Failed)
                    {
                        _loginInfo.UniqueGuid = string.Empty;
                    }
                }

                // Social SDKs are set up once, together with the guest data. Facebook gets
                // OnSocialMediaFeedbackMessage as its message callback.
                Twitter.Instance.Init();
                FacebookValbeza.Instance.Init(OnSocialMediaFeedbackMessage);
            }
        }

        // Public Functions
        public bool HaveKeys()
        {
            return PlatformNetworkManager.Instance.HaveKeys();
        }

        public bool HaveNetworkConnection()
        {
            return _isNetworkOn;
        }

        /// <summary>
        /// A login exists when a PlatformUser name is stored. That name does not need a live
        /// session.
        /// </summary>
        public bool HaveLogin()
        {
            return _loginInfo != null && !String.IsNullOrEmpty(_loginInfo.PlatformUser);
        }

        /// <summary>
        /// Returns the transaction id of the authentication request, or -1 in every other case. The
        /// other cases are: no stored user, a login already running, or an already valid session.
        /// With a valid session it only requests the profile again.
        /// </summary>
        public int Login()
        {
            if (HaveLogin())
            {
                if (_loginProcessIsRunning == false)
                {
                    if (!IsLogged())
                    {
                        _loginProcessIsRunning = true;

                        // Authenticates with the stored platform credentials. The result arrives
                        // in OnSuccessUser or OnExceptionUser, because this object is passed as
                        // the listener.
                        int tId = PlatformNetworkManager.Instance.AuthenticateUser(_loginInfo.PlatformUser, _loginInfo.Password, this);

                        return tId;

                    }
                    else
                    {
                        Cmd_GetProfileName();
                    }
                }
            }
            else
            {
            }

            return -1;
        }

        /// <summary>
        /// Counts as logged in only when all three hold: a stored user, a fetched profile name, and
        /// a valid platform session. Most Cmd_ methods use this test to decide whether to send or
        /// queue.
        /// </summary>
        public bool IsLogged()
        {
            return HaveLogin() && !String.IsNullOrEmpty(_loginInfo.ProfileName) && PlatformNetworkManager.Instance.IsValidSession();
        }

        /// <summary>
        /// Compares a challenge participant's username against the local user. It is false whenever
        /// there is no session.
        /// </summary>
        public bool itsMe(string username)
        {
            return IsLogged() && username == _loginInfo.PlatformUser;
        }

        /// <summary>
        /// A user with a stored platform account but no email counts as a guest.
        /// </summary>
        public bool IsGuestUser()
        {
            return HaveLogin() && String.IsNullOrEmpty(_loginInfo.Email);
        }

        /// <summary>
        /// Clears the identity and resets both process flags and the persisted game state. It then
        /// logs out of Facebook and saves the emptied record, so the next launch starts without a
        /// login. _loginInfo must already exist.
        /// </summary>
        public void LogOut()
        {
            _loginInfo.PlatformUser = String.Empty;
            _loginInfo.Credentials = 0;
            _loginInfo.ProfileName = String.Empty;
            _loginInfo.Email = string.Empty;
            _loginInfo.ValbezaPass = string.Empty;
            _signUpProcessIsRunning = false;
            _loginProcessIsRunning = false;
            PersistenceManager.Reset();

            FacebookValbeza.Instance.Logout();

            JSONSerializer.SaveJSONObjectToFile("UserGuestData.json", _loginInfo);
        }

        /// <summary>
        /// True once the server has returned a positive ValbezaUser credential level.
        /// Cmd_UpdateCredentials and Cmd_LoginWithFacebook reset that level to 0 until the reply
        /// arrives.
        /// </summary>
        public bool IsLoggedInRalreVio()
        {
            return GetCredentials() > 0;
        }

        public int GetCredentials()
        {
            return _loginInfo != null ? _loginInfo.Credentials : 0;
        }

        public string GetUserName()
        {
            return _loginInfo != null ? _loginInfo.PlatformUser : String.Empty;
        }

        public string GetProfileName()
        {
            return _loginInfo != null
                       ? _loginInfo.ProfileName
                       : String.Empty;
        }

        public string GetGuid()
        {
            return _loginInfo != null ? _loginInfo.UniqueGuid : string.Empty;
        }

        /// <summary>
        /// Unlike the neighbouring accessors, this one has no null check on _loginInfo.
        /// </summary>
        public string GetFacebookId()
        {
            return (_loginInfo.FacebookId);
        }

        /// <summary>
        /// Only stores the id locally. Cmd_SetDeviceId sends it to the server.
        /// </summary>
        public void SetDeviceId(string deviceID)
        {
            _loginInfo.DeviceId = deviceID;
        }

        public void GetFacebookFriends()
        {
            if (HaveLogin() && IsLogged())
            {
            }
        }

        public bool IsCustomDataInConflictWithFacebook()
        {
            return false;
        }

        /// <summary>
        /// Stores email and password locally and saves them. Nothing is sent until
        /// Cmd_UpdateCredentials or Cmd_GetProfileName runs.
        /// </summary>
        public void setLoginInfo(string email, string password)
        {
            _loginInfo.ValbezaPass = password;
            _loginInfo.Email = email;
            JSONSerializer.SaveJSONObjectToFile("UserGuestData.json", _loginInfo);
        }

        public string getEmail()
        {
            return _loginInfo != null ? _loginInfo.Email : String.Empty;
        }

        public void Cmd_GetServerInfo()
        {
            // Sent without any login check, so it can run before authentication.
            var scheduler = ClientMessageScheduler.Instance;

            // The doubled braces are escapes for string.Format. The message is
            // {"Command":"GameInfo","Version":""}.
            scheduler.ScheduleMessage(
                string.Format(
                    "{{\"{0}\":\"{1}\",\"{2}\":\"{3}\"}}", k_Command_Command, k_Command_GameInfo, k_Attrib_Version,
                    string.Empty), 0, -1);
        }

        public void Cmd_NewGuestUser()
        {
            // Only one sign-up may run at a time, and only when no user is stored.
            // OnReceiveNewGuestUser clears the flag.
            if (_signUpProcessIsRunning == false && !HaveLogin())
            {
                _signUpProcessIsRunning = true;

                var j = new JSONClass();

                j.Add(k_Command_Command, k_Command_NewGuestUser);

                ClientMessageScheduler.Instance.ScheduleMessage(j, 0, -1);
            }
        }

        public void Cmd_SetProfileName(string newName)
        {
            // Dropped silently when there is no session. Nothing is queued, and the caller gets no
            // result.
            if (IsLogged())
            {
                var j = new JSONClass();

                j.Add(k_Command_Command, k_Command_NewProfileName);
                j.Add(k_Attrib_UserName, _loginInfo.PlatformUser);
                j.Add(k_Attrib_ProfileName, newName);

                ClientMessageScheduler.Instance.ScheduleMessage(j, 0, -1);
            }
        }

        /// <summary>
        /// Returns false without sending anything when there is no session. On true, the reply
        /// arrives through OnGetGameEventsEvent.
        /// </summary>
        public bool Cmd_GetGameEvents()
        {
            if (IsLogged())
            {
                var j = new JSONClass();

                j.Add(k_Command_Command, k_Command_GetGameEvents);
                j.Add(k_Attrib_UserName, _loginInfo.PlatformUser);

                ClientMessageScheduler.Instance.ScheduleMessage(j, 10, 5);

                return true;
            }

            return false;
        }

        public bool Cmd_RegisterForGameEvent(string gameEvent, string teamName, int selectedPlayer)
        {
            if (IsLogged())
            {
                var j = new JSONClass();

                j.Add(k_Command_Command, k_Command_RegisterForGameEvent);
                j.Add(k_Attrib_UserName, _loginInfo.PlatformUser);
                j.Add(k_Attrib_GameEvent, gameEvent);
                j.Add(k_Attrib_Team, teamName);
                // The player index is sent as a string, for example 3 becomes "3".
                j.Add(k_Attrib_Player, Convert.ToString(selectedPlayer));

                ClientMessageScheduler.Instance.ScheduleMessage(j, 10, 5);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns whether the request was scheduled. The reply updates
        /// PersistenceManager.RankingPosition before OnGetGeneralRankinEvent fires.
        /// </summary>
        public bool Cmd_GetGeneralRanking()
        {
            if (IsLogged())
            {
                var j = new JSONClass();

                j.Add(k_Command_Command, k_Command_GetGeneralRanking);
                j.Add(k_Attrib_UserName, _loginInfo.PlatformUser);

                ClientMessageScheduler.Instance.ScheduleMessage(j, 10, 5);

                return true;
            }

            return false;
        }

        /// <summary>
        /// The message is always built, and is either sent or queued. Each game name becomes one
        /// element of the Game array, so an empty list sends an empty array.
        /// </summary>
        public void Cmd_GetGameRanking(List<string> aGames)
        {
            
                var j = new JSONClass();

                j.Add(k_Command_Command, k_Command_GetGameRanking);
                j.Add(k_Attrib_UserName, _loginInfo.PlatformUser);
                var aArray = new JArray();
                foreach (var game in aGames)
                {
                    aArray.Add(game);
                }
                j.Add(k_Attrib_Game, aArray);
                if (IsLogged())
                {
                    
                    ClientMessageScheduler.Instance.ScheduleMessage(j, 10, 5);
                    
                }
                else
                {
                    _pendingForUserMessages.AddLast(j);
                }
        }

        /// <summary>
        /// Like the other boolean Cmd_ methods, it returns false and sends nothing without a
        /// session.
        /// </summary>
        public bool Cmd_GetTeamRanking(string team)
        {
            if (IsLogged())
            {
                var j = new JSONClass();

                j.Add(k_Command_Command, k_Command_GetTeamRanking);
                j.Add(k_Attrib_UserName, _loginInfo.PlatformUser);
                j.Add(k_Attrib_Team, team);

                ClientMessageScheduler.Instance.ScheduleMessage(j, 0, -1);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Sends the challenge id as a string, with no login check and no reply handler in
        /// OnSuccessRunCode.
        /// </summary>
        public void Cmd_DeleteChallenge(Challenge chg)
        {
            var j = new JSONClass();

            j.Add(k_Command_Command, k_Command_DeleteChallenge);
            j.Add(k_Attrib_IdChallenge, chg.ID.ToString());

            ClientMessageScheduler.Instance.ScheduleMessage(j, 0, -1);
        }

        /// <summary>
        /// The bought players are sent as serialized text, together with the current coin count, so
        /// the server receives both in one message.
        /// </summary>
        public void Cmd_UpdatePlayersBought(Framework.IO.JSONClass boughtPlayers)
        {
            var j = new JSONClass();

            j.Add(k_Command_Command, k_Command_UpdatePlayersBought);
            j.Add(k_Attrib_UserName, _loginInfo.PlatformUser);
            j.Add(k_Attrib_PlayersBought, boughtPlayers.ToString());
            j.Add(k_Attrib_Coins, PersistenceManager.Instance.Coins.ToString());
            if (IsLogged())
            {
                ClientMessageScheduler.Instance.ScheduleMessage(j, 0, -1);
            }
            else
            {
                _pendingForUserMessages.AddLast(j);
            }
        }

        public void Cmd_UpdateBoughtDunks()
        {
            var j = new JSONClass();

            j.Add(k_Command_Command, k_Command_UpdateBoughtDunks);
            j.Add(k_Attrib_UserName, _loginInfo.PlatformUser);
            // Bought dunks are joined with ';', so ["a","b"] is sent as "a;b".
            j.Add(k_Attrib_BoughtDunks, string.Join(";", PersistenceManager.Instance.BoughtDunks.ToArray()));
            j.Add(k_Attrib_Coins, PersistenceManager.Instance.Coins.ToString());
            if (IsLogged())
            {
                ClientMessageScheduler.Instance.ScheduleMessage(j, 0, -1);
            }
            else
            {
                _pendingForUserMessages.AddLast(j);
            }
        }

        /// <summary>
        /// The challenge commands have no login check and are never queued. Their replies go to
        /// OnSubmitChallenge.
        /// </summary>
        public void Cmd_SubmitChallenge(string challenged, string game, string gameEvent)
        {
            var j = new JSONClass();

            j.Add(k_Command_Command, k_Command_SubmitChallenge);
            j.Add(k_Attrib_UserName, _loginInfo.PlatformUser);
            // For a direct challenge, the local user is both the sender and the challenger.
            j.Add(k_Attrib_Challenger, _loginInfo.PlatformUser);
            j.Add(k_Attrib_Challenged, challenged);
            j.Add(k_Attrib_Game, game);
            j.Add(k_Attrib_GameEvent, gameEvent);

            ClientMessageScheduler.Instance.ScheduleMessage(j, 10, 5);
        }

        /// <summary>
        /// Targets a friend by email. The reply is handled like every other challenge submission.
        /// </summary>
        public void Cmd_SubmitFriendChallenge(string userMail, string game, string gameEvent)
        {
            var j = new JSONClass();

            j.Add(k_Command_Command, k_Command_SubmitFriendChallenge);
            j.Add(k_Attrib_UserName, _loginInfo.PlatformUser);
            j.Add(k_Attrib_Email, userMail);
            j.Add(k_Attrib_Game, game);
            j.Add(k_Attrib_GameEvent, gameEvent);

            ClientMessageScheduler.Instance.ScheduleMessage(j, 10, 5);
        }

        public void Cmd_SubmitChallengeByFacebook(string facebookId, string game, string gameEvent)
        {
            var j = new JSONClass();

            j.Add(k_Command_Command, k_Command_SubmitFriendChallengeByFacebook);
            j.Add(k_Attrib_UserName, _loginInfo.PlatformUser);
            j.Add(k_Attrib_FacebookId, facebookId);
            j.Add(k_Attrib_Game, game);
            j.Add(k_Attrib_GameEvent, gameEvent);
            ClientMessageScheduler.Instance.ScheduleMessage(j, 10, 5);
        }
        /// <summary>
        /// Names no opponent. The server's reply carries the challenger and challenged that
        /// OnSubmitChallenge stores.
        /// </summary>
        public void Cmd_SubmitRandomChallenge(string game, string gameEvent)
        {
            var j = new JSONClass();

            j.Add(k_Command_Command, k_Command_SubmitRandomChallenge);
            j.Add(k_Attrib_UserName, _loginInfo.PlatformUser);
            j.Add(k_Attrib_Game, game);
            j.Add(k_Attrib_GameEvent, gameEvent);

            ClientMessageScheduler.Instance.ScheduleMessage(j, 10, 5);
        }

        public void Cmd_SubmitFriendChallengeByNickName(string nickname, string game, string gameEvent)
        {
            var j = new JSONClass();

            j.Add(k_Command_Command, k_Command_SubmitFriendChallengeByNickName);
            j.Add(k_Attrib_UserName, _loginInfo.PlatformUser);
            j.Add(k_Attrib_ProfileName, nickname);
            j.Add(k_Attrib_Game, game);
            j.Add(k_Attrib_GameEvent, gameEvent);

            ClientMessageScheduler.Instance.ScheduleMessage(j, 10, 5);
        }

        /// <summary>
        /// On success, OnGetChallenges splits the returned list into pending and resolved arrays.
        /// </summary>
        public bool Cmd_GetChallenges()
        {
            if (IsLogged())
            {
                var j = new JSONClass();

                j.Add(k_Command_Command, k_Command_GetChallenges);
                j.Add(k_Attrib_UserName, _loginInfo.PlatformUser);

                ClientMessageScheduler.Instance.ScheduleMessage(j, 10, 5);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Queued when there is no session, so a team picked before login reaches the server once
        /// the profile has loaded.
        /// </summary>
        public void Cmd_SetTeam(string team, int actualPlayer)
        {
            var j = new JSONClass();

            j.Add(k_Command_Command, k_Command_SetTeam);
            j.Add(k_Attrib_UserName, _loginInfo.PlatformUser);
            j.Add(k_Attrib_Team, team);
            j.Add(k_Attrib_Player, Convert.ToString(actualPlayer));
            if (IsLogged())
            {
                ClientMessageScheduler.Instance.ScheduleMessage(j, 0, -1);
            }
            else
            {
                _pendingForUserMessages.AddLast(j);
            }
        }

        public void Cmd_ChangePushService(bool enabled)
        {
            var j = new JSONClass();

            j.Add(k_Command_Command, k_Command_ChangePushService);
            // Convert.ToString on a bool gives "True" or "False".
            j.Add(k_Attrib_PushService, Convert.ToString(enabled));
            j.Add(k_Attrib_UserName, _loginInfo.PlatformUser);

            ClientMessageScheduler.Instance.ScheduleMessage(j, 0, -1);
        }

        /// <summary>
        /// Does nothing when no device id has been stored. The platform is always reported as
        /// "Android".
        /// </summary>
        public void Cmd_SetDeviceId()
        {
            if (!string.IsNullOrEmpty(_loginInfo.DeviceId))
            {
                var j = new JSONClass();

                j.Add(k_Command_Command, k_Command_SetDeviceId);
                j.Add(k_Attrib_DeviceId, _loginInfo.DeviceId);
                j.Add(k_Attrib_UserName, _loginInfo.PlatformUser);
                j.Add(k_Attrib_Phone, "Android");

                if (IsLogged())
                {
                    ClientMessageScheduler.Instance.ScheduleMessage(j, 0, -1);
                }
                else
                {
                    _pendingForUserMessages.AddLast(j);
                }
            }
            else
            {
            }
        }

        /// <summary>
        /// Sends the locally stored email and password. Credentials drops to 0 until
        /// OnUpdateCredentials writes back the server's value, so IsLoggedInRalreVio reads false in
        /// between.
        /// </summary>
        public void Cmd_UpdateCredentials()
        {
            var j = new JSONClass();

            j.Add(k_Command_Command, k_Command_UpdateCredentials);
            j.Add(k_Attrib_UserName, _loginInfo.PlatformUser);
            j.Add(k_Attrib_Password, _loginInfo.ValbezaPass);
            j.Add(k_Attrib_Email, _loginInfo.Email);

            _loginInfo.Credentials = 0;

            if (IsLogged())
            {
                ClientMessageScheduler.Instance.ScheduleMessage(j, 0, -1);
            }
            else
            {
                _pendingForUserMessages.AddLast(j);
            }
        }

        /// <summary>
        /// Carries an email and an empty Game value. The reply is cast to eNetworkResultCode for
        /// OnUserAllowedToPlayGameEvent.
        /// </summary>
        public void Cmd_IsUserAllowedToPlayGame(string email)
        {
            var j = new JSONClass();

            j.Add(k_Command_Command, k_Command_IsUserAllowedToPlayGame);
            j.Add(k_Attrib_Email, email);
            j.Add(k_Attrib_Game, string.Empty);

            if (IsLogged())
            {
                ClientMessageScheduler.Instance.ScheduleMessage(j, 0, -1);
            }
            else
            {
                _pendingForUserMessages.AddLast(j);
            }
        }

        /// <summary>
        /// Personal details come from GamesWeekUserInfo, and the team comes from
        /// PersistenceManager. None of these values come from _loginInfo.
        /// </summary>
        public void Cmd_RegisterGWUserWithScore(string score)
        {
            var j = new JSONClass();

            j.Add(k_Command_Command, k_Command_RegisterGWUserWithScore);
            j.Add(k_Attrib_Email, GamesWeekUserInfo.Instance.Email);
            j.Add(k_Attrib_Score, score);
            j.Add(k_Attrib_Game, string.Empty);
            j.Add(k_Attrib_ProfileName, GamesWeekUserInfo.Instance.Nick);
            j.Add(k_Attrib_Name, GamesWeekUserInfo.Instance.Name);
            j.Add(k_Attrib_Surname, GamesWeekUserInfo.Instance.SurName);
            j.Add(k_Attrib_Team, PersistenceManager.Instance.Team);


            if (IsLogged())
            {
                ClientMessageScheduler.Instance.ScheduleMessage(j, 0, -1);
            }
            else
            {
                _pendingForUserMessages.AddLast(j);
            }
        }

        /// <summary>
        /// Reads the id from FacebookValbeza.Instance.UserData, so the Facebook login must already
        /// be complete. The reply is handled by OnUpdateCredentials.
        /// </summary>
        public void Cmd_LoginWithFacebook()
        {
            var j = new JSONClass();

            j.Add(k_Command_Command, k_Command_LoginWithFacebook);
            j.Add(k_Attrib_UserName, _loginInfo.PlatformUser);
            j.Add(k_Attrib_FacebookId, FacebookValbeza.Instance.UserData.id);

            _loginInfo.Credentials = 0;

            if (IsLogged())
            {
                ClientMessageScheduler.Instance.ScheduleMessage(j, 0, -1);
            }
            else
            {
                _pendingForUserMessages.AddLast(j);
            }
        }

        /// <summary>
        /// Depends on PersistenceManager.CurrentChallenge, which OnSubmitChallenge sets. A null
        /// GameEvent is sent as an empty string.
        /// </summary>
        public void Cmd_SubmitChallengeResult(JSONClass result)
        {
            var j = new JSONClass();

            j.Add(k_Command_Command, k_Command_SubmitChallengeResult);
            j.Add(k_Attrib_UserName, _loginInfo.PlatformUser);
            j.Add(k_Attrib_Challenged, PersistenceManager.Instance.CurrentChallenge.Challenged);
            j.Add(k_Attrib_Challenger, PersistenceManager.Instance.CurrentChallenge.Challenger);
            j.Add(k_Attrib_Game, result[k_Attrib_Game]);
            j.Add(k_Attrib_GameEvent, PersistenceManager.Instance.CurrentChallenge.GameEvent == null ? string.Empty : PersistenceManager.Instance.CurrentChallenge.GameEvent);
            j.Add(k_Attrib_IdChallenge, PersistenceManager.Instance.CurrentChallenge.ID.ToString());
            // The full result object is nested as-is, and its Game value is also copied to the top
            // level.
            j.Add(k_Attrib_Result, result);

            ClientMessageScheduler.Instance.ScheduleMessage(j, 0, -1);
        }

        /// <summary>
        /// Only sent when logged in. Stats are serialized to text, and the coin count and team are
        /// included.
        /// </summary>
        public void Cmd_UpdateStats()
        {
            if (IsLogged())
            {
                var j = new JSONClass();

                j.Add(k_Command_Command, k_Command_UpdateStats);
                j.Add(k_Attrib_UserName, _loginInfo.PlatformUser);
                j.Add(k_Attrib_Stats, PersistenceManager.Instance.getStatsAsJSON().ToString());
                j.Add(k_Attrib_Coins, PersistenceManager.Instance.Coins.ToString());
                j.Add(k_Attrib_Team, PersistenceManager.Instance.Team);

                ClientMessageScheduler.Instance.ScheduleMessage(j, 10, 5);
            }
        }

        /// <summary>
        /// Each friend becomes an object holding FacebookId and Name, so two friends make a
        /// two-element Friends array. No handler for this command appears in OnSuccessRunCode.
        /// </summary>
        public void Cmd_CheckFacebookUsers(List<FacebookFriend> friends)
        {
            JSONClass j = new JSONClass();
            JArray friendsList = new JArray();

            j.Add(k_Command_Command, k_Command_CheckFacebookUsers);

            foreach (FacebookFriend fb in friends)
            {
                var npcObj = new JSONClass();

                npcObj.Add(k_Attrib_FacebookId, fb.id);
                npcObj.Add(k_Attrib_Name, fb.name);

                friendsList.Add(npcObj);
            }

            j.Add(k_Attrib_Friends, friendsList);
            ClientMessageScheduler.Instance.ScheduleMessage(j, 0, -1);
        }

        /// <summary>
        /// A null PlatformUser is sent as an empty string.
        /// </summary>
        public void Cmd_LinkFacebookUsers()
        {
            JSONClass j = new JSONClass();

            j.Add(k_Command_Command, k_Command_LinkFacebookUsers);
            j.Add(k_Attrib_FacebookId, FacebookValbeza.Instance.UserData.id);
            j.Add(k_Attrib_UserName, (_loginInfo.PlatformUser != null) ? _loginInfo.PlatformUser : string.Empty);

            ClientMessageScheduler.Instance.ScheduleMessage(j, 0, -1);
        }

        #region Private Server Functions

        /// <summary>
        /// Called from Login and OnSuccessUser. Missing password or email are replaced with fixed
        /// placeholder values so both keys are always present. It always returns -1.
        /// </summary>
        private int Cmd_GetProfileName()
        {
            JSONClass j = new JSONClass();
            j.Add(k_Command_Command, k_Command_GetProfileName);
            j.Add(k_Attrib_UserName, _loginInfo.PlatformUser);
            if (_loginInfo.ValbezaPass != null)
            {
                j.Add(k_Attrib_Password, _loginInfo.ValbezaPass);
            }
            else
            {
                j.Add(k_Attrib_Password, "algo");
            }

            if (_loginInfo.Email != null)
            {
                j.Add(k_Attrib_Email, _loginInfo.Email);
            }
            else
            {
                j.Add(k_Attrib_Email, "user@customer.example");
            }

            ClientMessageScheduler.Instance.ScheduleMessage(j, 0, -1);

            return -1;
        }

        #endregion

        #region Success Process Functions

        /// <summary>
        /// Entry point for every successful server reply. The echoed Command value selects the
        /// handler, and commands not listed here are ignored.
        /// </summary>
        public void OnSuccessRunCode(int transactionId, JSONClass jsonclass)
        {
            var cmd = (string) jsonclass[k_Command_Command];

            switch (cmd)
            {
                case k_Command_GetChallenges:
                    OnGetChallenges(jsonclass, transactionId);
                    break;

                case k_Command_GetProfileName:
                    OnGetProfileName(jsonclass, transactionId);
                    break;

                case k_Command_GameInfo:
                    OnReceiveGameInfo(jsonclass, transactionId);
                    break;

                case k_Command_NewGuestUser:
                    OnReceiveNewGuestUser(jsonclass, transactionId);
                    break;

                case k_Command_NewProfileName:
                    OnNewProfileName(jsonclass, transactionId);
                    break;

                case k_Command_GetGeneralRanking:
                    OnGetGeneralRanking(jsonclass, transactionId);
                    break;

                case k_Command_GetTeamRanking:
                    OnGetTeamRanking(jsonclass, transactionId);
                    break;

                case k_Command_GetGameRanking:
                    OnGetGameRanking(jsonclass, transactionId);
                    break;

                case k_Command_GetGameEvents:
                    OnGetGameEvents(jsonclass, transactionId);
                    break;
                   
                case k_Command_SubmitChallenge:
                case k_Command_SubmitRandomChallenge:
                case k_Command_SubmitFriendChallenge:
                case k_Command_SubmitFriendChallengeByFacebook:
                case k_Command_SubmitFriendChallengeByNickName:
                    OnSubmitChallenge(jsonclass, transactionId);
                    break;

                case k_Command_UpdateCredentials:
                    OnUpdateCredentials(jsonclass, transactionId);
                    break;

                // A Facebook login reply has the same shape as a credentials update, so both share
                // one handler.
                case k_Command_LoginWithFacebook:
                    OnUpdateCredentials(jsonclass, transactionId);
                    break;

                case k_Command_LinkFacebookUsers:
                    OnLinkFacebookUsers(jsonclass, transactionId);
                    break;
                case k_Command_IsUserAllowedToPlayGame:
                    OnUserAllowedToPlayGame(jsonclass, transactionId);
                    break;
                case k_Command_RegisterGWUserWithScore:
                    OnRegisterGWUserWithScore(jsonclass, transactionId);
                    break;
                case k_Command_RegisterForGameEvent:
                    OnRegisterForGameEvent(jsonclass, transactionId);
                    break;
            }
        }

        /// <summary>
        /// Only a Result of 0 updates the stored name. On failure, the event reports the name that
        /// was kept.
        /// </summary>
        private void OnNewProfileName(JSONClass jsonclass, int transactionId)
        {
            var responseCode = jsonclass[k_Attrib_Result].AsInt;

            if (responseCode == 0)
            {
                _loginInfo.ProfileName = (string) jsonclass[k_Attrib_ProfileName];

                if (OnProfileNameEvent != null)
                {
                    OnProfileNameEvent(true, true, _loginInfo.ProfileName);
                }
            }
            else
            {
                if (OnProfileNameEvent != null)
                {
                    OnProfileNameEvent(false, true, _loginInfo.ProfileName);
                }
            }
        }

        /// <summary>
        /// Close handler for the Facebook-link question raised by OnGetProfileName. Yes links the
        /// accounts, and any other answer logs out of Facebook.
        /// </summary>
        void _OnDialogFBLinkQuestionCLose(Screen_DialogBehaviour.eDialogResult result)
        {
            if (result == Screen_DialogBehaviour.eDialogResult.YES)
            {
                Cmd_LinkFacebookUsers();
            }
            else
            {
                FacebookValbeza.Instance.Logout();
            }
        }

        /// <summary>
        /// Completes the login. On success it restores the profile, Facebook link, stats, coins,
        /// purchases and team from the reply. On failure, or when no user is stored, it discards
        /// the account and requests a new guest. In both cases it then reports the outcome and
        /// flushes queued commands.
        /// </summary>
        private void OnGetProfileName(JSONClass jsonclass, int transactionId)
        {
            var responseCode = jsonclass[k_Attrib_Result].AsInt;

            if (responseCode == 0 && HaveLogin())
            {
                _loginInfo.ProfileName = (string) jsonclass[k_Attrib_ProfileName];
                _loginInfo.Credentials = jsonclass[k_Attrib_ValbezaUser].AsInt;
                _loginInfo.FacebookId = (string) jsonclass[k_Attrib_FacebookId];

                // Three Facebook cases. With no linked id on the server, ask the user whether to
                // link. With a matching id on an account that has credentials, link again.
                // Otherwise, log out and show the already-linked error.
                if (FacebookValbeza.Instance.isLoggedIn())
                {
                    if (string.IsNullOrEmpty(_loginInfo.FacebookId))
                    {
                        Screen_DialogBehaviour.StartDialog(string.Empty, "_FACEBOOK_ASK_FOR_LINKING", new Screen_DialogBehaviour.OnCloseDelegate(_OnDialogFBLinkQuestionCLose), Screen_DialogBehaviour.eDialogFlags.ShowYes | Screen_DialogBehaviour.eDialogFlags.ShowNo | Screen_DialogBehaviour.eDialogFlags.AlignVertical, 730, 516);
                    }
                    else if (FacebookValbeza.Instance.UserData != null && !string.IsNullOrEmpty(FacebookValbeza.Instance.UserData.id) &&
                             FacebookValbeza.Instance.UserData.id == _loginInfo.FacebookId && IsLoggedInRalreVio())
                    {
                        Cmd_LinkFacebookUsers();
                    }
                    else
                    {
                        FacebookValbeza.Instance.Logout();
                        Screen_PopUp.ShowPopup("_ERROR", "_ERROR_FB_ACCOUNT_LINKED", GotoScreenInfo.GotoScreenMode.PUSH_Remove_Current, ScreenAction.ScreenActionID.Transition_Center);
                        Screen_PopUp.Instance.PopUpHeight = 300;
                        Screen_PopUp.Instance.PopUpWidth = 512;
                        Screen_PopUp.Instance.PopUpXPosition = 0;
                        Screen_PopUp.Instance.PopUpYPosition = 0;
                    }
                }
                else
                {
                    FacebookValbeza.Instance.Logout();
                }

                // This must be done after LinkFacebookUsers
                Cmd_SetDeviceId();

                // Stats and bought players are only replaced when the reply carries entries, so an
                // empty object keeps the local data.
                if (jsonclass[k_Attrib_Stats].AsObject.Count > 0)
                {
                    PersistenceManager.Instance.setStatsFromJSON(jsonclass[k_Attrib_Stats].AsObject);
                }

                PersistenceManager.Instance.Coins = jsonclass[k_Attrib_Coins].AsInt;
                if (jsonclass[k_Attrib_PlayersBought].AsObject.Count > 0)
                {
                    Framework.IO.JSONNode tmpNode = Framework.IO.JSONNode.Parse(jsonclass[k_Attrib_PlayersBought].AsObject.ToString());
                    PersistenceManager.Instance.BoughtPlayers = tmpNode.AsObject;
                }
                PersistenceManager.Instance.FillBoughtDunks(jsonclass[k_Attrib_BoughtDunks].Value);
                string team = (string)jsonclass[k_Attrib_Team];
                Team realTeam = null;
                // The Player attribute is an index into the team's Players array. It is read only
                // when the team name resolves to a known Team.
                if (!string.IsNullOrEmpty(team))
                {
                    realTeam = TeamsData.Instance.getTeam(team);
                }
                if (realTeam!=null)
                {
                    PersistenceManager.Instance.Team = team;
                    PersistenceManager.Instance.PlayerDesc = realTeam.Players[jsonclass[k_Attrib_Player].AsInt];
                }
                else
                {
                    PersistenceManager.Instance.Team = string.Empty;
                    Debug.LogError("Team is empty. This should not happen!!!");
                }
                PersistenceManager.Instance.storePlayer();

            }
            else
            {
                // Reached when the reply failed or no user is stored. The old identity is cleared
                // and a new guest sign-up is started.
                Instance.LogOut();
                Instance.Cmd_NewGuestUser();
                PersistenceManager.Reset();
            }

            // A reply that completes Login raises OnLoginEvent. A stand-alone profile read raises
            // OnProfileNameEvent instead.
            if (_loginProcessIsRunning)
            {
                _loginProcessIsRunning = false;

                if (OnLoginEvent != null)
                {
                    OnLoginEvent(_loginInfo.Credentials > 0);
                }
            }
            else
                if (OnProfileNameEvent != null)
                {
                    OnProfileNameEvent(responseCode == 0 && HaveLogin(), false, _loginInfo.ProfileName);
                }

            // Sends every queued command now that a user exists. Each one is stamped with
            // PlatformUser first, and the first element is removed after each send so the order is
            // kept.
            while (_pendingForUserMessages.Count > 0)
            {
                JSONClass m = _pendingForUserMessages.First.Value;

                m.Add(k_Attrib_UserName, _loginInfo.PlatformUser);
                ClientMessageScheduler.Instance.ScheduleMessage(m, 0, -1);
                _pendingForUserMessages.RemoveFirst();
            }
        }

        /// <summary>
        /// Shared by UpdateCredentials and LoginWithFacebook. On Result 0 it stores the credential
        /// level. If the server returns a different platform user, the local identity switches to
        /// that account.
        /// </summary>
        private void OnUpdateCredentials(JSONClass jsonclass, int transactionId)
        {
            var responseCode = jsonclass[k_Attrib_Result].AsInt;
    
            if (responseCode == 0)
            {
                _loginInfo.Credentials = jsonclass[k_Attrib_ValbezaUser].AsInt;
      

                // The server answered with another account, for example an email that belongs to
                // an existing user. The local user, password, profile, Facebook id, coins and team
                // are replaced, and the scheduler is reset.
                if (_loginInfo.Credentials > 0 && jsonclass[k_Attrib_UserName].Value.Equals(_loginInfo.PlatformUser) == false)
                {
                    var tempfbId = _loginInfo.FacebookId;
                    _loginInfo.PlatformUser = (string) jsonclass[k_Attrib_UserName];
                    _loginInfo.ProfileName = (string) jsonclass[k_Attrib_ProfileName];
                    _loginInfo.Password = (string) jsonclass[k_Attrib_Password];
                    _loginInfo.FacebookId = (string) jsonclass[k_Attrib_FacebookId];
                    // Facebook is logged out when the adopted account carries a different Facebook
                    // id from the one held before.
                    if (tempfbId != _loginInfo.FacebookId)
                    {
                        FacebookValbeza.Instance.Logout();
                    }
                    var team = (string)jsonclass[k_Attrib_Team];
                    PersistenceManager.Instance.Coins = jsonclass[k_Attrib_Coins].AsInt;
                    Team theActulaTeam = null;
                    if (!string.IsNullOrEmpty(team))
                    {
                        theActulaTeam = TeamsData.Instance.getTeam(team);
                    }
                    if (theActulaTeam!=null)
                    {
                        PersistenceManager.Instance.Team = team;
                        PersistenceManager.Instance.PlayerDesc = theActulaTeam.Players[jsonclass[k_Attrib_Player].AsInt];
                    }
                    else
                    {
                        PersistenceManager.Instance.Team = string.Empty;
                    }
                    ClientMessageScheduler.Instance.SendResetMessage();
                }
                // The record is saved on every successful reply, whether or not the account was
                // switched.
                JSONSerializer.SaveJSONObjectToFile("UserGuestData.json", _loginInfo);

                if (jsonclass[k_Attrib_Stats].AsObject.Count > 0)
                {
                    PersistenceManager.Instance.setStatsFromJSON(jsonclass[k_Attrib_Stats].AsObject);
                }

                if (jsonclass[k_Attrib_PlayersBought].AsObject.Count > 0)
                {
                    Framework.IO.JSONNode tmpNode = Framework.IO.JSONNode.Parse(jsonclass[k_Attrib_PlayersBought].AsObject.ToString());
                    PersistenceManager.Instance.BoughtPlayers = tmpNode.AsObject;
                }
                PersistenceManager.Instance.FillBoughtDunks(jsonclass[k_Attrib_BoughtDunks].Value);
                if (OnLoginEvent != null)
                {
                    OnLoginEvent(_loginInfo.Credentials > 0);
                }

                // A new account gets a gift: a random team and a player index chosen from the
                // credential level. Credentials of 1 gives index 1 and the 2-star popup; any other
                // value gives index 2 and the 3-star popup.
                if (jsonclass[k_Attrib_NewUser].AsInt > 0)
                {
                    //Gift
                    Team GitfTeam = TeamsData.Instance.Teams[UnityEngine.Random.Range(0, TeamsData.Instance.Teams.Length)];
                    int GiftPlayer = -1;
                    if (_loginInfo.Credentials == 1)
                    {
                        GiftPlayer = 1;
                        Screen_PopUp.ShowPopup(string.Empty, "_GIFT_2STARS", GotoScreenInfo.GotoScreenMode.PUSH_Remove_All, ScreenAction.ScreenActionID.Transition_Center);
                    }
                    else
                    {
                        GiftPlayer = 2;
                        Screen_PopUp.ShowPopup(string.Empty, "_GIFT_3STARS", GotoScreenInfo.GotoScreenMode.PUSH_Remove_All, ScreenAction.ScreenActionID.Transition_Center);
                    }
                    // Coins are raised by that player's Price before buyPlayer is called with the
                    // same team and index.
                    int GiftAmount = GitfTeam.Players[GiftPlayer].Price;
                    PersistenceManager.Instance.Coins += GiftAmount;
                    PersistenceManager.Instance.buyPlayer(GitfTeam.TeamName, GiftPlayer);
                    if (GiftPlayer >= 0)
                    {
                        // The gift player is equipped only when no team or player is set yet. It
                        // is then stored locally and sent to the server with Cmd_SetTeam.
                        if (String.IsNullOrEmpty(PersistenceManager.Instance.Team)
                         || PersistenceManager.Instance.PlayerDesc == null)
                        {
                            PersistenceManager.Instance.Team = GitfTeam.TeamName;
                            PersistenceManager.Instance.PlayerDesc = TeamsData.Instance.getTeam(GitfTeam.TeamName).Players[GiftPlayer];
                            PersistenceManager.Instance.storePlayer();
                            ApplicationNetwork.Instance.Cmd_SetTeam(GitfTeam.TeamName, GiftPlayer);
                        }
                    }

                }
            }

            // Fires for every Result, including failures. newUser is read from the reply even when
            // the Result is not 0.
            if (OnUpdateCredentialsEvent != null)
            {
                bool newUser = jsonclass[k_Attrib_NewUser].AsInt > 0;
                OnUpdateCredentialsEvent(newUser, responseCode);
            }
        }

        /// <summary>
        /// Passes the raw Result through as eNetworkResultCode, so 2 arrives as
        /// ERROR_FACEBOOKID_USED.
        /// </summary>
        private void OnUserAllowedToPlayGame(JSONClass jsonclass, int transactionId)
        {
            eNetworkResultCode result = (eNetworkResultCode)jsonclass[k_Attrib_Result].AsInt;

            if (OnUserAllowedToPlayGameEvent != null)
            {
                OnUserAllowedToPlayGameEvent(result);
            }
        }

        private void OnRegisterGWUserWithScore(JSONClass jsonclass, int transactionId)
        {
            int result = jsonclass[k_Attrib_Result].AsInt;

            if (OnRegisterGWUserWithScoreEvent != null)
            {
                OnRegisterGWUserWithScoreEvent(result == 0);
            }

            // A non-zero result also shows an error popup whose title ends with the numeric code,
            // for example "... 4".
            if (result != 0)
            {
                Screen_PopUp.ShowPopup(Localization.Get("_ERROR_LOGIN") + " " + result, "_CONTEST_MSG_INVALID_EMAIL", GotoScreenInfo.GotoScreenMode.PUSH_Remove_All, ScreenAction.ScreenActionID.Transition_Center);
            }
        }

        /// <summary>
        /// Only forwards the response code. No local state changes.
        /// </summary>
        private void OnRegisterForGameEvent(JSONClass jsonclass, int transactionId)
        {
            int responseCode = jsonclass[k_Attrib_Result].AsInt;

            if (OnRegisterForGameEventEvent != null)
            {
                OnRegisterForGameEventEvent(responseCode);
            }

            if (responseCode != 0)
            {
            }
        }

        #region Social Feedback Message

        /// <summary>
        /// Callback handed to FacebookValbeza in Init. It fills the generic message box and then
        /// switches to that screen, replacing the current one.
        /// </summary>
        private void OnSocialMediaFeedbackMessage(string strMessage)
        {
            GameScreenManager.Instance.GetScreen((int)GameScreenManager.ScreenID.GenericMessageBox).GetComponent<Screen_GenericMessageBoxBehaviour>().ShowMessage(strMessage);

            // Change Screen To GenericMessageBox
            GameScreenManager.Instance.GotoScreen((int)GameScreenManager.ScreenID.GenericMessageBox, 3, GotoScreenInfo.GotoScreenMode.PUSH_Remove_Current);
        }

        #endregion

        /// <summary>
        /// On success, stores the Facebook id taken from the SDK's user data and saves it. On
        /// failure, clears the id, logs out of Facebook and shows the already-linked error after
        /// notifying listeners.
        /// </summary>
        public void OnLinkFacebookUsers(JSONClass jsonclass, int transactionId)
        {
            int success = jsonclass[k_Attrib_Result].AsInt;
            if (success == 0)
            {
                _loginInfo.FacebookId = FacebookValbeza.Instance.UserData.id;
                JSONSerializer.SaveJSONObjectToFile("UserGuestData.json", _loginInfo);

                if (OnLoginFacebookEvent != null)
                {
                    OnLoginFacebookEvent(true);
                }

            }
            else
            {
                if (OnLoginFacebookEvent != null)
                {
                    OnLoginFacebookEvent(false);
                }

                _loginInfo.FacebookId = string.Empty;
                FacebookValbeza.Instance.Logout();

                Screen_PopUp.ShowPopup("_ERROR", "_ERROR_FB_ACCOUNT_LINKED", GotoScreenInfo.GotoScreenMode.PUSH_Remove_Current, ScreenAction.ScreenActionID.Transition_Center);
                Screen_PopUp.Instance.PopUpHeight = 300;
                Screen_PopUp.Instance.PopUpWidth = 512;
                Screen_PopUp.Instance.PopUpXPosition = 0;
                Screen_PopUp.Instance.PopUpYPosition = 0;
            }
        }

        /// <summary>
        /// Passes the server version and maintenance flag to PersistenceManager.CheckVersion before
        /// listeners see the response code.
        /// </summary>
        private void OnReceiveGameInfo(JSONClass jsonclass, int transactionId)
        {
            var responseCode = jsonclass[k_Attrib_Result].AsInt;
            var version = (string) jsonclass[k_Attrib_Version];
            bool maintenance = jsonclass[k_Attrib_Maintenance].AsBool;

            PersistenceManager.Instance.CheckVersion(version, maintenance);

            if (OnServerInfoReceivedEvent != null)
            {
                OnServerInfoReceivedEvent(responseCode);
            }
        }

        /// <summary>
        /// The sign-up flag is cleared for any reply, so a failed attempt can be retried. On
        /// success the new guest credentials are saved with empty email and Facebook id. Login
        /// still has to be called separately.
        /// </summary>
        private void OnReceiveNewGuestUser(JSONClass jsonclass, int transactionId)
        {
            var responseCode = jsonclass[k_Attrib_Result].AsInt;

            _signUpProcessIsRunning = false;

            if (responseCode == 0)
            {
                var userName = (string) jsonclass[k_Attrib_UserName];
                var pass = (string) jsonclass[k_Attrib_Password];

                _loginInfo.PlatformUser = userName;
                _loginInfo.Password = pass;
                _loginInfo.FacebookId = string.Empty;
                _loginInfo.Email = string.Empty;

                JSONSerializer.SaveJSONObjectToFile("UserGuestData.json", _loginInfo);
            }

            if (OnNewGuestUserEvent != null)
            {
                OnNewGuestUserEvent(responseCode == 0);
            }
        }

        /// <summary>
        /// Each top-level entry of the reply is treated as a game name. Entries that map to a known
        /// GameManager type copy their MyPositionRanking into RankingPosition at that type's index.
        /// Others, such as Result, are skipped.
        /// </summary>
        private void OnGetGeneralRanking(JSONClass jsonclass, int transactionId)
        {
            int responseCode = jsonclass[k_Attrib_Result].AsInt;

            if (responseCode == 0)
            {
                var enumerator = jsonclass.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    var item = (KeyValuePair<string, JObject>) enumerator.Current;
                    if (item.Value.AsObject != null)
                    {
                       
                        var gameType = GameManager.GetGameByName(item.Key);
                        if (gameType != GameManager.eGameType._None)
                        {
                            PersistenceManager.Instance.RankingPosition[(int)gameType] = item.Value[k_Attrib_MyPositionRanking].AsInt;
                        }
                                                    
                    }
                   
                }
            }

            if (OnGetGeneralRankinEvent != null)
            {
                OnGetGeneralRankinEvent(responseCode, jsonclass);
            }
        }

        private void OnGetTeamRanking(JSONClass jsonclass, int transactionId)
        {
            int responseCode = jsonclass[k_Attrib_Result].AsInt;

            if (OnGetTeamRankinEvent != null)
            {
                OnGetTeamRankinEvent(responseCode, jsonclass);
            }
        }

        private void OnGetGameRanking(JSONClass jsonclass, int transactionId)
        {
            int responseCode = jsonclass[k_Attrib_Result].AsInt;

            if (OnGetGameRankinEvent != null)
            {
                OnGetGameRankinEvent(responseCode, jsonclass);
            }
        }

        private void OnGetGameEvents(JSONClass jsonclass, int transactionId)
        {
            int responseCode = jsonclass[k_Attrib_Result].AsInt;

            if (OnGetGameEventsEvent != null)
            {
                OnGetGameEventsEvent(responseCode, jsonclass);
            }
        }

        /// <summary>
        /// Any non-zero Result fails. -2 only records a stats event with no popup, while every
        /// other failure also shows the no-opponent popup. Listeners get false and the code in both
        /// cases.
        /// </summary>
        private void OnSubmitChallenge(JSONClass jsonclass, int transactionId)
        {
            var responseCode = jsonclass[k_Attrib_Result].AsInt;

            if (responseCode != 0)
            {
                if (responseCode == -2)
                {
                    Framework.Stats.AppStatsManager.Instance.NewEvent("Partida multijugador", "Error en reto. El usuario de facebook tiene una version antigua de la aplicación o aún no ha iniciado sesion con Facebook usando la nueva version.", "Total");
                }
                else
                {
                    Framework.Stats.AppStatsManager.Instance.NewEvent("Partida multijugador", "Error en reto", "Total");

                    Screen_PopUp.ShowPopup("_ERROR", "_TOURNAMENT_NO_OPPONENT", GotoScreenInfo.GotoScreenMode.PUSH_Remove_Current, ScreenAction.ScreenActionID.Transition_Center);
                    Screen_PopUp.Instance.PopUpHeight = 300;
                    Screen_PopUp.Instance.PopUpWidth = 512;
                    Screen_PopUp.Instance.PopUpXPosition = 0;
                    Screen_PopUp.Instance.PopUpYPosition = 0;
                }

                if (OnNewChallengeEvent != null)
                {
                    OnNewChallengeEvent(false, responseCode);
                }
            }
            else
            {
                // Builds the new challenge from the reply and stores it as CurrentChallenge, which
                // Cmd_SubmitChallengeResult later reads.
                var chg = new Challenge();

                chg.Challenger = (string) jsonclass[k_Attrib_Challenger];
                chg.Challenged = (string) jsonclass[k_Attrib_Challenged];

                chg.Game = (string) jsonclass[k_Attrib_Game];
                chg.GameEvent = (string)jsonclass[k_Attrib_GameEvent];

                chg.ChallengedTeam = (string) jsonclass[k_Attrib_TeamChallenged];
                chg.ChallengerTeam = (string) jsonclass[k_Attrib_TeamChallenger];

                chg.ID = jsonclass[k_Attrib_IdChallenge].AsInt;

                // If a team or player index does not resolve, the exception is swallowed. The
                // players and both display names then stay unset, while the rest of the challenge
                // is still stored.
                try
                {
                    chg.ChallengedPlayer =
                        TeamsData.Instance.getTeam((string) jsonclass[k_Attrib_TeamChallenged]).Players[
                            jsonclass[k_Attrib_PlayerChallenged].AsInt];
                    chg.ChallengerPlayer =
                        TeamsData.Instance.getTeam((string) jsonclass[k_Attrib_TeamChallenger]).Players[
                            jsonclass[k_Attrib_PlayerChallenger].AsInt];
                    chg.ChallengerName = (string) jsonclass[k_Attrib_ChallengerName];
                    chg.ChallengedName = (string) jsonclass[k_Attrib_ChallengedName];
                }
                catch
                {
                    // No playerDesc
                }

                PersistenceManager.Instance.CurrentChallenge = chg;

                if (OnNewChallengeEvent != null)
                {
                    OnNewChallengeEvent(true, responseCode);
                }
            }
        }

        /// <summary>
        /// Builds Challenge objects from the Ranking array. Entries whose team or player lookup
        /// throws are logged and skipped. The rest are split on the Pending flag into resolved (0)
        /// and pending (any other value).
        /// </summary>
        private void OnGetChallenges(JSONClass jsonclass, int transactionId)
        {
            int success = jsonclass[k_Attrib_Result].AsInt;

            Challenge[] challenges_pending = null;
            Challenge[] challenges_resolve = null;

            if (success == 0)
            {
                var arrayChgPending = new System.Collections.ArrayList();
                var arrayChgResolve = new System.Collections.ArrayList();

                JArray ranking = jsonclass[k_Attrib_Ranking].AsArray;

                for (int i = 0; i < ranking.Count; ++i)
                {
                    JObject j = ranking[i];

                    var chg = new Challenge();

                    chg.Challenger = (string) j[k_Attrib_Challenger];
                    chg.Challenged = (string) j[k_Attrib_Challenged];

                    chg.Game = (string) j[k_Attrib_Game];
                    chg.GameEvent = (string)j[k_Attrib_GameEvent];

                    chg.ChallengedTeam = (string) j[k_Attrib_TeamChallenged];
                    chg.ChallengerTeam = (string) j[k_Attrib_TeamChallenger];

                    Debug.Log(j[k_Attrib_IdChallenge]);

                    chg.ID = j[k_Attrib_IdChallenge].AsInt;

                    chg.ChallengedName = (string) j[k_Attrib_ChallengedName];
                    chg.ChallengerName = (string) j[k_Attrib_ChallengerName];

                    chg.ChallengerFacebookId = (string) j[k_Attrib_ChallengerFacebookId];
                    chg.ChallengedFacebookId = (string) j[k_Attrib_ChallengedFacebookId];

                    try
                    {
                        chg.ChallengedPlayer =
                            TeamsData.Instance.getTeam((string) j[k_Attrib_TeamChallenged]).Players[
                                j[k_Attrib_PlayerChallenged].AsInt];
                        chg.ChallengerPlayer =
                            TeamsData.Instance.getTeam((string) j[k_Attrib_TeamChallenger]).Players[
                                j[k_Attrib_PlayerChallenger].AsInt];
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                        continue;
                    }

                    chg.Result = j[k_Attrib_Pending].AsInt;

                    // A resolved challenge takes both players' results, keyed by username. For
                    // GAME_LASTPOSSESSION only the challenger's result is read.
                    if (chg.Result == 0)
                    {
                        JSONClass results = j[k_Attrib_Result].AsObject;
                        chg.ChallengerResult = results[chg.Challenger].AsObject;
                        if (chg.Game != GAME_LASTPOSSESSION)
                        {
                            chg.ChallengedResult = results[chg.Challenged].AsObject;
                        }
                        arrayChgResolve.Add(chg);
                    }
                    else
                    {
                        // For a pending challenge, the challenger's result is attached when the
                        // local user is the one challenged. For GAME_LASTPOSSESSION it is attached
                        // in every case.
                        if (itsMe(chg.Challenged))
                        {
                            var res = j[k_Attrib_Result].AsObject;
                            chg.ChallengerResult = res[chg.Challenger].AsObject;
                        }
                        arrayChgPending.Add(chg);

                        if (chg.Game == GAME_LASTPOSSESSION)
                        {
                            var res = j[k_Attrib_Result].AsObject;
                            chg.ChallengerResult = res[chg.Challenger].AsObject;
                        }
                    }
                }

                // The ArrayLists are copied into typed arrays. With 3 pending and 1 resolved
                // entries, the arrays have lengths 3 and 1.
                challenges_pending = new Challenge[arrayChgPending.Count];
                challenges_resolve = new Challenge[arrayChgResolve.Count];
                arrayChgPending.CopyTo(challenges_pending);
                arrayChgResolve.CopyTo(challenges_resolve);
            }

            if (OnGetChallengesEvent != null)
            {
                OnGetChallengesEvent(success, challenges_pending, challenges_resolve);
            }
        }

        #endregion

        #region Fail Process Functions
        /// <summary>
        /// Any failed command clears both process flags, so Login and Cmd_NewGuestUser can be
        /// called again.
        /// </summary>
        public void OnExceptionRunCode(int transactionId, int httpErrorCode, int appErrorCode, string message,
                                       string details)
        {
            _signUpProcessIsRunning = false;
            _loginProcessIsRunning = false;
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Stopping by name first keeps a single check loop running.
        /// </summary>
        public void StartNetworkCheckCoroutine()
        {
            StopCoroutine("NetworkCheckCoroutine");
            StartCoroutine("NetworkCheckCoroutine");
        }

        /// <summary>
        /// Probes a web address in rounds of up to three attempts, with a one-second wait before
        /// the second and third attempts. After each round the result is written to _isNetworkOn.
        /// The coroutine keeps looping until a probe succeeds, then ends.
        /// </summary>
        IEnumerator NetworkCheckCoroutine()
        {

            var isNetOk = false;
            while (isNetOk == false)
            {
                var tryCounter = 0;
                while (tryCounter < 3 && isNetOk == false)
                {             
                    ++tryCounter;

                    if (tryCounter > 1)
                    {
                        yield return new WaitForSeconds(1);
                    }

                    var www = new WWW("http://studio.example");
                    yield return www;

                    // A request counts as successful when WWW reports no error.
                    isNetOk = www.error == null;
                }

                _isNetworkOn = isNetOk;
            }
        }
        /// <summary>
        /// Authentication callback. When no full session exists yet, it stores the session and
        /// requests the profile. Because Cmd_GetProfileName returns -1, the tracking field stays
        /// InvalidTransactionId after the assignment.
        /// </summary>
        public void OnSuccessUser(int transactionId, IPlatformNetworkUser user)
        {
            if (IsLogged() == false)
            {
                PlatformNetworkManager.Instance.SetSessionId(user);
                if (_myGetProfileTransactionId == InvalidTransactionId)
                {
                    ClientMessageScheduler.Instance.SendResetMessage();
                    _myGetProfileTransactionId = Cmd_GetProfileName();
                }
            }
        }

        public void OnSuccessUserResponse(int transactionId, bool result)
        {
        }

        /// <summary>
        /// For app error code 2002, the stored identity is replaced with a new record, game state
        /// is reset, a new guest is requested and the main-menu dialog is shown. Every failure then
        /// ends the login and raises OnLoginEvent(false).
        /// </summary>
        public void OnExceptionUser(int transactionId, int httpErrorCode, int appErrorCode, string message,
                                    string details)
        {
            switch (appErrorCode)
            {
                case 2002:
                {
                    _loginInfo = new GuestUserData();

                    PersistenceManager.Reset();

                    Cmd_NewGuestUser();

                    Screen_MainMenu3DBehaviour.ShowDialog(GotoScreenInfo.GotoScreenMode.PUSH_Remove_All, ScreenAction.ScreenActionID.Transition_Center);
                }
                    break;
            }

            _loginProcessIsRunning = false;

            // Clearing the profile name makes IsLogged() false until a later profile fetch
            // succeeds.
            _loginInfo.ProfileName = null;

            if (OnLoginEvent != null)
            {
                OnLoginEvent(false);
            }
        }

        public void OnSuccessFriends(int transactionId, App42Social social)
        {
        }

        public void OnExceptionFriends(int transactionId, int httpErrorCode, int appErrorCode, string message, string details)
        {

        }
        #endregion
    }
}
