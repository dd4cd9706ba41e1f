/*
 * Holds shared shot tuning values, audio asset paths and sound channel names, plus helpers that
 * stop or mute groups of those channels through AudioManager. All fields are public static and
 * writable, so any code can retune them at runtime. Each helper does nothing when no AudioManager
 * instance exists. The volume helpers also read the stored volumes from PersistenceManager, so its
 * Instance must be available when they run.
 */
using Framework.Audio;
using Framework.Utils;
using UnityEngine;

namespace RalreVio
{
    public static class GlobalParams
    {
        //Valbeza Shoot
        public static float _fShotMaxWideAngle = 45.0f;
        public static float _fFarAirballMaxDeviation = 4f;
        public static float _fNearAirballDeviation = 0.8f;
        public static float _fLeftRightNormalizedScreenRange = 0.6f;
        public static float _fMinShotDragRelease = 0f;
        public static float _fMinShotDragVelocity = 0.005f;
        public static float _fShotDragVelocityMultiplier = 1.5f;
        public static float _fShotStrengthDecaySpeed = 0.0f;
        /// <summary>
        /// The lateral bounds ascend 0.1, 0.2, 0.3, 0.4 and 1. On the near/far axis the centre
        /// bounds are 0.1 and 0.3. The near side uses negative minimums (-0.4, -1) and the far side
        /// uses positive maximums from 0.35 up to 1.
        /// </summary>
        public static float _fMaxInputLateralCleanShot = 0.1f;
        public static float _fMaxInputLateralRimSuccess = 0.2f;
        public static float _fMaxInputLateralRimMiss = 0.3f;
        public static float _fMaxInputLateralBoard = 0.4f;
        public static float _fMaxInputLateralAirball = 1f;
        public static float _fMaxInputNearFarCleanShot = 0.1f;
        public static float _fMaxInputNearFarRimSuccess = 0.3f;
        public static float _fMinInputNearRimMiss = -0.4f;
        public static float _fMinInputNearAirball = -1f;
        public static float _fMaxInputFarBoardSuccess = 0.35f;
        public static float _fMaxInputFarBoardRimSuccess = 0.4f;
        public static float _fMaxInputFarBoardRimMiss = 0.45f;
        public static float _fMaxInputFarBoard = 0.5f;
        public static float _fMaxInputFarAirball = 1f;
        public static float _fMinCenterShotBarAlpha = 0.4f;

        // AUDIO
        public static string _sndMenuOK = "Audio/Fx/menuok";
        public static string _sndMenuBack = "Audio/Fx/menuback";
        public static string _sndMenuSelectionChange = "Audio/Fx/menuselectionchange";
        public static string _sndMenuClick = "Audio/Fx/menutoggle";
        public static string _sndMenuToggle = "Audio/Fx/menuclick";

        /// <summary>
        /// GameManager checks this menu loop path with IsAudioPlaying before it stops the menu
        /// music channel when a mode starts.
        /// </summary>
        public static string _sndMenuMusicLoop01 = "Audio/Music/menu_loop01";
        public static string _sndMenuMusicResults = "Audio/Music/results_loop01";

        /// <summary>
        /// Each array lists one or more clip paths for the same kind of sound; cheers have six
        /// entries and fails five.
        /// </summary>
        public static string[] _asndBallGroundBounce = { "Audio/Fx/ballbounce01", "Audio/Fx/ballbounce02" };
        public static string[] _asndBallDribble = { "Audio/Fx/balldribble01" };
        public static string[] _asndFeetDribble = { "Audio/Fx/feetdribble01", "Audio/Fx/feetdribble02", "Audio/Fx/feetdribble03", "Audio/Fx/feetdribble04" };
        public static string[] _asndBallBoard = { "Audio/Fx/ballboard01" };
        public static string[] _asndBallRim = { "Audio/Fx/ballrim01" };
        public static string[] _asndBallNet = { "Audio/Fx/ballnet01" };
        public static string[] _asndPassCath = { "Audio/Fx/passcatch01" };

        public static string _sndEndHorn = "Audio/Fx/endhorn";
        public static string _sndTimerTick = "Audio/Fx/timertick";
        public static string _sndBoardFracture = "Audio/FX/board_fracture";

        public static string _sndGesturePerfect = "Audio/Fx/gesture_perfect";
        public static string _sndGestureSuccess = "Audio/Fx/gesture_success";
        public static string _sndGestureFail = "Audio/Fx/gesture_fail";

        public static string _sndTrailNormal = "Audio/Fx/trailnormal";
        public static string _sndTrailFire = "Audio/Fx/trailfire";
        public static string _sndTrailBlue = "Audio/Fx/trailblue";

        public static string _sndResultSplash = "Audio/Fx/result_splash";
        public static string _sndValbezaShoot = "Audio/Fx/valbeza_shoot";
        public static string _sndFireShoot = "Audio/Fx/fire_shoot_adds";
        public static string _sndValbezaModeLoop = "Audio/Fx/endesaelectricityloop";

