/*
 * Plays the results splash for one rating: after a delay the ball flies in, then spins while the
 * rating text appears and a flash hops between points, and after that a click can close it.
 * OnEnable hides every part, applies the rating through SetLabel and starts LaunchDelay. The
 * coroutine shows the fade and the ball and sets _AnimEnds; Update then starts the spin, text and
 * flash, and sets _finish when the flash time runs out. A click after that, unless _No_SKIP is
 * set, calls Skip_Res. The object deactivates once the ball's out animation ends, or at once
 * whenever none of _resultsScreens is active.
 */
using UnityEngine;
using System.Collections;
using Framework;
using Framework.Audio;
using RalreVio;

public class Results_BallBehaviour : MonoBehaviour {

    /// <summary>
    /// Order matters: each value's position, 0 to 3, indexes the flash times, flash intervals and
    /// text colors arrays in SetLabel.
    /// </summary>
    public enum _ResultFeedback
    {
        Regular,
        Bien,
        Muy_Bien,
        Perfecto,
    }

    #region EXPOSED VARIABLES
    [SerializeField] private GameObject _Ball_Results;
    [SerializeField] private GameObject _Results_Text;
    [SerializeField] private GameObject _Results_Fade;
    [SerializeField] private float _LauchDelay;
    [SerializeField] private GameObject _Flash2D;
    /// <summary>
    /// Seconds between flash hops, one per rating; this array and the two below need at least four
    /// entries.
    /// </summary>
    [SerializeField] private float[] _Flash_Fracciones;
    /// <summary>
    /// Total seconds the flash runs, one per rating.
    /// </summary>
    [SerializeField] private float[] _Flash_Times;
    [SerializeField] private Color[] _Text_Colors;
    [SerializeField] private Transform[] _Flash_Points;
    [SerializeField] private GameObject[] _resultsScreens;
    [SerializeField] private _ResultFeedback _Result_MSG;
    [SerializeField] private bool _No_SKIP;
    #endregion
    #region LOCAL VARIABLES
    private Animation _Ball_Anim, _Text_Anim;
    private UILocalize _Text_Label;
    private UILabel _Text_Feed;
    /// <summary>
    /// _AnimEnds marks that the ball's in animation has started, _flashFlag a running flash and
    /// Close_Splash a started close; _finish becomes true once the flash ends.
    /// </summary>
    private bool _finish, _AnimEnds, _flashFlag, Close_Splash;
    private int _pos;
    private float _To, _Tf;
    private float _Flash_Time;
    private float _Flash_Fraccion;
    #endregion

    public bool IsFinishAnimation
    {
        get { return _finish; }
    }



    #region LAUNCH METHODS
    void OnEnable()
    {
        _Ball_Results.SetActive(false);
        _Results_Text.SetActive(false);
        ScreenUtils.ShowGameObject(_Results_Fade, false);
        _Flash2D.SetActive(false);
        _AnimEnds = false;
        _flashFlag = false;
        Close_Splash = false;
        _finish = false;
        // Must be set before SetLabel, which colors this label.
        _Text_Feed = _Results_Text.GetComponent<UILabel>();
        
        SetLabel(_Result_MSG);
        StartCoroutine(LaunchDelay(_LauchDelay));
    }
    #endregion

