/*
 * Builds its cards on the first enable and refreshes them on each enable and whenever a slot is
 * cleared. Play, with every slot filled, locks input and saves the player. It then configures the
 * contest held by the game screen for a single-player or challenge match, and opens the contest's
 * HUD and game screens.
 */
using UnityEngine;
using System.Collections.Generic;
using Framework.GUI;
using Framework.GUI.ScreenActions;
using Framework.Audio;
using Framework.Utils;
using Framework.PlatformNetwork;
using SimpleJSON;
using RalreVio;

/// <summary>
/// Dunk contest selection: a card for each dunk of the dunk data, three of them selected (or bought first) to play.
/// </summary>
public class Screen_SelectDunk : ScreenBehaviour
{
	[SerializeField]
	private SlamDunk_Card_Behavior _cardPrefab;
	[SerializeField]
	private UIGrid _grid;
	[SerializeField]
	private UILabel _coins;

	/// <summary>
	/// One card per dunk entry, created on the first enable and never rebuilt.
	/// </summary>
	private List<SlamDunk_Card_Behavior> _cards = new List<SlamDunk_Card_Behavior>();
	/// <summary>
	/// Set by a Play press and cleared only when the screen is enabled again.
	/// </summary>
	private bool _bInputLocked;

	public override void SetupScreen()
	{
		base.SetupScreen();
		gameObject.SetActive(true);
	}

	public override void Awake()
	{
		base.Awake();

		RegisterOnClickEvent("Btn_Back", OnClickBack);
		RegisterOnClickEvent("Btn_Play", OnClickPlay);
		for (int i = 0; i < PersistenceManager.k_MaxDunkSlots; i++)
		{
			// Names run Btn_Slot_01, Btn_Slot_02 and so on; OnClickSlot reads the slot back from
			// the last character.
			RegisterOnClickEvent("Btn_Slot_0" + (i + 1), OnClickSlot);
		}
	}

	public override void OnEnable()
	{
		_bInputLocked = false;
		if (_cards.Count == 0)
		{
			for (int i = 0; i < DunkData.Instance.DunkDic.Count; i++)
			{
				SlamDunk_Card_Behavior card = Instantiate(_cardPrefab) as SlamDunk_Card_Behavior;
				card.transform.parent = _grid.transform;
				card.gameObject.SetActive(true);
				card.configure(i, this);
				_cards.Add(card);
			}
			_grid.repositionNow = true;
		}
		Refresh();
	}

	public override void Update()
	{
		base.Update();

		// Set every frame, so a coin change made elsewhere shows at once.
		_coins.text = PersistenceManager.Instance.Coins.ToString();
	}

	public bool IsInputLocked()
	{
		return _bInputLocked;
	}

	protected override void Back()
	{
		SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._sndMenuBack, GlobalParams._sndChannelMenuFX, false, null);
		SingletonComponent<GameScreenManager>.Instance.GotoScreen((int)GameScreenManager.ScreenID.Main, 0, GotoScreenInfo.GotoScreenMode.PUSH_Remove_All, 1, GotoScreenInfo.ModalMode.None, -1);
	}

	private void Refresh()
	{
		foreach (SlamDunk_Card_Behavior card in _cards)
		{
			card.refresh();
		}
	}

	private void OnClickBack(GameObject go)
	{
		Back();
	}

	// A slot's dunk (its card shows the slot's number) goes back to its card
	private void OnClickSlot(GameObject go)
	{
		if (_bInputLocked) return;

		// Btn_Slot_02 ends in 2, so index 1 is set to the empty string that marks an empty slot,
		// and Refresh updates the cards.
		PersistenceManager.Instance.SelectedDunks[int.Parse(go.name.Substring(go.name.Length - 1)) - 1] = string.Empty;
		SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._sndMenuClick, GlobalParams._sndChannelMenuFX, false, null);
		Refresh();
	}

	// With three dunks chosen, the contest is set up against the computer, or for the challenge, and started
	private void OnClickPlay(GameObject go)
	{
		// Any empty slot blocks play, and the lock set next turns later presses into no-ops until
		// the screen is enabled again.
		if (_bInputLocked || PersistenceManager.Instance.SelectedDunks.Contains(string.Empty)) return;

		_bInputLocked = true;
		PersistenceManager.Instance.storePlayer();
		SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._sndMenuOK, GlobalParams._sndChannelMenuFX, false, null);

		BasketballGameDunkContest game = SingletonComponent<GameScreenManager>.Instance.GetScreen((int)GameScreenManager.ScreenID.GameDunkContest).GetComponent<Screen_DunkContestGameBehaviour>().GameDunkContest;
		Challenge challenge = PersistenceManager.Instance.CurrentChallenge;
		if (PersistenceManager.Instance.Multiplayer)
		{
			// The opponent's result is the side that is not the local player: the challenged
			// result when the local player is the challenger.
			JSONClass opponentResult = SingletonComponent<ApplicationNetwork>.Instance.itsMe(challenge.Challenger) ? challenge.ChallengedResult : challenge.ChallengerResult;
			// No opponent result means this player opens the challenge. Otherwise the match
			// continues against the opponent's stored stats, with the team and stars of their
			// first stats entry.
			if (opponentResult == null)
			{
				game.SetupGameMultiplayerStartChallenge();
			}
			else
			{
				BasketballGameDunkContest.ResultStats opponentStats = new BasketballGameDunkContest.ResultStats();
				opponentStats.deserialize(opponentResult);
				game.SetupGameMultiplayerContinueChallenge(opponentStats._stats[0]._strTeamPlayer, opponentStats._stats[0]._nStarsPlayer, opponentStats);
			}
		}
		else
		{
			game.SetupGameVersusIA();
		}

		// The game screen is pushed only if the HUD push succeeded, while the menu music stops
		// either way.
		if (SingletonComponent<GameScreenManager>.Instance.GotoScreen((int)GameScreenManager.ScreenID.HUDDunkContest, 0, GotoScreenInfo.GotoScreenMode.PUSH_Top, 1, GotoScreenInfo.ModalMode.None, -1))
		{
			SingletonComponent<GameScreenManager>.Instance.GotoScreen((int)GameScreenManager.ScreenID.GameDunkContest, 2, GotoScreenInfo.GotoScreenMode.PUSH_Remove_All, 1, GotoScreenInfo.ModalMode.None, -1);
		}
		SingletonComponent<AudioManager>.Instance.StopChannel(GlobalParams._sndChannelMenuMusic, false);
	}
}
