/*
 * On every left mouse press, sends the message Skip_Intro to the assigned intro object.
 */
using UnityEngine;

public class SkipIntro : MonoBehaviour {

    public GameObject _Intro_Behaviour;
    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            Debug.Log("SKIP!!!!");
            _Intro_Behaviour.SendMessage("Skip_Intro");
        }
    }


}
