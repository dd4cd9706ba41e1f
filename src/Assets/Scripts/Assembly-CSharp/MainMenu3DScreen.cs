/*
 * Runs the 3D main menu: Awake binds named child buttons to handlers, SetupScreen subscribes to
 * login, server-info and challenge events, and Update recomputes every frame which buttons are
 * enabled from credentials, connectivity, login state and the game-event count. A login result
 * goes to RefreshScreenByCredentials, which requests game events, challenges and rankings;
 * OnGameEventsReceived and OnChallengesReceived then unlock the registered buttons and show the
 * pending-match count. CheckActivePlayer runs on enable and every frame. It places the selected
 * player model and the camera target by the player's Price and raises the Moving, Rotating and
 * Shoot flags that Update turns into camera and logo motion. Navigation handlers push other
 * screens through GameScreenManager, and the online actions pass _DoMultiplayerAvailableCheck
 * first.
 */
using System.Collections.Generic;
using System.Linq;
using Framework;
using Framework.Audio;
using Framework.GUI;
using Framework.GUI.ScreenActions;
using Framework.PlatformNetwork;
using Framework.Stats;
using Framework.Utils;
using RalreVio;
using UnityEngine;

/// <summary>
/// Unity calls Awake, OnEnable, Update and OnDisable on this screen; SetupScreen is an override
/// that the screen framework calls.
/// </summary>
public class Screen_MainMenu3DBehaviour : ScreenBehaviour
{
    // Events to listen from the screen

    /// <summary>
    /// Declare the event delegate
    /// </summary>
    /// <param name="wasChoosen">
    /// True if Ok Button or false if Some button made the screen close
    /// </param>
    public delegate void OnCloseHandler(bool wasChoosen); // Delegate Method

    // Event callback method
    private OnCloseHandler _callback;

    // Buttons
    [SerializeField]
    private GameObject _lockedButton;
    [SerializeField]
    private GameObject _matchesButton;
    [SerializeField]
    private GameObject _loading;
    [SerializeField]
    private GameObject _Player;
    [SerializeField]
    private GameObject _Logo;
    [SerializeField]
    private GameObject _EventGlow;
    [SerializeField]
    private GameObject _RateBtn;
    [SerializeField]
    private GameObject _EnterBtn;
    /// <summary>
    /// Anchor that CheckActivePlayer moves onto a spawn point; the loaded player model's parent is
    /// then snapped onto it.
    /// </summary>
    [SerializeField]
    private Transform _PlayerSpam;
    /// <summary>
    /// Point that RotateCamera turns the menu camera toward.
    /// </summary>
    [SerializeField]
    private Transform _CamLook;
    /// <summary>
    /// Moved onto a camera spawn and aimed at _PlayerSpam by CheckActivePlayer; MoveCamera pulls
    /// the menu camera toward its position.
    /// </summary>
    [SerializeField]
    private Transform _CameraTargetPosition;
	/// <summary>
	/// _Fb01 and Fb02 are the two spots for the social login button: _Fb01 while the rate button is
	/// visible, Fb02 otherwise.
	/// </summary>
	[SerializeField]
	private Transform _Fb01;
	[SerializeField]
	private Transform Fb02;
    [SerializeField]
    private UIButton _multiButton;
    [SerializeField]
    private UIButton _btnEvents;
    [SerializeField]
    private UIButton _btnRankings;
    [SerializeField]
    private UIButton _btnProfile;
	[SerializeField]
	private FacebookGrid _facebookProfile;  
    
    // members
    private bool _matchesReceived;

    // Labels
    [SerializeField]
    private UILabel _coins;
    [SerializeField]
    private UILabel _pendingMatches;
    [SerializeField]
    private UILabel _Player_Name;
    [SerializeField]
    private UILabel _Profile_Name;

    // Sprita
    [SerializeField]
    private UISprite _TeamEmblemPlayer;
    [SerializeField]
    private UISprite _TeamEmblemProfile;
    [SerializeField]
    private UISprite _Stars;

    // Facebook
    [SerializeField]
    private UIButton _btnFacebookLogin;

    // Camera
    [SerializeField]
    private Camera _MainMenuCamera;
    [SerializeField]
    private float _CameraSpeed;

    //Camera Lerp
    bool Moving;
    bool Rotating;
    bool Shoot;
    /// <summary>
    /// Distance in world units below which MoveCamera treats the camera as arrived and clears
    /// Moving.
    /// </summary>
    private float _Epsilon = 0.1f;


    //Buttons
    [SerializeField]
    private GameObject[] _Buttons;

    [SerializeField]
    private GameObject _PlayerCamera;

    [SerializeField]
    private GameObject _Reflexion;
    /// <summary>
    /// A LayerMask of -1 has every layer bit set; OnEnable sends it to the reflection object.
    /// </summary>
    public LayerMask _ReflectLayers = -1;

    [SerializeField]
    private GameObject[] _PlayerSpawns;

    [SerializeField]
    private GameObject[] _RegisteredButtons;

    //Posiciones
    private Transform pl;
    [SerializeField]
    private GameObject[] _CameraSpawns;

    // Animators
    private Animator _animat;

    [SerializeField]
    private TweenScale _EventsScale;

    [SerializeField]
    private GameObject _playerEmptyButton;

    [SerializeField]
    private GameObject _trainingButton;

    [SerializeField]
    private GameObject _teamsButton;

