/*
 * Holds the game's table of screens and channels and hands it to a Framework.GUI.ScreenManager. On
 * Awake, Init creates that manager and finds the "Root" object. It then adds every channel in
 * Channels and registers each Screens entry marked instantiated, finding it under Root by name and
 * deactivating it. Start pushes the Main screen. Each Update measures real time and then ticks the
 * manager. GotoScreen and CloseScreen fill a GotoScreenInfo request from the manager, and the name
 * lookups scan the static Screens table. Everything except Update and IsInitialized dereferences
 * ScreenManagerInstance, so it may only be used after Awake has run.
 */
using UnityEngine;

#region GameScreenInfo
/// <summary>
/// Other scripts reach this object through the singleton's Instance, as the 3P results screen does
/// for GotoScreen and GetScreen.
/// </summary>
public class GameScreenManager : Framework.Utils.SingletonComponent<GameScreenManager>, Framework.GUI.IScreenProxy
{
	public const string _MAIN_SCENE_	= "Main";

	/// <summary>
	/// Ids are sequential in declaration order, with None at -1 and Main at 0. Lookups in the
	/// Screens table go by name, not by position, so the table's order need not match this enum.
	/// </summary>
	public enum ScreenID
	{
		None	= -1,

		// Main menú screens ---------------------------

		Main,
		Training,
		MultiPlayer,
		SelectTeam,
		Ranking,
		Profile,
		Player,

		// HUD screens ---------------------------------
		HUD3P,
		HUD21,
		HUDLastPossession,
		HUDDunkContest,

		TacticsLastPossession,

		TripleGame,
		Game21,
		GameLastPossession,
		GameDunkContest,

		MessageBox,
		Pause,
		SelectGame,

		IndResult,
		Result21,
		ResultLastPossession,
		ResultDunkContest,
		ResultDunkContestVS,

		NewChallenge,
		MultiPlayerResult,
		TutorialPopUp,
		Options,
		Help,
		Buy,
		VersionMessageBox,
		QuitGame,
		QuitApp,
		NewPlayer,
        ShareRanking,
		TwitterConfirmation,
		FacebookConfirmation,
		GenericMessageBox,
        MenuHelp,

		LogoutConfirmation,

		ExitLPConfirmation,

		DialogYesNoCancel,

		ScreenLanderex_SelectTeam,
		ScreenLanderex_3PGame,

		MainMenuContest,

		ContestRankings,
		GamesWeekCompetitionForm,
		HelpContest,

		ScreenLanderex_3PGame_HUD,
		ScreenLanderex_3PResult,

		ActiveEvents,

		ContestTeamSelectionDialog,
		ContestEndPointsDialog,

		DialogContest,

		DunkContestSelection
	}

	// Where the in-game dialogs go back to: the pause menu they were opened from
	public enum E_ScreenID
	{
		/// <summary>
		/// This has the same integer as Pause, so casting it to int and passing it as a screen id
		/// targets the Pause screen.
		/// </summary>
		eSCREEN_EVENT_LANDING_PAGE = (int)ScreenID.Pause
	}

	// Screen managing data
	public struct ScreenInfo
	{
        /// <summary>
        /// id is the key handed to the framework, and name must equal the name of a child
        /// GameObject under Root, because Init and RegisterScreen find screens by that name.
        /// </summary>
        public ScreenID id;
        // Screen object name
        public string name;
		// Is the screen prefab instantiated into the scene?
		public bool instantiated;
		// Name of the different scenes the game can run
		public string scene;

		public ScreenInfo(ScreenID _id, string _name, bool _instantiated, string _scene)
		{
            id = _id;
			name = _name;
			instantiated = _instantiated;
			scene = _scene;
		}
	};

	// Screen channeling contants
	public enum ChannelID
	{
		/// <summary>
		/// Ids count from 0 in this order: Screens 0, HUD 1, GameBoard 2, PopUp 3. Callers such as
		/// the results screen pass these as raw ints, so channel 2 means GameBoard and channel 0
		/// means Screens.
		/// </summary>
		Screens,	// Screens -2
		HUD,		// HUD1, HUD2, 2D objects in the game -1
		GameBoard,	// Game screens 0
		PopUp		// PopUp screens, dialogs, alerts... -3
	}

	// Channel data
	public struct ChannelInfo
	{
		public ChannelID id;
		public Framework.GUI.ScreenChannel.ChannelType type;
		public string name;
		public float depth;

