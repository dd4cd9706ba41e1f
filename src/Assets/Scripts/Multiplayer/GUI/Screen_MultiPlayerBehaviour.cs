/*
 * Multiplayer challenge list with two tabs, pending and resolved. Enabling the screen shows a
 * loading indicator, requests the challenges from ApplicationNetwork and subscribes to
 * OnGetChallengesEvent; OnDisable unsubscribes. On response code 0, OnChallengesReceived rebuilds
 * both row arrays, reusing earlier rows by index and instantiating the prefab only for extra
 * entries. Rows not on display are parked as inactive children of this screen's object, so
 * switching tabs just reparents rows between the screen and the UIGrid. The toggle sprites' alpha,
 * 1 or 0.5, records the selected tab, and each refresh reads it back to re-show the same tab.
 */
using UnityEngine;
using Framework.Audio;
using Framework.PlatformNetwork;
using Framework.Utils;
using RalreVio;
using Framework.GUI.ScreenActions;

public class Screen_MultiPlayerBehaviour : Framework.GUI.ScreenBehaviour
{
	/// <summary>
	/// Prefab for one challenge row; it needs a MultiplayerGrid component, whose configure fills
	/// the row from a Challenge.
	/// </summary>
	[SerializeField]
	private GameObject _multiGridPrefab;

	[SerializeField]
	private GameObject _loading;

	[SerializeField]
    private UIGrid _multiGrid;

    [SerializeField]
    private UISprite _pendingToggle;

    [SerializeField]
    private UISprite _resolvedToggle;


	/// <summary>
	/// Row objects for pending challenges, in the order received; null until the first successful
	/// response.
	/// </summary>
	private GameObject[] _pendingChallenges;

	private GameObject[] _resolvedChallenges;

    [SerializeField]
	private GameObject _GlowPending;
	[SerializeField]
	private GameObject _GlowPlayed;

	private bool _challenges;

    [SerializeField]
    private UILabel _coins;
    

	#region ScreenBehaviour
	public override void SetupScreen()
	{
        base.SetupScreen();        
		this.gameObject.SetActive(true);
	}


	public override void Awake()
	{
        base.Awake();
		RegisterOnClickEvent("Btn_Back",OnClickBack);
		RegisterOnClickEvent("Btn_NewMatch",OnClickNewChallenge);
		RegisterOnClickEvent("Btn_RandomMatch",OnClickRandomChallenge);
        RegisterOnClickEvent("Tab_PendingMatches", setPendingsTab);
        RegisterOnClickEvent("Tab_Archive", setResolvedTab);
        RegisterOnClickEvent("Btn_ArrowBottom", OnClickArrowBottom);
        RegisterOnClickEvent("Btn_ArrowTop", OnClickArrowTop);
        RegisterOnClickEvent("Btn_Update", OnClickUpdate);
	}

	public override void OnEnable()
	{
		this._loading.SetActive(true);
		GetChallenges();
		this._coins.text = RalreVio.PersistenceManager.Instance.Coins.ToString();
        // Each enable starts on the pending tab. setPendingsTab returns early while either row
        // array is null, so on the first visit it only sets the tab visuals.
        this._resolvedToggle.alpha = 0.5f;
        this._pendingToggle.alpha = 1f;
        this.setPendingsTab(null);

        // Menu music starts with a fade only if the loop is not already playing on its channel, so
        // returning to this screen does not restart it.
        if (this.gameObject.activeSelf && !AudioManager.Instance.IsAudioPlaying(GlobalParams._sndMenuMusicLoop01, GlobalParams._sndChannelMenuMusic, false))
        {
            AudioManager.Instance.SetFadeChannel(GlobalParams._sndChannelMenuMusic, 0.0f, 1.0f, true);
            AudioManager.Instance.CreateAudioAndPlay(GlobalParams._sndMenuMusicLoop01, GlobalParams._sndChannelMenuMusic, false, null, true);
        }
       
		if (SingletonComponent<ApplicationNetwork>.Instance)
		{
			// Unsubscribing before subscribing leaves one handler however many times the screen is
			// enabled.
			SingletonComponent<ApplicationNetwork>.Instance.OnGetChallengesEvent -= OnChallengesReceived;
			SingletonComponent<ApplicationNetwork>.Instance.OnGetChallengesEvent += OnChallengesReceived;
		}
        
		// Rows from the previous visit are hidden and taken out of the grid until fresh data
		// arrives.
		if(_resolvedChallenges != null)
		{
			foreach(var challenge in this._resolvedChallenges)
			{
				challenge.transform.parent = gameObject.transform;
				challenge.SetActive(false);
			}
		}

		if(_pendingChallenges != null)
		{
			foreach(var challenge in this._pendingChallenges)
			{
				challenge.transform.parent = gameObject.transform;
				challenge.SetActive(false);
			}
		}
	}