    //Save Info
    string _PlayerName_Store = string.Empty;
    /// <summary>
    /// When true, CheckActivePlayer skips reloading the model even if the player name changed;
    /// OnEnable resets it to false.
    /// </summary>
    bool _ExitPl;
    /// <summary>
    /// The first credentialed refresh only clears this flag; the registered buttons are revealed
    /// later, by OnGameEventsReceived.
    /// </summary>
    bool firstime = true;

    // ChallengesEventHandler
    ApplicationNetwork.GetChallengesHandler _ChallengesEvent = null;

    /// <summary>
    /// Each handler is removed before it is added, so repeated setups leave one subscription per
    /// handler; removing a handler that is not subscribed does nothing in C#.
    /// </summary>
    public override void SetupScreen()
    {
        base.SetupScreen();
        gameObject.SetActive(true);
        
        SingletonComponent<ApplicationNetwork>.Instance.OnLoginEvent -= OnLoginReceived;
        SingletonComponent<ApplicationNetwork>.Instance.OnLoginEvent += OnLoginReceived;

        SingletonComponent<ApplicationNetwork>.Instance.OnServerInfoReceivedEvent -= OnServerInfoReceived;
        SingletonComponent<ApplicationNetwork>.Instance.OnServerInfoReceivedEvent += OnServerInfoReceived;

        SingletonComponent<ApplicationNetwork>.Instance.OnGetChallengesEvent -= OnChallengesReceived;
        SingletonComponent<ApplicationNetwork>.Instance.OnGetChallengesEvent += OnChallengesReceived;

        // Starts the connectivity polling whose result Update reads through HaveNetworkConnection.
        SingletonComponent<ApplicationNetwork>.Instance.StartNetworkCheckCoroutine();
    }

    public override void Awake()
    {
        base.Awake();

        // The string keys are child object names. Btn_VS and Btn_Multiplayer share one handler, as
        // do Btn_Teams and Btn_Start.
        RegisterOnClickEvent("Btn_Training", OnClickTrainButton);
        RegisterOnClickEvent("Btn_VS", OnClickMultiPlayerButton);
        RegisterOnClickEvent("Btn_Multiplayer", OnClickMultiPlayerButton);
        RegisterOnClickEvent("Btn_Rankings", OnClickRankingButton);
        RegisterOnClickEvent("Btn_Events", OnClickEventsButton);
        RegisterOnClickEvent("Btn_Profile", OnClickProfileButton);
        RegisterOnClickEvent("Btn_Teams", OnClickPlayerButton);
        RegisterOnClickEvent("Btn_Enjoy", OnClickLockedButton);
        RegisterOnClickEvent("Btn_Options", OnClickOptions);
        RegisterOnClickEvent("Btn_Facebook", OnClickFacebook);
        RegisterOnClickEvent("Btn_Twitter", OnClickTwitter);
        RegisterOnClickEvent("Btn_Web", OnClickWeb);
        RegisterOnClickEvent("Btn_Help", OnClickHelp);
        RegisterOnClickEvent("Btn_LoginFB", OnClickLoginFB);
		RegisterOnClickEvent("Btn_Rate", OnClickRate);
		RegisterOnClickEvent("Btn_Start", OnClickPlayerButton);

        // Kept hidden until OnChallengesReceived counts a waiting challenge.
        _matchesButton.SetActive(false);
        firstime = true;
        _matchesReceived = false;
        _ChallengesEvent = OnChallengesReceived;

        _PlayerSpam.gameObject.SetActive(false);

        // All menu buttons start hidden; OnEnable, CheckActivePlayer and the logo shot in Update
        // reveal them in groups.
        for ( int i = 0 ; i < _Buttons.Length; i++ ) {
            _Buttons[i].SetActive(false);
        }
        _EventGlow.SetActive(false);
    }

    public override void OnEnable()
  {
    // Coins are also refreshed every frame in Update; this sets the label before the first frame.
    this._coins.text = PersistenceManager.Instance.Coins.ToString();

    this.Moving = false;
    this.Rotating = false;
    this.Shoot = false;

    // Update keeps the spinner visible while the locked button is shown and the enter button is
    // hidden.
    _loading.SetActive(true);

    _ExitPl = false;
    _Logo.SetActive(false);
    var _itsCam = _PlayerCamera.GetComponent<Camera>();

    // The reflection object receives the player camera and the layer mask by message name, so its
    // script must define ChangeCameraReflex and ChangeLayerReflex.
    if (_Reflexion != null)
    {
        _Reflexion.SendMessage("ChangeCameraReflex", _itsCam);
        _Reflexion.SendMessage("ChangeLayerReflex", _ReflectLayers);
    } 

    //Desactivar y volver a activar
    _lockedButton.gameObject.SetActive(true);
        _EnterBtn.SetActive(false);

      for ( int i = 0 ; i < _RegisteredButtons.Length; i++ ) {
            _RegisteredButtons[i].SetActive(false);
        }

        // Starts at index 3; indices 0 to 2 are left to CheckActivePlayer.
        for ( int i = 3 ; i < _Buttons.Length; i++ ) {
            if ( !_Buttons[i].activeSelf ) {
                _Buttons[i].SetActive(true);
            }
        }

    // Without the network singleton the screen stays locked and the music, social profile and
    // player setup below are skipped.
    if (SingletonComponent<ApplicationNetwork>.Instance == null) {
       return;
        }

        // A logged-out user keeps the locked layout and loses any pending-match display.
        if ( !SingletonComponent<ApplicationNetwork>.Instance.IsLogged() ) {			
            _lockedButton.gameObject.SetActive(true);
            _matchesButton.SetActive(false);
            _matchesReceived = false;

            for ( int i = 0 ; i < _RegisteredButtons.Length; i++ ) {
                _RegisteredButtons[i].SetActive(false);
            }

        }	else {
        // Credentials above zero count as valid; zero or negative sends the refresh down its
        // locked branch.
        RefreshScreenByCredentials(SingletonComponent<ApplicationNetwork>.Instance.GetCredentials() > 0);
        }
         
    // Reset audio settings
    if (!SingletonComponent<AudioManager>.Instance.IsAudioPlaying(GlobalParams._sndMenuMusicLoop01, GlobalParams._sndChannelMenuMusic, false)) {
        SingletonComponent<AudioManager>.Instance.SetFadeChannel(GlobalParams._sndChannelMenuMusic, 0, 1, true);
        SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._sndMenuMusicLoop01, GlobalParams._sndChannelMenuMusic, false, null, true);
    }

