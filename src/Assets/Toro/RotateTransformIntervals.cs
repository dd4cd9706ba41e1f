/*
 * Snaps the target's world rotation about Z in fixed steps: every Frequency seconds it advances by
 * DegreesJump, starting at StartDegrees.
 */
using UnityEngine;

public class RotateTransformIntervals : MonoBehaviour {
    
    public Transform target;
    public float StartDegrees;
    public float DegreesJump = 45;
    public float Frequency = 1;
    
    void Update() 
    {
        if(target != null)
        {
            // Frequency acts as a period in seconds: with 0, 45 and 1, Time.time 2.7 floors to
            // step 2, giving 90 degrees; any X and Y rotation is overwritten.
            target.gameObject.transform.rotation = Quaternion.Euler(0, 0, StartDegrees + (Mathf.FloorToInt(Time.time / Frequency) * DegreesJump));
        }
    }
}
