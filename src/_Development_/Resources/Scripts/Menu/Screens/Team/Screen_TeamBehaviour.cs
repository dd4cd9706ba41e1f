/*
 * Lets the user browse basketball teams and pick one of each team's three players, then either
 * choose that player or go to the buy screen. On enable, the screen builds a scroll list of team
 * entries from TeamsData, applying an optional team filter and a per-team player blacklist, and
 * marks which teams have owned players. On the first Update after enabling, setupPosition centres
 * a team and loads it. From then on, drag-finish events, the arrow buttons and the tab buttons
 * feed into _SetTeam, which refreshes the 3D players, the stats and the star buttons. Star clicks
 * go through _SelectPlayer, which also sets the camera targets that Update eases toward. Back and
 * Choose leave the screen and report to an optional callback given to ShowDialog.
 */
using System.Collections.Generic;
using Framework.GUI;
using RalreVio;
using Framework.Utils;
using UnityEngine;
using Framework.Audio;
using Framework.PlatformNetwork;
using Framework.GUI.ScreenActions;

public class Screen_TeamBehaviour : ScreenBehaviour
{   

    /// <summary>
    /// Receives true when the screen closes through a successful choose and false when it closes
    /// through the back button.
    /// </summary>
    public delegate void OnCloseHandler(bool wasChoosen);
	
	
	/// <summary>
	/// These layers are sent to the reflection object while the screen is enabled;
	/// _DefaultReflectLayer is sent back when it is disabled.
	/// </summary>
	public LayerMask _ReflectLayers = -1;
	public LayerMask _DefaultReflectLayer = -1;
	
	/// <summary>
	/// Set by ShowDialog; invoked once per close by OnClickChoose or OnClickBack, and skipped when
	/// null.
	/// </summary>
	private OnCloseHandler _callback = null;
	
	//parte teamScroll
	[SerializeField] private ScrollPlayerTeamManager _teamScroll;
	[SerializeField] private TweenWidth _ScrollTween;
	//camara
	[SerializeField] private GameObject _PlayerCamera;
    [SerializeField] private Camera _3DCamera;
    //reflejo
    [SerializeField] private GameObject _Reflexion;
    //estrellas
    [SerializeField]private GameObject[] _PosStar; 
	[SerializeField]private GameObject[] _SelectedStar;
	[SerializeField]private GameObject[] _LookStar;
	[SerializeField]private UIButton[] _toggleStar;
    //particula shoot
    [SerializeField] private ParticleSystem _ChangeTeamShoot;
    //Velocidad camara
    [SerializeField] private float _CameraSpeed;
    [SerializeField] private float _CameraRot;
    [SerializeField] private TweenAlpha _PanelTween;

    /// <summary>
    /// Set true on disable so the next Update after enabling runs setupPosition exactly once, after
    /// OnEnable has built the team list.
    /// </summary>
    private bool _enabling = true;
    /// <summary>
    /// Distance in world units below which MoveCamera treats the camera as arrived and stops moving
    /// it.
    /// </summary>
    private float _Epsilon = 0.1f;
	
    [SerializeField] private GameObject _teamGridPrefab;
    /// <summary>
    /// Every team entry instantiated by _createTeamList, in TeamsData order, whether or not it is
    /// currently parented under the grid.
    /// </summary>
    private List<GameObject> _availableTeams;
    /// <summary>
    /// Subset of _availableTeams holding teams with at least one owned, non-blacklisted player;
    /// rebuilt by _refreshTeamList and shown by the "your players" tab.
    /// </summary>
    private List<GameObject> _teamsWithBouthPlayers;

    [SerializeField] private UISprite _selectPlayerIcon;
    [SerializeField] private UILabel _currentTeamName;
    [SerializeField] private UILabel _currentPlayerName;
    [SerializeField] private UILabel _defense;
    [SerializeField] private UILabel _jump;
    [SerializeField] private UILabel _shoot;
    [SerializeField] private UILabel _speed;
    [SerializeField] private UILabel _ballCoins;
    [SerializeField] private UILabel _coins;

    [SerializeField] private UILabel _labelChoose;

    [SerializeField] private UISprite _defenseBar;
    [SerializeField] private UISprite _jumpBar;
    [SerializeField] private UISprite _shootBar;
    [SerializeField] private UISprite _speedBar;

    [SerializeField] private Color _normalIconColor;
    [SerializeField] private Color _checkedIconColor;

    [SerializeField] private UISprite _backgroundIconChoose;
    [SerializeField] private UISprite _iconChoose;

    [SerializeField] private UISprite _backgroundButton;

    [SerializeField] private UISprite _AllPlayersSpr;
    [SerializeField] private UISprite _YourPlayersSpr;

    [SerializeField] private GameObject _boughtTeamsObject;

    [SerializeField] private GameObject _GlowTabAll;
    [SerializeField] private GameObject _GlowTabYours;

	[SerializeField] private GameObject _btnBack;
	
    private Team _currTeam;
	
