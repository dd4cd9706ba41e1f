/*
 * A generic yes/no/cancel dialog. StartDialog opens the DialogYesNoCancel screen, fills in its
 * localized title and text, size, visible buttons and their layout from the flags, and keeps the
 * callback. Every way out, whether a button or Back, goes through Close, which closes the screen
 * and then calls the callback once with the answer. The dialog is looked up by its screen id, so a
 * second StartDialog before the first one closes overwrites the first one's content and callback.
 */
using UnityEngine;
using Framework.Audio;
using Framework.GUI;
using Framework.GUI.ScreenActions;
using Framework.Utils;
using RalreVio;

public class Screen_DialogBehaviour : ScreenBehaviour
{
	/// <summary>
	/// Flags combine with |; for example, IsPopUp | ShowYes | ShowNo is 7 and gives a blocking
	/// popup with two buttons.
	/// </summary>
	[System.Flags]
	public enum eDialogFlags
	{
		IsPopUp			= 1 << 0,	// Shown over the current screen, which stays in sight
		ShowYes			= 1 << 1,
		ShowNo			= 1 << 2,
		ShowCancel		= 1 << 3,
		AlignVertical	= 1 << 4	// Buttons one under the other
	}

	public enum eDialogResult
	{
		YES,
		NO,
		CANCEL
	}

	public delegate void OnCloseDelegate(eDialogResult result);

	[SerializeField]	private UILabel		_title;
	[SerializeField]	private UILabel		_text;
	[SerializeField]	private UISprite	_background;
	[SerializeField]	private UIGrid		_buttonsGrid;
	[SerializeField]	private GameObject	_yesButton;
	[SerializeField]	private GameObject	_noButton;
	[SerializeField]	private GameObject	_cancelButton;

	private OnCloseDelegate _callback = null;

	/// <summary>
	/// Opens the dialog with the localized title and text and the buttons the flags ask for; the callback gets the answer.
	/// </summary>
	public static void StartDialog(string title, string text, OnCloseDelegate callback, eDialogFlags flags, int width, int height)
	{
		// IsPopUp picks the Channel_Block modal mode; without it the mode is None.
		GotoScreenInfo.ModalMode modal = (flags & eDialogFlags.IsPopUp) != 0 ? GotoScreenInfo.ModalMode.Channel_Block : GotoScreenInfo.ModalMode.None;
		// If the screen cannot be opened, nothing is filled in and the callback is not stored, so
		// it will never be called.
		if (!SingletonComponent<GameScreenManager>.Instance.GotoScreen((int)GameScreenManager.ScreenID.DialogYesNoCancel, 3, GotoScreenInfo.GotoScreenMode.PUSH_Top, 1, modal, -1))
		{
			return;
		}

		// The fields are set after GotoScreen, on the instance that GetScreen returns for this id.
		Screen_DialogBehaviour dialog = SingletonComponent<GameScreenManager>.Instance.GetScreen((int)GameScreenManager.ScreenID.DialogYesNoCancel).GetComponent<Screen_DialogBehaviour>();
		dialog._callback = callback;
		dialog._title.text = Localization.Get(title);
		dialog._text.text = Localization.Get(text);
		dialog._background.width = width;
		dialog._background.height = height;

		dialog._yesButton.SetActive((flags & eDialogFlags.ShowYes) != 0);
		dialog._noButton.SetActive((flags & eDialogFlags.ShowNo) != 0);
		dialog._cancelButton.SetActive((flags & eDialogFlags.ShowCancel) != 0);
		// Reposition lays the grid out again after the button visibility and the arrangement have
		// changed.
		dialog._buttonsGrid.arrangement = (flags & eDialogFlags.AlignVertical) != 0 ? UIGrid.Arrangement.Vertical : UIGrid.Arrangement.Horizontal;
		dialog._buttonsGrid.Reposition();
	}

	public override void SetupScreen()
	{
		base.SetupScreen();
		gameObject.SetActive(true);
	}

	public override void Awake()
	{
		base.Awake();

		RegisterOnClickEvent("Btn_Yes", OnClickYesButton);
		RegisterOnClickEvent("Btn_No", OnClickNoButton);
		RegisterOnClickEvent("Btn_Cancel", OnClickCancelButton);
	}

	/// <summary>
	/// Back, like the Cancel button, answers CANCEL.
	/// </summary>
	protected override void Back()
	{
		Close(eDialogResult.CANCEL);
		SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._sndMenuBack, GlobalParams._sndChannelMenuFX, false, null);
	}

	private void OnClickYesButton(GameObject go)
	{
		Close(eDialogResult.YES);
		SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._sndMenuOK, GlobalParams._sndChannelMenuFX, false, null);
	}

	private void OnClickNoButton(GameObject go)
	{
		Close(eDialogResult.NO);
		SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._sndMenuBack, GlobalParams._sndChannelMenuFX, false, null);
	}

	private void OnClickCancelButton(GameObject go)
	{
		Close(eDialogResult.CANCEL);
		SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._sndMenuBack, GlobalParams._sndChannelMenuFX, false, null);
	}

	// The dialog closes first, so that the caller's answer can open or close screens
	private void Close(eDialogResult result)
	{
		SingletonComponent<GameScreenManager>.Instance.CloseScreen(gameObject);

		// The callback is cleared before it runs, so each StartDialog gets at most one answer. A
		// callback that opens the dialog again keeps its new callback, because nothing is cleared
		// after the call.
		OnCloseDelegate callback = _callback;
		_callback = null;
		if (callback != null)
		{
			callback(result);
		}
	}
}
