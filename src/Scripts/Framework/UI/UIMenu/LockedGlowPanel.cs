/*
 * Cycles a list of localization keys through two labels while replaying one named animation, so
 * each pass of the animation shows a new pair of keys. OnEnable puts the first key on this
 * object's UILocalize and the second on _MSG2. After that, each frame in which the animation is
 * not playing moves the index forward with wraparound. It then gives this object's label the
 * previous key and _MSG2 the current one, refreshes both and plays the animation again.
 */
using UnityEngine;

public class LockedGlowPanel : MonoBehaviour {

	#region EXPOSED VARIABLES
    [SerializeField] private UILocalize _MSG2;
    [SerializeField] private string[] _TextList; 
    [SerializeField] private string _Animation;
    #endregion


    #region LOCAL VARIABLES
    private int _Ind;
    private UILocalize _LocalizeComponent;
    private Animation _Anim;
    #endregion


    #region LAUNCHING METHODS
    void OnEnable()
    {
        _LocalizeComponent = gameObject.GetComponent<UILocalize>();
        if (_TextList[0] != null)
        {
           
            // _MSG2 always shows the key one step ahead of this object's label.
            _Ind = 1;
            _LocalizeComponent.key = _TextList[0];
            _MSG2.key = _TextList[_Ind];
        }   
    }
    #endregion
    #region UPDATE METHODS

    void Update()
    {
        CheckLabel();
         _Anim = gameObject.GetComponent<Animation>();
         if (!_Anim.IsPlaying((_Animation)))
        {
            // With three keys the index runs 1, 2, 0, 1 and so on; at 0 this label gets key 2 and
            // _MSG2 gets key 0.
            _Ind = _Ind + 1;
            if (_Ind == _TextList.Length)
            {
                _Ind = 0;
            }
            if (_Ind == 0) 
            {
                    _LocalizeComponent.key = _TextList[_TextList.Length - 1];
                    // Turning the component off and on again re-runs its enable handling, so the
                    // newly set key is shown.
                    _LocalizeComponent.enabled = false;
                    _LocalizeComponent.enabled = true;
                    _MSG2.key = _TextList[_Ind];
                    _MSG2.enabled = false;
                    _MSG2.enabled = true;
                    _Anim.Play( _Animation);
            }
            else
            {
                if (_Ind != 0)
                {
                    _LocalizeComponent.key = _TextList[_Ind-1];
                    _LocalizeComponent.enabled = false;
                    _LocalizeComponent.enabled = true;
                    _MSG2.key = _TextList[_Ind];
                    _MSG2.enabled = false;
                    _MSG2.enabled = true;
                    _Anim.Play( _Animation);
                } 
            }           
        }
    }
    #endregion


    #region LOCAL METHODS
    private void CheckLabel()
    {

    }
    #endregion

}