	private Choose3DPlayerManager _3DPlayerManager;
	/// <summary>
	/// Index of the focused player within the current team; _SelectPlayer clamps it to 0..2, while
	/// _SetTeam can briefly set it to -1.
	/// </summary>
	private int _selectedPlayerIdx;
	private int _playerByCredentials;
	/// <summary>
	/// Screen to return to on Back; cleared in OnDisable, so SetSourceScreen must be called again
	/// each time the screen is shown.
	/// </summary>
	ScreenBehaviour _screenSource = null;
	/// <summary>
	/// Current selected team.
	/// </summary>
	public GameObject SelectedTeam { get; private set; }
    /// <summary>
    /// Camera destinations set by _SelectPlayer: a position taken from _PosStar and a point taken
    /// from _LookStar that the camera turns to face.
    /// </summary>
    private Vector3 _CameraTargetPosition;
    private Vector3 _CameraTargetRotation;
    /// <summary>
    /// Null until setupPosition fills it from the stored player; set by a successful choose and
    /// cleared by back and SetupScreen.
    /// </summary>
    private BasketballPlayerDesc _selectedPlayerDesc = null;

    /// <summary>
    /// Child object whose active state makes player index 0 count as owned; ShowDialog turns it
    /// off, and _refreshTeamList turns it on only when the team filter holds exactly one team.
    /// </summary>
    private GameObject _fixAvailable;
    /// <summary>
    /// True while the "your players" tab is showing; it changes how _SetTeam picks a player and
    /// which stars it shows.
    /// </summary>
    private bool _showBoughtPlayers;
    /// <summary>
    /// Team names to list; null or empty lists every team.
    /// </summary>
    private List<string> _teamsFilter;
    /// <summary>
    /// Maps a team name to the player indices that cannot be chosen; a team with three or more
    /// entries is left out of the list.
    /// </summary>
    private Dictionary<string, List<int>> _playerBlackListFilter;

	/// <summary>
	/// Reset the internal state of the instance.
	/// </summary>
	public override void SetupScreen()
	{
		// Clearing the chosen descriptor makes setupPosition fall back to the stored player the
		// next time it runs.
		base.SetupScreen();
		gameObject.SetActive(true);
        _selectedPlayerDesc = null;
		ResetTeamScrollPanel();
	}

    private bool _movingCamera = false;
    private bool _rotatingCamera = false;
    
    /// <summary>
    /// Plays the back sound and returns to the source screen, replacing this one, or simply closes
    /// this screen when no source was set.
    /// </summary>
    protected override void Back()
    {
		SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay( GlobalParams._sndMenuBack, GlobalParams._sndChannelMenuFX, false, null );
		
		if(_screenSource != null) {
			SingletonComponent<GameScreenManager>.Instance.GotoScreen(	_screenSource.ScreenID, 
																		0, 
																		GotoScreenInfo.GotoScreenMode.PUSH_Remove_Current, 
																		(int)ScreenAction.ScreenActionID.Transition_Left, 
																		GotoScreenInfo.ModalMode.None,
																		-1);
		} else {
			SingletonComponent<GameScreenManager>.Instance.CloseScreen(this.gameObject, (int)ScreenAction.ScreenActionID.Transition_Left);
		}
    }

    public override void Awake()
    {


        base.Awake();
		// The 3D player rig is found by child name once, and the button handlers are bound by
		// object name; the lists are created here so that OnEnable can use them.
		_3DPlayerManager = GameObjectUtils.SearchForChildByTransform( transform, "Players" ).GetComponent<Choose3DPlayerManager>();
		
        RegisterOnClickEvent("Btn_Choose", OnClickChoose);
        RegisterOnClickEvent("Btn_Back", OnClickBack);
		RegisterOnClickEvent("Btn_ArrowUp",OnClickNextTeam);
		RegisterOnClickEvent("Btn_ArrowDown",OnClickPreviousTeam);
		RegisterOnClickEvent("Star_1",Onclick1Star);
		RegisterOnClickEvent("Star_2",Onclick2Star);
		RegisterOnClickEvent("Star_3",Onclick3Star);

        RegisterOnClickEvent("Tab_YourPlayers", OnclickBoughtTeams);
        RegisterOnClickEvent("Tab_AllPlayers", OnclickAllTeams);


        _availableTeams = new List<GameObject>();
        _teamsWithBouthPlayers = new List<GameObject>();

        _fixAvailable = GameObjectUtils.SearchForChildByGameObject(gameObject, "_AVAILABLE");

    }

    /// <summary>
    /// Called after a purchase: switches the action button to its choose state, updates the coin
    /// label and refreshes ownership so the team can appear under the "your players" tab.
    /// </summary>
    public void OnPlayerBought()
    {
        _selectPlayerIcon.spriteName = "Icn_Accept";
        _iconChoose.color = _checkedIconColor;
        _backgroundIconChoose.spriteName = "Btn_GreenButton";
        _labelChoose.text = Localization.Get("_CHOOSE_TITLE");

        _coins.text = PersistenceManager.Instance.Coins.ToString();
        _boughtTeamsObject.SetActive(true);

        var isBought = PersistenceManager.Instance.isPlayerBought(_currTeam.TeamName, _selectedPlayerIdx);
        _ballCoins.gameObject.SetActive(!isBought);

        // Recomputes the star sprites and _teamsWithBouthPlayers using the new purchase state.
        _refreshTeamList();
    }

