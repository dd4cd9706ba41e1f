/*
 * Runs the screen where a player starts a challenge against a friend, either by typing an email or
 * nickname or by picking a Facebook friend from a paged, centring grid. Facebook callbacks, the
 * filter input, the owners toggle and OnEnable only set the _isRefreshFBList flag. Update clears
 * the flag and rebuilds the filtered friend list, and each frame it also resizes panels and
 * toggles the login, invite and challenge controls. The grid fills each item from _fbFriends by
 * index, and centring callbacks recolour the centred item, which the Facebook challenge button
 * acts on. Typed challenges pass a self-challenge check before the game-selection dialog opens;
 * its callback starts the challenge.
 */
using Framework.Audio;
using Framework.GUI;
using Framework.GUI.ScreenActions;
using Framework.PlatformNetwork;
using Framework.Utils;
using RalreVio;
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using Prime31;

public class Screen_NewChallenge : ScreenBehaviour
{
    [SerializeField]
    private UILabel _coins;
    [SerializeField]
    private UILabel _friendMail;
    [SerializeField]
    private GameObject _Btn_FBChallenge;
    [SerializeField]
    private GameObject _panelCenter;
    [SerializeField]
    private UISprite _PanelFacebook;
    [SerializeField]
    private UISprite _PanelFacebookBCK;
    [SerializeField]
    private UIPanel _ScrollFacebook;
    [SerializeField]
    private Color _OffColor;
    [SerializeField]
    private Color _OnColor;
    [SerializeField]
    private UIGrid _fbFriendsGrid;
    /// <summary>
    /// Both are looked up on the friends grid's own GameObject in SetupScreen and are used
    /// elsewhere without null checks, so SetupScreen must run before those uses.
    /// </summary>
    private UIMultiPageGrid _fbMultipageGrid;
    private UICenterOnChild _fbUICenterOnChild;

    [SerializeField]
    private GameObject _loginFacebookButton;
    [SerializeField]
    private GameObject _loading;
    [SerializeField]
    private GameObject _loadingFBFriends;
    [SerializeField]
    private UIInput _uiFindFbFriendFilterInput;
    [SerializeField]
    private GameObject _btnInviteFbFriends;
    [SerializeField]
    private GameObject _TXTInviteFbFriends;
    [SerializeField]
    private GameObject _InviteBox;
    [SerializeField]
    private GameObject _ConectBox;



    public GameObject LoadingNewChallengeIcon
    {
        get { return _loading; }
    }

	/// <summary>
	/// The filtered subset that is shown. Indices passed to OnRefreshItemEvent point into this
	/// list, so its count must match the grid's TotalItems.
	/// </summary>
	private List<FacebookFriend> _fbFriends = new List<FacebookFriend>();

    /// <summary>
    /// Filters used by RefreshFBFriendList. With _isFilterOwners true, only friends who have the
    /// app installed are kept. With _isFilterInvites true, only friends without it are kept. If
    /// both were true, the list would always be empty.
    /// </summary>
    private bool _isFilterOwners = true;
    private bool _isFilterInvites = false;
    /// <summary>
    /// Mode name set by the three tabs and exposed through CurrentChallenge. It starts as
    /// "triples", the same value the 3P tab sets.
    /// </summary>
    private string _currentChallenge = "triples";
    /// <summary>
    /// Set by event handlers and cleared in Update, so a rebuild happens at most once per frame,
    /// however many events arrive.
    /// </summary>
    private bool _isRefreshFBList = false;

    /// <summary>
    /// Grid item currently tinted with _OnColor. It is remembered so the next centring can reset it
    /// to _OffColor.
    /// </summary>
    private GameObject _centeredObj = null;

    // Unity functions