	public override void OnDisable()
	{
		if (SingletonComponent<ApplicationNetwork>.Instance)
		{
			SingletonComponent<ApplicationNetwork>.Instance.OnGetChallengesEvent -= OnChallengesReceived;
		}
	}
    #endregion

	#region Multiplayer
	public void GetChallenges()
	{
		if(SingletonComponent<ApplicationNetwork>.Instance != null)
		{
			_challenges = SingletonComponent<ApplicationNetwork>.Instance.Cmd_GetChallenges();
		}
	}

	public void OnChallengesReceived(int responseCode, Challenge[] pending, Challenge[] resolved)
	{
        // A response arriving while the screen is inactive is dropped, and the rows keep their old
        // contents until the next request.
        if (!gameObject.activeInHierarchy) return;
		// Only codes 0 and -10 are handled; any other code leaves the loading indicator visible
		// and the rows unchanged.
		if(responseCode == 0)
		{
			if(_resolvedChallenges != null)
			{
				foreach(var challenge in this._resolvedChallenges)
				{
					challenge.transform.parent = gameObject.transform;
					challenge.SetActive(false);
				}
			}

			if(_pendingChallenges != null)
			{
				foreach(var challenge in this._pendingChallenges)
				{
					challenge.transform.parent = gameObject.transform;
					challenge.SetActive(false);
				}
			}

			// The old arrays are kept so their rows can be reused by index. With 3 old pending
			// rows and 5 new entries, rows 0 to 2 are reused and 3 and 4 are instantiated. With 2
			// new entries, only rows 0 and 1 are reused.
			GameObject[] oldPendins = this._pendingChallenges;
			GameObject[] oldResolved = this._resolvedChallenges;

			this._pendingChallenges = new GameObject[pending.Length];
			this._resolvedChallenges = new GameObject[resolved.Length];

			for(int i = 0; i < pending.Length; ++i)
			{
				if(oldPendins == null || oldPendins.Length <= i)
				{
					this._pendingChallenges[i] = Instantiate(this._multiGridPrefab, Vector3.zero, Quaternion.identity) as GameObject;
				}
				else
				{
					this._pendingChallenges[i] = oldPendins[i];
				}
				// configure overwrites a reused row with the new challenge. Scale is reset to 1
				// after reparenting, because setting transform.parent keeps the world scale and
				// can change the local one.
				this._pendingChallenges[i].GetComponent<MultiplayerGrid>().configure(pending[i]);
				this._pendingChallenges[i].transform.parent = gameObject.transform;
				this._pendingChallenges[i].transform.localScale = new Vector3(1.0f,1.0f,1.0f);
				this._pendingChallenges[i].SetActive(false);
			}
			
			for(int i = 0; i < resolved.Length; ++i)
			{
				if(oldResolved == null || oldResolved.Length <= i)
				{
					this._resolvedChallenges[i] = Instantiate(this._multiGridPrefab, Vector3.zero, Quaternion.identity) as GameObject;
				}
				else
				{
					this._resolvedChallenges[i] = oldResolved[i];
				}
				this._resolvedChallenges[i].GetComponent<MultiplayerGrid>().configure(resolved[i]);
				this._resolvedChallenges[i].transform.parent = gameObject.transform;
				this._resolvedChallenges[i].transform.localScale = new Vector3(1.0f,1.0f,1.0f);
				this._resolvedChallenges[i].SetActive(false);
			}
			// The grid is shown and asked to reposition, then the tab whose toggle alpha is 1 is
			// reapplied so the refreshed rows go into the visible list.
			this._loading.SetActive(false);
			_multiGrid.gameObject.SetActive(true);
			this._multiGrid.repositionNow = true;
            if (this._resolvedToggle.alpha == 1f)
            {
                this._pendingToggle.alpha = 0.5f;
                setResolvedTab(null);
            }
            else
            {
                this._resolvedToggle.alpha = 0.5f;
                setPendingsTab(null);
            }
		}

		else if(responseCode == -10)
		{
			this._loading.SetActive(false);
			Screen_PopUp.ShowPopup(string.Empty, "_ERROR_CHALLENGE_TIMEOUT", GotoScreenInfo.GotoScreenMode.PUSH_Remove_Current, ScreenAction.ScreenActionID.Transition_Center);
		}
	}

