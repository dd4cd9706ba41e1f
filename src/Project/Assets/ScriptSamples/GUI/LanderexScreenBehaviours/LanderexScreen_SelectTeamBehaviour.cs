/*
 * Runs a 3D team and player picker as a small state machine held in _state. OnEnable sets the
 * popup and button labels for the current state, and OnDisable resets the state to SelectTeam and
 * clears the team. Left and right input act only on release. Each handler either moves between
 * states or, in SelectTeam and SelectPlayer, acts on the object under the raycast (CurrentHit).
 * Picking a team spawns that team's three players at child spawn points. Picking a player pushes
 * the game and HUD screens.
 */
using System.Collections.Generic;
using Framework.GUI.ScreenActions;
using Framework.Utils;
using RalreVio;
using UnityEngine;

public class LanderexScreen_SelectTeamBehaviour : LanderexScreenBehaviour
{
	private enum State
	{
		GlassesPopUp,
		SelectTeam,
		SelectPlayer,
		Exit3D
	}

	/// <summary>
	/// Matches the three slots of _playersObjects and the three spawn points read in
	/// ShowBasketballPlayers.
	/// </summary>
	private const int TotalPlayerForTeam = 3;

	/// <summary>
	/// Number of idle animations to choose from; ShowBasketballPlayers builds its pool of idle
	/// indices 0 to 4 from this count.
	/// </summary>
	private const int TotalAnimationIdle = 5;

	[SerializeField]
	private GameObject _playerSpawnPositionObject;

	[SerializeField]
	private GameObject _popUpObject;

	[SerializeField]
	private GameObject _Teams;

	[SerializeField]
	private RuntimeAnimatorController _animatorController;

	[SerializeField]
	private UILabel _Button_L;

	[SerializeField]
	private UILabel _Button_R;

	[SerializeField]
	private GameObject SpamPlayerParticle;

	[SerializeField]
	private GameObject Pt_Spam;

	/// <summary>
	/// Serialized so the starting state can be set in the inspector. OnDisable sets it back to
	/// SelectTeam, so the next enable shows team selection unless ShowLanderexGlassesPopUp runs
	/// first.
	/// </summary>
	[SerializeField]
	private State _state;

	private Team _team;

	/// <summary>
	/// Player instances currently spawned, one per spawn point. They are kept so each one can be
	/// destroyed before its slot is filled again.
	/// </summary>
	private GameObject[] _playersObjects = new GameObject[3];

	public override void Awake()
	{
		base.Awake();
	}

	public override void OnEnable()
	{
		base.OnEnable();
		// The SelectTeam case leaves the popup's visibility as it is. Only GlassesPopUp shows it,
		// and the two other states hide it.
		switch (_state)
		{
		case State.GlassesPopUp:
			ScreenUtils.ShowGameObject(_popUpObject, true);
			ScreenUtils.SetLabelText(_popUpObject.GetComponentInChildren<UILabel>(), Localization.Get("_LANDEREX_MSG_PUSH_GLASSES"));
			ScreenUtils.SetLabelText(_Button_L, Localization.Get("_CONTINUE"));
			ScreenUtils.SetLabelText(_Button_R, Localization.Get("_CONTINUE"));
			break;
		case State.SelectTeam:
			ScreenUtils.SetLabelText(_Button_R, Localization.Get("_SELECT_TEAM"));
			ScreenUtils.SetLabelText(_Button_L, Localization.Get("_EXIT_3D"));
			break;
		default:
			ScreenUtils.ShowGameObject(_popUpObject, false);
			break;
		}
		SpamPlayerParticle.SetActive(false);
		ScreenUtils.ShowGameObject(_playerSpawnPositionObject, false);
	}

	public override void OnDisable()
	{
		base.OnDisable();
		_team = null;
		_state = State.SelectTeam;
	}

	/// <summary>
	/// Takes effect only on the next OnEnable, which reads _state to show the glasses message.
	/// </summary>
	public void ShowLanderexGlassesPopUp()
	{
		_state = State.GlassesPopUp;
	}

	protected override void OnRaycastEnter(Transform transform)
	{
		base.OnRaycastEnter(transform);
	}

	protected override void OnRaycastExit(Transform transform)
	{
		base.OnRaycastExit(transform);
	}

	protected override void OnLeftInput(bool isDown)
	{
		base.OnLeftInput(isDown);
		if (isDown)
		{
			return;
		}
		// Left is the back or cancel button. From SelectPlayer it plays the teams' IN animation
		// and returns to team selection.
		switch (_state)
		{
		case State.Exit3D:
			CloseExitPopUp();
			break;
		case State.GlassesPopUp:
			CloseGlassesPopUp();
			break;
		case State.SelectTeam:
			ShowExitPopup();
			break;
		case State.SelectPlayer:
		{
			Animation component = _Teams.GetComponent<Animation>();
			component.Play("Ani_Teams_Landerex_IN");
			GoToSelectPlayerToSelectTeam();
			break;
		}
		}
	}

