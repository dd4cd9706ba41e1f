/*
 * Shows a one-button message box whose text is set by callers through ShowMessage before they push
 * the screen, as the contest form does. Both the button and Back close it, and the only difference
 * is which menu sound plays.
 */
using Framework.Audio;
using Framework.GUI;
using Framework.Utils;
using RalreVio;
using UnityEngine;

public class Screen_GenericMessageBoxBehaviour : ScreenBehaviour
{
	[SerializeField]
	private UILabel _label;

	public override void SetupScreen()
	{
		base.SetupScreen();
		this.gameObject.SetActive(true);
	}

	public override void Awake()
	{
		base.Awake();
		this.RegisterOnClickEvent("Btn_Button", new ControlInput.OnClickDelegate(this.OnClickOK));
	}

	/// <summary>
	/// Only sets the label text, so callers must push the screen themselves to display it.
	/// </summary>
	public void ShowMessage(string strMessage)
	{
		this._label.text = strMessage;
	}

	protected override void Back()
	{
		SingletonComponent<GameScreenManager>.Instance.CloseScreen(this.gameObject, 1);
		SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._sndMenuBack, GlobalParams._sndChannelMenuFX, false, null);
	}

	private void OnClickOK(GameObject go)
	{
		SingletonComponent<GameScreenManager>.Instance.CloseScreen(this.gameObject, 1);
		SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._sndMenuOK, GlobalParams._sndChannelMenuFX, false, null);
	}
}
