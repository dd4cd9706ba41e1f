/*
 * Shared popup screen that shows a localized title and message, optionally with a button that
 * skips the tutorial. Static ShowPopup navigates to the popup screen and fills it through the
 * cached Instance. Callers can read Closed to learn whether the background was clicked. The skip
 * button turns off the tutorial flag for the game currently running and then exits that game.
 */
using UnityEngine;
using RalreVio;
using Framework.GUI;
using Framework.Utils;
using Framework.GUI.ScreenActions;


public class Screen_PopUp : ScreenBehaviour 
{
	/// <summary>
	/// Cached on first access to Instance, so later calls skip the screen lookup.
	/// </summary>
	private static Screen_PopUp _instance = null;
	
	[SerializeField] private UILabel	_message;		
	[SerializeField] private UILabel	_title;	
	[SerializeField] private UISprite	_background;
	[SerializeField] private UIAnchor _btnAnchor;
	[SerializeField] private GameObject _tutorialButton;
	
	
	
	private int	_standardWidth;
	private int	_standardHeight;
	
	/// <summary>
	/// Resizing the background also enables the button anchor so it repositions, and refits the
	/// background collider so clicks match the new size.
	/// </summary>
	public int PopUpWidth
	{
		set { 
			_background.width = value; 
			_btnAnchor.enabled = true; 
			NGUITools.UpdateWidgetCollider(_background.GetComponent<BoxCollider>());				
		}
	}
	
	public int PopUpHeight
	{
		set { 
			_background.height = value; 
			_btnAnchor.enabled = true; 
			NGUITools.UpdateWidgetCollider(_background.GetComponent<BoxCollider>());				
		}
	}
	
	public float PopUpXPosition
	{
		set { 
			_background.transform.localPosition = new Vector3(value, _background.transform.localPosition.y, _background.transform.localPosition.z);
		}
	}
	
	public float PopUpYPosition
	{
		set { 
			_background.transform.localPosition = new Vector3(_background.transform.localPosition.x, value, _background.transform.localPosition.z);
		}
	}
	
	/// <summary>
	/// Mirrors the tutorial button's active state. Only code inside this class can change it.
	/// </summary>
	public bool TutorialEnabled
	{
		get {
			return _tutorialButton.activeInHierarchy;	
		}
		private set {
			_tutorialButton.SetActive(value);	
		}
	}
	
	/// <summary>
	/// Set to false by ShowPopup and to true only when the background is clicked.
	/// </summary>
	public bool Closed
	{
		get;
		private set;
	}
	
	public static void ShowTutorialPopup(string strTitleLabel, string strTextLabel)
	{
		Screen_PopUp.ShowPopup(strTitleLabel, strTextLabel, GotoScreenInfo.GotoScreenMode.PUSH_Remove_Current, ScreenAction.ScreenActionID.Transition_Center);
		// Must come after ShowPopup, because ShowPopup always hides the tutorial button.
		Instance.TutorialEnabled = true;
	}
	
	public static Screen_PopUp Instance
	{
		get {
			// The lookup happens once; later calls return the cached component.
			if(_instance == null)
			{
				_instance = GameScreenManager.Instance.GetScreen((int)GameScreenManager.ScreenID.TutorialPopUp).GetComponent<Screen_PopUp>();	
			}
			
			return _instance;
		}
	}
	
	public static void ShowPopup(string title, string message, GotoScreenInfo.GotoScreenMode gotoScreenMode, ScreenAction.ScreenActionID screenActionId)
	{
		// Navigates first so the popup screen exists and is set up before its labels are written.
		GameScreenManager.Instance.GotoScreen((int)GameScreenManager.ScreenID.TutorialPopUp, 3, gotoScreenMode, (int)screenActionId);
      		Screen_PopUp screenPopUp = GameScreenManager.Instance.GetScreen((int)GameScreenManager.ScreenID.TutorialPopUp).GetComponent<Screen_PopUp>();		
		
		// Both strings are localization keys, which are resolved here, not literal text.
		Instance._message.text = Localization.Get(message);
		Instance._title.text = Localization.Get(title);
		Instance.TutorialEnabled = false;
		screenPopUp.Closed = false;
	}

	public override void SetupScreen()
	{
		base.SetupScreen();
		gameObject.SetActive(true);
	}

	public override void Awake()
	{
		base.Awake();	

		// Clicking the background dismisses the popup; the skip button has its own handler.
		RegisterOnClickEvent("Bkg_CrystalBackground", OnClicked);
		RegisterOnClickEvent("Btn_SkipTutorials", OnSkipClicked);
		
		_standardWidth = Screen.width;
		_standardHeight = Screen.height;	
	}
	
	private void OnClicked(GameObject go)
	{
		Closed = true;
		GameScreenManager.Instance.CloseScreen(gameObject);
	}
	
	private void OnSkipClicked(GameObject go)
	{
		// An active last-possession game screen takes priority. Otherwise the current game's exact
		// type decides which tutorial flag is cleared, and other types clear nothing.
		if (GameScreenManager.Instance.GetScreen((int)GameScreenManager.ScreenID.GameLastPossession).activeSelf)
		{
			PersistenceManager.Instance.TutorialEnabled[(int)GameManager.eGameType._Possession] = false;
		}
		else if (BasketballGame.GetCurrentGame().GetType() == typeof(BasketballGame3PShootout))
		{
			PersistenceManager.Instance.TutorialEnabled[(int)GameManager.eGameType._3PShoot] = false;
		}
		else if (BasketballGame.GetCurrentGame().GetType() == typeof(BasketballGame21))
		{
			PersistenceManager.Instance.TutorialEnabled[(int)GameManager.eGameType._21] = false;
		}
		else if(BasketballGame.GetCurrentGame().GetType() == typeof(BasketballGameDunkContest))
		{
			PersistenceManager.Instance.TutorialEnabled[(int)GameManager.eGameType._SlamDunks] = false;
		}
		// After the flag is set, the popup closes, a sound plays and the current game exits with
		// true.
		GameScreenManager.Instance.CloseScreen(gameObject);
		Framework.Audio.AudioManager.Instance.CreateAudioAndPlay(GlobalParams._sndMenuOK,GlobalParams._sndChannelMenuFX);
		
		if(BasketballGame.GetCurrentGame())
		{
			BasketballGame.GetCurrentGame().ExitGame(true);
		}
	}
}