	/// <summary>
	/// Removes one row from the pending list: the row is hidden and parked under the screen, and
	/// the array is rebuilt one slot shorter without it. Rows A, B, C with B removed become A, C.
	/// The challenge must appear exactly once in _pendingChallenges, since the new array has Length
	/// - 1 slots.
	/// </summary>
	public void DestroyGridObject (GameObject challenge)
	{
		challenge.SetActive (false);
		challenge.transform.parent = gameObject.transform;
		GameObject[] old = _pendingChallenges;
		_pendingChallenges = new GameObject[_pendingChallenges.Length-1];
		int j = 0;
		foreach (GameObject go in old) {
			if (go != challenge) {
				_pendingChallenges [j] = go;
				j++;
			}
		}
		_multiGrid.Reposition ();
	}
	#endregion

	/// <summary>
	/// Back goes to Main with PUSH_Remove_All, which resets the screen stack instead of only
	/// closing this screen.
	/// </summary>
	protected override void Back()
	{
        GameScreenManager.Instance.GotoScreen((int)GameScreenManager.ScreenID.Main, 0, Framework.GUI.ScreenActions.GotoScreenInfo.GotoScreenMode.PUSH_Remove_All, 1, Framework.GUI.ScreenActions.GotoScreenInfo.ModalMode.None, -1);
        // SFX
        Framework.Utils.SingletonComponent<Framework.Audio.AudioManager>.Instance.CreateAudioAndPlay(RalreVio.GlobalParams._sndMenuBack,
                                                                                                      RalreVio.GlobalParams._sndChannelMenuFX, false, null);
	}

	#region [ScreeEvents]
	private void OnClickBack (GameObject go)
	{
        GameScreenManager.Instance.GotoScreen((int)GameScreenManager.ScreenID.Main, 0, Framework.GUI.ScreenActions.GotoScreenInfo.GotoScreenMode.PUSH_Remove_All, 1, Framework.GUI.ScreenActions.GotoScreenInfo.ModalMode.None, -1);
        // SFX
        Framework.Utils.SingletonComponent<Framework.Audio.AudioManager>.Instance.CreateAudioAndPlay(RalreVio.GlobalParams._sndMenuBack,
                                                                                                      RalreVio.GlobalParams._sndChannelMenuFX, false, null);
	}

	private void OnClickNewChallenge(GameObject go)
	{
		GameScreenManager.Instance.GotoScreen((int)GameScreenManager.ScreenID.NewChallenge, 0, Framework.GUI.ScreenActions.GotoScreenInfo.GotoScreenMode.PUSH_Top, 1, Framework.GUI.ScreenActions.GotoScreenInfo.ModalMode.None, -1);
        // SFX
        Framework.Utils.SingletonComponent<Framework.Audio.AudioManager>.Instance.CreateAudioAndPlay(RalreVio.GlobalParams._sndMenuOK,
                                                                                                       RalreVio.GlobalParams._sndChannelMenuFX, false, null);	
    }

	private void OnClickRandomChallenge(GameObject go)
	{
		// A random challenge is offered only when ChallengeManager has no request pending;
		// otherwise the click does nothing, not even a sound.
		if (!ChallengeManager.Instance.IsRequestPending)
		{
            Framework.Utils.SingletonComponent<Framework.Audio.AudioManager>.Instance.CreateAudioAndPlay(RalreVio.GlobalParams._sndMenuOK,
                                                                                                        RalreVio.GlobalParams._sndChannelMenuFX, false, null);
            Screen_SelectGame2.StartDialog(OnGameSelection_Random);
		}
	}


	void OnGameSelection_Random(GameManager.eGameType selectedGame)
	{
		// The chosen game starts a Random-type challenge with empty strings for the other two
		// arguments.
		GameManager.Instance.StartChallenge(string.Empty, selectedGame, string.Empty, ChallengeManager.eChallengeType.Random);
	}