		public ChannelInfo(ChannelID _id, Framework.GUI.ScreenChannel.ChannelType _type, string _name, float _depth)
		{
			id = _id;
			type = _type;
			name = _name;
			depth = _depth;
		}
	};

	// Editable array of managed screens
	private static ScreenInfo[]	Screens = new ScreenInfo[]
	{
		new ScreenInfo(ScreenID.Main, 							"SCR_MainMenu",						true,	_MAIN_SCENE_),
		new ScreenInfo(ScreenID.HUD3P, 							"SCR_3PHUD",						true,	_MAIN_SCENE_),
		new ScreenInfo(ScreenID.HUD21, 							"SCR_21HUD",						true,	_MAIN_SCENE_),
		new ScreenInfo(ScreenID.HUDLastPossession, 				"SCR_LastPossessionHUD",			true,	_MAIN_SCENE_),
		new ScreenInfo(ScreenID.HUDDunkContest, 				"SCR_DunkContestHUD",				true,	_MAIN_SCENE_),
		new ScreenInfo(ScreenID.TacticsLastPossession,			"SCR_LastPossessionTactics",		true,	_MAIN_SCENE_),
		new ScreenInfo(ScreenID.TripleGame, 					"SCR_3PGame",						true,	_MAIN_SCENE_),
		new ScreenInfo(ScreenID.Game21,							"SCR_21Game",						true,	_MAIN_SCENE_),
		new ScreenInfo(ScreenID.GameLastPossession,				"SCR_LastPossessionGame",			true,	_MAIN_SCENE_),
		new ScreenInfo(ScreenID.GameDunkContest,				"SCR_DunkContestGame",				true,	_MAIN_SCENE_),
		new ScreenInfo(ScreenID.SelectTeam,						"SCR_SelectTeam",					true,	_MAIN_SCENE_),
		new ScreenInfo(ScreenID.Pause,							"SCR_Pause",						true,	_MAIN_SCENE_),
		new ScreenInfo(ScreenID.MessageBox,						"SCR_MessageBox",					true,	_MAIN_SCENE_),
		new ScreenInfo(ScreenID.SelectGame,						"SCR_SelectGame",					true,	_MAIN_SCENE_),
		new ScreenInfo(ScreenID.Pause, 							"SCR_Pause",						true,	_MAIN_SCENE_),
		new ScreenInfo(ScreenID.IndResult,						"SCR_3PMatchResult",				true,	_MAIN_SCENE_),
		new ScreenInfo(ScreenID.Ranking,						"SCR_Rankings",						true,	_MAIN_SCENE_),
		new ScreenInfo(ScreenID.MultiPlayer,					"SCR_Multiplayer",					true,	_MAIN_SCENE_),
		new ScreenInfo(ScreenID.NewChallenge,					"SCR_NewMatch",						true,	_MAIN_SCENE_),
		new ScreenInfo(ScreenID.Profile,						"SCR_Profile",						true,	_MAIN_SCENE_),
		new ScreenInfo(ScreenID.MultiPlayerResult,				"SCR_MultiplayerResult",			true,	_MAIN_SCENE_),
		new ScreenInfo(ScreenID.TutorialPopUp, 					"SCR_TutorialPopUp", 				true, _MAIN_SCENE_),
		new ScreenInfo(ScreenID.Options, 						"SCR_Options", 						true, _MAIN_SCENE_),
		new ScreenInfo(ScreenID.Buy, 							"SCR_BuyConfirmation", 				true, _MAIN_SCENE_),
		new ScreenInfo(ScreenID.Help, 							"SCR_TutorialKey", 					true, _MAIN_SCENE_),
		new ScreenInfo(ScreenID.QuitGame, 						"SCR_ExitGameConfirmation", 		true, _MAIN_SCENE_),
		new ScreenInfo(ScreenID.QuitApp, 						"SCR_ExitAppConfirmation", 			true, _MAIN_SCENE_),
		new ScreenInfo(ScreenID.NewPlayer, 						"SCR_NewPlayer", 					true, _MAIN_SCENE_),
		new ScreenInfo(ScreenID.Result21, 						"SCR_21MatchResult", 				true, _MAIN_SCENE_),
		new ScreenInfo(ScreenID.ResultLastPossession, 			"SCR_LastPossessionMatchResult", 	true, _MAIN_SCENE_),
		new ScreenInfo(ScreenID.ResultDunkContest, 				"SCR_DunkContestMatchResult", 		true, _MAIN_SCENE_),
		new ScreenInfo(ScreenID.ResultDunkContestVS, 			"SCR_DunkContestMatchResultVS", 	true, _MAIN_SCENE_),
        new ScreenInfo(ScreenID.ShareRanking,                   "SCR_Share",                        true, _MAIN_SCENE_),
		new ScreenInfo(ScreenID.MenuHelp,                       "SCR_Help",                         true, _MAIN_SCENE_),
		new ScreenInfo(ScreenID.LogoutConfirmation, 			"SCR_LogoutConfirmation", 			true, _MAIN_SCENE_),
		new ScreenInfo(ScreenID.TwitterConfirmation, 			"SCR_PublishTwitterConfirmation", 	true, _MAIN_SCENE_),
		new ScreenInfo(ScreenID.FacebookConfirmation, 			"SCR_PublishFacebookConfirmation", 	true, _MAIN_SCENE_),
		new ScreenInfo(ScreenID.GenericMessageBox, 				"SCR_GenericMessageBox", 			true, _MAIN_SCENE_),
		new ScreenInfo(ScreenID.VersionMessageBox, 				"SCR_VersionMessageBox", 			true, _MAIN_SCENE_),
		new ScreenInfo(ScreenID.ExitLPConfirmation, 			"SCR_ExitLPConfirmation", 			true, _MAIN_SCENE_),
		new ScreenInfo(ScreenID.DialogYesNoCancel, 				"SCR_DialogYesNoCancel", 			true, _MAIN_SCENE_),
		new ScreenInfo(ScreenID.ScreenLanderex_SelectTeam, 		"SCR_SelectTeam_Landerex", 			true, _MAIN_SCENE_),
		new ScreenInfo(ScreenID.ScreenLanderex_3PGame, 			"SCR_3PGame_Landerex", 				true, _MAIN_SCENE_),
		new ScreenInfo(ScreenID.MainMenuContest,				"SCR_MainMenuContest",				true, _MAIN_SCENE_),
		new ScreenInfo(ScreenID.ContestRankings,				"SCR_ContestRankings",				true, _MAIN_SCENE_),
		new ScreenInfo(ScreenID.GamesWeekCompetitionForm, 		"SCR_GamesWeekCompetitionForm", 	true, _MAIN_SCENE_),
		new ScreenInfo(ScreenID.HelpContest, 					"SCR_HelpContest", 					true, _MAIN_SCENE_),
		new ScreenInfo(ScreenID.ScreenLanderex_3PGame_HUD, 		"SCR_3PGame_Landerex_HUD", 			true, _MAIN_SCENE_),
		new ScreenInfo(ScreenID.ScreenLanderex_3PResult, 		"SCR_3PGame_Landerex_Results",		true, _MAIN_SCENE_),
		new ScreenInfo(ScreenID.ActiveEvents,					"SCR_ActiveEvents",					true, _MAIN_SCENE_),
		new ScreenInfo(ScreenID.ContestTeamSelectionDialog,		"SCR_DialogContestSelectTeam",		true, _MAIN_SCENE_),
		new ScreenInfo(ScreenID.ContestEndPointsDialog,			"SCR_DialogContestPoints",			true, _MAIN_SCENE_),
		new ScreenInfo(ScreenID.DialogContest,					"SCR_DialogContest",					true, _MAIN_SCENE_),
		new ScreenInfo(ScreenID.DunkContestSelection,			"SCR_DunkContestSelection",			true, _MAIN_SCENE_)
	};


