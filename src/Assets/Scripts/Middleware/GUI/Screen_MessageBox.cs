/*
 * Login dialog. The login button checks that the email and password fields are non-empty, then
 * passes the lowercased email and the password to ApplicationNetwork. It requests a credentials
 * update and raises a loading indicator plus an input barrier. The answer arrives later through
 * OnUpdateCredentialsEvent, subscribed in SetupScreen. OnUpdateCredentials then either shows an
 * error popup and lowers the barrier, or pushes the main screen and closes this one. While the
 * screen is enabled, Update opens a no-connection dialog whenever the network is down, and closing
 * that dialog leaves the screen.
 */
using UnityEngine;
using Framework.GUI.ScreenActions;
using Framework.Utils;
using Framework.Audio;
using Framework.PlatformNetwork;
using Framework.Stats;
using RalreVio;
using System.Globalization;

public class Screen_MessageBox : Framework.GUI.ScreenBehaviour
{
    [SerializeField]
    private UIInput _pass;
    [SerializeField]
    private UIInput _email;
    [SerializeField]
    private GameObject _loading;
    [SerializeField]
    private GameObject _barrier;

    public override void SetupScreen()
    {
        base.SetupScreen();        
        this.gameObject.SetActive(true);

        // Removing before adding keeps a single subscription even when SetupScreen runs several
        // times; otherwise each setup would add another handler and one answer would be handled
        // repeatedly.
        ApplicationNetwork.Instance.OnUpdateCredentialsEvent -= OnUpdateCredentials;
        ApplicationNetwork.Instance.OnUpdateCredentialsEvent += OnUpdateCredentials;
    }

    #region Event Register
    public override void Awake()
    {
        base.Awake();
        RegisterOnClickEvent("Btn_Back", OnClickBackButton);
        RegisterOnClickEvent("Btn_Register",   OnClickGoToWebButton);
        RegisterOnClickEvent("Btn_Login", OnClickLoginButton);
    }
    #endregion


    public override void OnEnable()
    {
        // Opening the screen clears any loading indicator or barrier left from an earlier attempt.
        _loading.SetActive(false);
        _barrier.SetActive(false);
    }

    public override void Update()
    {
        base.Update();
        // Runs every frame, so StartDialog is called again on each frame for as long as Enable is
        // true and there is no connection.
        if (Enable && !ApplicationNetwork.Instance.HaveNetworkConnection())
        {
            Screen_DialogBehaviour.StartDialog(string.Empty, "_NO_INTERNET_PROGRESS", _OnDialogCLose, Screen_DialogBehaviour.eDialogFlags.ShowYes, 730, 516);
        }
    }

    /// <summary>
    /// Every result of the no-internet dialog leads to Back, which closes this screen.
    /// </summary>
    private void _OnDialogCLose(Screen_DialogBehaviour.eDialogResult result)
    {
        Back();
    }

    /// <summary>
    /// Success needs result 0 and a non-zero credential value; anything else takes the error
    /// branch.
    /// </summary>
    public void OnUpdateCredentials(bool newUser, int result)
    {
        Debug.Log("OnUpdateCredentials -> " + ApplicationNetwork.Instance.GetCredentials());
        _loading.SetActive(false);

	// Credentias no son correctas (login o pass incorrectos)
		if (result != 0 || ApplicationNetwork.Instance.GetCredentials() == 0) 
		{
            // The error popup uses PUSH_Remove_All, which clears the screen stack, and the barrier
            // is lowered so the inputs take clicks again.
            Screen_PopUp.ShowPopup("_ERROR_LOGIN", "_ERROR_MAIL", GotoScreenInfo.GotoScreenMode.PUSH_Remove_All, ScreenAction.ScreenActionID.Transition_Center);

			AppStatsManager.Instance.NewEvent("Login usuario","Resultado","Error",1);
			this._barrier.SetActive(false);
		}

	// Creditials correctos
		else
		{
            
      // Main is pushed before this screen is closed.
      GameScreenManager.Instance.GotoScreen ( (int)GameScreenManager.ScreenID.Main,      0, Framework.GUI.ScreenActions.GotoScreenInfo.GotoScreenMode.PUSH_Top, 1, Framework.GUI.ScreenActions.GotoScreenInfo.ModalMode.None, -1);
      GameScreenManager.Instance.CloseScreen(gameObject);
		}
        
    }

    protected override void Back()
    {
        GameScreenManager.Instance.CloseScreen(gameObject);
        // SFX
        Framework.Utils.SingletonComponent<Framework.Audio.AudioManager>.Instance.CreateAudioAndPlay(RalreVio.GlobalParams._sndMenuBack,
                                                                                                      RalreVio.GlobalParams._sndChannelMenuFX, false, null);
    }


    #region [ScreeEvents]
    private void OnClickGoToWebButton(GameObject go)
    {
        Application.OpenURL("https://www.league-portal.example/registro/?refer_action=allstar");
        GameScreenManager.Instance.CloseScreen(gameObject);
        // SFX
        Framework.Utils.SingletonComponent<Framework.Audio.AudioManager>.Instance.CreateAudioAndPlay(RalreVio.GlobalParams._sndMenuOK, RalreVio.GlobalParams._sndChannelMenuFX, false, null);
    }

    private void OnClickLoginButton(GameObject go)
    {
		// An empty email or password only shows a localized message in the generic message box;
		// nothing is sent and no loading indicator appears.
		if (_email.value.Length < 1 || _pass.value.Length < 1)
		{
			GameScreenManager.Instance.GetScreen((int)GameScreenManager.ScreenID.GenericMessageBox).GetComponent<Screen_GenericMessageBoxBehaviour>().ShowMessage(
				Localization.Get("_ERROR_DATA_LOGIN"));

			GameScreenManager.Instance.GotoScreen((int)GameScreenManager.ScreenID.GenericMessageBox,
				3,
				GotoScreenInfo.GotoScreenMode.PUSH_Top, 32);
		}
		else if (ApplicationNetwork.Instance.IsLogged ())
		{
			// input to lower
			_email.value = _email.value.ToLower(CultureInfo.CurrentCulture);

			// Login info is stored on ApplicationNetwork first, then Cmd_UpdateCredentials sends
			// it; the answer comes back through OnUpdateCredentials.
			ApplicationNetwork.Instance.setLoginInfo(_email.value.ToLower(CultureInfo.CurrentCulture), _pass.value);
			ApplicationNetwork.Instance.Cmd_UpdateCredentials();
			Framework.Utils.SingletonComponent<Framework.Audio.AudioManager>.Instance.CreateAudioAndPlay(RalreVio.GlobalParams._sndMenuOK, RalreVio.GlobalParams._sndChannelMenuFX, false, null);
			AppStatsManager.Instance.NewEvent("Login usuario","Click login","Total",1);

			// The loading indicator stays up until OnUpdateCredentials hides it; the barrier is
			// lowered there only on the error path.
			this._loading.SetActive(true);
			this._barrier.SetActive(true);
		}
    }


    private void OnClickBackButton(GameObject go)
    {
        GameScreenManager.Instance.CloseScreen(gameObject);
        // SFX
        Framework.Utils.SingletonComponent<Framework.Audio.AudioManager>.Instance.CreateAudioAndPlay(RalreVio.GlobalParams._sndMenuBack,
                                                                                                      RalreVio.GlobalParams._sndChannelMenuFX, false, null);
    }
    #endregion
}
