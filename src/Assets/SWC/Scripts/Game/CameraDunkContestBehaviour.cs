/*
 * Gives the dunk contest a fixed camera. Awake takes one snapshot of the camera's settings, and
 * GetCurrentSettings returns that same snapshot on every call whatever time has passed, so the
 * camera keeps its starting setup. Reset has nothing to restore.
 */
using UnityEngine;
using Framework;

/// <summary>  
/// CScript: CameraDunkContestBehaviour 
/// </summary>
public class CameraDunkContestBehaviour : CameraBehaviour
{			
	/***************************************************************
	 *
	 *	Variables
	 *
	 ***************************************************************/	
	
	public BasketballGameDunkContest GameObjectLogic;
		
	private CameraSettings _camOriginalSettings;
		
	/***************************************************************
	 *
	 *	Functions
	 *
	 ***************************************************************/
		
	
	void Awake()
	{
		// save cam settings
		_camOriginalSettings = CameraBehaviour.GetSettings(camera);					
	}

	/***************************************************************/
	
    public override CameraSettings GetCurrentSettings(float fIncSeconds)
	{
		// fIncSeconds plays no part here; the result depends only on what Awake captured.
		return _camOriginalSettings;
	}

	/***************************************************************/

	public override void Reset()
	{
	}	
}