	// Depths for each channel, useful to host 2D and 3D objects
	public const float Depth_01		= 0;
	/// <summary>
	/// In the Channels table, HUD uses Depth_02 (-1), Screens uses Depth_03 (-2), PopUp uses
	/// Depth_04 (-3), and GameBoard uses Depth_3D (0).
	/// </summary>
	public const float Depth_02		= -1;
	public const float Depth_03		= -2;
	public const float Depth_04		= -3;
	public const float Depth_05		= -4;

	public const float Depth_3D		= 0;

	// Editable array of managed channels
	private static ChannelInfo[]	Channels = new ChannelInfo[]{
		new ChannelInfo(ChannelID.HUD,		Framework.GUI.ScreenChannel.ChannelType.Channel_2D,	"HUDChannel",		Depth_02),
		new ChannelInfo(ChannelID.Screens,	Framework.GUI.ScreenChannel.ChannelType.Channel_2D,	"ScreensChannel",	Depth_03),
		new ChannelInfo(ChannelID.GameBoard,Framework.GUI.ScreenChannel.ChannelType.Channel_3D,	"GameBoardChannel",	Depth_3D),
		new ChannelInfo(ChannelID.PopUp,	Framework.GUI.ScreenChannel.ChannelType.Channel_2D,	"PopUpChannel",		Depth_04),
	};