	// Fills the social profile grid from user data cached by an earlier login, without waiting for
	// a new data event.
	if (FacebookValbeza.Instance && FacebookValbeza.Instance.UserData != null) {
		FacebookFriend usuario = new FacebookFriend();
		usuario.id = FacebookValbeza.Instance.UserData.id;
		usuario.name = FacebookValbeza.Instance.UserData.name;
		_facebookProfile.transform.gameObject.SetActive (FacebookValbeza.Instance && FacebookValbeza.Instance.isLoggedIn () && FacebookValbeza.Instance.UserData != null);
		_facebookProfile.configure (usuario);
		}

	// Removed before added so repeated enables keep a single subscription; OnDisable removes it
	// again.
	if ( FacebookValbeza.Instance ) {
			FacebookValbeza.Instance.OnFacebookUserDataReceived -= OnFacebookUserDataReceived;
			FacebookValbeza.Instance.OnFacebookUserDataReceived += OnFacebookUserDataReceived;
    }
          
        CheckActivePlayer();
    }

  public override void OnDisable()
    {
		// Drops the user-data subscription so the callback does not touch this screen while it is
		// inactive.
		if ( FacebookValbeza.Instance ) {
			FacebookValbeza.Instance.OnFacebookUserDataReceived -= OnFacebookUserDataReceived;
		}
    }

    public override void Update()
    {
        base.Update();
        // Example: with credentials 0 and the network up, disableButtons is true and the
        // multiplayer, ranking and profile buttons are disabled even when logged in.
        bool credentialsEmpty = (SingletonComponent<ApplicationNetwork>.Instance.GetCredentials() == 0);
        bool networkAvailable = SingletonComponent<ApplicationNetwork>.Instance.HaveNetworkConnection();
        bool disableButtons = credentialsEmpty || !networkAvailable;
        bool enabledMatches = _matchesReceived && networkAvailable;

        _multiButton.isEnabled = !disableButtons && SingletonComponent<ApplicationNetwork>.Instance.IsLogged();
        _btnRankings.isEnabled = !disableButtons && SingletonComponent<ApplicationNetwork>.Instance.IsLogged();
        _btnProfile.isEnabled = !disableButtons && SingletonComponent<ApplicationNetwork>.Instance.IsLogged();
        // The events button, its scale tween and its glow need the multiplayer button enabled and
        // at least one known game event.
        _btnEvents.isEnabled = _multiButton.isEnabled && GameEventMgr.Instance.GameEvents.Count > 0;
        _EventsScale.enabled = _multiButton.isEnabled && GameEventMgr.Instance.GameEvents.Count > 0;
        _EventGlow.SetActive(_multiButton.isEnabled && GameEventMgr.Instance.GameEvents.Count > 0);

        // Training and teams stay hidden while the empty-player prompt is shown, that is, while no
        // player has been chosen.
        if (_playerEmptyButton.activeSelf)
        {
            _trainingButton.SetActive(false);
            _teamsButton.SetActive(false);
        }
        else
        {
            _trainingButton.SetActive(true);
            _teamsButton.SetActive(true);
        }

        // A challenge count received while online stops showing the moment the connection drops,
        // and shows again when it returns.
        _matchesButton.SetActive(enabledMatches);
        // The spinner means "still locked and not waiting on the enter button": the locked button
        // shown with the enter button hidden gives true.
        _loading.SetActive((_lockedButton.activeSelf == true) && (_EnterBtn.activeSelf == false));

        // Runs every frame, so Moving and Rotating are raised again each frame while a player is
        // set.
        CheckActivePlayer();

        if (Moving)
        {
            MoveCamera();
        }

        if (Rotating)
        {
            RotateCamera();
        }

        // The rotation clip starts only after Results_Shot_Ball_IN has finished; then buttons 3
        // and up are shown and Shoot is cleared.
        if (Shoot)
        {
            Animation _animatlogo = _Logo.GetComponent<Animation>();

            if (!_animatlogo.IsPlaying("Results_Shot_Ball_IN"))
            {
                _animatlogo.Play("Results_Shot_Ball_Rotation");
                for (int i = 3; i < _Buttons.Length; i++ )
                {
                    if (!_Buttons[i].activeSelf)
                    {
                     _Buttons[i].SetActive(true);
                    }
                    
                }
                Shoot = false;
       
            }

        }

        _coins.text = PersistenceManager.Instance.Coins.ToString();

        // Facebook button
        _btnFacebookLogin.gameObject.SetActive(FacebookValbeza.Instance &&
                                               !FacebookValbeza.Instance.isLoggedIn() &&
                                               (SingletonComponent<ApplicationNetwork>.Instance.GetCredentials() > 0));
        

		// The button's position depends on whether the rate button occupies its slot.
		if(_btnFacebookLogin.gameObject.activeSelf){
			if(_RateBtn.activeSelf) {
				_btnFacebookLogin.gameObject.transform.position = _Fb01.position;
			}
			else {
				_btnFacebookLogin.gameObject.transform.position = Fb02.position;
			}
		}


		// Solo quiero activarlo cuando realmente este logueado
		_facebookProfile.transform.gameObject.SetActive(FacebookValbeza.Instance && FacebookValbeza.Instance.isLoggedIn() && FacebookValbeza.Instance.UserData != null);
		// Without the social profile grid, the label shows the account's profile name when an
		// email is set, or the localized guest text otherwise; the emblem is shown only when the
		// saved team resolves.
		if(!_facebookProfile.gameObject.activeSelf){
            if (!string.IsNullOrEmpty(SingletonComponent<ApplicationNetwork>.Instance.getEmail()))
            {
                _Profile_Name.text = SingletonComponent<ApplicationNetwork>.Instance.GetProfileName();
            }
            else
            {
                _Profile_Name.text = Localization.Get("_GUEST_USER");
            }

            Team _Teame = TeamsData.Instance.getTeam(PersistenceManager.Instance.Team);
            if (_Teame != null)
            {
                    _TeamEmblemProfile.spriteName = _Teame.Logo;
                    _Profile_Name.gameObject.SetActive(true);
                    _TeamEmblemProfile.gameObject.SetActive(true);
            }
        }else if (_Profile_Name.gameObject.activeSelf){
            _Profile_Name.gameObject.SetActive(false);
            _TeamEmblemProfile.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The check's result is ignored; here it only serves to show the version screen or the
    /// maintenance popup right after the server answers.
    /// </summary>
    public void OnServerInfoReceived(int responseCode)
    {
        _DoMultiplayerAvailableCheck();
    }

    /// <summary>
    /// With credentials, the first call only clears firstime, and later calls unlock the registered
    /// buttons at once. Each credentialed call also requests challenges and the general ranking;
    /// the challenges come back through OnChallengesReceived. Without credentials the locked layout
    /// is restored.
    /// </summary>
    private void RefreshScreenByCredentials(bool credentials)
    {
        // Se activan las pestañas para el registro de usuario
        // Volver a solicitar los eventos para saber si el torneo ha terminado
        GameEventMgr.Instance.RequestUpdate(this.OnGameEventsReceived);

        if (credentials)
        {
            _EnterBtn.SetActive(false);
         
            // Evitar mostrar en Firstime
            if (firstime == false)
            {
                _lockedButton.gameObject.SetActive(false);
                for (int i = 0; i < _RegisteredButtons.Length; i++ )
                {
                    _RegisteredButtons[i].SetActive(true);
                }
            }

            firstime = false;
            SingletonComponent<ApplicationNetwork>.Instance.Cmd_GetChallenges();
            SingletonComponent<ApplicationNetwork>.Instance.Cmd_GetGeneralRanking();
        }
        else
        {
            _lockedButton.gameObject.SetActive(true);
            _matchesButton.SetActive(false);
            _matchesReceived = false;

            for ( int i = 0 ; i < _RegisteredButtons.Length ; i++ ) {
                _RegisteredButtons[i].SetActive(false);
            }
        }
    }

    /// <summary>
    /// After the login result is applied, server info is requested, and its reply reaches
    /// OnServerInfoReceived.
    /// </summary>
    public void OnLoginReceived(bool credentials)
    {
        RefreshScreenByCredentials(credentials);
        SingletonComponent<ApplicationNetwork>.Instance.Cmd_GetServerInfo();
    }

    public void OnGameEventsReceived()
    {
        // At most one contest dialog per callback, because of the break. The event is marked and
        // stored before the dialog opens, so each event's popup appears only once across sessions.
        foreach (GameEventMgr.GameEvent ge in GameEventMgr.Instance.GameEvents) {
            if (!PersistenceManager.Instance.GameEvents_IsPopupWasDisplayed(ge.Game)) {
                PersistenceManager.Instance.GameEvents_SetIsPopupWasDisplayed(ge.Game, true);
                PersistenceManager.Instance.storePlayer();
                Screen_DialogContestBehaviour.StartDialog(ge, null, 730, 516);
                break;
            }
        }

        // Unlocks only when logged in with nonzero credentials. Otherwise the enter button is
        // shown, which also makes Update hide the loading spinner.
        if (SingletonComponent<ApplicationNetwork>.Instance.IsLogged()
            && SingletonComponent<ApplicationNetwork>.Instance.GetCredentials() != 0)
        {
            _lockedButton.gameObject.SetActive(false);
            for ( int i = 0 ; i < _RegisteredButtons.Length; i++ ) {
                _RegisteredButtons[i].SetActive(true);
            }
        }
        else
        {
            _EnterBtn.SetActive(true);
        }
    }

    /// <summary>
    /// Only responseCode 0 changes the pending-match display, and -10 shows a timeout popup; any
    /// other code leaves everything as it was.
    /// </summary>
    public void OnChallengesReceived(int responseCode, Challenge[] pending, Challenge[] resolved)
    {
        int activeWaitingChallenges = 0;
        if ( responseCode == 0 ) {
            foreach ( Challenge c in pending ) {
                // An ordinary challenge counts when someone else issued it and its result is no
                // longer Pending.
                if ( c.Challenger != SingletonComponent<ApplicationNetwork>.Instance.GetUserName() &&
                     c.Result != RalreVio.Challenge.ChallengeState.Pending &&
                     c.Game != "ultimaPosesion")
                {
                    ++activeWaitingChallenges;
                }
                else if ( c.Game == "ultimaPosesion" &&
                          (SingletonComponent<ApplicationNetwork>.Instance.itsMe(c.Challenger) && c.ChallengerResult["nSteps"].AsInt % 2 == 0 ||
                          SingletonComponent<ApplicationNetwork>.Instance.itsMe(c.Challenged) && c.ChallengerResult["nSteps"].AsInt % 2 == 1) )
                {
                    ++activeWaitingChallenges;
                }
            }
            // Example: two waiting challenges show the matches button with the label "2"; zero
            // hides it.
            if ( activeWaitingChallenges > 0 ) {
                _matchesButton.SetActive(true);
                _matchesReceived = true;
                _pendingMatches.text = activeWaitingChallenges.ToString();
            } else {
                _matchesButton.SetActive(false);
                _matchesReceived = false;
            }
        }else if (responseCode == -10) {
            Screen_PopUp.ShowPopup(string.Empty, "_ERROR_CHALLENGE_TIMEOUT",
                                GotoScreenInfo.GotoScreenMode.PUSH_Remove_Current,
                                ScreenAction.ScreenActionID.Transition_Center);
        }
    }

    /// <summary>
    /// Pushes the Main screen and returns GameScreenManager's result.
    /// </summary>
    public static bool ShowDialog(GotoScreenInfo.GotoScreenMode gotoScreenMode, ScreenAction.ScreenActionID screenAction,
                                  OnCloseHandler callback = null,
                                  List<string> teamFilter = null,
                                  Dictionary<string, List<int>> playerBlackListFilter = null)
    {
        var retValue = SingletonComponent<GameScreenManager>.Instance.
            GotoScreen((int)GameScreenManager.ScreenID.Main, 0, gotoScreenMode, (int)screenAction, GotoScreenInfo.ModalMode.None);
        return retValue;
    }

    /// <summary>
    /// Back is routed to the quit-confirmation screen instead of closing this one.
    /// </summary>
    protected override void Back()
    {
        SingletonComponent<GameScreenManager>.Instance.
            GotoScreen((int)GameScreenManager.ScreenID.QuitApp, 3, GotoScreenInfo.GotoScreenMode.PUSH_Top, 1);
    }

    /// <summary>
    /// Each frame moves the camera a fraction deltaTime * _CameraSpeed of the remaining distance.
    /// Example: speed 2 at deltaTime 0.02 covers 4% of the gap per frame, so the approach slows as
    /// it nears and stops once within _Epsilon. The field of view eases toward 70 at the same time.
    /// </summary>
    private void MoveCamera()
    {
        
        var dir = (_CameraTargetPosition.position - _MainMenuCamera.gameObject.transform.position);

        if (dir.magnitude > _Epsilon)
        {
            _MainMenuCamera.transform.position = Vector3.Lerp(
                _MainMenuCamera.transform.position,
                _CameraTargetPosition.position,
                Time.deltaTime * _CameraSpeed);

            _MainMenuCamera.fieldOfView = Mathf.Lerp(_MainMenuCamera.fieldOfView, 70f, Time.deltaTime * 1f);

        } else if (dir.magnitude <= _Epsilon)
        {
            Moving = false;
            
        }
    }

    private void RotateCamera()
    {
        // Slerp with deltaTime as the factor turns the camera a small share of the remaining angle
        // toward _CamLook each frame.
        Quaternion targetRotation = Quaternion.LookRotation(_CamLook.position - _MainMenuCamera.transform.position);
        _MainMenuCamera.transform.rotation = Quaternion.Slerp(_MainMenuCamera.transform.rotation, targetRotation, Time.deltaTime * 1f);
        if (Time.deltaTime > 0.9f)
        {
            Rotating = false;
        }
    }

   

    /// <summary>
    /// Sends two analytics events, one total and one tagged with the user name ("Anonymous" when
    /// none), then opens an external page.
    /// </summary>
    private void OnClickRate(GameObject go)
    {
        string _PlayerName = SingletonComponent<ApplicationNetwork>.Instance.GetUserName();

        if (string.IsNullOrEmpty(_PlayerName))
        {
            _PlayerName = "Anonymous";
        }

        SingletonComponent<AppStatsManager>.Instance.NewEvent("Valoracion", "Click", "Total", 1);
        SingletonComponent<AppStatsManager>.Instance.NewEvent("Valoracion", "Click", "Usuario " + _PlayerName, 1);
        // Setting this makes CheckActivePlayer hide the rate button on its next call.
        PersistenceManager.Instance.HasRateApp = true;

        Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.basketball");
    }

    private void OnClickTrainButton(GameObject go)
    {
        SingletonComponent<GameScreenManager>.Instance.
            GotoScreen((int)GameScreenManager.ScreenID.SelectGame, 0, GotoScreenInfo.GotoScreenMode.PUSH_Top, 1);
        SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._sndMenuOK, GlobalParams._sndChannelMenuFX, false, null);
    }

    /// <summary>
    /// The popup is shown first and then sized through its singleton instance, so these values
    /// apply to the popup just opened.
    /// </summary>
    void _ShowMaintancePopup( )
    {
        Screen_PopUp.ShowPopup(string.Empty, "_SERVER_MAINTENANCE_MSG",
                               GotoScreenInfo.GotoScreenMode.PUSH_Remove_Current,
                               ScreenAction.ScreenActionID.Transition_Center);

        Screen_PopUp.Instance.PopUpHeight = 300;
        Screen_PopUp.Instance.PopUpWidth = 512;
        Screen_PopUp.Instance.PopUpXPosition = 0;
        Screen_PopUp.Instance.PopUpYPosition = 0;

        SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._sndMenuOK, GlobalParams._sndChannelMenuFX, false, null);
    }
  
    /// <summary>
    /// Checks run in order: zero credentials fail silently; an invalid app version pushes the
    /// version message box; maintenance shows the maintenance popup; only then is true returned.
    /// </summary>
    bool _DoMultiplayerAvailableCheck()
    {
        // user login, logout, whatever
        if ( SingletonComponent<ApplicationNetwork>.Instance.GetCredentials() == 0 ) {
            return false;
            // check if app is Valid
        } else if ( !PersistenceManager.Instance.ValidVersion ) {
            SingletonComponent<GameScreenManager>.Instance.
                GotoScreen((int)GameScreenManager.ScreenID.VersionMessageBox, 3, GotoScreenInfo.GotoScreenMode.PUSH_Top, 1);
            SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._sndMenuOK, GlobalParams._sndChannelMenuFX, false, null);
            return false;
        } else if ( PersistenceManager.Instance.Maintenance ) {
            _ShowMaintancePopup();
            return false;
        }
        return true;
    }
    /// <summary>
    /// The click sound plays even when the check blocks navigation.
    /// </summary>
    private void OnClickMultiPlayerButton(GameObject go)
    {
        SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._sndMenuOK, GlobalParams._sndChannelMenuFX, false, null);
        if ( _DoMultiplayerAvailableCheck() ) {
            SingletonComponent<GameScreenManager>.Instance.
                GotoScreen((int)GameScreenManager.ScreenID.MultiPlayer, 0, GotoScreenInfo.GotoScreenMode.PUSH_Top, 1);
        }
    }

    /// <summary>
    /// Two layouts. With a chosen player, the stars and player widgets are shown and the player
    /// spawn and camera target are picked by Price. The model is reloaded when the player name
    /// changes, and the camera animation is restarted. With no player, everything is hidden, the
    /// first spawn is used and the logo shot is armed.
    /// </summary>
    private void CheckActivePlayer()
    {
        // Carga del player

        if (PersistenceManager.Instance.PlayerDesc != null)
        {
            // The layout offsets differ between the two branches, for example x 10.77 here and
            // 10.11 with no player.
            _Buttons[3].transform.parent.gameObject.transform.localPosition = new Vector3(10.77f, 1.35f,-3.47f);
            _lockedButton.transform.localPosition = new Vector3(-25, -72, 0);

            // Poner el ToogleRate en play
            _RateBtn.SetActive(!PersistenceManager.Instance.HasRateApp);

            // The star children are looked up by name on each call, and each lookup must find its
            // child.
            Transform _star = GameObjectUtils.SearchForChildByTransform(transform, "1Star");
            _star.gameObject.SetActive(true);

            _star = GameObjectUtils.SearchForChildByTransform(transform, "2Star");
            _star.gameObject.SetActive(true);

            _star = GameObjectUtils.SearchForChildByTransform(transform, "3Star");
            _star.gameObject.SetActive(true);
            _playerEmptyButton.SetActive(false);
            _TeamEmblemPlayer.transform.gameObject.SetActive(true);
            _Player_Name.transform.gameObject.SetActive(true);
            _Stars.transform.gameObject.SetActive(true);
            _PlayerSpam.transform.gameObject.SetActive(true);

            // Entorno del player
            int number = PersistenceManager.Instance.PlayerDesc.Price;
            // Prices 1100, 3500 and 8200 select spawn index 0, 1 and 2; any other price leaves the
            // spawn and camera target where they were.
            switch (number)
            {
                case 1100:
                    _PlayerSpam.position = _PlayerSpawns[0].transform.position;
                    _PlayerSpam.transform.rotation = _PlayerSpawns[0].transform.rotation;
                    _CameraTargetPosition.position = _CameraSpawns[0].transform.position;
                    _CameraTargetPosition.LookAt(_PlayerSpam);
                    break;

                case 3500:
                    _PlayerSpam.position = _PlayerSpawns[1].transform.position;
                    _PlayerSpam.transform.rotation = _PlayerSpawns[1].transform.rotation;
                    _CameraTargetPosition.position = _CameraSpawns[1].transform.position;
                    _CameraTargetPosition.LookAt(_PlayerSpam);
                    break;

                case 8200:
                    _PlayerSpam.position = _PlayerSpawns[2].transform.position;
                    _PlayerSpam.transform.rotation = _PlayerSpawns[2].transform.rotation;
                    _CameraTargetPosition.position = _CameraSpawns[2].transform.position;
                    _CameraTargetPosition.LookAt(_PlayerSpam);
                    break;
            }

            // Runs only when the player name differs from the stored one, so the model swap
            // happens once per change, not once per frame.
            if (PersistenceManager.Instance.PlayerDesc.Name != _PlayerName_Store)
            {
                Team _Teame = TeamsData.Instance.getTeam(PersistenceManager.Instance.Team);
                if (_Teame != null)
                {
                    if (!_ExitPl)
                    {
                        // The _Player object must handle the changePlayers message, which receives
                        // the resolved team.
                        _Player.SendMessage("changePlayers", _Teame);
                        _PlayerSpam.gameObject.SetActive(true);
                        // The model is found by the PlayerDesc prefab name, and that name must
                        // match a child of _Player for the lines below.
                        pl = GameObjectUtils.SearchForChildByTransform(_Player.transform, PersistenceManager.Instance.PlayerDesc.PrefabName);
                        _TeamEmblemPlayer.spriteName = _Teame.Logo;
                        _Player_Name.text = PersistenceManager.Instance.PlayerDesc.Name;
                        _PlayerName_Store = PersistenceManager.Instance.PlayerDesc.Name;

                        number = PersistenceManager.Instance.PlayerDesc.Price;

                        // The star sprite follows the same Price mapping as the spawn switch;
                        // other prices keep the previous sprite.
                        switch (number)
                        {
                            case 1100:
                                _Stars.spriteName = "Icn_Star_Mini1";
                                break;

                            case 3500:

                                _Stars.spriteName = "Icn_Star_Mini2";
                                break;

                            case 8200:
                                _Stars.spriteName = "Icn_Star_Mini3";
                                break;

                        }
                        pl.gameObject.SetActive(true);

                        // The model's parent is snapped onto the spawn so the camera target's
                        // LookAt above frames it.
                        pl.parent.transform.position = _PlayerSpam.position;
                        pl.parent.transform.rotation = _PlayerSpam.transform.rotation;
                        _animat = pl.gameObject.GetComponent<Animator>();

                        Moving = true;
                        Rotating = true;

                        for (int i = 0; i < 3; i++)
                        {
                            if (!_Buttons[i].activeSelf)
                            {
                                _Buttons[i].SetActive(true);
                            }
                        }
                        _Logo.SetActive(true);
                    }
                }
            }

            else if (PersistenceManager.Instance.PlayerDesc.Name == _PlayerName_Store)
            {
                Moving = true;
                Rotating = true;

                for (int i = 0; i < 3; i++)
                {
                    if (!_Buttons[i].activeSelf)
                    {
                        _Buttons[i].SetActive(true);
                    }
                }
                _Logo.SetActive(true);

            }
        }
        else
        {
            // With no player, the rate button is hidden whatever HasRateApp says.
            _RateBtn.SetActive(false);
            _Buttons[3].transform.parent.gameObject.transform.localPosition = new Vector3(10.11f, 1.35f,-3.47f);
            _lockedButton.transform.localPosition = new Vector3(-160, -72, 0);

            Transform _star = GameObjectUtils.SearchForChildByTransform(transform, "1Star");
            _star.gameObject.SetActive(false);

            _star = GameObjectUtils.SearchForChildByTransform(transform, "2Star");
            _star.gameObject.SetActive(false);

            _star = GameObjectUtils.SearchForChildByTransform(transform, "3Star");
            _star.gameObject.SetActive(false);

            _playerEmptyButton.SetActive(true);
            _TeamEmblemPlayer.transform.gameObject.SetActive(false);
            _Player_Name.transform.gameObject.SetActive(false);
            _Stars.transform.gameObject.SetActive(false);
            _PlayerSpam.transform.gameObject.SetActive(false);

            // The rotation is not copied here, unlike the branch with a player; the camera target
            // still uses the first camera spawn.
            _PlayerSpam.position = _PlayerSpawns[0].transform.position;
            _CameraTargetPosition.position = _CameraSpawns[0].transform.position;
            _CameraTargetPosition.LookAt(_PlayerSpam);

            Moving = true;
            Rotating = true;
            // Arms the logo shot that Update resolves after the logo's intro clip ends.
            Shoot = true;

            // Buttons 0 and 1 are shown and button 2 is hidden while no player is chosen.
            for ( int i = 0 ; i < 3; i++ ) {
                if ( i == 2 ) {
                    _Buttons[i].SetActive(false);
                } else {
                    if ( !_Buttons[i].activeSelf ) {
                        _Buttons[i].SetActive(true);
                    }
                }
            }

			_Logo.SetActive(true);
        }
    }

    private void OnClickRankingButton(GameObject go)
    {
        SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._sndMenuOK, GlobalParams._sndChannelMenuFX, false, null);
        // The check only rejects zero credentials, so the error branch below is reached only with
        // negative credentials.
        if ( _DoMultiplayerAvailableCheck() ) {
            if (SingletonComponent<ApplicationNetwork>.Instance.GetCredentials() > 0)
            {
                SingletonComponent<GameScreenManager>.Instance.
                    GotoScreen((int)GameScreenManager.ScreenID.Ranking, 0, GotoScreenInfo.GotoScreenMode.PUSH_Top, 1);
            }else{
                // Shows the ranking error popup, sizes it, and then also pushes the profile
                // screen.
                Screen_PopUp.ShowPopup("_ERROR", "_RANKING_ERROR",
                                       GotoScreenInfo.GotoScreenMode.PUSH_Remove_Current, 
                                       ScreenAction.ScreenActionID.Transition_Center);

                Screen_PopUp.Instance.PopUpHeight = 300;
                Screen_PopUp.Instance.PopUpWidth = 512;
                Screen_PopUp.Instance.PopUpXPosition = 0;
                Screen_PopUp.Instance.PopUpYPosition = 0;

                SingletonComponent<GameScreenManager>.Instance.
                    GotoScreen((int)GameScreenManager.ScreenID.Profile, 0, GotoScreenInfo.GotoScreenMode.PUSH_Top, 1);



            }
        }
    }

    private void OnClickEventsButton(GameObject go)
    {
        SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._sndMenuOK, GlobalParams._sndChannelMenuFX, false, null);
        if ( _DoMultiplayerAvailableCheck() ) {
            if (SingletonComponent<ApplicationNetwork>.Instance.GetCredentials() > 0)
            {
                // Opens the events screen on the current challenge's event, or with an empty
                // string when there is no current challenge.
                Screen_ActiveEventsBehaviour.ShowScreen(
                    PersistenceManager.Instance.CurrentChallenge != null ? PersistenceManager.Instance.CurrentChallenge.GameEvent : string.Empty);
            }else{
                Screen_PopUp.ShowPopup("_ERROR", "_RANKING_ERROR",
                                       GotoScreenInfo.GotoScreenMode.PUSH_Remove_Current, 
                                       ScreenAction.ScreenActionID.Transition_Center);

                Screen_PopUp.Instance.PopUpHeight = 300;
                Screen_PopUp.Instance.PopUpWidth = 512;
                Screen_PopUp.Instance.PopUpXPosition = 0;
                Screen_PopUp.Instance.PopUpYPosition = 0;

                SingletonComponent<GameScreenManager>.Instance.
                    GotoScreen((int)GameScreenManager.ScreenID.Profile, 0, GotoScreenInfo.GotoScreenMode.PUSH_Top, 1);
            }
        }
    }

    private void OnClickProfileButton(GameObject go)
    {
        SingletonComponent<GameScreenManager>.Instance.
            GotoScreen((int)GameScreenManager.ScreenID.Profile, 0, GotoScreenInfo.GotoScreenMode.PUSH_Top, 1);
        SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._sndMenuOK, GlobalParams._sndChannelMenuFX, false, null);
    }

    /// <summary>
    /// The locked button leads to a message-box screen.
    /// </summary>
    private void OnClickLockedButton(GameObject go)
    {
        SingletonComponent<GameScreenManager>.Instance.
            GotoScreen((int)GameScreenManager.ScreenID.MessageBox, 3, GotoScreenInfo.GotoScreenMode.PUSH_Top, 1);
        SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._sndMenuOK, GlobalParams._sndChannelMenuFX, false, null);
    }

    private void OnClickPlayerButton(GameObject go)
    {
        // Opens the team-selection dialog used by both Btn_Teams and Btn_Start.
        Screen_TeamBehaviour.ShowDialog(GotoScreenInfo.GotoScreenMode.PUSH_Top, ScreenAction.ScreenActionID.Transition_Center);
        SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._sndMenuOK, GlobalParams._sndChannelMenuFX, false, null);
    }

   

    private void OnClickOptions(GameObject go)
    {
        SingletonComponent<GameScreenManager>.Instance.
            GotoScreen((int)GameScreenManager.ScreenID.Options, 0, GotoScreenInfo.GotoScreenMode.PUSH_Top, 1);
        SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._sndMenuOK, GlobalParams._sndChannelMenuFX, false, null);
    }

    private void OnClickExit(GameObject go)
    {		
        // Quits the application and closes this screen.
        Application.Quit();
        SingletonComponent<GameScreenManager>.Instance.CloseScreen(gameObject, 1);
    }

    /// <summary>
    /// The social, web and help handlers play the click sound and open an external page or push a
    /// screen.
    /// </summary>
    private void OnClickFacebook(GameObject go) 
    {
        SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._sndMenuClick, GlobalParams._sndChannelMenuFX, false, null);
        Application.OpenURL("https://www.facebook.com/pages/Example-League/000000000000000");
    }

    public void OnClickTwitter(GameObject go) 
    {
        SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._sndMenuClick, GlobalParams._sndChannelMenuFX, false, null);
        Application.OpenURL("https://twitter.com/ExampleLeague");
    }

    public void OnClickWeb(GameObject go) 
    {
        SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._sndMenuClick, GlobalParams._sndChannelMenuFX, false, null);
        Application.OpenURL("https://www.league.example/");
    }

    public void OnClickHelp(GameObject go)
    {
        SingletonComponent<GameScreenManager>.Instance.
            GotoScreen((int)GameScreenManager.ScreenID.MenuHelp, 0, GotoScreenInfo.GotoScreenMode.PUSH_Top, 1);
        SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._sndMenuOK, GlobalParams._sndChannelMenuFX, false, null);
    }

    public void OnClickLoginFB(GameObject go)
    {
        SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._sndMenuOK, GlobalParams._sndChannelMenuFX, false, null);
        // Login result data arrives later through OnFacebookUserDataReceived.
        SingletonComponent<FacebookValbeza>.Instance.Login();
    }

	public void OnFacebookUserDataReceived()
	{
		// Rebuilds the profile entry from the fresh user data and shows the grid only when logged
		// in. When it is visible, the name label and emblem are hidden so they do not overlap it,
		// matching the per-frame rule in Update.
		if (FacebookValbeza.Instance.UserData != null) {
			FacebookFriend usuario = new FacebookFriend();
			usuario.id = FacebookValbeza.Instance.UserData.id;
			usuario.name = FacebookValbeza.Instance.UserData.name;
			_facebookProfile.transform.gameObject.SetActive (FacebookValbeza.Instance && FacebookValbeza.Instance.isLoggedIn () && FacebookValbeza.Instance.UserData != null);
				if(_facebookProfile.transform.gameObject.activeSelf){
					_Profile_Name.gameObject.SetActive(false);
					_TeamEmblemProfile.gameObject.SetActive(false);
				}
			_facebookProfile.configure (usuario);
		}
	}
}