    /// <summary>
    /// Opens the team selection screen and configures the instance that GameScreenManager holds for
    /// that id; returns the result of the navigation call.
    /// </summary>
    static public bool ShowDialog(GotoScreenInfo.GotoScreenMode gotoScreenMode, ScreenAction.ScreenActionID screenAction = ScreenAction.ScreenActionID.Transition_Center, OnCloseHandler callback = null, List<string> teamFilter = null, Dictionary<string, List<int>> playerBlackListFilter = null)
    {
        bool result = SingletonComponent<GameScreenManager>.Instance.GotoScreen(	(int)GameScreenManager.ScreenID.SelectTeam, 
                                                                                    0, 
                                                                                    gotoScreenMode, 
                                                                                    (int)screenAction, 
                                                                                    GotoScreenInfo.ModalMode.None,
                                                                                    -1);

		
		Debug.Log ("ENTRAMOS POR EL SHOW DIALOG A SELECCIONAR JUGADOR");
		
		Screen_TeamBehaviour screen = SingletonComponent<GameScreenManager>.Instance.GetScreen( (int)GameScreenManager.ScreenID.SelectTeam ).GetComponent<Screen_TeamBehaviour>();

        // The filters and callback are stored on the screen instance after the navigation call;
        // _createTeamList, _refreshTeamList and _SetTeam read them.
        screen._teamsFilter              = teamFilter;
        screen._playerBlackListFilter    = playerBlackListFilter;
		screen._callback                 = callback;
        screen._fixAvailable = GameObjectUtils.SearchForChildByGameObject(screen.gameObject, "_AVAILABLE");

        // Starting with the fix off means only _refreshTeamList, which checks for a single-team
        // filter, can turn it back on.
        screen._fixAvailable.SetActive(false);
		
		return result;
    }


    public Vector3 _CameraIntroRotation = new Vector3(0, 0.9f, 0);
   
    public override void OnEnable()
    {

        // Points the reflection at the player camera and this screen's layers; OnDisable reverses
        // both messages.
        Camera cam = _PlayerCamera.GetComponent<Camera>();
        _Reflexion.SendMessage("ChangeCameraReflex", cam);

         _Reflexion.SendMessage("ChangeLayerReflex", _ReflectLayers);
        _teamScroll.OnDragFinishTeamEvent += OnTeamDragFinish;
		
		
		_coins.text = PersistenceManager.Instance.Coins.ToString();

        setupDataScreen();
        Transform Grid = transform.FindChild("Panel/TeamScroll/Panel_TeamScroll/Grid");
        _AllPlayersSpr.alpha = 1;
        _YourPlayersSpr.alpha = 0.5f;
        // This only rearranges the grid if the "your players" tab was active; otherwise it just
        // resets the tab visuals and returns early.
        OnclickAllTeams(null);
        // The "your players" tab is shown only when at least one player has been bought.
        if(PersistenceManager.Instance.getNumPlayersBought() < 1)
        {
            _boughtTeamsObject.SetActive(false);
        }
        else
        {
            _boughtTeamsObject.SetActive(true);
        }
    }

    public override void OnDisable()
    {
        _teamScroll.OnDragFinishTeamEvent -= OnTeamDragFinish;

        _Reflexion.SendMessage("ChangeLayerReflex", _DefaultReflectLayer);
        _Reflexion.SendMessage("ChangeCameraReflex", _3DCamera);

        // Resetting _enabling makes the next enable run setupPosition again on its first Update.
        _screenSource = null;
        _enabling = true;
    }

	
    public override void Update()
    {
		base.Update();
        
        // The coin label is refreshed every frame, so balance changes made from other screens show
        // up here.
        _coins.text = PersistenceManager.Instance.Coins.ToString();
        // The "your players" tab sprite is visible only while at least one team has an owned
        // player.
        _YourPlayersSpr.gameObject.SetActive(_teamsWithBouthPlayers.Count>0);

		_btnBack.SetActive(true);

        // setupPosition runs once per enable, after the list built in OnEnable exists.
        if (_enabling)
        {
            setupPosition();
            _enabling = false;
        }



        // The camera flags are raised by _SelectPlayer and eased toward their targets once per
        // frame.
        if (_movingCamera)
        {
            MoveCamera();
        }

        if (_rotatingCamera)
        {
            RotateCamera();
        }


    }

    /// <summary>
    /// Must be called after the screen is enabled, because OnDisable clears the source screen.
    /// </summary>
    public void SetSourceScreen(ScreenBehaviour screen)
    {
        _screenSource = screen;
    }

    /// <summary>
    /// Returns the descriptor stored by the last successful choose, the stored player set by
    /// setupPosition, or null after back.
    /// </summary>
    public BasketballPlayerDesc GetSelectedPlayerDesc()
    {
		return _selectedPlayerDesc;
    }
	
	/// <summary>
	/// Returns the focused player's index (0..2 once _SelectPlayer has run), not a separate player
	/// type value.
	/// </summary>
	public int GetSelectedPlayerType()
	{
		return _selectedPlayerIdx;
	}
    