    public override void SetupScreen()
    {
        base.SetupScreen();

        _fbMultipageGrid = _fbFriendsGrid.gameObject.GetComponent<UIMultiPageGrid>();
        _fbUICenterOnChild = _fbFriendsGrid.gameObject.GetComponent<UICenterOnChild>();
        // Removing the handler before adding it keeps a single subscription if SetupScreen runs
        // more than once; OnEnable uses the same pattern.
        _fbUICenterOnChild.onFinished -= OnFbCenterOnChildFinished;
        _fbUICenterOnChild.onFinished += OnFbCenterOnChildFinished;

        gameObject.SetActive(true);
    }

    public override void Awake()
    {
        base.Awake();

        RegisterOnClickEvent("Btn_Back", OnClickBack);
        RegisterOnClickEvent("Btn_FriendMatch", OnClickFriendChallenge);
        RegisterOnClickEvent("Btn_Facebook", OnClickLoginFacebook);
        RegisterOnClickEvent("Btn_FacebookMatch", OnClickFacebookChallenge);
        RegisterOnChangeEvent("Tab_3PShoot", OnClick3P);
        RegisterOnChangeEvent("Tab_21", OnClick21);
        RegisterOnChangeEvent("Tab_Possession", OnClickLP);
        RegisterOnClickEvent("Tab_FB_Invites", OnClickTabFBInvites);

        // A change in the filter field only marks the list as dirty; the rebuild happens in the
        // next Update.
        EventDelegate.Add(_uiFindFbFriendFilterInput.onChange, OnFBFriendFilterChanged);
    }

    public override void OnEnable()
    {
        // Without the network singleton, the whole enable step is skipped, including the counters,
        // spinners and event subscriptions.
        if (ApplicationNetwork.Instance == null)
        {
            return;
        }

        _coins.text = PersistenceManager.Instance.Coins.ToString();
        _loading.SetActive(false);
        _loadingFBFriends.SetActive(false);

        if (FacebookValbeza.Instance)
        {
            FacebookValbeza.Instance.OnFacebookFriendsReceived -= OnFacebookFriendsReceived;
            FacebookValbeza.Instance.OnFacebookFriendsReceived += OnFacebookFriendsReceived;
            FacebookValbeza.Instance.OnLogout -= OnFacebookLogout;
            FacebookValbeza.Instance.OnLogout += OnFacebookLogout;
        }

        _fbMultipageGrid.OnRefreshItemEvent -= OnRefreshItemEvent;
        _fbMultipageGrid.OnRefreshItemEvent += OnRefreshItemEvent;

        // Forces a rebuild on the first Update after the screen is shown, so friends or filters
        // that changed while it was hidden are picked up.
        _isRefreshFBList = true;

        UIScrollView myScrollView = _ScrollFacebook.GetComponent<UIScrollView>();
        myScrollView.RestrictWithinBounds(true);
    }

