/*
 * Moves a transform's local y along a sine wave, with Amplitude as its height and SPeed as cycles
 * per second.
 */
using UnityEngine;

public class SenoidalMovementBehaviour : MonoBehaviour 
{
	public Transform Transform;
	public float Amplitude = 1.0f;
	public float SPeed = 1.0f;
	
	void Update () 
	{
		if (Transform)
		{
			Vector3 p = Transform.localPosition;
			p.y = Amplitude * Mathf.Sin(SPeed * Time.timeSinceLevelLoad * 2.0f * Mathf.PI);
			Transform.localPosition = p;
		}
	}
}
