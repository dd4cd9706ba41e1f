/*
 * Draws a vertical attack bar made of three fill sprites, sized by the fail and good percentages
 * and the remaining perfect share, plus a marker that slides to PercentGameDunk. OnEnable reads
 * the bar height and the MIN_Pt and MAX_Pt child positions, then parks the marker at the bottom.
 * Setting PercentGameDunk picks a target and restarts a 0.1-second real-time slide. Update resizes
 * the fills, moves the marker and shows _BAR_FxShoot when it lands. ExecuteInEditMode makes this
 * run in the editor too.
 */
using UnityEngine;
using Framework;


[ExecuteInEditMode]
public class Slamdunk_PercentBar : MonoBehaviour
{
    //ATTACK BAR RELATED EXPOSED VARIABLES
    #region EXPOSED VARIABLES
    [SerializeField] private UISprite _fillFail;
    [SerializeField] private UISprite _fillGood;
    [SerializeField] private UISprite _fillPerfect;
    [SerializeField] private GameObject _BAR_game;
    [SerializeField] private GameObject _BAR_FxShoot;
    [SerializeField] private float _PERCENT_Fail;
    [SerializeField] private float _PERCENT_Good;
    [SerializeField] private float _PERCENT_GameDunk;
    #endregion

    #region ATTACK BAR RELATED LOCAL VARIABLES
    private UISprite _SizeBox;
    private float _startPos;
    private float _finalPos;
    private float _MIN_y;
    private float _MAX_y;
    float T0;
    private int _size;
    #endregion


    //ATTACK BAR RELATED LOCAL PROPERTIES
    #region ATTACK BAR RELATED PROPERTIES
    public float PercentFail
    {
        set { _PERCENT_Fail = value; }
        get { return _PERCENT_Fail; }
    }

    public float PercentGood
    {
        set { _PERCENT_Good = value; }
        get { return _PERCENT_Good; }
    }

    public float PercentGameDunk
    {
        set
        {
            _PERCENT_GameDunk = value;
            // The span equals _MAX_y - _MIN_y only while _MIN_y is at or below zero; with -100 and
            // 100 it is 200, so 50 percent puts the target at 0.
            float _Total = _MAX_y + Mathf.Abs(_MIN_y);
            // The slide starts from wherever the marker is now, even in the middle of a slide.
            _startPos = _BAR_game.transform.localPosition.y;
            _finalPos = _MIN_y + ((_Total / 100) * _PERCENT_GameDunk);
            T0 = Time.realtimeSinceStartup;
        }
        get { return _PERCENT_GameDunk; }
    }
    #endregion



    //ATTAKC BAR RELATED LAUNCHING METHODS
    #region ATTACK BAR RELATED LAUNCHING METHODS
    void OnEnable()
    {
        Transform tr = gameObject.transform.FindChild("Background_Brd");
        _SizeBox = tr.gameObject.GetComponent<UISprite>();
        _size = _SizeBox.height;
        tr = gameObject.transform.FindChild("MIN_Pt");
        _MIN_y = tr.transform.localPosition.y;
        tr = gameObject.transform.FindChild("MAX_Pt");
        _MAX_y = tr.transform.localPosition.y;
        _startPos = _MIN_y;
        _finalPos = _MIN_y;
        _PERCENT_GameDunk = 0.0f;
       _BAR_game.transform.localPosition = new Vector3(0.0f, _finalPos, 0.0f);
        T0 = Time.realtimeSinceStartup;
    }
    #endregion


    //ATTAKC BAR RELATED UPDATE METHODS
    #region ATTACK BAR RELATED UPDATE METHODS
    void Update()
    {
        if (_SizeBox != null)
        {
            _size = _SizeBox.height;
            _fillFail.height = (int)(_size / 100f * _PERCENT_Fail);
            _fillGood.height = (int)(_size / 100f * _PERCENT_Good);
            // Perfect fills what is left: with height 200, fail 30 and good 50, the fills are 60,
            // 100 and 40 pixels, truncated to whole numbers.
            float _FinalPer = 100 - (_PERCENT_Good + _PERCENT_Fail);
            _fillPerfect.height = (int)(_size / 100f * _FinalPer);
        }
        // Real time keeps the slide running regardless of the game's time scale.
        float T = Time.realtimeSinceStartup - T0;
        float duration = 0.1f;
        float per = T / duration;

        if (per < 1.0f)
        {
            float val = Mathf.Lerp(_startPos, _finalPos, per);
            _BAR_game.transform.localPosition = new Vector3(0.0f, val, 0.0f);
        }
        else
            if (_BAR_game.transform.localPosition != new Vector3(0.0f, _finalPos, 0.0f))
            {
                _BAR_game.transform.localPosition = new Vector3(0.0f, _finalPos, 0.0f);
                _BAR_FxShoot.SetActive(true);
            }
    }
    #endregion
}
