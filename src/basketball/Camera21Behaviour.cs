/*
 * Computes a follow camera that sits behind the player, on the far side from a target object, and
 * looks at that target. The first call snaps into place. Later calls smooth the position with
 * SmoothDamp and apply an optional horizontal look and a fixed tilt.
 */
using UnityEngine;

public class Camera21Behaviour : CameraBehaviour
{
	public BasketballGame21 GameObjectLogic;
	public GameObject GameObjectTarget;
	public Transform TransformPlayer; 

	public float DistanceFromPlayer;
	public float Height;
	public float HorizontalTranslation;
	public float TiltAngle;
	public float SmoothTime = 1.0f;

	public float SpecialShotFOVMultiplier = 0.5f;

	/// <summary>
	/// False until the first GetCurrentSettings call, which places the camera without smoothing;
	/// Reset leaves it set.
	/// </summary>
	private bool _bInitialized;
	private Vector3 _v3SmoothVelocity;
	private CameraSettings _camSettings;
	private CameraSettings _camOriginalSettings;

	private bool _bLookAtHorizontal;

	void Awake()
	{
		// Get cache camera used
    _bInitialized = false;
    _v3SmoothVelocity = Vector3.zero;
    _camSettings = new CameraSettings();
    // Near, far and FOV are copied from the camera's settings at Awake on every later frame.
    _camOriginalSettings = GetSettings(camera);
		_bLookAtHorizontal = false;
	}

  public override CameraSettings GetCurrentSettings(float fIncSeconds)
	{
		Vector3 v3BackVector = (TransformPlayer.position - GameObjectTarget.transform.position).normalized;
		v3BackVector.y = 0.0f;
		Vector3 v3CamPosition = TransformPlayer.position + v3BackVector * DistanceFromPlayer + new Vector3(0.0f, Height, 0.0f);
		// The cross product with up gives a horizontal side vector, so HorizontalTranslation
		// shifts the camera sideways.
		v3CamPosition += Vector3.Cross(Vector3.up, v3BackVector) * HorizontalTranslation;
		
		Vector3 v3LookAtPoint = GameObjectTarget.transform.position;
		
		if(!_bInitialized)
		{
			_bInitialized = true;
		}
		else
		{
			// Damping starts from the camera's actual position and uses the caller's time step
			// rather than Time.deltaTime.
			v3CamPosition = Vector3.SmoothDamp(transform.position, v3CamPosition, ref _v3SmoothVelocity, SmoothTime, float.PositiveInfinity, fIncSeconds);
		}

		// Calculate final look at rotation
		Vector3 v3ForwardLook = (v3LookAtPoint - v3CamPosition).normalized;
		if(_bLookAtHorizontal)
		{
			// Clearing y and renormalizing removes pitch, so the view stays level with the
			// horizon.
			v3ForwardLook.y = 0.0f;
			v3ForwardLook.Normalize();
		}

		// Update setting
		Quaternion qFinalRotation = Quaternion.LookRotation(v3ForwardLook);

    float fCamFOV = _camOriginalSettings._FOV; 
    
    BallBehaviour ball = GameObjectLogic.GetBall();

		// Save settings
		_camSettings._v3Position = v3CamPosition;
    _camSettings._qRotation = qFinalRotation;
    _camSettings._near = _camOriginalSettings._near;
    _camSettings._far = _camOriginalSettings._far;
    _camSettings._FOV = fCamFOV;
    // Tilt is applied after the look-at, about the camera's local x axis.
    _camSettings._qRotation = _camSettings._qRotation * Quaternion.Euler(TiltAngle, 0.0f, 0.0f);
		
		return _camSettings;
	}
	
  public override void Reset()
  {
  }

  public void SetLookAtHorizontal(bool bActive)
  {
    _bLookAtHorizontal = bActive;
  }
}
