/*
 * Turns repeated taps on the touch collider into a speed percentage between 0 and 100. Each press
 * adds a fixed amount and Update drains the value per second of real time. Once a press takes it
 * to 99.9 or more, ReachedMax is set, input is switched off and the value is pinned at 100. Reset
 * re-arms it for another run.
 */
using UnityEngine;

/*******************************************************************/ /*
	CScript: InputRunMinigame
/*******************************************************************/ /**
	player's running touch pressure
*/

[RequireComponent (typeof(Collider))] // requieres touch screen
public class InputRunMinigame : MonoBehaviour 
				
{			
	/***************************************************************
	 *
	 *	Variables
	 *
	 ***************************************************************/
	
	private float _fSpeedIncreasePerTap = 15.0f;
	/// <summary>
	/// With the defaults, one tap is worth 0.15 s of decay (15 / 100), so the player must tap more
	/// than about 6.7 times a second to gain speed.
	/// </summary>
	private float _fSpeedDecreasePerSecond  = 100.0f;
	
	// currentspeed
	private float _fSpeedPercentage; // <0,100>
	
	private	bool _bAllowInput = true;
	
	private bool _bReachedMax = false;
	
	/***************************************************************
	 *
	 *	Properties
	 *
	 ***************************************************************/
	public bool AllowInput 
	{ 
		get { return _bAllowInput; } 
		set { _bAllowInput = value; } 
	}
	
	public float SpeedDecreasePerSecond 
	{ 
		get { return _fSpeedDecreasePerSecond; } 
		set { _fSpeedDecreasePerSecond = value; } 
	}
	
	public float SpeedIncreasePerTap
	{ 
		get { return _fSpeedIncreasePerTap; } 
		set { _fSpeedIncreasePerTap = value; } 
	}
	
	public float SpeedPercentage 
	{ 
		get { return _fSpeedPercentage; } 
		set { _fSpeedPercentage = Mathf.Clamp (value, 0, 100 ) ; }		
	}
	
	public bool ReachedMax { get { return _bReachedMax; } }
	
	/***************************************************************
	 *
	 *	Functions
	 *
	 ***************************************************************/

	void Start () 
	{
		_fSpeedPercentage = 0.0f;
		_bReachedMax = false;
	}
	
	void Update () 
	{		
		
		// Decay runs only while input is allowed, so after ReachedMax, or when AllowInput is set
		// false from outside, the speed stays frozen at its last value.
		if (_bAllowInput) 
		{
			// reduce speed 
			_fSpeedPercentage-= _fSpeedDecreasePerSecond * RealTime.deltaTime;
			_fSpeedPercentage = Mathf.Clamp (_fSpeedPercentage, 0, 100) ;
		}
		
	}
	
	// send events from touch plane collider
	void OnPress (bool isDown)
	{
		if (_bAllowInput)
		{
			if (isDown) 
			{
				// increase speed
				_fSpeedPercentage+= _fSpeedIncreasePerTap;
			}
			
			// The check runs before clamping, so an overshoot still counts. From 90, a 15-point
			// tap gives 105, sets ReachedMax and disables input, and the clamp then stores 100. A
			// release also passes through here but adds nothing.
			if (_fSpeedPercentage>=99.9f)
			{
				_bReachedMax = true;
				_bAllowInput = false;				
			}
			
			// clamp!
			_fSpeedPercentage = Mathf.Clamp (_fSpeedPercentage, 0, 100) ;
		}
	}
		
	void OnDrag (Vector2 v2Delta) 
	{		
	}
	
	/***************************************************************/
	//	--- Utils ---
	/***************************************************************/


	public void Reset()
	{
		_bAllowInput = true;
		_bReachedMax = false;
		_fSpeedPercentage = 0.0f;
	}
	
}