    public override void Update()
    {
        base.Update();

        _ScrollFacebook.gameObject.SetActive(FacebookValbeza.Instance.isLoggedIn());

        _loading.SetActive(ChallengeManager.Instance.IsRequestPending);

        // The invite button needs an active Facebook session and positive credentials. The label
        // below switches between the connect and invite keys to match.
        _btnInviteFbFriends.gameObject.SetActive(
            FacebookValbeza.Instance && FacebookValbeza.Instance.isLoggedIn() && ApplicationNetwork.Instance.GetCredentials() > 0);
        if (!_btnInviteFbFriends.activeSelf)
        {
            UILocalize loc = _TXTInviteFbFriends.GetComponent<UILocalize>();
            loc.key = "_FACEBOOK_CONNECT";
            _ConectBox.SetActive(false);
            _InviteBox.SetActive(true);

            // Turning the label off and on again makes UILocalize apply the key that was just
            // assigned.
            _TXTInviteFbFriends.SetActive(false);
            _TXTInviteFbFriends.SetActive(true);
        }
        else
        {
            UILocalize loc = _TXTInviteFbFriends.GetComponent<UILocalize>();
            loc.key = "_INVITE";
            _ConectBox.SetActive(false);
            _InviteBox.SetActive(true);

            _TXTInviteFbFriends.SetActive(false);
            _TXTInviteFbFriends.SetActive(true);
        }

        if (_isRefreshFBList)
        {
            // The flag is cleared before the rebuild, so a request is consumed exactly once.
            _isRefreshFBList = false;
            RefreshFBFriendList();
        }

        // The login button is the counterpart of the invite button: it shows only when Facebook is
        // present but not logged in and the credentials are positive.
        _loginFacebookButton.gameObject.SetActive(FacebookValbeza.Instance && !FacebookValbeza.Instance.isLoggedIn() && ApplicationNetwork.Instance.GetCredentials() > 0);
        if (!FacebookValbeza.Instance || !FacebookValbeza.Instance.isLoggedIn())
        {
            _loadingFBFriends.SetActive(false);
        }

        if(FacebookValbeza.Instance.isLoggedIn())
        {
            // The clip region is the panel height minus 130. For example, 500 leaves 370 pixels of
            // list when logged in, and 200 leaves 70 when logged out.
            _PanelFacebook.height = 500;
            _PanelFacebookBCK.height = 500;
            _ScrollFacebook.baseClipRegion = new Vector4(0, 0, _PanelFacebook.width, _PanelFacebook.height - 130);
            _panelCenter.SetActive(true);
            // The Facebook challenge button appears only when the filter leaves at least one
            // friend.
            if(_fbFriends.Count > 0)
            {
                _Btn_FBChallenge.SetActive(true);
            }
            else if (_fbFriends.Count <= 0)
            {
                _Btn_FBChallenge.SetActive(false);
            }
        }
        else
        {
            _PanelFacebook.height = 200;
            _PanelFacebookBCK.height = 200;
            _ScrollFacebook.baseClipRegion = new Vector4(0, 0, _PanelFacebook.width, _PanelFacebook.height - 130);
            _panelCenter.SetActive(false);
            _Btn_FBChallenge.SetActive(false);
        }

    }

    public override void OnDisable()
    {
        if (FacebookValbeza.Instance)
        {
            FacebookValbeza.Instance.OnFacebookFriendsReceived -= OnFacebookFriendsReceived;
        }

        _fbMultipageGrid.OnRefreshItemEvent -= OnRefreshItemEvent;
    }

    // Own functions

    public void RefreshFBFriendList()
    {
        // The full friend list is fetched on every rebuild and then filtered. With no Facebook id
        // on the network account, the grid is emptied and _fbFriends keeps its old contents.
        List<FacebookFriend> FbFriends = FacebookValbeza.Instance.GetFriends();
        if (!string.IsNullOrEmpty(ApplicationNetwork.Instance.GetFacebookId()))
        {
            // While the label still shows the localized placeholder, the name filter is off.
            // Otherwise a friend matches only if their name starts with the typed text, ignoring
            // case; for example, "an" matches "Ana" but not "Juan".
            bool isDefaultInputText = (string.Compare(_uiFindFbFriendFilterInput.label.text, Localization.Get("_INPUT_FB_USER")) == 0);

            _fbFriends = FbFriends.FindAll(item =>
            {
                bool isFiltered = (isDefaultInputText || item.name.IndexOf(_uiFindFbFriendFilterInput.label.text, StringComparison.InvariantCultureIgnoreCase) == 0) && (!_isFilterOwners || item.installed) && (!_isFilterInvites || !item.installed);
                return isFiltered;
            });

            _fbMultipageGrid.TotalItems = _fbFriends.Count;
        }
        else
        {
            _fbMultipageGrid.TotalItems = 0;
        }

        if (_fbMultipageGrid.TotalItems > 0)
        {
            // Snaps to the first item, then calls the finish handler directly so the highlight
            // follows at once. It does not wait for onFinished.
            _fbUICenterOnChild.CenterOn(_fbMultipageGrid.GridItems[0].transform);
            OnFbCenterOnChildFinished();
        }

    }

    public void OnFBFriendFilterChanged()
    {
        _isRefreshFBList = true;
    }

