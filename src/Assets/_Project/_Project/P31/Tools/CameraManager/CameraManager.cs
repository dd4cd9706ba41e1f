/*
 * Drives each registered scene camera from either a timed CameraTake or a CameraBehaviour, and
 * draws colour fades over the screen when switching between them. EnumerateSceneCameras builds one
 * CameraInfo per camera that has a take or behaviour, and must run before the query and activation
 * methods, most of which index that dictionary directly. The Activate methods only set CameraInfo
 * fields; Update then advances fade timers, swaps queued shots in when a cover fade completes,
 * plays the active take, and otherwise applies the active behaviour. OnGUI reads the same flags
 * and timers to choose overlay colour and alpha. Nothing runs until SetEnabled(true).
 */
using UnityEngine;
using System.Collections.Generic;

using System;

class CameraManager : Framework.Utils.SingletonComponent<CameraManager>
{
    public enum GUIMode 
	{ 
		Game,
		Paused,
		Disabled
	};

    /// <summary>
    /// Per-camera playback state. While a take is active it has priority over the behaviour. Update
    /// and OnGUI test the four fade flags in the order they are declared, so only the first set one
    /// (with time left, for the timed ones) acts in a frame.
    /// </summary>
    private class CameraInfo
    {
        public List<CameraBehaviour> _listCameraBehaviours;
        public List<CameraTake> _listCameraTakes;
        public CameraBehaviour _activeCameraBehaviour;
        public CameraTake _activeCameraTake;
        /// <summary>
        /// Seconds since the active take began, counted from the start of its WaitStart phase and
        /// compared against GetTotalDuration.
        /// </summary>
        public float _cameraTakeTimer;
        /// <summary>
        /// When set, a take that reaches its end stays active and keeps being applied at its final
        /// time instead of handing control back to the behaviour.
        /// </summary>
        public bool _bDontExitTake;

        //Fade To Behaviour:
        public CameraBehaviour _cameraBehaviourIn;

        //Fade to Take:
        public CameraTake _cameraTakeIn;

        //Fade Control:
        public Color _fadeInColor;
        public Color _fadeOutColor;
        /// <summary>
        /// Cover the current view first, and swap in _cameraTakeIn or _cameraBehaviourIn only when
        /// the cover is complete.
        /// </summary>
        public bool _bFadeOutPrevious;
        public bool _bFadeInNew;
        public bool _bFadeOutNew;
        public bool _bFadeInNext;
        public float _fFadeInDuration;
        public float _fFadeOutDuration;
        /// <summary>
        /// Counts down from _fFadeInDuration; it first times the cover of the old view and is then
        /// re-armed to time the reveal of the new one.
        /// </summary>
        public float _fFadeInTimer;
        /// <summary>
        /// While _bFadeOutNew is set this is recomputed each frame as the time left in the take;
        /// after the take ends it counts down from _fFadeOutDuration for _bFadeInNext.
        /// </summary>
        public float _fFadeOutTimer;
        /// <summary>
        /// Set when a take passes its total duration; only the ActivateCameraTake overloads clear
        /// it.
        /// </summary>
        public bool _bFinished;

        public CameraInfo()
        {
            _listCameraBehaviours = new List<CameraBehaviour>();
            _listCameraTakes = new List<CameraTake>();
            _activeCameraBehaviour = null;
            _activeCameraTake = null;
            _cameraTakeTimer = 0;
            _bDontExitTake = false;
            _bFadeOutPrevious = false;
            _bFadeInNew = false;
            _bFadeOutNew = false;
            _bFadeInNext = false;
            _fFadeInTimer = 0;
            _fFadeOutTimer = 0;
            _bFinished = false;
        }
    }

    bool _bEnabled;
    GUIMode _eGUIMode;

    //Cameras and behaviours
    Dictionary<Camera, CameraInfo> _dicCameraInfos;
    List<Camera> _listCameras;
    
    /// <summary>
    /// A 1x1 texture shared by every overlay; OnGUI rewrites its single pixel with the colour and
    /// alpha before each draw.
    /// </summary>
    Texture2D _texFade;
    GUIStyle _backgroundStyle;

