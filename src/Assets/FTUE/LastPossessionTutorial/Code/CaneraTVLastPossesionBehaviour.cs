/*
 * Drives a broadcast-style camera. Each frame, Update picks the CameraPositions entry nearest the
 * ball, but only while CameraManager reports this behaviour as current for the camera.
 * GetCurrentSettings eases that viewpoint one unit forward over five seconds and aims at the ball.
 * It then pitches the aim by an angle that peaks mid-shot and adds wandering angular noise from
 * GetCurrentNoiseValue, which fades once the forward ease nears its end. Reset rewinds the ease
 * timer, clears initialization and reapplies the camera settings captured in Awake.
 */
using UnityEngine;


/**The TV cameras are placed in this script
 */
public class CaneraTVLastPossesionBehaviour : CameraBehaviour
{
	public BasketballGameLastPossession GameLastPossession;

	public float SmoothTimeBallFollow = 1.0f;
    public float SmoothTimeFOV = 0.2f;
    public float FOVShotStartMult = 1.0f;
    public float FOVShotEndMult = 0.4f;

	public float CameraNoiseMinFreq = 2.0f;
	public float CameraNoiseMaxFreq = 4.0f;
	public float CameraNoiseMinAmp = 3.0f;
	public float CameraNoiseMaxAmp = 10.0f;

	/// <summary>
	/// Must hold at least one entry, since GetCurrentSettings indexes it even before Update has
	/// chosen one.
	/// </summary>
	public Transform[] CameraPositions;

	bool _bInitialized;
	float _fSmoothVelocity;
    /// <summary>
    /// Blend factor for the rotation slerp; it is zeroed at the end of every GetCurrentSettings
    /// call.
    /// </summary>
    float _fLookAtSlerp;
    CameraSettings _camSettings;
    CameraSettings _camSettingsOriginal;
    int _nActiveCamera;
	float _fCameraTimer;

    Vector3 _v3NoiseAngleSrcValues;
    Vector3 _v3NoiseAngleDstValues;
    Vector3 _v3NoiseAngleSrcTimes;
    Vector3 _v3NoiseAngleDstTimes;

	void Awake()
	{
		_bInitialized = false;
		_fSmoothVelocity = 0.0f;
		_camSettings = new CameraSettings();
		_camSettingsOriginal = GetSettings();
		// -1 means no viewpoint chosen yet; GetCurrentSettings falls back to index 0.
		_nActiveCamera = -1;
	}

    void Update()
    {
        // If there is no CameraManager, the selection runs anyway.
        if (CameraManager.Instance != null && CameraManager.Instance.GetCurrentCameraBehaviour(camera) != this)
        {
            return;
        }

        int nClosestCameraDist = 0;
        float fClosestCameraDist = float.MaxValue;
        // Linear nearest search; on a tie the lower index wins.
        for (int i = 0; i < CameraPositions.Length; i++)
        {
            float fDist = Vector3.Distance(GameLastPossession.GetBall().transform.position, CameraPositions[i].position);
            if (fDist < fClosestCameraDist)
            {
                nClosestCameraDist = i;
                fClosestCameraDist = fDist;
            } 
        }
        _nActiveCamera = nClosestCameraDist;
    }
	
	public override CameraSettings GetCurrentSettings(float fIncSeconds)
	{
		_fCameraTimer += fIncSeconds;

		if (_nActiveCamera == -1)
        {
            _nActiveCamera = 0;
        }
        Transform pCamTransf = CameraPositions[_nActiveCamera];

        _camSettings._near = _camSettingsOriginal._near;
        _camSettings._far = _camSettingsOriginal._far;
        _camSettings._FOV = _camSettingsOriginal._FOV;

		Vector3 v3Position = Vector3.zero;
		Quaternion qRot = Quaternion.identity;
        BallBehaviour pBall = GameLastPossession.GetBall();
		float fNormalizedTime = 0.0f;
        if (pBall)
        {
            // Outside a no-bounce shot, the time is treated as 1, giving sin(π) = 0 and so the
            // minimum look angle.
            fNormalizedTime = pBall.IsShotInNoBounceTrajectory()? pBall.GetShotNormalizedTime():1.0f;
        }

        float fSmoothTime = SmoothTimeBallFollow;

        float fAdvanceAmount = 1.0f;
		float fTransitionTime = 5.0f;
		float fMinAngle = 5.0f;
		float fMaxAngle = 7.0f;
		//lerp position after transition time is reached
		float fLerpCameraNextVal = Mathf.Sin( Mathf.Clamp01( _fCameraTimer/fTransitionTime )* Mathf.PI * 0.5f);

		// The ease is sin(clamp(timer / 5) · π/2). For example, after 2.5 s it is sin(π/4) ≈ 0.71,
		// so the camera is 0.71 units along the viewpoint's forward axis.
		v3Position = Vector3.Lerp(pCamTransf.position, pCamTransf.position + pCamTransf.forward*fAdvanceAmount, fLerpCameraNextVal);

		qRot = Quaternion.LookRotation((GameLastPossession.GetBall().transform.position - v3Position).normalized);

		// The angle ranges from 5 to 12 degrees: 5 at the start and end of a shot, and 12 at
		// normalized time 0.5.
		float fLookAngle = fMinAngle + Mathf.Sin(fNormalizedTime * Mathf.PI) * fMaxAngle;

		qRot *= Quaternion.Euler(-fLookAngle, 0, 0);

        float fNoiseMult = 1;
        // Noise stays at full strength until the ease reaches 0.9, then drops linearly to 10%. For
        // example, at 0.95 the multiplier is 0.55.
        if( fLerpCameraNextVal > 0.9f )
        {
            fNoiseMult = Mathf.Lerp(1, 0.1f, Mathf.Clamp01((fLerpCameraNextVal- 0.9f)/0.1f));
        }
		qRot *= Quaternion.Euler(GetCurrentNoiseValue(CameraNoiseMinAmp, CameraNoiseMaxAmp) * fNoiseMult);

		if(!_bInitialized)
		{
			// The first call snaps the transform to the aimed rotation so that later slerps start
			// from a sensible facing.
			transform.rotation = qRot;
			_bInitialized = true;
		}else{
			// Because _fLookAtSlerp restarts at 0 every call, each call's factor is a single
			// SmoothDamp step from 0 toward 1. Its size comes from the carried _fSmoothVelocity.
			_fLookAtSlerp = Mathf.SmoothDamp( _fLookAtSlerp, 1.0f, ref _fSmoothVelocity, fSmoothTime, Mathf.Infinity, fIncSeconds);
		}

        _camSettings._v3Position = v3Position;
		_camSettings._qRotation = Quaternion.Slerp ( transform.rotation, qRot, _fLookAtSlerp);
		_fLookAtSlerp = 0.0f;
		return _camSettings;
	}
	
