/*
 * Shows a run meter made of a fill sprite, whose fill amount and color follow PercentRun, plus
 * good and perfect indicators placed along the bar. OnEnable reads the y positions of the MIN_run
 * and MAX_run children. It must run before the percentage setters, which place the indicators from
 * that span.
 */
using UnityEngine;


public class Slamdunk_RunBar : MonoBehaviour
{
    //RUNBAR EXPOSED VARIABLES
    #region EXPOSED VARIABLES
    [SerializeField] private GameObject _GoodInd;
    [SerializeField] private GameObject _PerfectInd;
    [SerializeField] private UISprite _BAR_game;
    [SerializeField] private float _PERCENT_Perfect;
    [SerializeField] private float _PERCENT_Good;
    [SerializeField] private float _PERCENT_Run;
    [SerializeField] private Color _FailColor;
    [SerializeField] private Color _OKColor;
    [SerializeField] private Color _PerfectColor;
    #endregion

    #region RUNBAR LOCAL VARIABLES
    private float _TotalWidth;
    private float _MIN_y;
    private float _MAX_y;
    #endregion


    //RUNBAR RELATED PROPERTIES
    #region RUNBAR RELATED PROPERTIES
    public float PercentPerfect
    {
        set
        {
            _PERCENT_Perfect = value;
            // Example: with MIN_run at -50 and MAX_run at 150 the span is 200, so 40 percent puts
            // the indicator at -50 + 80 = 30.
            float _PerLocal = (_TotalWidth / 100) * _PERCENT_Perfect;
            _PerfectInd.transform.localPosition = new Vector3(0.0f, _MIN_y + _PerLocal, 0.0f);
        }
        get { return _PERCENT_Perfect; }
    }

    public float PercentGood
    {
        set
        {
            _PERCENT_Good = value;
            float _PerLocal = (_TotalWidth / 100) * _PERCENT_Good;
            _GoodInd.transform.localPosition = new Vector3(0.0f, _MIN_y + _PerLocal, 0.0f);
        }
        get { return _PERCENT_Good; }
    }

    public float PercentRun
    {
        set
        {
            _PERCENT_Run = value;
            // A percentage of 0 to 100 maps to a fill amount of 0 to 1.
            _BAR_game.fillAmount = _PERCENT_Run / 100;
            // The colors assume good is not above perfect. With good 40 and perfect 80, a run of
            // 30 shows fail, 60 shows OK and 80 shows perfect; if good were above perfect, the OK
            // color could never show.
            if (_PERCENT_Run < _PERCENT_Good)
            {
                _BAR_game.color = _FailColor;
            }
            else
                if (_PERCENT_Run < _PERCENT_Perfect)
                {
                    _BAR_game.color = _OKColor;
                }
                else
                    _BAR_game.color = _PerfectColor;
        }
        get { return _PERCENT_Run; }
    }
    #endregion



    //RUNBAR LAUNCHING METHODS
    #region RUNBAR LAUNCHING METHODS

    void OnEnable()
    {
        Transform tr = gameObject.transform.FindChild("MIN_run");
        _MIN_y = tr.transform.localPosition.y;
        tr = gameObject.transform.FindChild("MAX_run");
        _MAX_y = tr.transform.localPosition.y;

        _TotalWidth = _MAX_y + Mathf.Abs(_MIN_y);
    }

    #endregion

}
