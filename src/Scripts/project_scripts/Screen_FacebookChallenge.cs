using UnityEngine;

/// <summary>
/// Start and Update hold no code, so this component does nothing at runtime.
/// </summary>
public class Screen_FacebookChallenge : MonoBehaviour
{
    
	// Use this for initialization
	void Start ()
	{
        
	}
	
	// Update is called once per frame
	void Update ()
	{
        
	}
}