    private void MoveCamera()
    {
        Vector3 dif = _CameraTargetPosition - _PlayerCamera.transform.position;
        if (dif.magnitude > _Epsilon)
        {
            // Lerping by deltaTime * speed moves a fixed fraction of the remaining distance each
            // frame; for example, with a speed of 5 and a 0.02 s frame, the camera covers 10% of
            // the gap per frame.
            _PlayerCamera.transform.position = Vector3.Lerp(_PlayerCamera.transform.position, _CameraTargetPosition, Time.deltaTime * _CameraSpeed);
            Camera cam = _PlayerCamera.GetComponent<Camera>();
            // While moving, the field of view eases toward 80 degrees at a rate of 3 per second,
            // using the same fractional scheme.
            cam.fieldOfView = Mathf.Lerp(cam.fieldOfView, 80f, Time.deltaTime * 3);
        }
        else if (dif.magnitude <= _Epsilon)
        {
            _movingCamera = false;

            // Reached once the camera is within _Epsilon of its target, which ends the movement
            // started by _SelectPlayer.
            print("STOP moving");
        }

    }




    private void RotateCamera()
    {

        // The target rotation faces from the camera's current position toward the look point, so
        // the rotation goal shifts as MoveCamera moves the camera.
        Quaternion targetRotation = Quaternion.LookRotation(_CameraTargetRotation - _PlayerCamera.transform.position);

        _PlayerCamera.transform.rotation = Quaternion.Slerp(_PlayerCamera.transform.rotation, targetRotation, Time.deltaTime * _CameraRot);

        if (Time.deltaTime > 0.9f) {
            _rotatingCamera = false;
        }
    }


    private void OnClickChoose(GameObject go)
    {
        // The button's state is read back from the icon sprite name that _SelectPlayer, _SetTeam
        // and OnPlayerBought write, so those names must stay in step.
        if (_selectPlayerIcon.spriteName == "Icn_Accept")
        {
            // El cliente sólo podrá realizar selección de jugador en el contexto del screen de game creation.
            if (_screenSource == null || _screenSource.ScreenID != (int)GameScreenManager.ScreenID.TacticsLastPossession) {
                _DoPlayerSelection();
            }
			
			// The descriptor is looked up by the entry's object name, which _createTeamList set to
			// the team name.
			_selectedPlayerDesc = TeamsData.Instance.getTeam( SelectedTeam.name ).Players[ _selectedPlayerIdx ];
			Back();

			// The callback fires after Back has started the transition.
			if (_callback != null) {
				_callback(true);
			}

            // Toggling the object off and on before Play re-triggers the effect on each choose.
            _ChangeTeamShoot.gameObject.SetActive(false);
            _ChangeTeamShoot.gameObject.SetActive(true);
            _ChangeTeamShoot.Play();
        }
        else if (_selectPlayerIcon.spriteName == "Icn_Unlocked")
        {

            // The buy screen is given the team and player index before navigation so that it knows
            // what to sell.
            Screen_BuyConfirmationBheaviour buy_confirmation_screen = SingletonComponent<GameScreenManager>.Instance.GetScreen( (int)GameScreenManager.ScreenID.Buy ).GetComponent<Screen_BuyConfirmationBheaviour>();
            buy_confirmation_screen.Player = _selectedPlayerIdx;
            buy_confirmation_screen.Team   = SelectedTeam.name;

            SingletonComponent<GameScreenManager>.Instance.GotoScreen((int)GameScreenManager.ScreenID.Buy, 3, GotoScreenInfo.GotoScreenMode.PUSH_Remove_Current);     
        }
        else if ((_selectedPlayerIdx == 2))
        {
            // A popup is shown for the third player when the icon is in neither known state; its
            // size and position are set on the shared popup instance after it opens.
            Screen_PopUp.ShowPopup(string.Empty, "_UNLOCK_PLAYER", GotoScreenInfo.GotoScreenMode.PUSH_Remove_Current, ScreenAction.ScreenActionID.Transition_Center);
            Screen_PopUp.Instance.PopUpHeight = 300;
            Screen_PopUp.Instance.PopUpWidth  = 512;
            Screen_PopUp.Instance.PopUpXPosition = 0;
            Screen_PopUp.Instance.PopUpYPosition = 0;
        }
        else
        {
            SingletonComponent<GameScreenManager>.Instance.GotoScreen((int)GameScreenManager.ScreenID.Buy, 3, GotoScreenInfo.GotoScreenMode.PUSH_Remove_Current);
        }

		// The OK sound plays for every branch, including the purchase and popup paths.
		SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay( GlobalParams._sndMenuOK, GlobalParams._sndChannelMenuFX, false, null );
    }

    //A este metodo solo se puede llegar cuando el jugador ya esta comprado.
    private void _DoPlayerSelection()
    {
        // A player that counts as owned only through _fixAvailable fails this check, so nothing is
        // stored or sent for it.
        if(PersistenceManager.Instance.isPlayerBought(SelectedTeam.name, _selectedPlayerIdx))
        {
            PersistenceManager.Instance.Team = SelectedTeam.name;
            PersistenceManager.Instance.PlayerDesc = TeamsData.Instance.getTeam(SelectedTeam.name).Players[_selectedPlayerIdx];
            PersistenceManager.Instance.storePlayer();
            // The team and player index are sent over the network after they are stored locally.
            SingletonComponent<ApplicationNetwork>.Instance.Cmd_SetTeam(SelectedTeam.name, _selectedPlayerIdx);
        }
    }