	public override void Reset()
	{
		_fCameraTimer = 0.0f;
		_bInitialized = false;
        // Pushes the original near, far and FOV back onto the Unity camera.
        CameraBehaviour.ApplySettings(camera, _camSettingsOriginal);
    }

    /// <summary>
    /// Each axis independently interpolates from its previous random target to a new one. A
    /// target's magnitude is between fMinAmp and fMaxAmp, and its sign is random. A new target is
    /// drawn once Time.time passes that axis's deadline, which is set 1/frequency seconds ahead
    /// (0.25 to 0.5 s with the defaults). The noise runs on Time.time, not on fIncSeconds.
    /// </summary>
    Vector3 GetCurrentNoiseValue(float fMinAmp, float fMaxAmp)
    {
        Vector3 v3Sol = Vector3.zero;

        if (Time.time > _v3NoiseAngleDstTimes.x)
        {
            _v3NoiseAngleSrcValues.x = _v3NoiseAngleDstValues.x;
            _v3NoiseAngleDstValues.x = Mathf.Lerp(fMinAmp, fMaxAmp, Random.value) * ((Random.value < 0.5f) ? -1.0f : 1.0f);
            _v3NoiseAngleSrcTimes.x = _v3NoiseAngleDstTimes.x;
            _v3NoiseAngleDstTimes.x = Time.time + 1.0f / Mathf.Lerp(CameraNoiseMinFreq, CameraNoiseMaxFreq, Random.value);
        }

        if (Time.time > _v3NoiseAngleDstTimes.y)
        {
            _v3NoiseAngleSrcValues.y = _v3NoiseAngleDstValues.y;
            _v3NoiseAngleDstValues.y = Mathf.Lerp(fMinAmp, fMaxAmp, Random.value) * ((Random.value < 0.5f) ? -1.0f : 1.0f);
            _v3NoiseAngleSrcTimes.y = _v3NoiseAngleDstTimes.y;
            _v3NoiseAngleDstTimes.y = Time.time + 1.0f / Mathf.Lerp(CameraNoiseMinFreq, CameraNoiseMaxFreq, Random.value);
        }

        if (Time.time > _v3NoiseAngleDstTimes.z)
        {
            _v3NoiseAngleSrcValues.z = _v3NoiseAngleDstValues.z;
            _v3NoiseAngleDstValues.z = Mathf.Lerp(fMinAmp, fMaxAmp, Random.value) * ((Random.value < 0.5f) ? -1.0f : 1.0f);
            _v3NoiseAngleSrcTimes.z = _v3NoiseAngleDstTimes.z;
            _v3NoiseAngleDstTimes.z = Time.time + 1.0f / Mathf.Lerp(CameraNoiseMinFreq, CameraNoiseMaxFreq, Random.value);
        }

        // Progress is (now − start) / (deadline − start), which Mathf.Lerp clamps to 0..1. For
        // example, with start 10.0, deadline 10.4 and now 10.1, the result is a quarter of the way
        // to the target.
        v3Sol.x = Mathf.Lerp(_v3NoiseAngleSrcValues.x, _v3NoiseAngleDstValues.x, (Time.time - _v3NoiseAngleSrcTimes.x) / (_v3NoiseAngleDstTimes.x - _v3NoiseAngleSrcTimes.x));
        v3Sol.y = Mathf.Lerp(_v3NoiseAngleSrcValues.y, _v3NoiseAngleDstValues.y, (Time.time - _v3NoiseAngleSrcTimes.y) / (_v3NoiseAngleDstTimes.y - _v3NoiseAngleSrcTimes.y));
        v3Sol.z = Mathf.Lerp(_v3NoiseAngleSrcValues.z, _v3NoiseAngleDstValues.z, (Time.time - _v3NoiseAngleSrcTimes.z) / (_v3NoiseAngleDstTimes.z - _v3NoiseAngleSrcTimes.z));

        return v3Sol;
    }

}
