/*
 * Records whether the touch plane collider is pressed right now. OnPress stores the flag it
 * receives, IsDown exposes it, and Reset clears it. Start also calls Reset, so the state begins
 * released. Drag events and the per-frame update carry no logic.
 */
using UnityEngine;

/*******************************************************************/ /*
	CScript: InputGestureMinigame
/*******************************************************************/ /**
*/
[RequireComponent (typeof(Collider))] // requieres touch screen
public class InputGestureMinigame : MonoBehaviour 
				
{			
	/***************************************************************
	 *
	 *	Variables
	 *
	 ***************************************************************/
	
	private bool _bIsDown;
		
	/***************************************************************
	 *
	 *	Properties
	 *
	 ***************************************************************/
	
	public bool IsDown { get { return _bIsDown; } }
	
	/***************************************************************
	 *
	 *	Functions
	 *
	 ***************************************************************/

	void Start () 
	{
		Reset();
	}
	
	void Update () 
	{					
	}
	
	// send events from touch plane collider
	void OnPress (bool isDown)
	{		
		_bIsDown = isDown;
	}
		
	void OnDrag (Vector2 v2Delta) 
	{		
	}
	
	/***************************************************************/
	//	--- Utils ---
	/***************************************************************/

	public void Reset()
	{
		// This does not wait for a release event, so a finger that is still down reads as released
		// until the next press arrives.
		_bIsDown = false;
	}
	
}