    private void _SelectPlayer(int playerType)
    {
        // Clamping maps the -1 that _SetTeam can produce to 0, and any value above 2 to 2, so the
        // _PosStar and _LookStar arrays need at least three entries.
        _selectedPlayerIdx = Mathf.Clamp(playerType, 0, 2);
        // Focus
        for (int i = 0; i < _SelectedStar.Length; i++)
        {

            if (i == _selectedPlayerIdx){
                _SelectedStar[i].gameObject.SetActive(true);
            }else {
                _SelectedStar[i].gameObject.SetActive(false);
            }
        }
        // The look point is offset from the star by (0.5, 1.5, 0).
        _CameraTargetRotation = _LookStar[_selectedPlayerIdx].transform.position + new Vector3(0.5f, 1.5f, 0);
        _CameraTargetPosition = _PosStar[_selectedPlayerIdx].transform.position;

        _movingCamera = true;
        _rotatingCamera = true;

        _speed.text = _currTeam.Players[_selectedPlayerIdx].Speed.ToString();
        _jump.text = _currTeam.Players[_selectedPlayerIdx].Jump.ToString();
        _shoot.text = _currTeam.Players[_selectedPlayerIdx].Shoot.ToString();
        _defense.text = _currTeam.Players[_selectedPlayerIdx].Defense.ToString();
		_currentPlayerName.text = _currTeam.Players[_selectedPlayerIdx].Name;
        _ballCoins.text = _currTeam.Players[_selectedPlayerIdx].Price.ToString();

        // Stats are shown on a 0–100 scale, so a speed of 75 fills the bar to 0.75.
        _speedBar.fillAmount = _currTeam.Players[_selectedPlayerIdx].Speed/100f;
        _jumpBar.fillAmount = _currTeam.Players[_selectedPlayerIdx].Jump/100f;
        _shootBar.fillAmount = _currTeam.Players[_selectedPlayerIdx].Shoot/100f;
        _defenseBar.fillAmount = _currTeam.Players[_selectedPlayerIdx].Defense/100f;



        SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay( GlobalParams._sndMenuSelectionChange, GlobalParams._sndChannelMenuFX, false, null );

        // Ownership is true when the player has been bought, or when the fix is active and this is
        // player 0; it decides between the choose look and the buy look of the button.
        bool isBought = PersistenceManager.Instance.isPlayerBought(_currTeam.TeamName, _selectedPlayerIdx) || (_fixAvailable.activeSelf && _selectedPlayerIdx == 0);

        _ballCoins.gameObject.SetActive(!isBought);
        
        if (isBought)
        {
            _selectPlayerIcon.spriteName = "Icn_Accept";
            _labelChoose.text = Localization.Get("_CHOOSE_TITLE");
            _iconChoose.color = _checkedIconColor;
            _backgroundIconChoose.spriteName = "Btn_GreenButton";
            _backgroundButton.GetComponent<UIButton>().normalSprite = "Btn_GreenButton";
        }
        else
        {
            _selectPlayerIcon.spriteName = "Icn_Unlocked";
            _labelChoose.text = Localization.Get("_BUY_TITLE");
            _iconChoose.color = _normalIconColor;
            _backgroundIconChoose.spriteName = "Btn_OrangeButton";
            _backgroundButton.GetComponent<UIButton>().normalSprite = "Btn_OrangeButton";
        }

    }

    private void Onclick1Star(GameObject go)
    {
        _SelectPlayer(0);
    }

    private void Onclick2Star(GameObject go)
    {
        _SelectPlayer(1);
    }

    private void Onclick3Star(GameObject go)
    {
        _SelectPlayer(2);
    }
	
    private void OnClickBack(GameObject go)
    {
		// Back runs before the descriptor is cleared and the callback receives false.
		Back();
		_selectedPlayerDesc = null;
		
		if (_callback != null) {
			_callback(false);
		}
    }
	
    void setupDataScreen()
    {
        // With no team data loaded, the screen keeps its previous list.
        if (TeamsData.Instance.Teams == null)
        {
            return;
        }
        // Rebuilding destroys the old entries and clears SelectedTeam, so the loop below always
        // runs and selects the stored team if that team is listed.
        _createTeamList();
        _refreshTeamList();
        if (SelectedTeam == null)
        {
            foreach (var team in _availableTeams)
            {
                if (team.name == PersistenceManager.Instance.Team)
                {
                    SelectedTeam = team;
                }
            }
        }

        Transform Grid = transform.FindChild("Panel/TeamScroll/Panel_TeamScroll/Grid");
        UIGrid gridComp = Grid.GetComponent<UIGrid>();
        // The grid component is re-enabled and the scroll view reset before repositioning, so the
        // new entries are laid out from the start of the list.
        gridComp.enabled = true;
        base.transform.FindChild("Panel/TeamScroll/Panel_TeamScroll").GetComponent<UIScrollView>().ResetPosition();
        gridComp.Reposition();
    }