    #region UPDATE METHODS
    void Update()
    {
        bool ha = false; 
        // With an empty _resultsScreens array no screen counts as active, so the splash
        // deactivates on its first frame.
        foreach (GameObject go in _resultsScreens)
        {
            if (go.activeSelf)
            {
                ha = true; 
                break;
            }
        }

        if(!ha)
        {
            gameObject.SetActive(false);
        }

        if (_AnimEnds)
        {
            // Runs once, because _AnimEnds is cleared below; the spin, sound and text start only
            // when the in animation first ends.
            if (!_Ball_Anim.IsPlaying("Results_Shot_Ball_IN"))
            {
                AudioManager.Instance.CreateAudioAndPlay(GlobalParams._sndResultSplash, GlobalParams._sndChannelGameFX, false, null);
                _Ball_Anim.Play("Results_Shot_Ball_Rotation");
                _Results_Text.SetActive(true);
                _Text_Anim = _Results_Text.GetComponent<Animation>();
                _Text_Anim.Play("Results_Shot_Text");
                _Flash2D.SetActive(true);
                _pos = 0;
                // Example: with an interval of 0.1 and a flash time of 1, the flash hops about ten
                // times before _finish is set.
                _To = Time.time + _Flash_Fraccion;
                _Tf = Time.time + _Flash_Time;
                _flashFlag = true;
                _AnimEnds = false;
            }
        }
        if (_flashFlag)
        {
            if (Time.time < _Tf)
            {
                LaunchFlashShot();
            }
            else
            {
                _flashFlag = false;
                _Flash2D.SetActive(false);
                _finish = true;
            }
        }

        // Clicks count only after the flash has ended.
        if (Input.GetMouseButtonDown(0) && !_No_SKIP && _finish)
        {
            Debug.Log("SKIP!!!!");
            Skip_Res();
        }

        if (Close_Splash)
        {
            // Deactivation waits for the out animation that Skip_Res started.
            if (!_Ball_Anim.IsPlaying("Results_Shot_Ball_OUT"))
            {
                gameObject.SetActive(false);
            }
        }
    }
    #endregion


    #region COROUTINES

    public IEnumerator LaunchDelay(float Delay)
    {
            yield return new WaitForSeconds(Delay);
            ScreenUtils.ShowGameObject(_Results_Fade, true);
            _AnimEnds = true;
            _Ball_Results.SetActive(true);
            _Ball_Anim = _Ball_Results.GetComponent<Animation>();
            _Ball_Anim.Play("Results_Shot_Ball_IN");
        
    }

    #endregion


    #region LOCAL METHODS

    public void Skip_Res()
    {
        StopCoroutine("LaunchDelay");
        Close_Splash = true;
        _Text_Anim.Play("Results_Shot_Text_OUT");
        _Ball_Anim.Play("Results_Shot_Ball_OUT");
    }

    /// <summary>
    /// Public so the rating can be changed after enabling. It sets the text key, flash timing and
    /// text color together; a value outside the four cases leaves all of them unchanged.
    /// </summary>
    public void SetLabel(_ResultFeedback _Etiqueta)
    {
        _Result_MSG = _Etiqueta;
        _Text_Label = _Results_Text.GetComponent<UILocalize>();
        switch (_Result_MSG)
        {
            case _ResultFeedback.Regular:
                _Text_Label.key = "_VICTORY_MSG1";
                _Flash_Time = _Flash_Times[0];
                _Flash_Fraccion = _Flash_Fracciones[0];
                _Text_Feed.color = _Text_Colors[0];
                break;
            case _ResultFeedback.Bien:
                _Text_Label.key = "_VICTORY_MSG2";
                _Flash_Time = _Flash_Times[1];
                _Flash_Fraccion = _Flash_Fracciones[1];
                _Text_Feed.color = _Text_Colors[1];
                break;
            case _ResultFeedback.Muy_Bien:
                _Text_Label.key = "_VICTORY_MSG3";
                _Flash_Time = _Flash_Times[2];
                _Flash_Fraccion = _Flash_Fracciones[2];
                _Text_Feed.color = _Text_Colors[2];
                break;
            case _ResultFeedback.Perfecto:
                _Text_Label.key = "_VICTORY_MSG_PERFECT";
                _Flash_Time = _Flash_Times[3];
                _Flash_Fraccion = _Flash_Fracciones[3];
                _Text_Feed.color = _Text_Colors[3];
                break;
            default:
                break;
        }
    }

    private void LaunchFlashShot()
    {
        // Hops only once the interval since the last hop has passed; with three points the flash
        // visits 0, 1, 2, 0 and so on.
        if (Time.time >= _To)
        {
            _Flash2D.transform.position = _Flash_Points[_pos].position;
            _pos++;
            _To = Time.time + _Flash_Fraccion;
            if (_pos == _Flash_Points.Length)
            {
                _pos = 0;
            }
        }
    }

    #endregion
}
