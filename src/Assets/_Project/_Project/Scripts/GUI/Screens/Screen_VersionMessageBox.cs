/*
 * Message box screen with two buttons: one opens the app's store page on Android or iOS, and both
 * close the screen through GameScreenManager and play a menu sound. The Back override behaves like
 * the back button. SetupScreen activates the screen's GameObject after the base setup.
 */
using UnityEngine;
using Framework.GUI;
using Framework.Utils;
using Framework.Audio;


namespace RalreVio
{
	public class Screen_VersionMessageBox : Framework.GUI.ScreenBehaviour
	{

		//-----------------------------------------------------------------
		public override void SetupScreen ()
		{
			base.SetupScreen ();

			base.gameObject.SetActive(true);
		} 
    //-----------------------------------------------------------------
    public override void Awake()
		{
			base.Awake();
			RegisterOnClickEvent("Btn_Button", new ControlInput.OnClickDelegate(OnClickGoToWebButton));
			RegisterOnClickEvent("Btn_Back", new ControlInput.OnClickDelegate(OnClickBackButton));
		}
		//-----------------------------------------------------------------
		protected override void Back ()
		{
			// Matches OnClickBackButton: close first, then play the back sound.
			SingletonComponent<GameScreenManager>.Instance.CloseScreen ( gameObject );
			SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._sndMenuBack, GlobalParams._sndChannelMenuFX, false, null);
		}
		//-----------------------------------------------------------------
		void OnClickGoToWebButton (UnityEngine.GameObject go)
		{            
            // On other platforms no page opens, but the screen still closes and plays the OK
            // sound.
            if (Application.platform == RuntimePlatform.Android)
            {                
                Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.basketballgame");               
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                Application.OpenURL("https://itunes.apple.com/app/example-basketball-game/id000000000");
            }
			
			SingletonComponent<GameScreenManager>.Instance.CloseScreen ( gameObject );
			SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._sndMenuOK, GlobalParams._sndChannelMenuFX, false, null);
		}

		void OnClickBackButton (UnityEngine.GameObject go)
		{                     
			SingletonComponent<GameScreenManager>.Instance.CloseScreen ( gameObject );
			SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._sndMenuBack, GlobalParams._sndChannelMenuFX, false, null);
		}
	}
}