	public void OnFacebookFriendsReceived(bool isSuccessful)
	{
		// After a failed fetch the current list is left as it is. The spinner is hidden either
		// way.
		_isRefreshFBList = isSuccessful;
        _loadingFBFriends.SetActive(false);
	}

    public void OnFacebookLogout()
    {
        _isRefreshFBList = true;
    }

    public void OnRefreshItemEvent(GameObject _gridItem, int _itemIdx)
    {
		// _itemIdx is an index into the filtered list, so it must be below _fbFriends.Count.
		_gridItem.GetComponent<FacebookGrid>().configure(_fbFriends[_itemIdx]);
    }

    public void facebookLoginFinished(bool success)
    {
    }

    private void OnClickLoginFacebook(GameObject go)
    {
        // This spinner is hidden by OnFacebookFriendsReceived, or by Update whenever there is no
        // logged-in session.
        _loadingFBFriends.SetActive(true);
        FacebookValbeza.Instance.Login();
    }

    public string CurrentChallenge
    {
        get { return _currentChallenge; }
    }
    
    protected override void Back()
	{
        // Routes the screen's back action through the same guard as the button, so leaving is
        // blocked while a request is pending.
        OnClickBack(null);
	}

    private void OnClickBack(GameObject go)
    {
        // While a challenge request is pending, the press is ignored with no feedback.
        if (!ChallengeManager.Instance.IsRequestPending)
        {
            GameScreenManager.Instance.CloseScreen(gameObject);
            AudioManager.Instance.CreateAudioAndPlay(GlobalParams._sndMenuBack, GlobalParams._sndChannelMenuFX, false);
        }
    }

    private void OnFbCenterOnChildFinished()
    {
        FacebookGrid fbGrid;

        // The previous highlight is reset first, then the newly centred item is tinted.
        // centeredObject can be null, in which case nothing is highlighted.
        if (_centeredObj != null)
        {
            fbGrid = _centeredObj.GetComponent<FacebookGrid>();
            fbGrid.ChangeColor(_OffColor);
        }

        _centeredObj = _fbUICenterOnChild.centeredObject;

        if (_centeredObj != null)
        {
            fbGrid = _centeredObj.GetComponent<FacebookGrid>();
            fbGrid.ChangeColor(_OnColor);
        }
    }

    // esto se llamara cuando se cierre el dialogo de seleccion de juego
    private void OnGameSelection_Email(GameManager.eGameType selectedGame)
    {
		GameManager.Instance.StartChallenge(_friendMail.text, selectedGame, string.Empty, ChallengeManager.eChallengeType.Email);
	}

    private void OnGameSelection_Nick(GameManager.eGameType selectedGame)
    {
        GameManager.Instance.StartChallenge(_friendMail.text, selectedGame, string.Empty, ChallengeManager.eChallengeType.Nick);
    }

    private void OnClickFacebookChallenge(GameObject go)
	{
        // Challenges whichever friend is centred. If no item is centred, the click does nothing.
        FacebookGrid fbGrid = _centeredObj != null ? _centeredObj.GetComponent<FacebookGrid>() : null;
        if (fbGrid)
        {
            fbGrid.OnFBFriendSelected(go);
        }
    }

    private void OnClickFriendChallenge(GameObject go)
    {
        if (!ChallengeManager.Instance.IsRequestPending)
        {
            AudioManager.Instance.CreateAudioAndPlay(GlobalParams._sndMenuOK, GlobalParams._sndChannelMenuFX, false);

            // Text equal to the localized placeholder means nothing was typed, so an error popup
            // is shown instead.
            if (string.Compare(_friendMail.text, Localization.Get("_INPUT_MAIL")) == 0)
            {
                Screen_PopUp.ShowPopup("_ERROR", "_INPUT_MAIL_ERROR",
                                        GotoScreenInfo.GotoScreenMode.PUSH_Remove_Current,
                                        ScreenAction.ScreenActionID.Transition_Center);

                return;
            }

            string challengePlayer = _friendMail.text;

            // Any '@' in the text makes it an email challenge; for example, "bob" is treated as a
            // nickname and "bob@x" as an email.
            if (challengePlayer.IndexOf('@') != -1)
            {
                // desafio por mail
                challengeByEmail(challengePlayer);
            }
            else
            {
                // desafio por nick
                challengeByNick(challengePlayer);
            }
        }
    }

