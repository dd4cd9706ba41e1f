/*
 * Runs a contest entry form that collects a name, surname, nick and email, checks them locally and
 * asks the player to accept a privacy policy before asking the network layer whether that email
 * may play. The answer comes back later through OnUserAllowedToPlayGameEvent, which the form
 * listens to only while it is enabled. The fields are filled from GamesWeekUserInfo when the form
 * is enabled. They are saved back there only after a successful check, and going back clears both
 * the shared info and the inputs. The loading and barrier overlays stay visible from the moment
 * the request is sent until the result arrives.
 */
using System;
using System.Globalization;
using Framework.Audio;
using Framework.GUI;
using Framework.GUI.ScreenActions;
using Framework.PlatformNetwork;
using Framework.Stats;
using Framework.Utils;
using RalreVio;
using UnityEngine;

public class Screen_GamesWeekCompetitionForm : ScreenBehaviour
{
	[SerializeField]
	private UIInput _name;

	[SerializeField]
	private UIInput _email;

	[SerializeField]
	private UIInput _nick;

	[SerializeField]
	private UIInput _surname;

	[SerializeField]
	private GameObject _loading;

	[SerializeField]
	private GameObject _barrier;

	public override void SetupScreen()
	{
		base.SetupScreen();
		this.gameObject.SetActive(true);
		this._loading.SetActive(false);
		this._barrier.SetActive(false);
	}

	public override void Awake()
	{
		base.Awake();
		this.RegisterOnClickEvent("Btn_Login", new ControlInput.OnClickDelegate(this.OnClickValidate));
		this.RegisterOnClickEvent("Btn_Back", new ControlInput.OnClickDelegate(this.OnClickBack));
	}

	public override void OnEnable()
	{
		if (SingletonComponent<ApplicationNetwork>.Instance)
		{
			// Removing the handler before adding it keeps exactly one subscription even if
			// OnEnable runs again without a matching OnDisable.
			SingletonComponent<ApplicationNetwork>.Instance.OnUserAllowedToPlayGameEvent -= this.OnUserAllowed;
			SingletonComponent<ApplicationNetwork>.Instance.OnUserAllowedToPlayGameEvent += this.OnUserAllowed;
		}
		this._email.value = GamesWeekUserInfo.Instance.Email;
		this._name.value = GamesWeekUserInfo.Instance.Name;
		this._nick.value = GamesWeekUserInfo.Instance.Nick;
		this._surname.value = GamesWeekUserInfo.Instance.SurName;
	}

	public override void OnDisable()
	{
		if (SingletonComponent<ApplicationNetwork>.Instance)
		{
			SingletonComponent<ApplicationNetwork>.Instance.OnUserAllowedToPlayGameEvent -= this.OnUserAllowed;
		}
	}

	protected override void Back()
	{
		this.OnClickBack(null);
	}

	private void OnClickBack(GameObject go)
	{
		SingletonComponent<GameScreenManager>.Instance.GotoScreen((int)GameScreenManager.ScreenID.MainMenuContest, 0, GotoScreenInfo.GotoScreenMode.PUSH_Remove_All, 1, GotoScreenInfo.ModalMode.None, -1);
		GamesWeekUserInfo.Instance.Email = string.Empty;
		GamesWeekUserInfo.Instance.Name = string.Empty;
		GamesWeekUserInfo.Instance.Nick = string.Empty;
		GamesWeekUserInfo.Instance.SurName = string.Empty;
		this._email.value = string.Empty;
		this._nick.value = string.Empty;
		this._name.value = string.Empty;
		this._surname.value = string.Empty;
	}

