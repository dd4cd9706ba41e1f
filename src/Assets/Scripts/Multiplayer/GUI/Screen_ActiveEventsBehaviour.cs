/*
 * Shows one game event at a time from GameEventMgr's list, with the player's coin count. The
 * arrows cycle through the events, Info opens the event's contest dialog and Play starts a random
 * challenge in its game. ShowScreen stores the chosen index on the screen component before
 * navigating, so OnEnable fills the labels for that event when the screen activates. _eventIdx is
 * the only state kept, and every read of it goes through CurrentEvent, which tolerates an index
 * past the end of the list.
 */
using UnityEngine;
using Framework.Audio;
using Framework.GUI;
using Framework.GUI.ScreenActions;
using Framework.Utils;
using RalreVio;

public class Screen_ActiveEventsBehaviour : ScreenBehaviour
{
	[SerializeField] private UILabel	_coins;
	[SerializeField] private UILabel	_title;
	[SerializeField] private UILabel	_desc;
	[SerializeField] private UILabel	_dates;
	[SerializeField] private UISprite	_gameIcon;

	private int _eventIdx;

	/// <summary>
	/// Opens the active game events on the given one (on the first when it isn't active).
	/// </summary>
	public static void ShowScreen(string gameEvent)
	{
		Screen_ActiveEventsBehaviour screen = SingletonComponent<GameScreenManager>.Instance.GetScreen((int)GameScreenManager.ScreenID.ActiveEvents).GetComponent<Screen_ActiveEventsBehaviour>();
		// FindEventIdx results below zero are clamped to 0, so an event that isn't in the list
		// opens on the first one.
		screen._eventIdx = Mathf.Max(0, GameEventMgr.Instance.FindEventIdx(gameEvent));

		SingletonComponent<GameScreenManager>.Instance.GotoScreen((int)GameScreenManager.ScreenID.ActiveEvents, 0, GotoScreenInfo.GotoScreenMode.PUSH_Remove_Current, 1, GotoScreenInfo.ModalMode.None, -1);
	}

	public override void SetupScreen()
	{
		base.SetupScreen();
		// Activating the object is what triggers OnEnable, which refreshes the coins and the shown
		// event.
		gameObject.SetActive(true);
	}

	public override void Awake()
	{
		base.Awake();

		RegisterOnClickEvent("Btn_Back", OnClickBack);
		RegisterOnClickEvent("Btn_ArrowBack", OnClickArrow);
		RegisterOnClickEvent("Btn_ArrowNext", OnClickArrow);
		RegisterOnClickEvent("Btn_Info", OnClickInfo);
		RegisterOnClickEvent("Btn_Play", OnClickPlay);
	}

	public override void OnEnable()
	{
		_coins.text = PersistenceManager.Instance.Coins.ToString();
		ShowEvent();
	}

	protected override void Back()
	{
		// Returns to Main by clearing the whole stack rather than popping one screen, then plays
		// the back sound.
		SingletonComponent<GameScreenManager>.Instance.GotoScreen((int)GameScreenManager.ScreenID.Main, 0, GotoScreenInfo.GotoScreenMode.PUSH_Remove_All, 1, GotoScreenInfo.ModalMode.None, -1);
		SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._sndMenuBack, GlobalParams._sndChannelMenuFX, false, null);
	}

	private GameEventMgr.GameEvent CurrentEvent
	{
		// Null when the list is empty or has shrunk below the stored index; callers then blank the
		// labels or do nothing.
		get { return _eventIdx < GameEventMgr.Instance.GameEvents.Count ? GameEventMgr.Instance.GameEvents[_eventIdx] : null; }
	}

	private void ShowEvent()
	{
		GameEventMgr.GameEvent gameEvent = CurrentEvent;
		_title.text = gameEvent != null ? gameEvent.Title : string.Empty;
		_desc.text = gameEvent != null ? gameEvent.ShortDesc : string.Empty;
		// Both dates are formatted as day/month/year and joined by a dash.
		_dates.text = gameEvent != null ? gameEvent.StartDate.ToString("dd/MM/yyyy") + " - " + gameEvent.EndDate.ToString("dd/MM/yyyy") : string.Empty;
		// The target game's enum value is used as the index into the icon name table.
		_gameIcon.spriteName = gameEvent != null ? GameManager.k_GameIconNames[(int)GameManager.GetGameByName(gameEvent.TargetGame)] : string.Empty;
	}

	private void OnClickBack(GameObject go)
	{
		Back();
	}

	private void OnClickArrow(GameObject go)
	{
		int count = GameEventMgr.Instance.GameEvents.Count;
		// Returning on an empty list avoids the modulo by zero below.
		if (count == 0)
		{
			return;
		}

		SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._sndMenuSelectionChange, GlobalParams._sndChannelMenuFX, false, null);
		// Adding count - 1 steps back without going negative: with 4 events, back from 0 gives (0
		// + 3) % 4 = 3, and next from 3 gives 0.
		_eventIdx = (_eventIdx + (go.name == "Btn_ArrowNext" ? 1 : count - 1)) % count;
		ShowEvent();
	}

	private void OnClickInfo(GameObject go)
	{
		if (CurrentEvent != null)
		{
			Screen_DialogContestBehaviour.StartDialog(CurrentEvent, null, 730, 516);
		}
	}

	// A random opponent is challenged in the event's game; the challenge starts it
	private void OnClickPlay(GameObject go)
	{
		GameEventMgr.GameEvent gameEvent = CurrentEvent;
		if (gameEvent != null)
		{
			SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._sndMenuOK, GlobalParams._sndChannelMenuFX, false, null);
			GameManager.Instance.StartChallenge(string.Empty, gameEvent.TargetGame, gameEvent.Game, ChallengeManager.eChallengeType.Random);
		}
	}
}