	// Screen manager instance, client grabs it
	public Framework.GUI.ScreenManager		ScreenManagerInstance
	{
		// This is assigned in Init during Awake and stays null before that, which is why Update
		// checks it for null.
		get;
		set;
	}

	// Screen root object to search children
	private GameObject	_screensGO;
		
	// Initialized?
	private	bool		_bInitialized	= false;

	// Times
	private float		_realTimeDelta;
	/// <summary>
	/// This is the seconds between the last two Updates, taken from Time.realtimeSinceStartup, so
	/// it keeps advancing when Time.timeScale is 0.
	/// </summary>
	public	float		RealTimeDelta	{ get	{ return _realTimeDelta;	} }
	/// <summary>
	/// Init seeds this value, so the first Update's delta spans only the time since Awake, not the
	/// time since application start.
	/// </summary>
	private float		_realTimePrev;
	#endregion

   
 
	#region MonoBehaviour functions
	/// <summary>
	/// Init runs here, so the channels and screens are registered before this object's Start, and
	/// before the Start of any other object in the scene, which may call GotoScreen.
	/// </summary>
	protected	override void	Awake()
    {
		base.Awake();

		Init();
	}
	private void	Start()
    {
		// With the defaults this becomes GotoScreen(0, 0, PUSH_Top, 1, None, -1), meaning the Main
		// screen goes on top of the Screens channel.
		GotoScreen((int)ScreenID.Main, (int)ChannelID.Screens);
	}
	
	// Update is called once per frame
	private void Update()
	{
		// Calculate real time, used by the managers for timeouts
		_realTimeDelta	= Mathf.Max(Time.realtimeSinceStartup - _realTimePrev,0);
		// The previous time is stored after the delta is taken, so the next frame measures only
		// its own span. The Max above keeps the delta from going below 0.
		_realTimePrev	= Time.realtimeSinceStartup;

		// The framework manager is ticked once per frame, after RealTimeDelta is refreshed, so
		// anything in that tick reading RealTimeDelta sees this frame's value.
		if (ScreenManagerInstance != null)
		{
			ScreenManagerInstance.Update();
		}
	}
	#endregion
	
	
	#region Data retrieving functions
	// Requests a screen change on the given channel
	public bool GotoScreen(	int screenID, int channelID, 
							Framework.GUI.ScreenActions.GotoScreenInfo.GotoScreenMode mode = Framework.GUI.ScreenActions.GotoScreenInfo.GotoScreenMode.PUSH_Top,
							int screenActions = 1, 
							Framework.GUI.ScreenActions.GotoScreenInfo.ModalMode modal = Framework.GUI.ScreenActions.GotoScreenInfo.ModalMode.None, 
							int extraInfo = -1)
	{
		// The channel hands out the request object, and -1 is passed as the screen id here, while
		// CloseScreen passes the screen's own id. When no request comes back, nothing changes and
		// the method returns false.
		Framework.GUI.ScreenActions.GotoScreenInfo gotoInfo = ScreenManagerInstance.RequestGotoScreenInfo(channelID, -1);
		if(gotoInfo != null)
		{
			gotoInfo.ScreenID	= screenID;
			// The GameObject is looked up by id among those added through RegisterScreen, so the
			// id must belong to a screen registered in Init or later.
			gotoInfo.Screen		= ScreenManagerInstance.GetScreen(screenID);
			gotoInfo.Mode		= mode;
			gotoInfo.Modal		= modal;
			gotoInfo.ExtraInfo	= extraInfo;

			// Screen actions
			gotoInfo.SetupScreenActions(screenActions);

			return ScreenManagerInstance.GotoScreen(gotoInfo);
		}
		return false;
	}

	/// <summary>
	/// The screen and channel ids are read from the GameObject's own ScreenBehaviour, so the caller
	/// needs only the object. It returns false when there is no ScreenBehaviour or no request is
	/// issued. screenActions is passed to SetupScreenActions as in GotoScreen.
	/// </summary>
	public bool CloseScreen(GameObject screen, int screenActions = 1)
	{
		Framework.GUI.ScreenBehaviour screenBehav = screen.GetComponent<Framework.GUI.ScreenBehaviour>();
		if(screenBehav != null)
		{
			int screenID = screenBehav.ScreenID;
			int channelID = screenBehav.ChannelID;

			Framework.GUI.ScreenActions.GotoScreenInfo gotoInfo = ScreenManagerInstance.RequestGotoScreenInfo(channelID, screenID);
			if(gotoInfo != null)
			{
				gotoInfo.ScreenID	= screenID;
				gotoInfo.Mode		= Framework.GUI.ScreenActions.GotoScreenInfo.GotoScreenMode.REMOVE_Screen;
				gotoInfo.ExtraInfo	= -1;

				// Screen actions
				gotoInfo.SetupScreenActions(screenActions);

				return ScreenManagerInstance.CloseScreen(gotoInfo);
			}
		}
		return false;
	}
	