    void _refreshTeamList()
    {
        // For each listed team, this checks ownership star by star, shows the owned stars and
        // collects the teams that have a selectable owned player.
        _teamsWithBouthPlayers.Clear();
        Transform Grid = transform.FindChild("Panel/TeamScroll/Panel_TeamScroll/Grid");

        for (int i=0; i<_availableTeams.Count; ++i)
        {
            GameObject teamObj = _availableTeams[i];
            bool reallyOwn = false;
            TeamGrid teamGrid = teamObj.GetComponent<TeamGrid>();
            for(int s=0; s<teamGrid.StarSprites.Length; ++s)
            {


                bool own = PersistenceManager.Instance.isPlayerBought(teamObj.name, s);
				// The fix flag is rewritten for every star, so each ownership test below uses the
				// value set just before it.
				_fixAvailable.SetActive(!own && _teamsFilter != null && _teamsFilter.Count == 1);	// Evitamos que el fix se aplique si hay más de un equipo con jugadores seleccionables.
				// Example: with the filter ["A"] and nothing bought, the fix turns on, star 0
				// counts as owned, and team A joins the bought list unless player 0 is
				// blacklisted.
				own = own || (_fixAvailable.activeSelf && s==0);


                // A player counts as selectable unless its team has a blacklist entry that
                // contains its index.
                bool playerNotBlacklisted = _playerBlackListFilter == null 
                                                ||    !_playerBlackListFilter.ContainsKey(teamObj.name)
                                                   ||  !_playerBlackListFilter[teamObj.name].Contains(s);

                reallyOwn = reallyOwn || (own && playerNotBlacklisted);

                // The star sprite reflects ownership only; blacklisted players can still show as
                // owned.
                teamGrid.StarSprites[s].SetActive(own);
            }

            if (reallyOwn)
            {
                _teamsWithBouthPlayers.Add(teamObj);
            }
        }



    }

    void _createTeamList()
    {
        // The old entries are destroyed and the list is rebuilt from TeamsData, keeping TeamsData
        // order.
        for (int i = 0; i < _availableTeams.Count; ++i)
        {
            GameObject teamObj = _availableTeams[i];
            Object.Destroy(teamObj);
        }

        _availableTeams.Clear();
        // No entry is selected after a rebuild; setupDataScreen and setupPosition pick one
        // afterwards.
        SelectedTeam = null;

        Transform Grid = transform.FindChild("Panel/TeamScroll/Panel_TeamScroll/Grid");
        Team[] Teams = TeamsData.Instance.Teams;
        for (int i = 0; i < Teams.Length; ++i)
        {
            // A team is listed when there is no filter, the filter is empty, or the filter names
            // that team.
            if ((_teamsFilter == null) || (_teamsFilter.Count == 0) || _teamsFilter.Contains(Teams[i].TeamName))
            {
                // A team is left out only when its blacklist has three or more entries; for
                // example, {0,1,2} removes it, while {1} keeps it.
                if ((_playerBlackListFilter == null) || (!_playerBlackListFilter.ContainsKey(Teams[i].TeamName)) || (_playerBlackListFilter[Teams[i].TeamName].Count < 3))
                {
                    GameObject teamObj = Instantiate(_teamGridPrefab) as GameObject;
                    teamObj.transform.parent = Grid;
                    teamObj.name = Teams[i].TeamName;
                    teamObj.GetComponent<UISprite>().spriteName = Teams[i].Logo;
                    teamObj.transform.localScale = new Vector3(1, 1, 1);
                    _availableTeams.Add(teamObj);
                }
            }
        }
    }

    void setupPosition()
    {
		// The first run after enabling starts from the stored player unless a choose has already
		// set one.
		if (_selectedPlayerDesc == null) {
			_selectedPlayerDesc = PersistenceManager.Instance.PlayerDesc;
		}

		// Without a source screen, the stored player decides which player is focused; with one,
		// the descriptor from the last choose does.
		BasketballPlayerDesc currentPlayerDesc = _screenSource == null ? PersistenceManager.Instance.PlayerDesc : _selectedPlayerDesc;
		
        // When no team is selected, or the selected entry was parented away by the bought-players
        // tab, the screen falls back to the first listed team, or to the first bought team if a
        // hidden team was selected and bought teams exist.
        if (SelectedTeam == null || SelectedTeam.activeInHierarchy==false)
        {
            if (SelectedTeam == null || _teamsWithBouthPlayers.Count==0)
            {
                SelectedTeam = _availableTeams[0];
            }
            else{
                SelectedTeam = _teamsWithBouthPlayers[0];
            }
        }
        // The scroll's current team is synced to whatever the centring component last centred,
        // before centring on the chosen team.
        _teamScroll.CurrentTeam = _teamScroll.CenterComponent.centeredObject;
        if (SelectedTeam == null)
        {
            return;
        }
        _teamScroll.CenterComponent.CenterOn(SelectedTeam.transform);

        _currTeam = TeamsData.Instance.getTeam(SelectedTeam.name);
        _3DPlayerManager.changePlayers(_currTeam);

		// Finds the focused player's index by comparing descriptors with ==, using 1-based i and
		// 0-based i-1; the index is left unchanged when nothing matches or no descriptor is set.
		for (int i = 1; i <= _currTeam.Players.Length && currentPlayerDesc != null; i++) {
			if (_currTeam.Players[i-1] == currentPlayerDesc) {
				_selectedPlayerIdx = i-1;
				break;
			}
		}

        _currentTeamName.text = _currTeam.DisplayName;
        // _SetTeam loads the players and stats and sets the button state for the chosen team.
        _SetTeam(SelectedTeam.name);
    }
    private void OnClickNextTeam(GameObject go)
    {

        Transform Grid = base.transform.Find("Panel/TeamScroll/Panel_TeamScroll/Grid");
        // The arrows do nothing until the scroll has a current team.
        if (_teamScroll.CurrentTeam == null)
        {
            return;
        }

		SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay( GlobalParams._sndMenuSelectionChange, GlobalParams._sndChannelMenuFX, false, null );
		
        // Stops one short of the last child, so pressing next on the final team does nothing.
        for (int i = 0, count = Grid.childCount; i < (count -1); ++i)
        {//Ultimo no necesita mirarse
            Transform child = Grid.GetChild(i);
            if (child == _teamScroll.CurrentTeam.transform)
            {
                Transform nextChild = Grid.GetChild(i + 1);
                _teamScroll.CenterComponent.CenterOn(nextChild);
                _teamScroll.CurrentTeam = nextChild.gameObject;
                return;
            }
        }
    }

