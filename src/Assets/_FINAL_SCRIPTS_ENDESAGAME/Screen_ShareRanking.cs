/*
 * Share screen that holds a message and a picture URL and offers Facebook and Twitter buttons.
 * Each share button closes the screen, plays the click sound and passes this instance, with its
 * Message and PîctureURL, to the matching confirmation screen. The close button and Back only
 * close the screen.
 */
using System;
using UnityEngine;
using Framework.Audio;
using Framework.GUI;
using Framework.GUI.ScreenActions;
using Framework.Utils;
using RalreVio;

public class Screen_ShareRanking : ScreenBehaviour
{
	
	private String _messageShare;
	private String _pictureURL;

	/// <summary>
	/// Plain pass-throughs with no checks, so null or empty values are stored as given.
	/// </summary>
	public String Message {
		get {
			return this._messageShare;
		}
		set {
			_messageShare = value;
		}
	}

	public String PîctureURL {
		get {
			return this._pictureURL;
		}
		set {
			_pictureURL = value;
		}
	}
	
	public override void SetupScreen()
	{
		base.SetupScreen();
		
		base.gameObject.SetActive(true);
		
	}

	public override void Awake()
	{
		base.Awake();	

		base.RegisterOnClickEvent("Btn_Back", new ControlInput.OnClickDelegate(this.OnClickCloseButton));
		base.RegisterOnClickEvent("Btn_Facebook", new ControlInput.OnClickDelegate(this.OnClickFacebookButton));
		base.RegisterOnClickEvent("Btn_Twitter", new ControlInput.OnClickDelegate(this.OnClickTwitterButton));
	}

	protected override void Back()
	{
		SingletonComponent<GameScreenManager>.Instance.CloseScreen(base.gameObject, 1);
		SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._sndMenuBack, GlobalParams._sndChannelMenuFX, false, null);
	}

	/// <summary>
	/// Unlike Back, closing by this button plays no sound.
	/// </summary>
	private void OnClickCloseButton(GameObject go)
	{	
		SingletonComponent<GameScreenManager>.Instance.CloseScreen(base.gameObject, 1);		
	}

	private void OnClickFacebookButton(GameObject go)
	{
		SingletonComponent<GameScreenManager>.Instance.CloseScreen(base.gameObject, 1);
		SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._sndMenuClick, GlobalParams._sndChannelMenuFX, false, null);
		// Facebook plays the click before handing off and Twitter after it; in both cases the
		// screen is already closed.
		Screen_PublishFacebookConfirmationBehaviour.ConfirmFacebookAction(this);
	}
	
	private void OnClickTwitterButton(GameObject go)
	{
		SingletonComponent<GameScreenManager>.Instance.CloseScreen(base.gameObject, 1);
		Screen_PublishTwitterConfirmationBehaviour.ConfirmTwitterAction(this);
		SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._sndMenuClick, GlobalParams._sndChannelMenuFX, false, null);
	}

}