    /// <summary>
    /// Wall-clock timing for behaviours, kept apart from Time.deltaTime, which drives takes and
    /// fades.
    /// </summary>
    private DateTime _dateTimeLast;
    private bool _bTimerStarted;

	private void OnEnable()
    {
        _bEnabled = false;
        
        _texFade = new Texture2D(1, 1);
        _backgroundStyle = new GUIStyle();

        _texFade.SetPixel(0, 0, Color.white);
        _texFade.Apply();
        _backgroundStyle.normal.background = _texFade;

		_eGUIMode = GUIMode.Game;

        _bTimerStarted = false;
    }
    
    private void OnDisable() 
    {
        UnityEngine.Object.Destroy(_texFade);
        _texFade = null;
    }

    private void Update()
    {        
        // Elapsed time is tracked even while disabled, so the first Update after SetEnabled(true)
        // gets one frame's delta rather than the whole disabled span.
        float fIncSeconds = 0f;
        if (_bTimerStarted)
        {
            fIncSeconds = (float)((DateTime.Now - _dateTimeLast).TotalMilliseconds / 1000.0);
            _dateTimeLast = DateTime.Now;
        }
        else
        {
            _bTimerStarted = true;
            _dateTimeLast = DateTime.Now;
        }

        if (!_bEnabled)
            return;

        if (_dicCameraInfos == null)
            return;
		
		if (_dicCameraInfos.Values == null)
			return;

        foreach (CameraInfo info in _dicCameraInfos.Values)
        {
            bool bApplyingTake = false;
            //If Fading, check fade timers.
            if (info._bFadeOutPrevious && info._fFadeInTimer > 0)
            {
                //If new take is fading in, we have to wait until this one ends, then fade the new one in.
                info._fFadeInTimer -= Time.deltaTime;
                // Old view fully covered: promote the queued take (restarting its timer) or the
                // queued behaviour (Reset, take dropped), then either re-arm the timer for the
                // reveal or end fading.
                if (info._fFadeInTimer < 0)
                {
                    if (info._cameraTakeIn)
                    {
                        info._activeCameraTake = info._cameraTakeIn;
                        info._cameraTakeIn = null;
                        info._cameraTakeTimer = 0;
                    }

                    if (info._cameraBehaviourIn)
                    {
                        info._activeCameraBehaviour = info._cameraBehaviourIn;
                        info._activeCameraBehaviour.Reset();
                        info._cameraBehaviourIn = null;
                        info._activeCameraTake = null;
                    }

                    if (info._bFadeInNew)
                        info._fFadeInTimer = info._fFadeInDuration;
                    else
                        info._fFadeInTimer = 0;

                    info._bFadeOutPrevious = false;
                }
            }
            else if (info._bFadeInNew && info._fFadeInTimer > 0)
            {
                //If new take is fading in, do fade in.
                info._fFadeInTimer -= Time.deltaTime;
                if (info._fFadeInTimer < 0)
                {
                    info._fFadeInTimer = 0;
                    info._bFadeInNew = false;
                }
            }
            else if (info._bFadeOutNew)
            {
                //If the active take comes to end, do fade out.
                if (info._activeCameraTake)
                {
                    // Example: Duration 5, _fFadeOutDuration 1 and timer 4.6 leave 0.4 seconds, so
                    // OnGUI draws alpha 1 - 0.4 / 1 = 0.6. Only Duration is used here, not
                    // WaitStart or WaitEnd.
                    if (info._cameraTakeTimer > info._activeCameraTake.Duration - info._fFadeOutDuration)
                        info._fFadeOutTimer = info._activeCameraTake.Duration - info._cameraTakeTimer;
                    else
                        info._fFadeOutTimer = 0;
                }
            }
            else if (info._bFadeInNext && info._fFadeOutTimer > 0)
            {
                info._fFadeOutTimer -= Time.deltaTime;
                if (info._fFadeOutTimer < 0)
                {
                    info._fFadeOutTimer = 0;
                    info._bFadeInNext = false;
                }
            }

            //Update take timers, bindings, etc.
            if (info._activeCameraTake != null)
            {
                info._cameraTakeTimer += Time.deltaTime;
                if (info._cameraTakeTimer < info._activeCameraTake.GetTotalDuration())
                {                    
                    info._activeCameraTake.ApplyTake(info._cameraTakeTimer);                    
                    bApplyingTake = true;
                }
                else
                {
                    // Take finished: end-of-take fading stops, _bFinished is set, and with
                    // _bFadeInNext the reveal starts from the full fade-out duration.
                    info._bFadeOutNew = false;
                    info._fFadeOutTimer = 0;
                    info._bFinished = true;
                    if (info._bFadeInNext)
                        info._fFadeOutTimer = info._fFadeOutDuration;

                    // Dropping the take leaves bApplyingTake false, so the active behaviour takes
                    // over in this same frame.
                    if (!info._bDontExitTake)
                        info._activeCameraTake = null;
                    else
                    {                        
                        info._activeCameraTake.ApplyTake(info._activeCameraTake.GetTotalDuration());
                    }
                }
            }
            else if (info._cameraBehaviourIn)
            {
                info._activeCameraBehaviour = info._cameraBehaviourIn;
                info._activeCameraBehaviour.Reset();
                info._cameraBehaviourIn = null;
                info._activeCameraTake = null;
            }

            if (!bApplyingTake)
            {
                if (info._activeCameraBehaviour != null)
                {
                   info._activeCameraBehaviour.ApplySettings(info._activeCameraBehaviour.GetCurrentSettings(fIncSeconds));
                }
            }
        }
    }

