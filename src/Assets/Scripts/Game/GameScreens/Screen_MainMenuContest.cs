/*
 * Contest main menu screen. Each setup clears the first tutorial flag in the persistence store,
 * and Awake wires five buttons to handlers that push other screens onto the GameScreenManager
 * stack. Play and Training also set the Pause screen's retry button: off for contest play and on
 * for training. That way the pause menu matches the path the player took.
 */
using UnityEngine;

public class Screen_MainMenuContest : Framework.GUI.ScreenBehaviour
{
    public Screen_MainMenuContest()
    {
    }

    public override void SetupScreen()
    {
        base.SetupScreen();
        this.gameObject.SetActive(true);
        // Index 0 of TutorialEnabled is cleared every time SetupScreen runs, not only on the first
        // visit.
        RalreVio.PersistenceManager.Instance.TutorialEnabled[ 0 ] = false;
    }

    public override void Awake()
    {
        base.Awake();

        // The first argument names the button in this screen whose click invokes the handler.
        RegisterOnClickEvent("Btn_Contest", OnClickPlay);
        RegisterOnClickEvent("Btn_Rankings", OnClickRanking);
        RegisterOnClickEvent("Btn_Training", OnClickTraining);
        RegisterOnClickEvent("Btn_Help", OnClickHelp);
        RegisterOnClickEvent("Btn_Options", OnClickOptions);
    }

    #region [ScreeEvents]
    private void OnClickPlay(GameObject go)
    {
        GameScreenManager.Instance.GotoScreen((int)GameScreenManager.ScreenID.SelectGame, 0, Framework.GUI.ScreenActions.GotoScreenInfo.GotoScreenMode.PUSH_Top, 1, Framework.GUI.ScreenActions.GotoScreenInfo.ModalMode.None, -1);
        // The Pause screen is fetched here and changed directly, so its retry button is already
        // hidden by the time a contest game can pause.
        GameScreenManager.Instance.GetScreen((int)GameScreenManager.ScreenID.Pause).GetComponent<Screen_Pause>().RetryButtonEnabled = false;
    }

    private void OnClickRanking(GameObject go)
    {
        GameScreenManager.Instance.GotoScreen((int)GameScreenManager.ScreenID.ContestRankings, 0, Framework.GUI.ScreenActions.GotoScreenInfo.GotoScreenMode.PUSH_Top, 1, Framework.GUI.ScreenActions.GotoScreenInfo.ModalMode.None, -1);
    }

    private void OnClickTraining(GameObject go)
    {
        // Training opens the team selection dialog instead of calling GotoScreen. It enables retry
        // on Pause and hands this screen to the team screen through SetSourceScreen.
        Screen_TeamBehaviour.ShowDialog(Framework.GUI.ScreenActions.GotoScreenInfo.GotoScreenMode.PUSH_Top, Framework.GUI.ScreenActions.ScreenAction.ScreenActionID.Transition_Center);
        GameScreenManager.Instance.GetScreen((int)GameScreenManager.ScreenID.Pause).GetComponent<Screen_Pause>().RetryButtonEnabled = true;
        GameScreenManager.Instance.GetScreen((int)GameScreenManager.ScreenID.SelectTeam).GetComponent<Screen_TeamBehaviour>().SetSourceScreen(this);
    }

    private void OnClickOptions(GameObject go)
    {
        GameScreenManager.Instance.GotoScreen((int)GameScreenManager.ScreenID.Options, 0, Framework.GUI.ScreenActions.GotoScreenInfo.GotoScreenMode.PUSH_Top, 1, Framework.GUI.ScreenActions.GotoScreenInfo.ModalMode.None, -1);
    }

    private void OnClickHelp(GameObject go)
    {
        GameScreenManager.Instance.GotoScreen((int)GameScreenManager.ScreenID.HelpContest, 0, Framework.GUI.ScreenActions.GotoScreenInfo.GotoScreenMode.PUSH_Top, 1, Framework.GUI.ScreenActions.GotoScreenInfo.ModalMode.None, -1);
    }

    #endregion
}
