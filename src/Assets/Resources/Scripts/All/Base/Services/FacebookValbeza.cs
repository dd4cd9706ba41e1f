/*
 * Wraps Facebook login, session checks and feed-dialog sharing behind a singleton component. Init
 * stores the feedback callback and hooks the private handlers to the static FacebookManager
 * events. If a session is already valid, Init also runs the login-success path, which marks the
 * login validated, requests publish permissions when they are missing, and asks for the user
 * profile and the friend list. Every public Share method goes through PerformFacebookAction, which
 * refuses to post until both the SDK session and that validation flag hold. Dialog outcomes come
 * back as FacebookManager events and reach the UI through the feedback delegate, while friend
 * results arrive through the IPlatformNetworkSocialListener callbacks.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Prime31;
using Framework.GUI;
using Framework.GUI.ScreenActions;
using Framework.PlatformNetwork;
using Framework.PlatformNetwork.Listeners;
using Framework.Utils;

namespace RalreVio
{
    /// <summary>
    /// Registered as the listener for the platform network friend request, so OnGetFriendsSuccess
    /// and OnGetFriendsFailed below are its entry points for friend data.
    /// </summary>
    public class FacebookValbeza : SingletonComponent<FacebookValbeza>, IPlatformNetworkSocialListener
    {
        public delegate void DelegateLogout();
        public delegate void DelegateFacebookFeedbackMessage(string strMessage);
        public delegate void DelegateFacebookFriendsReceived(bool isSuccessful);
        public delegate void DelegateFacebookUserDataReceived();
       
        /// <summary>
        /// Called with true after the friend list has been stored, and with false when the platform
        /// network reports a failure.
        /// </summary>
        public DelegateFacebookFriendsReceived OnFacebookFriendsReceived;
        /// <summary>
        /// Called only after a profile result without error has been stored in _userData.
        /// </summary>
        public DelegateFacebookUserDataReceived OnFacebookUserDataReceived;
        /// <summary>
        /// Called at the end of every Logout call, whether or not an SDK session was open.
        /// </summary>
        public DelegateLogout OnLogout;

        /// <summary>
        /// Overwritten by each Init call; while it is null, success and error feedback is dropped
        /// silently.
        /// </summary>
        private DelegateFacebookFeedbackMessage _facebookFeedbackMessage;

        /// <summary>
        /// Makes Init attach the event handlers once per instance; Awake resets it.
        /// </summary>
        private bool _bInitialized;
        /// <summary>
        /// Set by login success and cleared by Logout or a login failure; shares need it together
        /// with a valid SDK session.
        /// </summary>
        private bool _isLoggedValidated;
        private FacebookMeResult _userData;

        /// <summary>
        /// OnGetFriendsSuccess replaces this reference wholesale, so it can become null if the
        /// network layer hands back null; GetFriends covers that case.
        /// </summary>
        private List<FacebookFriend> _friends = new List<FacebookFriend>();

        #region Internal

        /// <summary>
        /// Gate for every share: the action runs only when the SDK session is valid and
        /// login-success handling has run. Otherwise the action is not queued, so the caller has to
        /// repeat the share after logging in.
        /// </summary>
        private void PerformFacebookAction(DelegateFacebookAction facebookAction)
        {
            if (FacebookCombo.isSessionValid() && _isLoggedValidated)
            {
                facebookAction();
            }
            else
            {
                // The message text is set on the box before the screen is navigated to on the next
                // line, so it is already in place when the box opens.
                GameScreenManager.Instance.GetScreen((int)GameScreenManager.ScreenID.GenericMessageBox).GetComponent<Screen_GenericMessageBoxBehaviour>().ShowMessage(Localization.Get("_FACEBOOK_POST_ERROR"));
                GameScreenManager.Instance.GotoScreen((int)GameScreenManager.ScreenID.GenericMessageBox, 3, GotoScreenInfo.GotoScreenMode.PUSH_Remove_Current, 32, GotoScreenInfo.ModalMode.None, -1);
            }
        }
             
        #endregion

        #region Facebook events

        /// <summary>
        /// Can be called more than once, for example to swap the feedback callback. Subscriptions
        /// happen only on the first call, but with a valid session every call reruns the
        /// login-success path, which requests the profile and friends again.
        /// </summary>
        public void Init(DelegateFacebookFeedbackMessage OnFacebookFeedbackMessage)
        {
            _facebookFeedbackMessage = OnFacebookFeedbackMessage;

            if (!_bInitialized)
            {
                _bInitialized = true;

                Debug.Log("Facebook: Init");

                FacebookCombo.init();

                // Removing before adding keeps each handler attached once, even if it was already
                // attached to the static event.
                FacebookManager.sessionOpenedEvent -= OnFacebookLoginSuccess;
                FacebookManager.sessionOpenedEvent += OnFacebookLoginSuccess;

                FacebookManager.loginFailedEvent -= OnFacebookLoginFail;
                FacebookManager.loginFailedEvent += OnFacebookLoginFail;

                FacebookManager.reauthorizationSucceededEvent -= OnFacebookReauthSuccess;
                FacebookManager.reauthorizationSucceededEvent += OnFacebookReauthSuccess;

                FacebookManager.reauthorizationFailedEvent -= OnFacebookReauthFail;
                FacebookManager.reauthorizationFailedEvent += OnFacebookReauthFail;

                FacebookManager.shareDialogSucceededEvent -= OnFacebookShareSuccess;
                FacebookManager.shareDialogSucceededEvent += OnFacebookShareSuccess;

                FacebookManager.shareDialogFailedEvent -= OnFacebookShareFail;
                FacebookManager.shareDialogFailedEvent += OnFacebookShareFail;

                FacebookManager.dialogCompletedWithUrlEvent -= OnFacebookDialogSuccess;
                FacebookManager.dialogCompletedWithUrlEvent += OnFacebookDialogSuccess;

                FacebookManager.dialogFailedEvent -= OnFacebookDialogFail;
                FacebookManager.dialogFailedEvent += OnFacebookDialogFail;
            }

            // Runs on later calls too, so a session the SDK restored is validated without a new
            // login prompt.
            if (FacebookCombo.isSessionValid())
            {
                OnFacebookLoginSuccess();
            }
        }
      
        /// <summary>
        /// The outcome arrives through sessionOpenedEvent or loginFailedEvent, so Init must have
        /// run first or this class does not react to it.
        /// </summary>
        public void Login()
        {
            if (FacebookCombo.isSessionValid() && _isLoggedValidated)
            {
                Debug.Log("Facebook: Already logged in");
            }
            else
            {
                string[] permissions = { "email", "basic_info", "read_friendlists", "user_friends" };
                FacebookCombo.loginWithReadPermissions(permissions);
            }
        }
      
        /// <summary>
        /// Local state is cleared before the SDK logout, so PerformFacebookAction refuses shares
        /// immediately even when no session was open.
        /// </summary>
        public void Logout()
        {
            _isLoggedValidated = false;
            _userData = null;
            _friends.Clear();

            if (FacebookCombo.isSessionValid())
            {
                Debug.Log("Facebook: Logout");
                FacebookCombo.logout();
            }
            else
            {
                Debug.Log("Facebook: Already logged out");
            }

            if (OnLogout != null)
            {
                OnLogout();
            }
        }
       
        public void ShareGameProductInfo()
        {
            PerformFacebookAction(OnShareGameProductInfo);
        }
       
        /// <summary>
        /// Picks the poster by exact Type equality, so subclasses of these game types, and any
        /// other type, fall through with nothing posted and no message shown. The three methods
        /// below use the same four-way mapping.
        /// </summary>
        public void ShareTrainingResult(Type BasketballGameType)
        {
            if (BasketballGameType == typeof(BasketballGame3PShootout))
            {
                PerformFacebookAction(OnShare3PTrainingResult);
            }
            else  if (BasketballGameType == typeof(BasketballGame21))
            {
                PerformFacebookAction(OnShare21TrainingResult);
            }
            else  if (BasketballGameType == typeof(BasketballGameLastPossession))
            {
                PerformFacebookAction(OnShareLPTrainingResult);
            }
			else  if (BasketballGameType == typeof(BasketballGameDunkContest))
            {
                PerformFacebookAction(OnShareDunkTrainingResult);
            }
        }
       
        public void ShareMultipayerResult(Type BasketballGameType)
        {
            if (BasketballGameType == typeof(BasketballGame3PShootout))
            {
                PerformFacebookAction(OnShare3PMultipayerResult);
            }
            else  if (BasketballGameType == typeof(BasketballGame21))
            {
                PerformFacebookAction(OnShare21MultipayerResult);
            }
            else  if (BasketballGameType == typeof(BasketballGameLastPossession))
            {
                PerformFacebookAction(OnShareLPMultipayerResult);
            }
			else  if (BasketballGameType == typeof(BasketballGameDunkContest))
            {
                PerformFacebookAction(OnShareDunkMultipayerResult);
            }
        }
       
        public void ShareIndividualRank(Type BasketballGameType)
        {
            if (BasketballGameType == typeof(BasketballGame3PShootout))
            {
                PerformFacebookAction(OnShare3PIndividualRank);
            }
            else  if (BasketballGameType == typeof(BasketballGame21))
            {
                PerformFacebookAction(OnShare21IndividualRank);
            }
            else  if (BasketballGameType == typeof(BasketballGameLastPossession))
            {
                PerformFacebookAction(OnShareLPIndividualRank);
            }
			else  if (BasketballGameType == typeof(BasketballGameDunkContest))
            {
                PerformFacebookAction(OnShareDunkIndividualRank);
            }
        }
      
        public void ShareTeamRank(Type BasketballGameType)
        {
            if (BasketballGameType == typeof(BasketballGame3PShootout))
            {
                PerformFacebookAction(OnShare3PTeamRank);
            }
            else  if (BasketballGameType == typeof(BasketballGame21))
            {
                PerformFacebookAction(OnShare21TeamRank);
            }
            else  if (BasketballGameType == typeof(BasketballGameLastPossession))
            {
                PerformFacebookAction(OnShareLPTeamRank);
            }
			else  if (BasketballGameType == typeof(BasketballGameDunkContest))
            {
                PerformFacebookAction(OnShareDunkTeamRank);
            }
        }

        public void SharePlayerBuy()
        {
            PerformFacebookAction(OnSharePlayerBuy);
        }

        /// <summary>
        /// Captures the arguments in an anonymous delegate so the parameterless gate can run it.
        /// strImageURL must not be null because PostFacebookMessage reads its Length; an empty
        /// string posts without a picture.
        /// </summary>
        public void ShareMessage(string strMessage, string strImageURL)
        {
            PerformFacebookAction(delegate { PostFacebookMessage(strMessage, strImageURL); });
        }
       
        /// <summary>
        /// Counts how many of the two wanted permissions the session already holds. Worked example:
        /// permissions_count starts at 2. With session permissions [public_profile, user_friends,
        /// publish_actions], it drops to 1 at user_friends and to 0 at publish_actions, so checker
        /// becomes true and no reauthorization is requested. With only user_friends, the count
        /// stops at 1 and publish permissions are requested for the Friends audience.
        /// </summary>
        private void OnFacebookLoginSuccess()
        {
            _isLoggedValidated = true;

            string[] permissions = { "publish_actions", "user_friends" };
            int permissions_count = permissions.GetLength(0);
            bool checker = false;

            // The SDK result is cast to List<object>, so any other runtime type throws
            // InvalidCastException here.
            foreach (var perm in (List<object>)FacebookCombo.getSessionPermissions())
            {
                Debug.Log("Permission " + (perm as string));
                foreach (string perm_check in permissions)
                {
                    if (perm as string == perm_check)
                    {
                        permissions_count--;
                        if (permissions_count == 0)
                        {
                            checker = true;
                            // The break leaves only the inner loop; the outer loop goes on logging
                            // the remaining permissions.
                            break;
                        }
                    }
                }
            }

            if (!checker)
            {
                FacebookCombo.reauthorizeWithPublishPermissions(permissions, FacebookSessionDefaultAudience.Friends);
            }

            // The profile and friend requests go out without waiting for reauthorization to
            // finish. Their results arrive in OnGetFacebookMe and in the listener callbacks.
            Facebook.instance.getMe(OnGetFacebookMe);

            SingletonComponent<PlatformNetworkManager>.Instance.GetFacebookFriends(FacebookCombo.getAccessToken(), this);
        }
        private void OnFacebookGetAppAccessTokenSuccess(string strMsg)
        {
        }
        /// <summary>
        /// Error feedback is shown only while there is a network connection, so a failure while
        /// offline just clears the validation flag.
        /// </summary>
        private void OnFacebookLoginFail(P31Error error)
        {
            _isLoggedValidated = false;
            if (_facebookFeedbackMessage != null && SingletonComponent<ApplicationNetwork>.Instance.HaveNetworkConnection())
            {
                string ErrorMessage = Localization.Get("_FACEBOOK_LOGIN_ERROR");
                _facebookFeedbackMessage(ErrorMessage);
            }
        }
        private void OnFacebookReauthSuccess()
        {
        }
        private void OnFacebookReauthFail(P31Error error)
        {
            if (_facebookFeedbackMessage != null)
            {
                string ErrorMessage = Localization.Get("_FACEBOOK_REAUTH_ERROR");
                _facebookFeedbackMessage(ErrorMessage);
            }
        }
        private void OnFacebookShareSuccess(Dictionary<string, object> dicResult)
        {
            if (_facebookFeedbackMessage != null)
            {
                _facebookFeedbackMessage(Localization.Get("_FACEBOOK_POST_OK"));
            }
        }
        /// <summary>
        /// A failure with code 0 and no userInfo returns without feedback; any other failure
        /// reports the post-error text.
        /// </summary>
        private void OnFacebookShareFail(P31Error error)
        {
            if (error.code == 0 && error.userInfo == null)
            {
                return;
            }

            if (_facebookFeedbackMessage != null)
            {
                string ErrorMessage = Localization.Get("_FACEBOOK_POST_ERROR");
                _facebookFeedbackMessage(ErrorMessage);
            }
        }
        /// <summary>
        /// Success is reported only when the dialog returns a non-empty string; null or empty gives
        /// no feedback.
        /// </summary>
        private void OnFacebookDialogSuccess(string strMessage)
        {
            if (_facebookFeedbackMessage != null)
            {
                if (strMessage != null && strMessage.Length > 0)
                {
                    _facebookFeedbackMessage(Localization.Get("_FACEBOOK_POST_OK"));
                }
            }
        }
        /// <summary>
        /// Same rule as share failures: code 0 with no userInfo stays silent.
        /// </summary>
        private void OnFacebookDialogFail(P31Error error)
        {
            if (error.code == 0 && error.userInfo == null)
            {
                return;
            }

            if (_facebookFeedbackMessage != null)
            {
                string ErrorMessage = Localization.Get("_FACEBOOK_POST_ERROR");
                _facebookFeedbackMessage(ErrorMessage);
            }
        } 
       
        /// <summary>
        /// This listener callback and the three after it do nothing; of the social callbacks, only
        /// the friend-result ones act.
        /// </summary>
        public void OnInitializeFacebook()
        {

        }

        public void OnLoginFacebook()
        {

        }

        public void OnLoginFacebookFailed()
        {

        }

        public void OnFacebookMe(string userId, string name, string firstName, string lastName, string email, string gender, string profilePicture, string link, string localization, string ageRangeLow, string ageRangeHigh)
        {

        }

        /// <summary>
        /// Keeps the list reference as passed in, replacing the previous list, and then notifies
        /// listeners.
        /// </summary>
        public void OnGetFriendsSuccess(List<FacebookFriend> friends)
        {
            _friends = friends;
            if (OnFacebookFriendsReceived != null)
            {
                OnFacebookFriendsReceived(true);
            }
        }

        public void OnGetFriendsFailed()
        {
            if (OnFacebookFriendsReceived != null)
            {
                OnFacebookFriendsReceived(false);
            }
        }

        public void OnFeedSuccess()
        {

        }

        public void OnFeedFailed()
        {

        }
        #endregion

        #region Publish messages


        /// <summary>
        /// Each poster pairs a localization key with a banner image URL and hands both to
        /// PostFacebookMessage; they run only through PerformFacebookAction.
        /// </summary>
        private void OnShareGameProductInfo()
        {
            PostFacebookMessage(Localization.Get("_FACEBOOK_MSG_GAME"), "http://www.studio.example/league/facebook/banners/facebook_maingame.png");
        }

        private void OnShare3PTrainingResult()
        {
            PostFacebookMessage(Localization.Get("_FACEBOOK_MSG_3P_TRAININGRESULT"), "http://www.studio.example/league/facebook/banners/facebook_3p_singleplayer.png");
        }

        private void OnShare3PMultipayerResult()
        {
            PostFacebookMessage(Localization.Get("_FACEBOOK_MSG_3P_MULTIPLAYERRESULT"), "http://www.studio.example/league/facebook/banners/facebook_3p_multiplayerchallenge.png");
        }

        private void OnShare3PIndividualRank()
        {
            PostFacebookMessage(Localization.Get("_FACEBOOK_MSG_3P_RANKING"), "http://www.studio.example/league/facebook/banners/facebook_3p_playerrank.png");
        }

        private void OnShare3PTeamRank()
        {
            PostFacebookMessage(Localization.Get("_FACEBOOK_MSG_3P_TEAMRANKING"), "http://www.studio.example/league/facebook/banners/facebook_3p_teamrank.png");
        }

        private void OnShare21TrainingResult()
        {
            PostFacebookMessage(Localization.Get("_FACEBOOK_MSG_21_TRAININGRESULT"), "http://www.studio.example/league/facebook/banners/facebook_3p_singleplayer.png");
        }

        private void OnShare21MultipayerResult()
        {
            PostFacebookMessage(Localization.Get("_FACEBOOK_MSG_21_MULTIPLAYERRESULT"), "http://www.studio.example/league/facebook/banners/facebook_3p_multiplayerchallenge.png");
        }

        private void OnShare21IndividualRank()
        {
            PostFacebookMessage(Localization.Get("_FACEBOOK_MSG_21_RANKING"), "http://www.studio.example/league/facebook/banners/facebook_3p_playerrank.png");
        }

        private void OnShare21TeamRank()
        {
            PostFacebookMessage(Localization.Get("_FACEBOOK_MSG_21_TEAMRANKING"), "http://www.studio.example/league/facebook/banners/facebook_3p_teamrank.png");
        }

        private void OnShareLPTrainingResult()
        {
            PostFacebookMessage(Localization.Get("_FACEBOOK_MSG_21_TRAININGRESULT"), "http://www.studio.example/league/facebook/banners/facebook_3p_singleplayer.png");
        }

        private void OnShareLPMultipayerResult()
        {
            PostFacebookMessage(Localization.Get("_FACEBOOK_MSG_LP_MULTIPLAYERRESULT"), "http://www.studio.example/league/facebook/banners/facebook_3p_multiplayerchallenge.png");
        }

        private void OnShareLPIndividualRank()
        {
            PostFacebookMessage(Localization.Get("_FACEBOOK_MSG_21_RANKING"), "http://www.studio.example/league/facebook/banners/facebook_3p_playerrank.png");
        }

        private void OnShareLPTeamRank()
        {
            PostFacebookMessage(Localization.Get("_FACEBOOK_MSG_21_TEAMRANKING"), "http://www.studio.example/league/facebook/banners/facebook_3p_teamrank.png");
        }

		private void OnShareDunkTrainingResult()
        {
            PostFacebookMessage(Localization.Get("_FACEBOOK_MSG_DUNK_TRAININGRESULT"), "http://www.studio.example/league/facebook/banners/facebook_3p_singleplayer.png");
        }

        private void OnShareDunkMultipayerResult()
        {
            PostFacebookMessage(Localization.Get("_FACEBOOK_MSG_DUNK_MULTIPLAYERRESULT"), "http://www.studio.example/league/facebook/banners/facebook_3p_multiplayerchallenge.png");
        }

        private void OnShareDunkIndividualRank()
        {
            PostFacebookMessage(Localization.Get("_FACEBOOK_MSG_DUNK_RANKING"), "http://www.studio.example/league/facebook/banners/facebook_3p_playerrank.png");
        }

        private void OnShareDunkTeamRank()
        {
            PostFacebookMessage(Localization.Get("_FACEBOOK_MSG_DUNK_TEAMRANKING"), "http://www.studio.example/league/facebook/banners/facebook_3p_teamrank.png");
        }

        private void OnSharePlayerBuy()
        {
            PostFacebookMessage(Localization.Get("_FACEBOOK_MSG_BUYPLAYER"), "http://www.studio.example/league/facebook/banners/facebook_playerbuy.png");
        }
       
        /// <summary>
        /// A non-null error returns early, keeping the earlier _userData and raising no event. On
        /// success, the profile is stored, accounts are linked on the game backend only if
        /// ApplicationNetwork already reports a login, and then listeners are notified.
        /// </summary>
        private void OnGetFacebookMe(string error, FacebookMeResult result)
        {
            if (error != null)
            {
                return;
            }

            Debug.Log("OnGetFacebookMe success: " + result.username);

            _userData = result;

            if (SingletonComponent<ApplicationNetwork>.Instance.IsLogged())
            {
                SingletonComponent<ApplicationNetwork>.Instance.Cmd_LinkFacebookUsers();
            }

            if (OnFacebookUserDataReceived != null)
            {
                OnFacebookUserDataReceived();
            }
        }

        /// <summary>
        /// Opens the SDK feed dialog. The two branches differ only in the picture entry, which is
        /// the given URL or an empty string; the message goes in caption and description is always
        /// empty. The result comes back through dialogCompletedWithUrlEvent or dialogFailedEvent.
        /// </summary>
        private void PostFacebookMessage(string strMessage, string strImageURL)
        {
            Dictionary<string, string> paramsDict;

            if (strImageURL.Length>0)
            {
                paramsDict = new Dictionary<string, string>()  {
            
                {"link","http://www.league-space.example"},{"name","RalreVio"},{"picture",strImageURL },{"caption",strMessage},{"app_id", "YOUR_FACEBOOK_APP_ID" },{"description",string.Empty}};         

                FacebookCombo.showDialog("feed",paramsDict);
            }
            else
            {
               paramsDict = new Dictionary<string, string>()  {              
                {"link","http://www.league-space.example"},{"name","RalreVio"},{"picture",string.Empty},{"caption",strMessage},{"app_id", "YOUR_FACEBOOK_APP_ID" },{"description",string.Empty}};         

                FacebookCombo.showDialog("feed",paramsDict);
            }
        }

        /// <summary>
        /// Treats a non-empty msg as an error and appends it on a new line after the post-error
        /// text; a null or empty msg reports success.
        /// </summary>
        private void PostComplete(string msg, object theobject)
        {
            if (_facebookFeedbackMessage != null)
            {
                if (msg != null && msg.Length > 0)
                {
                    _facebookFeedbackMessage(Localization.Get("_FACEBOOK_POST_ERROR") + "\n" + msg);
                }
                else
                {
                    _facebookFeedbackMessage(Localization.Get("_FACEBOOK_POST_OK"));
                }
            }
        }
        #endregion

        #region Getters
       
        public FacebookMeResult UserData
        {
            get
            {
                return _userData;
            }
        }
        
        /// <summary>
        /// Never returns null; when _friends is null it returns a new empty list without storing
        /// it, so callers' changes to that list are lost.
        /// </summary>
        public List<FacebookFriend> GetFriends()
        {
            return _friends!=null ? _friends : new List<FacebookFriend>();
        }
        
        /// <summary>
        /// Checks only the SDK session, not _isLoggedValidated, so this can be true while
        /// PerformFacebookAction still refuses to share.
        /// </summary>
        public bool isLoggedIn()
        {
            return FacebookCombo.isSessionValid();
        }
        #endregion

        #region Unity
       
        /// <summary>
        /// Each instance starts uninitialised and unvalidated; Init and the login-success path set
        /// the flags later.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            _bInitialized = false;
            _isLoggedValidated = false;
        }
      
        #endregion

        /// <summary>
        /// Parameterless action type taken by PerformFacebookAction and matched by every poster
        /// method.
        /// </summary>
        private delegate void DelegateFacebookAction();
    }
}