    private void challengeByEmail(string name)
    {
        // Only the typed address is lowercased before it is compared with the account email. A
        // match shows an error instead of the game selection.
        name = name.ToLower(CultureInfo.CurrentCulture);
        // para no desafiarnos a nosotros mismos
        if (!name.Equals(ApplicationNetwork.Instance.getEmail()))
        {
            Screen_SelectGame2.StartDialog(OnGameSelection_Email);
        }
        else
        {
            Screen_PopUp.ShowPopup(string.Empty, "_ERROR_CHALLENGE",
                GotoScreenInfo.GotoScreenMode.PUSH_Remove_Current,
                ScreenAction.ScreenActionID.Transition_Center);
            
            // The size and position are set on the popup instance after ShowPopup has been called.
            Screen_PopUp.Instance.PopUpHeight = 300;
            Screen_PopUp.Instance.PopUpWidth = 512;
            Screen_PopUp.Instance.PopUpXPosition = 0.0f;
            Screen_PopUp.Instance.PopUpYPosition = 0.0f;
        }
    }

    private void challengeByNick(string name)
    {
        // para no desafiarnos a nosotros mismos
        string currentNick = name.ToLower(CultureInfo.CurrentCulture);
        // Both nicknames are lowercased with the current culture, so "Bob" typed by the user "bob"
        // counts as a self-challenge.
        string userNick = ApplicationNetwork.Instance.GetProfileName().ToLower(CultureInfo.CurrentCulture);
        if (!currentNick.Equals(userNick))
        {
            Screen_SelectGame2.StartDialog(OnGameSelection_Nick);
        }
        else
        {
            Screen_PopUp.ShowPopup(string.Empty, "_ERROR_CHALLENGE",
                GotoScreenInfo.GotoScreenMode.PUSH_Remove_Current,
                ScreenAction.ScreenActionID.Transition_Center);

            Screen_PopUp.Instance.PopUpHeight = 300;
            Screen_PopUp.Instance.PopUpWidth = 512;
            Screen_PopUp.Instance.PopUpXPosition = 0.0f;
            Screen_PopUp.Instance.PopUpYPosition = 0.0f;
        }
    }

    /// <summary>
    /// The tab handlers receive changes in both directions. Only a toggle that turns on sets the
    /// mode, so the tab being switched off does not overwrite it.
    /// </summary>
    private void OnClick21(GameObject go)
    {
        if (go.GetComponent<UIToggle>().value)
        {
            _currentChallenge = "21";
        }
    }
    
    private void OnClick3P(GameObject go)
    {
        if (go.GetComponent<UIToggle>().value)
        {
            _currentChallenge = "triples";
        }
    }

    private void OnClickLP(GameObject go)
    {
        if (go.GetComponent<UIToggle>().value)
        {
            _currentChallenge = "ultimaPosesion";
        }
    }

    private void OnClickTabFBInvites(GameObject go)
    {
        // Parameters for the Prime31 Facebook "apprequests" dialog, which lets the player send app
        // invitations to friends.
        Dictionary<string, string> parameters = new Dictionary<string, string>() {
                {"app_id", "YOUR_FACEBOOK_APP_ID"},
                {"title", "Liga Valbeza"},
                {"message", "Has sido invitado a jugar al nuevo juego de Liga Valbeza."}
            };
        FacebookCombo.showDialog ("apprequests", parameters);
    }

    private void OnClickTabFBOwners (GameObject go)
    {
        // The owners filter follows the toggle state, and the list is rebuilt on the next Update.
        _isFilterOwners = go.GetComponent<UIToggle>().value;
        _isRefreshFBList = true;
    }
}