	// Returns the scene name of a given screen
	public string	GetSceneNameByScreenName(string screenName)
	{
		// The table is scanned in order and the first entry whose name matches wins. An empty
		// string is returned when no entry matches.
		string sceneName = "";
		
		foreach(ScreenInfo info in Screens)
		{
			if(info.name == screenName)
			{
				sceneName = info.scene;
				break;
			}
		}

		return sceneName;
	}

	// Get screen ID
	public int GetScreenIDByScreenName(string screenName)
	{
		// The first matching entry wins. An unknown name yields (int)ScreenID.None, which is -1.
		ScreenID id = ScreenID.None;

		foreach (ScreenInfo info in Screens)
		{
			if (info.name == screenName)
			{
				return (int)info.id;
			}
		}
		
		return (int)id;
	}


	// Gets a screen given its ID
	public GameObject GetScreen(int id)
	{
		return ScreenManagerInstance.GetScreen(id);
	}

	// Gets a screen given its name
	public GameObject GetScreen(string screenName)
	{
		return ScreenManagerInstance.GetScreenByName(screenName);
	}
	
	// Registers a screen that is not instantiated, but exists somewhere
	// on the scene
	public void RegisterScreen(string screenName)
	{
		// This does nothing if a screen with this name is already registered. Otherwise it
		// searches Root's children and registers under the id from the static table, so a name
		// missing from the table registers under -1. A child that isn't found is ignored by the
		// Transform overload.
		if(ScreenManagerInstance.GetScreenByName(screenName) == null)
		{
			Transform screen = 
			Framework.Utils.GameObjectUtils.SearchForChildByTransform(_screensGO.transform, screenName);
			
			// Add screen info
			RegisterScreen(screen, GetScreenIDByScreenName(screenName), screenName);
		}
	}
	
	// Internal screen management
	
	public bool IsInitialized()
	{
		return _bInitialized;
	}
	#endregion
	
	#region Init
	// Use this for initialization
	protected void Init()
	{
		// Create screen managers
		ScreenManagerInstance		= new Framework.GUI.ScreenManager();
		
		// Find root for screens object
		_screensGO 		= GameObject.Find("Root");

		_realTimeDelta	= 0;
		_realTimePrev	= Time.realtimeSinceStartup;
			
		// When Root is missing, no channels or screens are added, but _bInitialized is still set
		// to true. IsInitialized therefore reports only that Init ran.
		if(_screensGO != null)
		{
			// Add channels, number depends on the game
			foreach(ChannelInfo info in Channels)
			{
				// Channels are added in array order (HUD, Screens, GameBoard, PopUp), each with
				// its enum value as the int key.
				ScreenManagerInstance.AddChannel((int)info.id, info.type, info.name, info.depth);
			}
			
			// Add screens that are instantiated
			foreach(ScreenInfo info in Screens)
			{
				// Every entry currently in the table has instantiated set to true, so every listed
				// screen is searched for under Root.
				if(info.instantiated == true)
				{
					Transform screen = 
					Framework.Utils.GameObjectUtils.SearchForChildByTransform(_screensGO.transform, info.name);
					
					// Add screen info
					RegisterScreen(screen, (int)info.id, info.name);
				}
			}
		}
		
		_bInitialized = true;
	}

	// Registers a screen into the manager
	protected void RegisterScreen(Transform screenTransform, int screenId, string screenName)
	{
		// A null transform is skipped silently. The object is deactivated before the
		// ScreenBehaviour check, so an object without one ends up hidden but unregistered.
		// Registered screens start hidden until a GotoScreen shows them.
		if(screenTransform != null)
		{
			GameObject screen = screenTransform.gameObject;
			screen.SetActive(false);
			
			// Screen behaviour setup
			Framework.GUI.ScreenBehaviour screenBehav = screen.GetComponent<Framework.GUI.ScreenBehaviour>();
			if(screenBehav != null)
			{
				ScreenManagerInstance.AddScreen(screenId, screen);

				// Screen setup
				screenBehav.SetActive(false);
			}
		}
	}
	#endregion
}