    private void OnClickPreviousTeam(GameObject go)
    {

        Transform Grid = base.transform.Find("Panel/TeamScroll/Panel_TeamScroll/Grid");
        if (_teamScroll.CurrentTeam == null)
        {
            return;
        }
		
		SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay( GlobalParams._sndMenuSelectionChange, GlobalParams._sndChannelMenuFX, false, null );
		
        for (int i = 0, count = Grid.childCount; i < count; ++i)
        {
            Transform child = Grid.GetChild(i);
            // The i > 0 test means pressing previous on the first team does nothing.
            if (child == _teamScroll.CurrentTeam.transform && i > 0)
            {
                Transform nextChild = Grid.GetChild(i - 1);
                _teamScroll.CenterComponent.CenterOn(nextChild);
                _teamScroll.CurrentTeam = nextChild.gameObject;
                return;
            }
        }
    }
    //Evento al detenerse el scroll
    private void OnTeamDragFinish(GameObject team)
    {
        // SelectedTeam is set first because _SetTeam loads the team from SelectedTeam.name.
        SelectedTeam = team;
        _SetTeam(team.name);
        
    }
    //Metodo que cambia el equipo de los 3D
    private void _SetTeam(string teamName)
    {
        // The shot effect plays only when the team actually changes; reloading the same team is
        // silent.
        if (teamName != _currTeam.TeamName)
        {
            _ChangeTeamShoot.gameObject.SetActive(false);
            _ChangeTeamShoot.gameObject.SetActive(true);
            _ChangeTeamShoot.Play();
        }
        _currTeam = TeamsData.Instance.getTeam(SelectedTeam.name);
        _3DPlayerManager.changePlayers(_currTeam);
        _currentTeamName.text = _currTeam.DisplayName;

        // In the all-players mode, the stats are first shown for the current index; _SelectPlayer
        // below refreshes them again.
        if (!_showBoughtPlayers)
        {
            _speed.text = _currTeam.Players[_selectedPlayerIdx].Speed.ToString();
            _jump.text = _currTeam.Players[_selectedPlayerIdx].Jump.ToString();
            _shoot.text = _currTeam.Players[_selectedPlayerIdx].Shoot.ToString();
            _defense.text = _currTeam.Players[_selectedPlayerIdx].Defense.ToString();
            _currentPlayerName.text = _currTeam.Players[_selectedPlayerIdx].Name;
            _ballCoins.text = _currTeam.Players[_selectedPlayerIdx].Price.ToString();
            _speedBar.fillAmount = _currTeam.Players[_selectedPlayerIdx].Speed / 100f;
            _jumpBar.fillAmount = _currTeam.Players[_selectedPlayerIdx].Jump / 100f;
            _shootBar.fillAmount = _currTeam.Players[_selectedPlayerIdx].Shoot / 100f;
            _defenseBar.fillAmount = _currTeam.Players[_selectedPlayerIdx].Defense / 100f;
        }


        // In the bought-players mode, only owned stars are shown and the first owned index is
        // focused; for example, if stars 1 and 2 are owned, index 1 is chosen.
        if (_showBoughtPlayers)
        {
            _selectedPlayerIdx = -1;
            for (int i = 0; i < _toggleStar.Length; ++i)
            {
                var isPlayerBought = PersistenceManager.Instance.isPlayerBought(teamName, i);
                _toggleStar[i].gameObject.SetActive(isPlayerBought);
                if (_selectedPlayerIdx < 0 && isPlayerBought)
                {
                    _selectedPlayerIdx = i;
                }
            }
        }
        else
        {
            for (int i = 0; i < _toggleStar.Length; ++i)
            {
                _toggleStar[i].gameObject.SetActive(true);
            }
        }

        // The blacklist hides further stars and moves focus to the first allowed one; for example,
        // with stars 1 and 2 shown and a blacklist of {1}, index 2 is chosen; if no star is left,
        // the index stays -1.
        if (_playerBlackListFilter != null && _playerBlackListFilter.ContainsKey(teamName))
        {
            _selectedPlayerIdx = -1;
            for (int i = 0; i < _toggleStar.Length; ++i)
            {
                var canChoosePlayer = _toggleStar[i].gameObject.activeSelf && !_playerBlackListFilter[teamName].Contains(i);
                _toggleStar[i].gameObject.SetActive(canChoosePlayer);
                if (_selectedPlayerIdx < 0 && canChoosePlayer)
                {
                    _selectedPlayerIdx = i;
                }
            }
        }

        // _SelectPlayer clamps -1 to 0 and moves the camera, so the button state below uses the
        // clamped index.
        _SelectPlayer(_selectedPlayerIdx);

        // This repeats the ownership test from _SelectPlayer with the final index.
        bool isBought = PersistenceManager.Instance.isPlayerBought(_currTeam.TeamName, _selectedPlayerIdx) || (_fixAvailable.activeSelf && _selectedPlayerIdx == 0);
        if (isBought)
        {
            _selectPlayerIcon.spriteName = "Icn_Accept";
            _labelChoose.text = Localization.Get("_CHOOSE_TITLE");
            _ballCoins.gameObject.SetActive(!isBought);
            _iconChoose.color = _checkedIconColor;
            _backgroundIconChoose.spriteName = "Btn_GreenButton";
            _backgroundButton.GetComponent<UIButton>().normalSprite = "Btn_GreenButton";
        }
        else
        {
            _selectPlayerIcon.spriteName = "Icn_Unlocked";
            _labelChoose.text = Localization.Get("_BUY_TITLE");
            _ballCoins.gameObject.SetActive(!isBought);
            _iconChoose.color = _normalIconColor;
            _backgroundIconChoose.spriteName = "Btn_OrangeButton";
            _backgroundButton.GetComponent<UIButton>().normalSprite = "Btn_OrangeButton";
        }

    }