    private void OnGUI()
    {
        if (!_bEnabled || _eGUIMode == GUIMode.Disabled)
            return;

        if (_eGUIMode == GUIMode.Game)
        {
            foreach (CameraInfo info in _dicCameraInfos.Values)
            {                
                Color col = Color.black;
                float fFadeAlpha = 0;
                bool bFading = false;
                // Covering the old view: alpha rises from 0 to 1 as _fFadeInTimer runs down;
                // duration 2 with timer 0.5 gives 0.75.
                if (info._bFadeOutPrevious)
                {
                    col = info._fadeInColor;
                    fFadeAlpha = 1 - (info._fFadeInTimer / info._fFadeInDuration);
                    bFading = true;
                }
                else if (info._bFadeInNew)
                {
                    col = info._fadeInColor;
                    fFadeAlpha = info._fFadeInTimer / info._fFadeInDuration;
                    bFading = true;
                }
                else if (info._bFadeOutNew)
                {
                    col = info._fadeOutColor;
                    // A zero timer means the take has not reached its final window, so no overlay
                    // is drawn.
                    if (!Mathf.Approximately(info._fFadeOutTimer, 0f))
                    {
                        fFadeAlpha = 1 - (info._fFadeOutTimer / info._fFadeOutDuration);
                        bFading = true;
                    }
                }
                else if (info._bFadeInNext)
                {
                    col = info._fadeOutColor;
                    fFadeAlpha = info._fFadeOutTimer / info._fFadeOutDuration;
                    bFading = true;
                }

                if (Mathf.Approximately(fFadeAlpha, 0f))
                    bFading = false;

                if (bFading)
                {
                    col.a = fFadeAlpha;
                    _texFade.SetPixel(0, 0, col);
                    _texFade.Apply();
                    GUI.depth = -1000;
                    GUI.Label(new Rect(-10, -10, Screen.width + 10, Screen.height + 10), _texFade, _backgroundStyle);
                }                
            }

        }
        else if (_eGUIMode == GUIMode.Paused)
        {
        }

    }

    public void SetEnabled(bool bEnabled)
    {
        _bEnabled = bEnabled;
    }
    public void SetGUIMode(GUIMode mode)
    {
        _eGUIMode = mode;
    }

