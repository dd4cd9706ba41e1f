/*
 * Dialog that presents a game event. StartDialog always opens the DialogContest screen as a
 * blocking popup, shows the event's title and description as they are, sizes the background, and
 * keeps the event and a callback. Accept answers YES and Back answers CANCEL, both through Close,
 * which closes the screen first and then calls the callback once. The legal button opens the
 * event's legal link and leaves the dialog open.
 */
using UnityEngine;
using Framework.Audio;
using Framework.GUI;
using Framework.GUI.ScreenActions;
using Framework.Utils;
using RalreVio;

public class Screen_DialogContestBehaviour : ScreenBehaviour
{
	[SerializeField]	private UILabel		_title;
	[SerializeField]	private UILabel		_text;
	[SerializeField]	private UISprite	_background;

	/// <summary>
	/// Only the legal button reads this; it stays set after the dialog closes, until the next
	/// StartDialog.
	/// </summary>
	private GameEventMgr.GameEvent				_gameEvent = null;
	private Screen_DialogBehaviour.OnCloseDelegate	_callback = null;

	/// <summary>
	/// Opens the dialog that presents a game event: its title and description, and its legal terms on request.
	/// </summary>
	public static void StartDialog(GameEventMgr.GameEvent gameEvent, Screen_DialogBehaviour.OnCloseDelegate callback, int width, int height)
	{
		// Unlike the yes/no dialog, the modal mode here is always Channel_Block. If opening fails,
		// neither the event nor the callback is stored.
		if (!SingletonComponent<GameScreenManager>.Instance.GotoScreen((int)GameScreenManager.ScreenID.DialogContest, 3, GotoScreenInfo.GotoScreenMode.PUSH_Top, 1, GotoScreenInfo.ModalMode.Channel_Block, -1))
		{
			return;
		}

		Screen_DialogContestBehaviour dialog = SingletonComponent<GameScreenManager>.Instance.GetScreen((int)GameScreenManager.ScreenID.DialogContest).GetComponent<Screen_DialogContestBehaviour>();
		dialog._gameEvent = gameEvent;
		dialog._callback = callback;
		// Title and Desc are shown directly, without passing through Localization as the yes/no
		// dialog's texts do.
		dialog._title.text = gameEvent.Title;
		dialog._text.text = gameEvent.Desc;
		dialog._background.width = width;
		dialog._background.height = height;
	}

	public override void SetupScreen()
	{
		base.SetupScreen();
		gameObject.SetActive(true);
	}

	public override void Awake()
	{
		base.Awake();

		RegisterOnClickEvent("Btn_Button", OnClickAcceptButton);
		RegisterOnClickEvent("Btn_Legal", OnClickLegalButton);
	}

	protected override void Back()
	{
		Close(Screen_DialogBehaviour.eDialogResult.CANCEL);
		SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._sndMenuBack, GlobalParams._sndChannelMenuFX, false, null);
	}

	private void OnClickAcceptButton(GameObject go)
	{
		Close(Screen_DialogBehaviour.eDialogResult.YES);
		SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._sndMenuOK, GlobalParams._sndChannelMenuFX, false, null);
	}

	private void OnClickLegalButton(GameObject go)
	{
		// This needs a dialog opened through StartDialog; without one, _gameEvent is null here.
		Application.OpenURL(_gameEvent.LegalLink);
		SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._sndMenuClick, GlobalParams._sndChannelMenuFX, false, null);
	}

	private void Close(Screen_DialogBehaviour.eDialogResult result)
	{
		SingletonComponent<GameScreenManager>.Instance.CloseScreen(gameObject);

		// The callback is cleared before it is called, so it runs at most once, and a callback
		// that reopens this dialog keeps its new one.
		Screen_DialogBehaviour.OnCloseDelegate callback = _callback;
		_callback = null;
		if (callback != null)
		{
			callback(result);
		}
	}
}
