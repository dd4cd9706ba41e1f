/*
 * Confirms quitting the application: accept plays a sound and calls Application.Quit, while the
 * back button and the Back override both close the popup and play the back sound. Team and Player
 * only store values through their setters.
 */
using RalreVio;
using UnityEngine;
using System;
using Framework.Audio;
using Framework.GUI;
using Framework.Utils;

public class Screen_ExitAppConfirmationBheaviour : ScreenBehaviour
{
	private string _team = null;
	private Int32 _player = 0;

	#region Properties
	public string Team
	{
		set	{ _team = value; }		
	}// Team	

	public Int32 Player
	{
		set	{ _player = value; }		
	}// Player
	#endregion Properties

	/// <summary>
	/// Setups the screen.
	/// </summary>
	public override void SetupScreen()
	{
		base.SetupScreen();
		gameObject.SetActive(true);
	}// SetupScreen

	/// <summary>
	/// Awake this instance.
	/// </summary>
	public override void Awake()
	{
		base.Awake();

		RegisterOnClickEvent("Btn_Button", OnClickAcceptButton);
		RegisterOnClickEvent("Btn_Back", OnClickBackButton);
	}// Awake

	protected override void Back()
	{	
		SingletonComponent<GameScreenManager>.Instance.CloseScreen(this.gameObject);
		SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._sndMenuBack, GlobalParams._sndChannelMenuFX, false, null);
	}// Back
	
	/// <summary>
	/// The confirm sound is requested just before Application.Quit, which may end the process
	/// before it is heard.
	/// </summary>
	private void OnClickAcceptButton(GameObject go)
	{	
		SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._sndMenuOK, GlobalParams._sndChannelMenuFX, false, null);
		Application.Quit();
	}// OnClickAcceptButton

	private void OnClickBackButton(GameObject go)
	{
		SingletonComponent<GameScreenManager>.Instance.CloseScreen(this.gameObject);	
		SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._sndMenuBack, GlobalParams._sndChannelMenuFX, false, null);		
	}// OnClickBackButton
}// Screen_ExitAppConfirmationBheaviour