    public void EnumerateSceneCameras()
    {
        // FindObjectsOfType returns only active cameras, so cameras enabled later are not
        // registered until this runs again; each call discards all existing playback state.
        Camera[] cameras = FindObjectsOfType(typeof(Camera)) as Camera[];

        _dicCameraInfos = new Dictionary<Camera, CameraInfo>();
        _listCameras = new List<Camera>();

        foreach (Camera camera in cameras)
        {
            CameraBehaviour[] behaviours = camera.GetComponents<CameraBehaviour>();
            CameraTake[] takes = camera.GetComponents<CameraTake>();
             

            CameraInfo theInfo = new CameraInfo();
            foreach (CameraBehaviour behaviour in behaviours)
            {
                theInfo._listCameraBehaviours.Add(behaviour);
                // If several components set UseOnStart, the last one returned by GetComponents
                // wins; a start take plays from time 0 on the next Update and overrides the
                // behaviour until it ends.
                if (behaviour.UseOnStart)
                {                    
                    theInfo._activeCameraBehaviour = behaviour;
                    theInfo._activeCameraBehaviour.Reset();
                }

            }
            foreach (CameraTake take in takes)
            {
                theInfo._listCameraTakes.Add(take);
                if (take.UseOnStart)
                {
                    theInfo._activeCameraTake = take;
                }

            }
            // Cameras with neither component are left out, and the query methods treat them as
            // unknown.
            if (theInfo._listCameraTakes.Count > 0 || theInfo._listCameraBehaviours.Count > 0)
            {
                _dicCameraInfos.Add(camera, theInfo);
                _listCameras.Add(camera);
            }
        }
    }
    public int GetCameraCount()
    {
        return _listCameras.Count;
    }
    public Camera GetCamera(int nIndex)
    {
        return _listCameras[nIndex];
    }


    /// <summary>
    /// Unknown cameras give false; by default a take queued behind a cover fade also counts as
    /// active.
    /// </summary>
    public bool IsCameraTakeActive(Camera theCamera, string strTakeName, bool bCheckAlsoTakeFadingIn = true)
    {
        if (!_dicCameraInfos.ContainsKey(theCamera))
            return false;

        if (_dicCameraInfos[theCamera]._activeCameraTake != null)
        {
            if (_dicCameraInfos[theCamera]._activeCameraTake.TakeName == strTakeName)
                return true;
        }
        if (bCheckAlsoTakeFadingIn && _dicCameraInfos[theCamera]._cameraTakeIn != null)
        {
            if (_dicCameraInfos[theCamera]._cameraTakeIn.TakeName == strTakeName)
                return true;
        }

        return false;
    }
    /// <summary>
    /// The result comes from the camera's _bFinished flag, which stays true after its take ends
    /// until the next ActivateCameraTake.
    /// </summary>
    public bool IsCameraTakeFinished(Camera theCamera, string strTakeName)
    {
        if (!_dicCameraInfos.ContainsKey(theCamera))
            return false;

        if (_dicCameraInfos[theCamera]._bFinished)
            return true;
        return false;
    }
    public bool IsBehaviourActive(Camera theCamera, string strBehaviourName, bool bCheckAlsoBehaviourFadingIn = true)
    {
        if (!_dicCameraInfos.ContainsKey(theCamera))
            return false;

        // A running take overrides any behaviour, so no behaviour counts as active while one
        // plays.
        if (_dicCameraInfos[theCamera]._activeCameraTake != null)
            return false; //Shortcut

        if (_dicCameraInfos[theCamera]._activeCameraBehaviour != null)
        {
            if (_dicCameraInfos[theCamera]._activeCameraBehaviour.CameraBehaviourName == strBehaviourName)
                return true;
        }
        if (bCheckAlsoBehaviourFadingIn && _dicCameraInfos[theCamera]._cameraBehaviourIn)
        {
            if (_dicCameraInfos[theCamera]._cameraBehaviourIn.CameraBehaviourName == strBehaviourName)
                return true;
        }

        return false;
    }