	protected override void OnRightInput(bool isDown)
	{
		base.OnRightInput(isDown);
		if (isDown)
		{
			return;
		}
		switch (_state)
		{
		case State.Exit3D:
			GoToOptionsScreen();
			break;
		case State.GlassesPopUp:
			CloseGlassesPopUp();
			break;
		case State.SelectPlayer:
		case State.SelectTeam:
			// A hit is acted on only when it carries a LanderexIdComponent. Hits on a player
			// launch the game and hits on a team open player selection, in either of the two
			// selection states.
			if (!(CurrentHit != null))
			{
				break;
			}
			LanderexIdComponent component = CurrentHit.GetComponent<LanderexIdComponent>();
			if (!(component != null))
			{
				break;
			}
			switch (component.TypeId)
			{
			case LanderexIdComponent.Type.Player:
				LaunchGame(component.Id);
				break;
			case LanderexIdComponent.Type.Team:
			{
				Animation component2 = _Teams.GetComponent<Animation>();
				component2.Play("Ani_Teams_Landerex_OUT");
				ScreenUtils.SetLabelText(_Button_L, Localization.Get("_BACK"));
				ScreenUtils.SetLabelText(_Button_R, Localization.Get("_SELECT_PLAYER"));
				LaunchTeam(component.Id);
				break;
			}
			}
			break;
		}
	}

	/// <summary>
	/// Launches the game only when the switch to the game screen succeeds. SetPlayer runs before
	/// the HUD screen is pushed, so the game screen already holds the team and index. int.Parse
	/// throws if the id is not an integer string.
	/// </summary>
	private void LaunchGame(string indexId)
	{
		SingletonComponent<Framework.Audio.AudioManager>.Instance.StopChannel(GlobalParams._sndChannelMenuMusic, false);
		if (SingletonComponent<GameScreenManager>.Instance.GotoScreen((int)GameScreenManager.ScreenID.ScreenLanderex_3PGame, 2, GotoScreenInfo.GotoScreenMode.PUSH_Remove_All))
		{
			SingletonComponent<GameScreenManager>.Instance.GetScreen((int)GameScreenManager.ScreenID.ScreenLanderex_3PGame).GetComponent<LanderexScreen_3PGameBehaviour>()
				.SetPlayer(_team, int.Parse(indexId));
			SingletonComponent<GameScreenManager>.Instance.GotoScreen((int)GameScreenManager.ScreenID.ScreenLanderex_3PGame_HUD, 0, GotoScreenInfo.GotoScreenMode.PUSH_Remove_Current);
		}
	}

