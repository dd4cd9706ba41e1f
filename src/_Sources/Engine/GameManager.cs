/*
 * Launches the game modes, either alone or as a challenge against another player. A lazily created
 * singleton maps game names to eGameType through arrays kept in enum order. StartChallenge sends a
 * request through ChallengeManager. When no player is chosen yet, it first opens a team picker and
 * afterwards replays the stored arguments through OnPlayerSelected. OnNewChallenge then either
 * shows a failure popup or sets multiplayer state and calls StartCurrentChallenge. That method may
 * first ask for a team allowed by the challenge's event, then Start routes the game name to the
 * per-mode screen setup.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
using Framework.Audio;
using Framework.GUI;
using Framework.GUI.ScreenActions;
using Framework.PlatformNetwork;
using Framework.Utils;
using RalreVio;

public class GameManager {
        /// <summary>
        /// Values 0 to 4 index k_GameNames, k_GameIconNames and k_GameTextLabel, so the enum order
        /// and those arrays must change together. _SIZE is 5, the count of real modes, and _None
        /// (-1) is what GetGameByName returns for names it does not recognise.
        /// </summary>
        public enum eGameType {
                _None = -1, _3PShoot = 0, _21, _Possession, _SlamDunks, _3PShootLanderex, _SIZE
        }
        /// <summary>
        /// Created on the first read of Instance; the private constructor keeps every caller on
        /// this one object.
        /// </summary>
        private static GameManager _instance;
        /// <summary>
        /// GetGameByName, Start and StartChallenge compare against these same literals, so a
        /// renamed entry must be renamed there too.
        /// </summary>
        public static string[] k_GameNames = { "triples", "21", "ultimaPosesion", "mates", "tripleslanderex" };
        /// <summary>
        /// The _3PShootLanderex entry reuses the three-point icon and label.
        /// </summary>
        public static string[] k_GameIconNames = { "Icn_3PShoot", "Icn_21", "Icn_Possession", "Icn_SlamDunk", "Icn_3PShoot" };
        public static string[] k_GameTextLabel = { "_3PSHOOT", "_21", "_POSSESSION", "_SLAM_DUNK", "_3PSHOOT" };
        /// <summary>
        /// Set on every StartChallenge that gets past the pending check, unlike the fields below,
        /// so OnNewChallenge can test the challenged string for '@'.
        /// </summary>
        private string m_challenged;
        /// <summary>
        /// These four hold a deferred StartChallenge call while the player picks a team;
        /// OnPlayerSelected replays them.
        /// </summary>
        private string _challenged;
        private string _game;
        private string _gameEvent;
        private ChallengeManager.eChallengeType _challengeType;

        private GameManager () {
        }

        public static GameManager Instance {
                get {
                        if ( _instance == null ) {
                                _instance = new GameManager ();
                        }

                        return _instance;
                }
        }

        /// <summary>
        /// Inverse of k_GameNames, compared case-sensitively: "21" gives _21, while "Triples" logs
        /// an error and gives _None. A null name throws NullReferenceException at the first Equals
        /// call.
        /// </summary>
        public static GameManager.eGameType GetGameByName ( string gameName ) {
                if ( gameName.Equals ( "triples" ) ) {
                        return eGameType._3PShoot;
                } else if ( gameName.Equals ( "21" ) ) {
                        return eGameType._21;
                } else if ( gameName.Equals ( "ultimaPosesion" ) ) {
                        return eGameType._Possession;
                } else if ( gameName.Equals ( "mates" ) ) {
                        return eGameType._SlamDunks;
                } else if ( gameName.Equals ( "tripleslanderex" ) ) {
                        return eGameType._3PShootLanderex;
                } else {
                        Debug.LogError ( " Unknown game name " + gameName );
                }

                return eGameType._None;
        }

        /// <summary>
        /// Casts the enum to its array index, so _SlamDunks gives 3 and "mates". _None gives an
        /// empty string instead of indexing at -1.
        /// </summary>
        public static string GetGameName ( eGameType gameType ) {
                int index = ( int )gameType;
                return index < 0 ? string.Empty : k_GameNames [ index ];
        }

        /// <summary>
        /// Converts the mode to its name and defers to the string overload. selectedGame must be a
        /// real mode, because _None or _SIZE would index outside k_GameNames.
        /// </summary>
        public void StartChallenge ( string challenged, eGameType selectedGame, string gameEvent, ChallengeManager.eChallengeType challengeType ) {
                StartChallenge( challenged, k_GameNames [ ( int )selectedGame ], gameEvent, challengeType );
        }

        /// <summary>
        /// Callback of the team picker opened by StartChallenge; only a confirmed choice replays
        /// the stored challenge.
        /// </summary>
        private void OnPlayerSelected ( bool wasChoosen ) {
                if ( wasChoosen ) {
                        StartChallenge( _challenged, _game, _gameEvent, _challengeType );
                }
        }

        public void StartChallenge ( string challenged, string game, string gameEvent, ChallengeManager.eChallengeType challengeType ) {
                // A second call while a request is outstanding is dropped, with no popup and with
                // the stored fields left untouched.
                if ( ChallengeManager.Instance.IsRequestPending ) {
                        //already pending
                        return;
                }

                m_challenged = challenged;

                // With no player chosen, the call is stored, and the team picker and a
                // "_PICK_TEAM" popup are pushed on top. The popup is sized 512 by 300 at position
                // 0,0. The request is sent later, only through OnPlayerSelected.
                if ( RalreVio.PersistenceManager.Instance.PlayerDesc == null ) {
                        _challenged = challenged;
                        _game = game;
                        _gameEvent = gameEvent;
                        _challengeType = challengeType;
                        Screen_TeamBehaviour.ShowDialog( GotoScreenInfo.GotoScreenMode.PUSH_Top, ScreenAction.ScreenActionID.Transition_Center, OnPlayerSelected, null );
                        Screen_PopUp.ShowPopup( string.Empty, "_PICK_TEAM", GotoScreenInfo.GotoScreenMode.PUSH_Top, ScreenAction.ScreenActionID.Transition_Right );
                        Screen_PopUp.Instance.PopUpHeight = 300;
                        Screen_PopUp.Instance.PopUpWidth = 512;
                        Screen_PopUp.Instance.PopUpXPosition = 0f;
                        Screen_PopUp.Instance.PopUpYPosition = 0f;
                } else {
                        // Last possession needs at least three bought players. With two, the popup
                        // replaces the current screen and no request is made.
                        if ( game == "ultimaPosesion" && RalreVio.PersistenceManager.Instance.getNumPlayersBought () < 3 ) {
                                Screen_PopUp.ShowPopup( string.Empty, "_3PLAYERS_TO_PLAY", GotoScreenInfo.GotoScreenMode.PUSH_Remove_Current, ScreenAction.ScreenActionID.Transition_Center );
                        } else {
                                // An empty game name sends nothing. The pending flag is checked
                                // again before RequestChallenge, which reports back through
                                // OnNewChallenge.
                                if ( game.Length > 0 && ! ChallengeManager.Instance.IsRequestPending ) {
                                        ChallengeManager.Instance.RequestChallenge ( challenged, game, gameEvent, challengeType, OnNewChallenge );
                                }
                        }
                }
        }

        public void OnNewChallenge ( bool success, int responseCode ) {
                // The multiplayer flags are set before StartCurrentChallenge, so Start already
                // sees Multiplayer true when it picks the last possession setup.
                if ( success ) {
                        Framework.Utils.SingletonComponent<AudioManager>.Instance.StopChannel ( GlobalParams._sndChannelMenuMusic, false );
                        PersistenceManager.Instance.MultiplayerResult = false;
                        PersistenceManager.Instance.Multiplayer = true;
                        // Clears one tutorial flag per mode, indices 0 to 4, so TutorialEnabled
                        // needs at least _SIZE entries.
                        for ( int i = 0; i < ( int )eGameType._SIZE; ++i ) {
                                PersistenceManager.Instance.TutorialEnabled [ i ] = false;
                        }

                        StartCurrentChallenge ();
                } else {
                        // Codes -2 and -10 have their own messages. Code -1 shows the email
                        // invitation message when the challenged string contains '@', and a
                        // generic error otherwise. Any other code shows no new popup, yet the
                        // sizing below still runs on Screen_PopUp.Instance.
                        if ( responseCode == -2 ) {
                                Screen_PopUp.ShowPopup ( string.Empty, "_ERROR_FRIEND_FB_NOT_LOGIN", GotoScreenInfo.GotoScreenMode.PUSH_Remove_Current, ScreenAction.ScreenActionID.Transition_Center );
                        } else if ( responseCode == -1 ) {
                                if ( m_challenged.IndexOf( '@' ) != -1 ) {
                                        Screen_PopUp.ShowPopup( string.Empty, "_EMAIL_INVITATION_MSG", GotoScreenInfo.GotoScreenMode.PUSH_Remove_Current, ScreenAction.ScreenActionID.Transition_Center );
                                } else {
                                        Screen_PopUp.ShowPopup( string.Empty, "_ERROR_CHALLENGE", GotoScreenInfo.GotoScreenMode.PUSH_Remove_Current, ScreenAction.ScreenActionID.Transition_Center );
                                }
                        } else if ( responseCode == -10 ) {
                                Screen_PopUp.ShowPopup( string.Empty, "_ERROR_CHALLENGE_TIMEOUT", GotoScreenInfo.GotoScreenMode.PUSH_Remove_Current, ScreenAction.ScreenActionID.Transition_Center );
                        }

                        Screen_PopUp.Instance.PopUpHeight = 300;
                        Screen_PopUp.Instance.PopUpWidth = 512;
                        Screen_PopUp.Instance.PopUpXPosition = 0f;
                        Screen_PopUp.Instance.PopUpYPosition = 0f;
                }
        }

        public void StartCurrentChallenge () {
                // A challenge tied to a game event checks that event's team filter. If the filter
                // is non-empty, excludes the player's Team, and the event Type is not "B", a
                // dialog leads to _TeamFilterDlgCB. Otherwise, or when there is no event, the game
                // starts directly.
                if ( ! string.IsNullOrEmpty ( PersistenceManager.Instance.CurrentChallenge.GameEvent ) ) {
                        GameEventMgr.GameEvent gameEvent = GameEventMgr.Instance.FindEvent ( PersistenceManager.Instance.CurrentChallenge.GameEvent );

                        if ( gameEvent.TeamFilter.Count > 0 && ! gameEvent.TeamFilter.Contains ( PersistenceManager.Instance.Team ) && gameEvent.Type != "B" ) {
                                Screen_DialogBehaviour.StartDialog ( string.Empty, "_CONTEST_NO_AVAILABLE_TEAM", _TeamFilterDlgCB, Screen_DialogBehaviour.eDialogFlags.ShowYes | Screen_DialogBehaviour.eDialogFlags.ShowCancel, 730, 516 );
                        } else {
                                Start ( PersistenceManager.Instance.CurrentChallenge.Game );
                        }
                } else {
                        Start ( PersistenceManager.Instance.CurrentChallenge.Game );
                }
        }

        private void _TeamFilterDlgCB ( Screen_DialogBehaviour.eDialogResult result ) {
                // Reopens the team picker with all screens cleared. For type "B" events the list
                // holds only the event's SelectedTeam; otherwise it is the event's TeamFilter. The
                // game starts only through _SelectPlayerDlgCB.
                GameEventMgr.GameEvent gameEvent = GameEventMgr.Instance.FindEvent ( PersistenceManager.Instance.CurrentChallenge.GameEvent );

                if ( gameEvent.Type == "B" ) {
                        var teamFilter = new List<string> ();
                        teamFilter.Add ( gameEvent.SelectedTeam );

                        Screen_TeamBehaviour.ShowDialog ( GotoScreenInfo.GotoScreenMode.PUSH_Remove_All, ScreenAction.ScreenActionID.Transition_Center, _SelectPlayerDlgCB, teamFilter, null );
                } else {
                        Screen_TeamBehaviour.ShowDialog ( GotoScreenInfo.GotoScreenMode.PUSH_Remove_All, ScreenAction.ScreenActionID.Transition_Center, _SelectPlayerDlgCB, gameEvent.TeamFilter, null );
                }
        }

        private void _SelectPlayerDlgCB ( bool wasChosen ) {
                if ( wasChosen ) {
                        Start ( PersistenceManager.Instance.CurrentChallenge.Game );
                }
        }

        /// <summary>
        /// Routes a game name to its mode. "tripleslanderex" and any other name without a case
        /// reach the default branch, which only logs.
        /// </summary>
        public void Start ( string game ) {
                switch ( game ) {
                case "triples":
                        Start3P ();
                        break;

                case "21":
                        Start21 ();
                        break;

                case "ultimaPosesion":
                        Screen_LastPossessionTacticsBehaviour lp = SingletonComponent<GameScreenManager>.Instance.GetScreen ( ( int )GameScreenManager.ScreenID.TacticsLastPossession ).GetComponent<Screen_LastPossessionTacticsBehaviour> ();
                        // In a multiplayer challenge, a non-null ChallengerResult marks a
                        // continued game. Its actions are loaded into the tactics screen and the
                        // same result is passed on to StartLP. The local player is the challenger
                        // when itsMe matches the challenge's Challenger. Without a challenge or
                        // outside multiplayer, last possession starts as a fresh single game with
                        // the local player as challenger.
                        if ( PersistenceManager.Instance.CurrentChallenge != null && PersistenceManager.Instance.Multiplayer ) {
                                bool continueLP = PersistenceManager.Instance.CurrentChallenge.ChallengerResult != null;
                                if ( continueLP ) {
                                        lp.ProcessStoredActions ( PersistenceManager.Instance.CurrentChallenge.ChallengerResult );
                                }

                                StartLP ( true, continueLP, SingletonComponent<ApplicationNetwork>.Instance.itsMe ( PersistenceManager.Instance.CurrentChallenge.Challenger ), PersistenceManager.Instance.CurrentChallenge.ChallengerResult );
                        } else {
                                StartLP ( false, false, true, null );
                        }
                        break;

                case "mates":
                        StartDunkContest ();
                        break;

                default:
                        Debug.LogError ( "Missing case statement for: " + game );
                        break;
                }
        }

        public void Start3P () {
                // Without a chosen player this opens the team picker and a "_PICK_TEAM" popup
                // instead of starting; Start21 and StartDunkContest repeat this block.
                if ( RalreVio.PersistenceManager.Instance.PlayerDesc == null ) {
                        Screen_TeamBehaviour.ShowDialog ( GotoScreenInfo.GotoScreenMode.PUSH_Remove_Current, ScreenAction.ScreenActionID.Transition_Center );
                        Screen_PopUp.ShowPopup ( string.Empty, "_PICK_TEAM", GotoScreenInfo.GotoScreenMode.PUSH_Remove_All, ScreenAction.ScreenActionID.Transition_Right );
                        Screen_PopUp.Instance.PopUpHeight = 300;
                        Screen_PopUp.Instance.PopUpWidth = 512;
                        Screen_PopUp.Instance.PopUpXPosition = 0f;
                        Screen_PopUp.Instance.PopUpYPosition = 0f;
                } else {
                        // The HUD screen is pushed first. If GameScreenManager refuses it, the
                        // game screen is never pushed and the menu music keeps playing.
                        if ( ! SingletonComponent<GameScreenManager>.Instance.GotoScreen ( ( int )GameScreenManager.ScreenID.HUD3P, 0, GotoScreenInfo.GotoScreenMode.PUSH_Top, 1, GotoScreenInfo.ModalMode.None, -1 ) ) {
                                return;
                        }

                        // The game screen clears the stack. The menu channel is stopped only when
                        // the menu loop is what is playing on it.
                        SingletonComponent<GameScreenManager>.Instance.GotoScreen ( ( int )GameScreenManager.ScreenID.TripleGame, 2, GotoScreenInfo.GotoScreenMode.PUSH_Remove_All, 1, GotoScreenInfo.ModalMode.None, -1 );
                        if ( SingletonComponent<AudioManager>.Instance.IsAudioPlaying ( GlobalParams._sndMenuMusicLoop01, GlobalParams._sndChannelMenuMusic, false ) ) {
                                SingletonComponent<AudioManager>.Instance.StopChannel ( GlobalParams._sndChannelMenuMusic, false );
                        }
                }
        }

        public void Start21 () {
                if ( PersistenceManager.Instance.PlayerDesc == null ) {
                        Screen_TeamBehaviour.ShowDialog ( GotoScreenInfo.GotoScreenMode.PUSH_Remove_Current, ScreenAction.ScreenActionID.Transition_Center );
                        Screen_PopUp.ShowPopup ( string.Empty, "_PICK_TEAM", GotoScreenInfo.GotoScreenMode.PUSH_Remove_All, ScreenAction.ScreenActionID.Transition_Right );
                        Screen_PopUp.Instance.PopUpHeight = 300;
                        Screen_PopUp.Instance.PopUpWidth = 512;
                        Screen_PopUp.Instance.PopUpXPosition = 0f;
                        Screen_PopUp.Instance.PopUpYPosition = 0f;
                } else {
                        if ( !SingletonComponent<GameScreenManager>.Instance.GotoScreen ( ( int )GameScreenManager.ScreenID.HUD21, 0, GotoScreenInfo.GotoScreenMode.PUSH_Top, 1, GotoScreenInfo.ModalMode.None, -1 ) ) {
                                return;
                        }

                        // Same order as Start3P: HUD21 must be accepted before Game21 clears the
                        // stack.
                        SingletonComponent<GameScreenManager>.Instance.GotoScreen ( ( int )GameScreenManager.ScreenID.Game21, 2, GotoScreenInfo.GotoScreenMode.PUSH_Remove_All, 1, GotoScreenInfo.ModalMode.None, -1 );
                        if ( SingletonComponent<AudioManager>.Instance.IsAudioPlaying ( GlobalParams._sndMenuMusicLoop01, GlobalParams._sndChannelMenuMusic, false ) ) {
                                SingletonComponent<AudioManager>.Instance.StopChannel ( GlobalParams._sndChannelMenuMusic, false );
                        }
                }
        }

        public void StartLP ( bool bMultiplayer, bool bContinueMultiplayer, bool bChallenger, JSONClass storedActions ) {
                // Checked here as well as in StartChallenge, so single-player starts from Start
                // are also held to three bought players.
                if ( RalreVio.PersistenceManager.Instance.getNumPlayersBought () < 3 ) {
                        Screen_PopUp.ShowPopup ( string.Empty, "_3PLAYERS_TO_PLAY", GotoScreenInfo.GotoScreenMode.PUSH_Remove_Current, ScreenAction.ScreenActionID.Transition_Center );
                } else {
                        // Contine in multiplayer or start a new one
                        Screen_LastPossessionTacticsBehaviour lp = SingletonComponent<GameScreenManager>.Instance.GetScreen ( ( int )GameScreenManager.ScreenID.TacticsLastPossession ).GetComponent<Screen_LastPossessionTacticsBehaviour> ();
                        // Stored actions, when given, are processed before StartGame is called.
                        // Both branches then start with the same flags, and the tactics screen
                        // replaces the current one.
                        if ( storedActions != null ) {
                                lp.ProcessStoredActions ( storedActions );
                                lp.StartGame ( bMultiplayer, bContinueMultiplayer, bChallenger );
                        } else {
                                lp.StartGame ( bMultiplayer, bContinueMultiplayer, bChallenger );
                        }

                        SingletonComponent<GameScreenManager>.Instance.GotoScreen ( ( int )GameScreenManager.ScreenID.TacticsLastPossession, 0, GotoScreenInfo.GotoScreenMode.PUSH_Remove_Current, 1, GotoScreenInfo.ModalMode.None, -1 );
                }
        }

        public void StartDunkContest () {
                if ( PersistenceManager.Instance.PlayerDesc == null ) {
                        Screen_TeamBehaviour.ShowDialog ( GotoScreenInfo.GotoScreenMode.PUSH_Remove_Current, ScreenAction.ScreenActionID.Transition_Center );
                        Screen_PopUp.ShowPopup ( string.Empty, "_PICK_TEAM", GotoScreenInfo.GotoScreenMode.PUSH_Remove_All, ScreenAction.ScreenActionID.Transition_Right );
                        Screen_PopUp.Instance.PopUpHeight = 300;
                        Screen_PopUp.Instance.PopUpWidth = 512;
                        Screen_PopUp.Instance.PopUpXPosition = 0f;
                        Screen_PopUp.Instance.PopUpYPosition = 0f;
                } else {
                        // Unlike Start3P and Start21, this only opens the selection screen on top
                        // and leaves the menu music channel alone.
                        SingletonComponent<GameScreenManager>.Instance.GotoScreen ( ( int )GameScreenManager.ScreenID.DunkContestSelection, 0, GotoScreenInfo.GotoScreenMode.PUSH_Top, 1, GotoScreenInfo.ModalMode.None, -1 );
                }
        }
}