    /// <summary>
    /// Shows the pending tab. The toggles and glows change first, so the visuals switch even before
    /// rows are loaded; then resolved rows leave the grid and pending rows join it.
    /// </summary>
    private void setPendingsTab(GameObject go)
    {
        _resolvedToggle.alpha = 0.5f;
        _pendingToggle.alpha = 1f;
        _GlowPending.SetActive(true);
        _GlowPlayed.SetActive(false);
        print("CLICK - CATCHED");
        // Stops after the visuals while either list has not arrived or the screen is inactive.
        if (_pendingChallenges == null || _resolvedChallenges == null || !this.gameObject.activeInHierarchy) return;
        foreach (GameObject go2 in _resolvedChallenges)
        {
            go2.transform.parent = gameObject.transform;
            go2.SetActive(false);
        }
        foreach (GameObject go_2 in _pendingChallenges)
        {
            go_2.transform.parent = _multiGrid.transform;
            go_2.SetActive(true);
        }
        _multiGrid.Reposition();
        // The alpha was set to 1 above, so the sound plays on every call that gets this far,
        // including calls from OnEnable and from each refresh.
        if(this._pendingToggle.alpha == 1f)
            Framework.Utils.SingletonComponent<Framework.Audio.AudioManager>.Instance.CreateAudioAndPlay(RalreVio.GlobalParams._sndMenuSelectionChange, RalreVio.GlobalParams._sndChannelMenuFX, false, null);
        _multiGrid.Reposition();
        // The scroll view is the grid's parent; ResetPosition returns the list to its starting
        // scroll position after the contents change.
        _multiGrid.transform.parent.GetComponent<UIScrollView>().ResetPosition();
    }

    private void setResolvedTab(GameObject go)
    {
        _resolvedToggle.alpha = 1f;
        _pendingToggle.alpha = 0.5f;
        _GlowPending.SetActive(false);
        _GlowPlayed.SetActive(true);
        print("CLICK - CATCHED");
        if (_pendingChallenges == null || _resolvedChallenges == null || !this.gameObject.activeInHierarchy) return;
        foreach (GameObject go2 in _pendingChallenges)
        {
            go2.transform.parent = gameObject.transform;
            go2.SetActive(false);
        }
        foreach (GameObject go_2 in _resolvedChallenges)
        {
            go_2.transform.parent = _multiGrid.transform;
            go_2.SetActive(true);
        }
        if (this._resolvedToggle.alpha == 1f)
            Framework.Utils.SingletonComponent<Framework.Audio.AudioManager>.Instance.CreateAudioAndPlay(RalreVio.GlobalParams._sndMenuSelectionChange, RalreVio.GlobalParams._sndChannelMenuFX, false, null);
        // The resolved tab also re-enables the grid and switches it to alphabetical sorting before
        // repositioning, so resolved rows are ordered by object name rather than array order.
        _multiGrid.enabled = true;
        _multiGrid.sorting = UIGrid.Sorting.Alphabetic;
        _multiGrid.Reposition();
        _multiGrid.transform.parent.GetComponent<UIScrollView>().ResetPosition();
    }

    private void OnClickArrowBottom(GameObject go)
    {
        Framework.Utils.SingletonComponent<Framework.Audio.AudioManager>.Instance.CreateAudioAndPlay(RalreVio.GlobalParams._sndMenuClick,
                                                                                                    RalreVio.GlobalParams._sndChannelMenuFX, false, null);
        // Moves the scroll view contents 40 units up. RestrictWithinBounds with instant false and
        // only the vertical flag then pulls them back inside the panel when they pass an end.
        _multiGrid.transform.parent.GetComponent<UIScrollView>().MoveRelative(new Vector3(0f, 40f, 0f));
        _multiGrid.transform.parent.GetComponent<UIScrollView>().RestrictWithinBounds(false, false,true);
    }

    private void OnClickArrowTop(GameObject go)
    {
        Framework.Utils.SingletonComponent<Framework.Audio.AudioManager>.Instance.CreateAudioAndPlay(RalreVio.GlobalParams._sndMenuClick,
                                                                                                      RalreVio.GlobalParams._sndChannelMenuFX, false, null);
        // Same as the bottom arrow, but moves the contents 40 units down.
        _multiGrid.transform.parent.GetComponent<UIScrollView>().MoveRelative(new Vector3(0f, -40f, 0f));
        _multiGrid.transform.parent.GetComponent<UIScrollView>().RestrictWithinBounds(false, false, true);
    }

    private void OnClickUpdate(GameObject go)
    {
        // Manual refresh sends a new request without showing the loading indicator; the answer
        // goes through OnChallengesReceived, which reuses the existing rows.
        GetChallenges();
    }
	#endregion
}