	private void LaunchTeam(string teamId)
	{
		Team team = TeamsData.Instance.getTeam(teamId);
		// Compares by reference, so choosing the team already shown does nothing here.
		if ((object)team != (object)_team)
		{
			ShowPlayerSpawnPosition(CurrentHit);
			ShowBasketballPlayers(team);
			_state = State.SelectPlayer;
			SingletonComponent<Framework.Audio.AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._sndMenuOK, GlobalParams._sndChannelMenuFX, false, null);
		}
	}

	/// <summary>
	/// Turns the spawn point group to face the same way as the selected team object, using local
	/// Euler angles.
	/// </summary>
	private void ShowPlayerSpawnPosition(Transform transformPos)
	{
		ScreenUtils.ShowGameObject(_playerSpawnPositionObject, true);
		_playerSpawnPositionObject.transform.localEulerAngles = transformPos.localEulerAngles;
	}

	private void ShowBasketballPlayers(Team team)
	{
		_team = team;
		// Moves the spawn particle to Pt_Spam. Switching it off and then on restarts it each time.
		SpamPlayerParticle.transform.position = Pt_Spam.transform.position;
		SpamPlayerParticle.transform.rotation = Pt_Spam.transform.rotation;
		SpamPlayerParticle.SetActive(false);
		SpamPlayerParticle.SetActive(true);
		if (_team != null)
		{
			List<int> list = new List<int>();
			// Draws idle indices without repeats. The first player picks from 5 values, the second
			// from the 4 left, and the third from the last 3, so no two players share an idle
			// animation.
			for (int i = 0; i < 5; i++)
			{
				list.Add(i);
			}
			for (int j = 0; j < 3; j++)
			{
				if (_playersObjects[j] != null)
				{
					Object.Destroy(_playersObjects[j]);
				}
				// Child j of the spawn group is the spawn point, so the group needs at least three
				// children. Each new player is parented to it and zeroed locally.
				Transform child = _playerSpawnPositionObject.transform.GetChild(j);
				GameObject gameObject = BasketballPlayer.InstantiatePlayer(_team.Players[j], _team, child.position, child.rotation);
				gameObject.transform.parent = child;
				gameObject.transform.localPosition = Vector3.zero;
				gameObject.transform.localEulerAngles = Vector3.zero;
				float[] value = new float[4]
				{
					_team.Players[j].Speed,
					_team.Players[j].Jump,
					_team.Players[j].Shoot,
					_team.Players[j].Defense
				};
				string value2 = _team.Players[j].Name;
				// Stats go in the fixed order speed, jump, shoot, defense to whatever component on
				// the spawn point handles SetPlayerStats.
				child.SendMessage("SetPlayerStats", value);
				child.SendMessage("SetPlayerName", value2);
				MeshRenderer[] componentsInChildren = gameObject.GetComponentsInChildren<MeshRenderer>();
				// Turns on any MeshRenderer that came from InstantiatePlayer disabled.
				foreach (MeshRenderer meshRenderer in componentsInChildren)
				{
					if (!meshRenderer.enabled)
					{
						meshRenderer.enabled = true;
					}
				}
				Animator component = gameObject.GetComponent<Animator>();
				if (component != null)
				{
					component.runtimeAnimatorController = _animatorController;
					int index = Random.Range(0, list.Count);
					component.SetFloat("idleIndex", list[index]);
					list.RemoveAt(index);
				}
				GameObjectUtils.SetLayerRecursively(gameObject, LayerMask.NameToLayer("3D Dynamic"));
				_playersObjects[j] = gameObject;
			}
		}
	}

	/// <summary>
	/// Restarts the particle, hides the spawned players' spawn group, and clears _team. Picking the
	/// same team again therefore passes the check in LaunchTeam.
	/// </summary>
	private void GoToSelectPlayerToSelectTeam()
	{
		SpamPlayerParticle.SetActive(false);
		SpamPlayerParticle.SetActive(true);
		ScreenUtils.ShowGameObject(_playerSpawnPositionObject, false);
		ScreenUtils.SetLabelText(_Button_R, Localization.Get("_SELECT_TEAM"));
		ScreenUtils.SetLabelText(_Button_L, Localization.Get("_EXIT_3D"));
		_state = State.SelectTeam;
		_team = null;
		SingletonComponent<Framework.Audio.AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._sndMenuBack, GlobalParams._sndChannelMenuFX, false, null);
	}

	private void ShowExitPopup()
	{
		ScreenUtils.ShowGameObject(_popUpObject, true);
		ScreenUtils.SetLabelText(_popUpObject.GetComponentInChildren<UILabel>(), Localization.Get("_LANDEREX_MSG_EXIT_MODE"));
		ScreenUtils.SetLabelText(_Button_R, Localization.Get("_OK"));
		ScreenUtils.SetLabelText(_Button_L, Localization.Get("_CANCELAR"));
		_state = State.Exit3D;
		SingletonComponent<Framework.Audio.AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._sndMenuBack, GlobalParams._sndChannelMenuFX, false, null);
	}

	private void CloseGlassesPopUp()
	{
		ScreenUtils.ShowGameObject(_popUpObject, false);
		ScreenUtils.SetLabelText(_Button_R, Localization.Get("_SELECT_TEAM"));
		ScreenUtils.SetLabelText(_Button_L, Localization.Get("_EXIT_3D"));
		_state = State.SelectTeam;
		SingletonComponent<Framework.Audio.AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._sndMenuOK, GlobalParams._sndChannelMenuFX, false, null);
	}

	private void CloseExitPopUp()
	{
		ScreenUtils.ShowGameObject(_popUpObject, false);
		ScreenUtils.SetLabelText(_Button_R, Localization.Get("_SELECT_TEAM"));
		ScreenUtils.SetLabelText(_Button_L, Localization.Get("_EXIT_3D"));
		_state = State.SelectTeam;
		SingletonComponent<Framework.Audio.AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._sndMenuOK, GlobalParams._sndChannelMenuFX, false, null);
	}

	/// <summary>
	/// State, camera and sound change only when the screen manager accepts the switch to
	/// SelectGame. On failure the exit popup stays in Exit3D.
	/// </summary>
	private void GoToOptionsScreen()
	{
		if (SingletonComponent<GameScreenManager>.Instance.GotoScreen((int)GameScreenManager.ScreenID.SelectGame, 0, GotoScreenInfo.GotoScreenMode.PUSH_Remove_Current))
		{
			_state = State.SelectTeam;
			SingletonComponent<LanderexCameraManager>.Instance.Disable();
			SingletonComponent<Framework.Audio.AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._sndMenuBack, GlobalParams._sndChannelMenuFX, false, null);
		}
	}
}
