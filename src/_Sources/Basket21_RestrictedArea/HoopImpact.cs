using UnityEngine;

public class HoopImpact : MonoBehaviour
{
    //# This Is Not Being Used Currently, This is just in case we need to add more to the collider #
    public GameObject ObjectToAnimate; //# Object You Don't Want To Animate But Might Want To Affect In Some Other Way #

    // Use this for initialization
    void Start()
    {
    }

    void OnTriggerEnter(Collider other)
    {
        // Matching is by exact object name, so a renamed ball or a clone with another suffix never
        // enters this branch.
        if (other.gameObject.name == "Ball" || other.gameObject.name == "Ball Normal(Clone)" || other.gameObject.name == "Ball Double(Clone)") //# Ball Object That Passes Through This Collider #
        {
        }
    }
}
