/*
 * Shows a leaderboard for one game at a time. On enable it shows a loader and asks the network for
 * the rankings of all games in one request, then fills rows once the reply arrives. The reply is
 * kept in _ranking, and the arrows only change _selectedGame and redraw from it, with no new
 * request. Row objects are pooled in _players and reused from one game to the next.
 */
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;
using Framework.Audio;
using Framework.GUI;
using Framework.GUI.ScreenActions;
using Framework.PlatformNetwork;
using Framework.Utils;
using RalreVio;

public class Screen_RankingBehaviour : ScreenBehaviour
{
	[SerializeField]
	private GameObject _playerGridPrefab;

	[SerializeField]
	private UIGrid _rankingGrid;

	[SerializeField]
	private GameObject _loading;

	[SerializeField]
	private UISprite _gameIcon;

	private JObject _ranking;
	private GameManager.eGameType _selectedGame = GameManager.eGameType._3PShoot;
	private List<GameObject> _players = new List<GameObject>();

	public override void SetupScreen()
	{
		base.SetupScreen();
		gameObject.SetActive(true);
	}

	public override void Awake()
	{
		base.Awake();

		RegisterOnClickEvent("Btn_Back", OnClickBack);
		RegisterOnClickEvent("Btn_ArrowBack", OnClickArrow);
		RegisterOnClickEvent("Btn_ArrowNext", OnClickArrow);
	}

	// The ranking of every game is asked at once; the arrows show one game after another
	public override void OnEnable()
	{
		// Clearing the previous reply keeps the rows hidden until a fresh one arrives.
		_ranking = null;
		_loading.SetActive(true);
		ShowGame();

		// Removing before adding keeps a single subscription, however often the screen is enabled.
		SingletonComponent<ApplicationNetwork>.Instance.OnGetGameRankinEvent -= OnRankingReceived;
		SingletonComponent<ApplicationNetwork>.Instance.OnGetGameRankinEvent += OnRankingReceived;
		SingletonComponent<ApplicationNetwork>.Instance.Cmd_GetGameRanking(new List<string>(GameManager.k_GameNames));
	}

	public override void OnDisable()
	{
		// Unity's object check is false for a destroyed manager as well as a missing one, so
		// unsubscribing is skipped in both cases.
		if (SingletonComponent<ApplicationNetwork>.Instance)
		{
			SingletonComponent<ApplicationNetwork>.Instance.OnGetGameRankinEvent -= OnRankingReceived;
		}
	}

	protected override void Back()
	{
		SingletonComponent<GameScreenManager>.Instance.GotoScreen((int)GameScreenManager.ScreenID.Main, 0, GotoScreenInfo.GotoScreenMode.PUSH_Remove_All, 1, GotoScreenInfo.ModalMode.None, -1);
		SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._sndMenuBack, GlobalParams._sndChannelMenuFX, false, null);
	}

	private void OnRankingReceived(int responseCode, JObject table)
	{
		// On a nonzero code the loader stays up and no rows are shown.
		if (responseCode == 0)
		{
			_ranking = table;
			_loading.SetActive(false);
			ShowGame();
		}
	}

	// One row per player of the game shown, in the server's order
	private void ShowGame()
	{
		_gameIcon.spriteName = GameManager.k_GameIconNames[(int)_selectedGame];

		foreach (GameObject player in _players)
		{
			// Every pooled row is first moved out of the grid and hidden, so only the rows reused
			// below are under the grid when it repositions.
			player.transform.parent = gameObject.transform;
			player.SetActive(false);
		}

		if (_ranking == null)
		{
			return;
		}

		JArray ranking = _ranking[GameManager.GetGameName(_selectedGame)].AsArray;
		for (int i = 0; i < ranking.Count; ++i)
		{
			if (_players.Count <= i)
			{
				// The pool only grows: a game with more players than any game shown so far
				// instantiates the extra rows.
				_players.Add(Instantiate(_playerGridPrefab, Vector3.zero, Quaternion.identity) as GameObject);
			}
			_players[i].transform.parent = _rankingGrid.transform;
			// Setting the parent keeps the world scale, so the local scale is reset to 1 under the
			// grid.
			_players[i].transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
			_players[i].SetActive(true);
			// Ranks are 1-based positions in the server's array.
			_players[i].GetComponent<PlayerGrid>().configure(ranking[i], i + 1, string.Empty);
		}
		_rankingGrid.Reposition();
	}

	private void OnClickBack(GameObject go)
	{
		Back();
	}

	private void OnClickArrow(GameObject go)
	{
		SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._sndMenuSelectionChange, GlobalParams._sndChannelMenuFX, false, null);
		int count = GameManager.k_GameNames.Length;
		// The enum value doubles as an index into the game name list, and adding count - 1 steps
		// back without a negative modulo: with 5 games, back from 0 gives 4.
		_selectedGame = (GameManager.eGameType)(((int)_selectedGame + (go.name == "Btn_ArrowNext" ? 1 : count - 1)) % count);
		ShowGame();
	}
}
