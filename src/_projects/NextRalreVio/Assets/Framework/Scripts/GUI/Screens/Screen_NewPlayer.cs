/*
 * Shows a congratulation message after a player purchase and offers Facebook and Twitter sharing.
 * Each share button plays a click sound and hands this screen to a confirmation screen. Back plays
 * the back sound and closes the screen, while the accept button closes it silently.
 */
using Framework.Audio;
using Framework.GUI;
using Framework.Utils;
using RalreVio;
using UnityEngine;

public class Screen_NewPlayer : ScreenBehaviour
{
	[SerializeField]
	private UILabel _message;


	public override void SetupScreen()
	{
		base.SetupScreen();

        gameObject.SetActive( true );
	}
	
	public override void Awake()
	{
		base.Awake();

		RegisterOnClickEvent( "Btn_Button", OnClickAcceptButton );
		RegisterOnClickEvent( "Btn_Facebook", OnClickFacebookButton );
		RegisterOnClickEvent( "Btn_Twitter", OnClickTwitterButton );
	}
	
	public void playerBought(string team)
	{
		// The localized text is a format string whose first placeholder receives the team name.
		// For example, "{0} signed" with "Lions" gives "Lions signed".
		string text = Localization.Get( "_CONGRATULATIONS_NEW_PLAYER" );
		text = string.Format( text, team );
		
		_message.text = text;
	}

    protected override void Back()
	{
		GameScreenManager.Instance.CloseScreen( gameObject );
		AudioManager.Instance.CreateAudioAndPlay( GlobalParams._sndMenuBack, GlobalParams._sndChannelMenuFX, false );
	}

	private void OnClickAcceptButton( GameObject go )
	{
		GameScreenManager.Instance.CloseScreen( gameObject );
	}
	
	private void OnClickFacebookButton( GameObject go )
	{
		AudioManager.Instance.CreateAudioAndPlay( GlobalParams._sndMenuClick, GlobalParams._sndChannelMenuFX, false );
		
		Screen_PublishFacebookConfirmationBehaviour.ConfirmFacebookAction( this );
	}
	
	private void OnClickTwitterButton( GameObject go )
	{
		AudioManager.Instance.CreateAudioAndPlay( GlobalParams._sndMenuClick, GlobalParams._sndChannelMenuFX, false );
		
		Screen_PublishTwitterConfirmationBehaviour.ConfirmTwitterAction( this );
	}
}
