/*
 * Flips the Animator's "ChangeIdle" bool at random intervals so the idle animation changes now and
 * then. The first wait uses the serialized _CheckTime; after that each wait is a whole number of
 * seconds from 10 to 19.
 */
using UnityEngine;

public class RandomIdleAnim : MonoBehaviour {

	#region EXPOSED VARIABLES
    [SerializeField] private Animator _Animat;
    [SerializeField] private int _CheckTime;
    #endregion

    #region LOCAL VARIABLES
    private float _TimeTochange;
    private bool _Change = true;
    #endregion

    #region LAUNCH METHODS

    void OnEnable()
    {
        _Animat = gameObject.GetComponent<Animator>();
        _Animat.SetBool("ChangeIdle", _Change);
        _TimeTochange = Time.time;
    }

    #endregion



    #region UPDATE METHODS

    void Update()
    {
        if (Time.time >= _TimeTochange + _CheckTime)
            {
                // Reseeds from the whole seconds of elapsed time before drawing the next interval.
                Random.seed = (int)Time.time;
                // The integer overload excludes the upper bound, so the result is 10 to 19.
                _CheckTime = (int)Random.Range(10, 20);
                _TimeTochange = Time.time;
                _Change = !_Change;
                _Animat.SetBool("ChangeIdle", _Change);
            }
    }
    #endregion

}