    private void OnclickBoughtTeams(GameObject go)
    {
        _AllPlayersSpr.alpha = 0.5f;
        _YourPlayersSpr.alpha = 1;

        _GlowTabAll.SetActive(false);
        _GlowTabYours.SetActive(true);

        // The tab visuals always switch, but the grid is rebuilt only when teams exist and the tab
        // was not already active.
        if (_availableTeams.Count == 0 || _showBoughtPlayers)
        {
            return;
        }
        _showBoughtPlayers = true;

        Transform Grid = transform.FindChild("Panel/TeamScroll/Panel_TeamScroll/Grid");
        UIGrid gridComp = Grid.GetComponent<UIGrid>();
        gridComp.enabled = true;
        // Every entry is moved out of the grid under the screen root and hidden, then only the
        // bought teams are put back, so the grid and the arrow navigation see only those teams.
        foreach (var team in _availableTeams)
        {
            team.transform.parent = this.transform;
            team.SetActive(false);
        }

        foreach (var team in _teamsWithBouthPlayers)
        {
            team.transform.parent = Grid;
            team.SetActive(true);
        }

        Grid.GetComponent<UIGrid>().Reposition();
        Grid.GetComponent<UIGrid>().transform.parent.GetComponent<UIScrollView>().ResetPosition();
        _teamScroll.CenterComponent.Recenter();
        // The selected team may now be hidden, in which case setupPosition falls back to the first
        // bought team.
        setupPosition();
    }

    private void OnclickAllTeams(GameObject go)
    {
        _AllPlayersSpr.alpha = 1;
        _YourPlayersSpr.alpha = 0.5f;

        _GlowTabAll.SetActive(true);
        _GlowTabYours.SetActive(false);

        // Skipped when no teams exist or the all-players tab is already showing, which makes the
        // call from OnEnable a visual reset only.
        if (_availableTeams.Count == 0 || !_showBoughtPlayers)
        {
            return;
        }
        _showBoughtPlayers = false;

        Transform Grid = transform.FindChild("Panel/TeamScroll/Panel_TeamScroll/Grid");
        UIGrid gridComp = Grid.GetComponent<UIGrid>();
        gridComp.enabled = true;
        // Every entry is put back under the grid and shown, undoing the bought-players tab.
        foreach (var team in _availableTeams)
        {
            team.transform.parent = Grid;
            team.SetActive(true);
        }

        Grid.GetComponent<UIGrid>().Reposition();
        Grid.GetComponent<UIGrid>().transform.parent.GetComponent<UIScrollView>().ResetPosition();
        _teamScroll.CenterComponent.Recenter();
        setupPosition();
    }

    void comprobarCredenciales()
    {
		_playerByCredentials = SingletonComponent<ApplicationNetwork>.Instance.GetCredentials();
    }
	
	private void ResetTeamScrollPanel() {
		// Rewinds the scroll width tween to replay after a 0.55 s delay, and leaves the panel fade
		// tween disabled and rewound.
		_ScrollTween.enabled = true;
		_ScrollTween.ResetToBeginning();
		_ScrollTween.delay = 0.55f;
		
		_PanelTween.enabled = false;
		_PanelTween.ResetToBeginning();	
		
	}

}