	/// <summary>
	/// Hides the overlays for every result, so the form is usable again whether the check passed or
	/// failed.
	/// </summary>
	private void OnUserAllowed(ApplicationNetwork.eNetworkResultCode result)
	{
		this._loading.SetActive(false);
		this._barrier.SetActive(false);
		if (result == ApplicationNetwork.eNetworkResultCode.SUCCESS)
		{
			// On success it opens the team dialog and only then saves the typed values, so a
			// rejected entry never reaches GamesWeekUserInfo.
			Screen_TeamBehaviour.ShowDialog(GotoScreenInfo.GotoScreenMode.PUSH_Top, ScreenAction.ScreenActionID.Transition_Center, null, null, null);
			GamesWeekUserInfo.Instance.Email = this._email.value;
			GamesWeekUserInfo.Instance.Nick = this._nick.value;
			GamesWeekUserInfo.Instance.Name = this._name.value;
			GamesWeekUserInfo.Instance.SurName = this._surname.value;
		}
		else
		{
			// An already-registered result is reported as an invalid email, and every other
			// non-success code is shown as out of time; both cases log one error stats event.
			if (result == ApplicationNetwork.eNetworkResultCode.ERROR_USER_ALREADY_REGISTERED)
			{
				Screen_PopUp.ShowPopup("_ERROR_LOGIN", "_CONTEST_MSG_INVALID_EMAIL", GotoScreenInfo.GotoScreenMode.PUSH_Remove_All, ScreenAction.ScreenActionID.Transition_Center);
			}
			else
			{
				Screen_PopUp.ShowPopup("_CONTEST_OUT_OF_TIME_TITLE", "_CONTEST_MSG_OUT_OF_TIME", GotoScreenInfo.GotoScreenMode.PUSH_Remove_All, ScreenAction.ScreenActionID.Transition_Center);
			}
			SingletonComponent<AppStatsManager>.Instance.NewEvent("Login usuario", "Resultado", "Error", 1);
		}
	}

	/// <summary>
	/// Needs a local part of word characters, hyphens or dots, then '@', then dotted domain labels
	/// or a bracketed numeric prefix, ending in 2–4 letters or 1–3 digits.
	/// </summary>
	private bool _isValidEmail(string email)
	{
		return System.Text.RegularExpressions.Regex.IsMatch(email, "^([\\w-\\.]+)@((\\[[0-9]{1,3}\\.[0-9]{1,3}\\.[0-9]{1,3}\\.)|(([\\w-]+\\.)+))([a-zA-Z]{2,4}|[0-9]{1,3})(\\]?)$");
	}

	private void OnLegalAdviseDlgConfirmation(Screen_DialogBehaviour.eDialogResult result)
	{
		// If the player says No or the network is not logged in, nothing is sent and the overlays
		// stay hidden, so the form simply stays open.
		if (result == Screen_DialogBehaviour.eDialogResult.YES && SingletonComponent<ApplicationNetwork>.Instance.IsLogged())
		{
			this._loading.SetActive(true);
			this._barrier.SetActive(true);
			// The email is lowercased with the current culture for the request only, while the
			// saved value keeps the case as typed.
			SingletonComponent<ApplicationNetwork>.Instance.Cmd_IsUserAllowedToPlayGame(this._email.value.ToLower(CultureInfo.CurrentCulture));
			SingletonComponent<GameScreenManager>.Instance.GetScreen((int)GameScreenManager.ScreenID.SelectTeam).GetComponent<Screen_TeamBehaviour>().SetSourceScreen(this);
		}
	}

	private void OnClickValidate(GameObject go)
	{
		// Nick, name and surname must each hold at least one character, and the email is checked
		// only after those pass; each error sets the message box text before pushing that screen.
		if (this._nick.value.Length < 1 || this._name.value.Length < 1 || this._surname.value.Length < 1)
		{
			SingletonComponent<GameScreenManager>.Instance.GetScreen((int)GameScreenManager.ScreenID.GenericMessageBox).GetComponent<Screen_GenericMessageBoxBehaviour>().ShowMessage(Localization.Get("_ERROR_DATA_LOGIN"));
			SingletonComponent<GameScreenManager>.Instance.GotoScreen((int)GameScreenManager.ScreenID.GenericMessageBox, 3, GotoScreenInfo.GotoScreenMode.PUSH_Top, 32, GotoScreenInfo.ModalMode.None, -1);
		}
		else if (!this._isValidEmail(this._email.value))
		{
			SingletonComponent<GameScreenManager>.Instance.GetScreen((int)GameScreenManager.ScreenID.GenericMessageBox).GetComponent<Screen_GenericMessageBoxBehaviour>().ShowMessage(Localization.Get("_ERROR_DATA_EMAIL"));
			SingletonComponent<GameScreenManager>.Instance.GotoScreen((int)GameScreenManager.ScreenID.GenericMessageBox, 3, GotoScreenInfo.GotoScreenMode.PUSH_Top, 32, GotoScreenInfo.ModalMode.None, -1);
		}
		else
		{
			// Sending the request is left to the dialog callback, so nothing goes to the network
			// until the player answers.
			Screen_DialogBehaviour.StartDialog(string.Empty, "_PRIVACY_POLICY", new Screen_DialogBehaviour.OnCloseDelegate(this.OnLegalAdviseDlgConfirmation), Screen_DialogBehaviour.eDialogFlags.ShowYes | Screen_DialogBehaviour.eDialogFlags.ShowNo, 730, 970);
		}
	}
}
