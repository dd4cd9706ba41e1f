/*
 * Paged help screen: one panel from _StatePanels is visible at a time, and the _ActiveState marker
 * moves to the matching transform in _States. Two arrow buttons cycle through the pages, wrapping
 * at both ends. Each enable refreshes the coin label and shows the register button only when
 * ApplicationNetwork reports no credentials. It also resets the screen to the first page. _States
 * and _StatePanels are parallel arrays indexed by _StateInd, and wrapping uses _States.Length, so
 * both arrays need the same length.
 */
using UnityEngine;
using Framework.Utils;
using Framework.GUI.ScreenActions;
using Framework.PlatformNetwork;

public class Screen_MenuHelpBehaviour : Framework.GUI.ScreenBehaviour
{
    /// <summary>
    /// Positions the _ActiveState marker jumps to, one per help page, in the same order as
    /// _StatePanels.
    /// </summary>
    [SerializeField]
    private Transform[] _States;
    [SerializeField]
    private GameObject _ActiveState;
    [SerializeField]
    private GameObject[] _StatePanels;
    [SerializeField]
    private GameObject _register;
    [SerializeField]
    private UILabel _coins;

    /// <summary>
    /// Index of the visible page, kept between 0 and _States.Length - 1 by OnclickOption.
    /// </summary>
    private int _StateInd;

    public override void SetupScreen()
    {
        base.SetupScreen();        
        this.gameObject.SetActive(true);
    }
    public override void OnEnable()
    {
        // With no network instance or no register object assigned, the method stops here, and
        // neither the coin label nor the page selection is refreshed.
        if (Framework.Utils.SingletonComponent<ApplicationNetwork>.Instance == null) return;

        if (!_register) return;

        this._coins.text = RalreVio.PersistenceManager.Instance.Coins.ToString();        

        // A credential value above zero hides the register prompt; zero or a negative value shows
        // it.
        if (Framework.Utils.SingletonComponent<ApplicationNetwork>.Instance.GetCredentials() > 0)
        {
            _register.SetActive(false);
        }
        else
        {
            _register.SetActive(true);
        }
        

        // All panels are hidden first, so only page 0 is visible after the reset, whatever page
        // was open before.
        for (int i = 0; i < _StatePanels.Length; ++i)
        {
            _StatePanels[i].SetActive(false);
        }

        _StateInd = 0;
        _StatePanels[_StateInd].SetActive(true);
        _ActiveState.transform.position = _States[_StateInd].position;

    }

    public override void Awake()
    {
        base.Awake();
        RegisterOnClickEvent("Btn_Back", OnClickBack);
        RegisterOnClickEvent("Btn_Register", OnClickRegister);
        // Both arrows share one handler, which tells them apart by the clicked GameObject's name.
        RegisterOnClickEvent("Btn_ArrowBack", OnclickOption);
        RegisterOnClickEvent("Btn_ArrowNext", OnclickOption);
    }


    protected override void Back()
    {
        GameScreenManager.Instance.CloseScreen(gameObject);
        // SFX
        Framework.Utils.SingletonComponent<Framework.Audio.AudioManager>.Instance.CreateAudioAndPlay(RalreVio.GlobalParams._sndMenuBack,
                                                                                                      RalreVio.GlobalParams._sndChannelMenuFX, false, null);
    }

    #region [ScreeEvents]
    private void OnClickBack(GameObject go)
    {
        GameScreenManager.Instance.CloseScreen(gameObject);
        // SFX
        Framework.Utils.SingletonComponent<Framework.Audio.AudioManager>.Instance.CreateAudioAndPlay(RalreVio.GlobalParams._sndMenuBack,
                                                                                                       RalreVio.GlobalParams._sndChannelMenuFX, false, null);
    }

    private void OnClickRegister(GameObject go)
    {
        // Opens the registration page in the external browser, then closes this screen.
        Application.OpenURL("https://www.league-portal.example/registro/?refer_action=allstar");
        GameScreenManager.Instance.CloseScreen(gameObject);
        // SFX
        Framework.Utils.SingletonComponent<Framework.Audio.AudioManager>.Instance.CreateAudioAndPlay(RalreVio.GlobalParams._sndMenuOK,
                                                                                                      RalreVio.GlobalParams._sndChannelMenuFX, false, null);
    }

    private void OnclickOption(GameObject go)
    {
        //SFX
        Framework.Utils.SingletonComponent<Framework.Audio.AudioManager>.Instance.CreateAudioAndPlay(RalreVio.GlobalParams._sndMenuSelectionChange, RalreVio.GlobalParams._sndChannelMenuFX, false, null);

        // Next hides the current panel and steps forward, wrapping past the end. With 3 pages,
        // index 2 becomes 3, which equals _States.Length, so it resets to 0.
        if(go.name == "Btn_ArrowNext")
        {
            _StatePanels[_StateInd].SetActive(false);
            _StateInd = _StateInd + 1;

            if (_StateInd == _States.Length)
            {
                _StateInd = 0;
                _StatePanels[_StateInd].SetActive(true);
                _ActiveState.transform.position = _States[_StateInd].position;
            }
            else
            {
                _StatePanels[_StateInd].SetActive(true);
                _ActiveState.transform.position = _States[_StateInd].position;
            }
        }
        else if(go.name == "Btn_ArrowBack")
        {
            _StatePanels[_StateInd].SetActive(false);
            _StateInd = _StateInd - 1;

            // Stepping back from page 0 gives -1, which wraps to _States.Length - 1; with 3 pages
            // that is index 2.
            if (_StateInd == -1)
            {
                _StateInd = _States.Length;
                _StateInd = _StateInd - 1;
                _StatePanels[_StateInd].SetActive(true);
                _ActiveState.transform.position = _States[_StateInd].position;
            }
            else
            {
                _StatePanels[_StateInd].SetActive(true);
                _ActiveState.transform.position = _States[_StateInd].position;
            }
        }
    }

	#endregion
}