        public static string _sndSpectatorsLoop = "Audio/Fx/spectators_loop";
        public static string _sndSpectatorsWave = "Audio/Fx/spectators_wave";
        public static string[] _asndSpectatorsCheer = { "Audio/Fx/spectators_cheer01", "Audio/Fx/spectators_cheer02", "Audio/Fx/spectators_cheer03", "Audio/Fx/spectators_cheer04", "Audio/Fx/spectators_cheer05", "Audio/Fx/spectators_cheer06" };
        public static string[] _asndSpectatorsFail = { "Audio/Fx/spectators_fail01", "Audio/Fx/spectators_fail02", "Audio/Fx/spectators_fail03", "Audio/Fx/spectators_fail04", "Audio/Fx/spectators_fail05" };
        public static string _sndSpectatorsBoo = "Audio/Fx/spectators_boo";

        /// <summary>
        /// These names are the keys passed to StopChannel and SetChannelVolume below. Menu music is
        /// handled apart from the five effect channels.
        /// </summary>
        public static string _sndChannelMenuMusic = "SoundChannel Menu Music";
        public static string _sndChannelMenuFX = "SoundChannel Menu FX";
        public static string _sndChannelBall = "SoundChannel Ball";
        public static string _sndChannelSpectatorsBackground = "SoundChannel Spectators Background";
        public static string _sndChannelSpectatorsReaction = "SoundChannel Spectators Reaction";
        public static string _sndChannelGameFX = "SoundChannel Game FX";

        /// <summary>
        /// Music and effects are chosen independently, so (false, true) stops the five effect
        /// channels and leaves the menu music running.
        /// </summary>
        public static void StopAllSoundChannels ( bool bMusic, bool bSoundFX ) {
                if ( SingletonComponent<AudioManager>.Instance != null ) {
                        if ( bMusic ) {
                                SingletonComponent<AudioManager>.Instance.StopChannel ( _sndChannelMenuMusic, false );
                        }

                        if ( bSoundFX ) {
                                SingletonComponent<AudioManager>.Instance.StopChannel ( _sndChannelMenuFX, false );
                                SingletonComponent<AudioManager>.Instance.StopChannel ( _sndChannelBall, false );
                                SingletonComponent<AudioManager>.Instance.StopChannel ( _sndChannelSpectatorsBackground, false );
                                SingletonComponent<AudioManager>.Instance.StopChannel ( _sndChannelSpectatorsReaction, false );
                                SingletonComponent<AudioManager>.Instance.StopChannel ( _sndChannelGameFX, false );
                        }
                }
        }

        public static void EnableSoundFXChannels ( bool bEnable ) {
                // Each effect channel gets full or zero volume, not the stored level. A stored
                // SoundVolume of zero or less forces zero even when enabling. With bEnable true,
                // SoundVolume 0.5 gives 1 and SoundVolume 0 gives 0; bEnable false always gives 0.
                float enabled = bEnable ? 1 : 0;
                if ( SingletonComponent<AudioManager>.Instance != null ) {
                        SingletonComponent<AudioManager>.Instance.SetChannelVolume ( _sndChannelMenuFX, PersistenceManager.Instance.SoundVolume > 0.0f ? enabled : 0.0f );
                        SingletonComponent<AudioManager>.Instance.SetChannelVolume ( _sndChannelBall, PersistenceManager.Instance.SoundVolume > 0.0f ? enabled : 0.0f );
                        SingletonComponent<AudioManager>.Instance.SetChannelVolume ( _sndChannelSpectatorsBackground, PersistenceManager.Instance.SoundVolume > 0.0f ? enabled : 0.0f );
                        SingletonComponent<AudioManager>.Instance.SetChannelVolume ( _sndChannelSpectatorsReaction, PersistenceManager.Instance.SoundVolume > 0.0f ? enabled : 0.0f );
                        SingletonComponent<AudioManager>.Instance.SetChannelVolume ( _sndChannelGameFX, PersistenceManager.Instance.SoundVolume > 0.0f ? enabled : 0.0f );
                }
        }

        // The channel the in-game dialogs go back on: the pause menu's
        public enum E_LandingPageScreenTabs {
                /// <summary>
                /// The member's value is the integer of GameScreenManager.ChannelID.PopUp, so it
                /// shifts if that enum is renumbered.
                /// </summary>
                LandingPageScreenTabsChallenge = (int)GameScreenManager.ChannelID.PopUp
        }

        public static void EnableMusicChannels ( bool bEnable ) {
                // Same rule as EnableSoundFXChannels, applied to the menu music channel and gated
                // by MusicVolume: 1 when enabling with MusicVolume above zero, 0 otherwise.
                float enabled = bEnable ? 1 : 0;
                if ( SingletonComponent<AudioManager>.Instance != null ) {
                        SingletonComponent<AudioManager>.Instance.SetChannelVolume ( _sndChannelMenuMusic, PersistenceManager.Instance.MusicVolume > 0.0f ? enabled : 0.0f );
                }
        }
    }
}