    /// <summary>
    /// Switches at once with no fades and keeps the current behaviour, which resumes when the take
    /// ends. The camera must be registered, since the dictionary indexer throws otherwise; with
    /// duplicate names the last match wins because the loop does not stop.
    /// </summary>
    public void ActivateCameraTake(Camera theCamera, string strTakeName)
    {
        foreach (CameraTake take in _dicCameraInfos[theCamera]._listCameraTakes)
        {
            if (take.TakeName == strTakeName)
            {
                _dicCameraInfos[theCamera]._activeCameraTake = take;
                _dicCameraInfos[theCamera]._cameraTakeTimer = 0;
                _dicCameraInfos[theCamera]._bDontExitTake = false;
                _dicCameraInfos[theCamera]._cameraBehaviourIn = null;
                _dicCameraInfos[theCamera]._cameraTakeIn = null;
                _dicCameraInfos[theCamera]._bFadeOutPrevious = false;
                _dicCameraInfos[theCamera]._bFadeInNew = false;
                _dicCameraInfos[theCamera]._bFadeOutNew = false;
                _dicCameraInfos[theCamera]._bFadeInNext = false;
                _dicCameraInfos[theCamera]._bFinished = false;
            }
        }
    }

    /// <summary>
    /// With bFadeOutPrevious the take waits in _cameraTakeIn while the current one keeps its timer,
    /// covered in colFadeIn for fFadeInDuration, then Update swaps it in and reveals it over the
    /// same duration if bFadeInNew; otherwise it starts at time 0. colFadeOut and fFadeOutDuration
    /// serve the end-of-take fades. Null or unregistered cameras are ignored.
    /// </summary>
    public void ActivateCameraTake(Camera theCamera, string strTakeName, bool bDontExitTake, bool bFadeOutPrevious, bool bFadeInNew, bool bFadeOutNew, 
                                    bool bFadeInNext, Color colFadeIn, Color colFadeOut, float fFadeInDuration, float fFadeOutDuration)
    {
        if (_dicCameraInfos == null || theCamera == null)
            return;
        if (!_dicCameraInfos.ContainsKey(theCamera))
            return;

        foreach (CameraTake take in _dicCameraInfos[theCamera]._listCameraTakes)
        {
            if (take.TakeName == strTakeName)
            {
                _dicCameraInfos[theCamera]._cameraBehaviourIn = null;
                _dicCameraInfos[theCamera]._cameraTakeIn = bFadeOutPrevious ? take : null;
                _dicCameraInfos[theCamera]._activeCameraTake = bFadeOutPrevious ? _dicCameraInfos[theCamera]._activeCameraTake : take;                
                _dicCameraInfos[theCamera]._cameraTakeTimer = bFadeOutPrevious ? _dicCameraInfos[theCamera]._cameraTakeTimer : 0;
                _dicCameraInfos[theCamera]._bDontExitTake = bDontExitTake;
                _dicCameraInfos[theCamera]._fadeInColor = colFadeIn;
                _dicCameraInfos[theCamera]._fadeOutColor = colFadeOut;
                _dicCameraInfos[theCamera]._bFadeOutPrevious = bFadeOutPrevious;
                _dicCameraInfos[theCamera]._bFadeInNew = bFadeInNew;
                _dicCameraInfos[theCamera]._bFadeOutNew = bFadeOutNew;
                _dicCameraInfos[theCamera]._bFadeInNext = bFadeInNext;
                _dicCameraInfos[theCamera]._fFadeInDuration = fFadeInDuration;
                _dicCameraInfos[theCamera]._fFadeOutDuration = fFadeOutDuration;
                _dicCameraInfos[theCamera]._fFadeInTimer = fFadeInDuration;
                _dicCameraInfos[theCamera]._fFadeOutTimer = 0;
                _dicCameraInfos[theCamera]._bFinished = false;
            }
        }
    }



    /// <summary>
    /// With bReplaceTake the behaviour starts at once and any take is dropped; otherwise the
    /// current behaviour is cleared and the new one waits in _cameraBehaviourIn until no take is
    /// active, when Update promotes it and calls Reset again. Unregistered cameras throw.
    /// </summary>
    public void ActivateCameraBehaviour(Camera theCamera, string strBehaviourName, bool bReplaceTake = true)
    {
        foreach (CameraBehaviour behaviour in _dicCameraInfos[theCamera]._listCameraBehaviours)
        {
            if (behaviour.CameraBehaviourName == strBehaviourName)
            {
                if (bReplaceTake)
                {
                    _dicCameraInfos[theCamera]._activeCameraBehaviour = behaviour;
                    _dicCameraInfos[theCamera]._activeCameraBehaviour.Reset();
                    _dicCameraInfos[theCamera]._cameraTakeTimer = 0;
                    _dicCameraInfos[theCamera]._activeCameraTake = null;
                }
                else
                {
                    _dicCameraInfos[theCamera]._activeCameraBehaviour = null;
                    _dicCameraInfos[theCamera]._cameraBehaviourIn = behaviour;
                    _dicCameraInfos[theCamera]._cameraBehaviourIn.Reset();
                    _dicCameraInfos[theCamera]._activeCameraBehaviour = null;
                }

            }
        }
    }
    /// <summary>
    /// With bFadeOutPrevious the behaviour is queued while the current view is covered for
    /// fFadeInDuration in colFadeIn, then revealed if bFadeInNew; otherwise it switches at once.
    /// End-of-take fades are switched off, and only the first matching name is used.
    /// </summary>
    public void ActivateCameraBehaviour(Camera theCamera, string strBehaviourName, bool bFadeOutPrevious, bool bFadeInNew, Color colFadeIn, float fFadeInDuration)
    {
        foreach (CameraBehaviour behaviour in _dicCameraInfos[theCamera]._listCameraBehaviours)
        {
            if (behaviour.CameraBehaviourName == strBehaviourName)
            {
                _dicCameraInfos[theCamera]._cameraTakeIn = null;
                _dicCameraInfos[theCamera]._cameraBehaviourIn = bFadeOutPrevious ? behaviour : null;
                _dicCameraInfos[theCamera]._activeCameraBehaviour = bFadeOutPrevious ? _dicCameraInfos[theCamera]._activeCameraBehaviour : behaviour;
                // Reset goes to whichever behaviour is now active: the new one on an immediate
                // switch, the current one when covering first.
                if (_dicCameraInfos[theCamera]._activeCameraBehaviour)
                    _dicCameraInfos[theCamera]._activeCameraBehaviour.Reset();
                // A take keeps playing under a non-zero cover and is dropped at the swap. With
                // zero duration Update's fade branch never runs, so the take is dropped now and
                // the no-take branch promotes the queued behaviour.
                if (!bFadeOutPrevious || (bFadeOutPrevious && Mathf.Approximately(fFadeInDuration, 0f)))
                {
                    _dicCameraInfos[theCamera]._activeCameraTake = null;
                }
                _dicCameraInfos[theCamera]._fadeInColor = colFadeIn;
                _dicCameraInfos[theCamera]._bFadeOutPrevious = bFadeOutPrevious;
                _dicCameraInfos[theCamera]._bFadeInNew = bFadeInNew;
                _dicCameraInfos[theCamera]._bFadeOutNew = false;
                _dicCameraInfos[theCamera]._bFadeInNext = false;
                _dicCameraInfos[theCamera]._fFadeInDuration = fFadeInDuration;
                _dicCameraInfos[theCamera]._fFadeOutDuration = 0;
                _dicCameraInfos[theCamera]._fFadeInTimer = fFadeInDuration;
                _dicCameraInfos[theCamera]._fFadeOutTimer = 0;

                return;
            }
        }

        UnityEngine.Debug.Log("ActivateCameraBehaviour: " + strBehaviourName + " behaviour not found!");       
    }

    /// <summary>
    /// Returns only the active behaviour, so a queued one is not reported; null for unregistered
    /// cameras.
    /// </summary>
    public CameraBehaviour GetCurrentCameraBehaviour(Camera theCamera)
    {
        if (!_dicCameraInfos.ContainsKey(theCamera))
            return null;

        return _dicCameraInfos[theCamera]._activeCameraBehaviour;
    }
	
	/// <summary>
	/// First behaviour with the given name, or null; the camera must be registered.
	/// </summary>
	public CameraBehaviour GetCameraBehaviour ( Camera camera, string strBehaviourName )
	{
		foreach (CameraBehaviour behaviour in _dicCameraInfos[camera]._listCameraBehaviours)
        {
            if (behaviour.CameraBehaviourName == strBehaviourName)
            {
                return behaviour;
            }
        }

        return null;
	}
}
