/*
 * Broadcast-style camera that takes its position from whichever fixed anchor lies closest to the
 * ball and always aims at the ball. Update picks the anchor only while this behaviour owns the
 * camera. GetCurrentSettings then eases the camera forward from the anchor over time. It adds a
 * tilt that swells mid-shot, random rotational noise, and a zoom that narrows the FOV as the shot
 * progresses. Reset restarts the timer and restores the original camera settings.
 */
using UnityEngine;
using Framework.Utils;

public class Camera21TVBehaviour : CameraBehaviour
{
	public BasketballGame21 Game21;
  public Transform[] CameraPositions; 
  public float SmoothTimeBallFollow = 1.0f;
  public float SmoothTimeFOV = 0.2f;

  public float FOVShotStartMult = 1.0f;
  public float FOVShotEndMult = 0.4f;

  public float CameraNoiseMinFreq = 2.0f;
  public float CameraNoiseMaxFreq = 4.0f;
  public float CameraNoiseMinAmp = 3.0f;
  public float CameraNoiseMaxAmp = 10.0f;

  /// <summary>
  /// False after Awake or Reset; the next GetCurrentSettings snaps the camera's rotation straight
  /// to the look-at.
  /// </summary>
  private bool _bInitialized;
	private float _fSmoothVelocity;
  private CameraSettings _camSettings;
  private CameraSettings _camSettingsOriginal;
  /// <summary>
  /// Index into CameraPositions; -1 until Update runs, and GetCurrentSettings falls back to 0.
  /// CameraPositions needs at least one entry.
  /// </summary>
  private int _nActiveCamera;
  /// <summary>
  /// Seconds since the last Reset, summed from the caller's time steps.
  /// </summary>
  private float _fCameraTimer;
  private float _fLookAtSlerp;

  /// <summary>
  /// Per-axis noise: the previous and next random angles and the times at which each is reached;
  /// all start at zero, so the first call picks fresh targets.
  /// </summary>
  private Vector3 _v3NoiseAngleSrcValues;
  private Vector3 _v3NoiseAngleDstValues;
  private Vector3 _v3NoiseAngleSrcTimes;
  private Vector3 _v3NoiseAngleDstTimes;
	
	void Awake()
	{
		// Get cache camera used
    _bInitialized = false;
    _fSmoothVelocity = 0.0f;
    _camSettings = new CameraSettings();
    _camSettingsOriginal = GetSettings();
    _nActiveCamera = -1;
	}
	
	void Update()
	{
    // Only dedicated camera can pick new settings
    if(SingletonComponent<CameraManager>.Instance != null && SingletonComponent<CameraManager>.Instance.GetCurrentCameraBehaviour(camera) != this) return;

    // Select closest camera to ball
    int nCamera  = 0;
    float fDistance = float.MaxValue;
    // Strict comparison keeps the lowest index when two anchors are equally close.
    for(int i = 0; i < CameraPositions.Length; i++)
    {
      float fCurrentDistance = Vector3.Distance(Game21.GetBall().transform.position, CameraPositions[i].position);
      if(fCurrentDistance < fDistance)
      {
        nCamera = i;
        fDistance = fCurrentDistance;
      }
    }
    _nActiveCamera = nCamera;
	}
	
  public override CameraSettings GetCurrentSettings(float fIncSeconds)
  {
    _fCameraTimer += fIncSeconds;

    if(_nActiveCamera == -1)
    {
      _nActiveCamera = 0;
    }

    Transform tfSelectedCamera = CameraPositions[_nActiveCamera];
    _camSettings._near = _camSettingsOriginal._near;
    _camSettings._far = _camSettingsOriginal._far;
    _camSettings._FOV = _camSettingsOriginal._FOV;

    Vector3 v3Pos = Vector3.zero;
    Quaternion qRot = Quaternion.identity;

    BallBehaviour ball = Game21.GetBall();
    float fShotTime = 0.0f;
    // No ball gives 0; a ball not in a no-bounce shot gives 1; otherwise the shot's normalized
    // progress.
    if(ball) fShotTime = (!ball.IsShotInNoBounceTrajectory()) ? 1.0f : ball.GetShotNormalizedTime();
    
    // Setup position and look at
    float fCurrentSmoothBallFollow = SmoothTimeBallFollow;

    // Add sinusoidal tilt depending on shot time.
    float fFreq = 5.0f;
    float fTiltAngle = 5.0f;
    float fTiltAmp = 7.0f;

    // Get sinusoidal blend should be close to player when available and close to ball at the end.
    float fSinBlend = Mathf.Sin(Mathf.Clamp01(_fCameraTimer / fFreq) * Mathf.PI * 0.5f);

    // Set position and lookat
    const float fCamHeight = 1.0f;
    // The camera moves up to 1 unit along the anchor's forward direction as the blend grows.
    v3Pos = Vector3.Lerp(tfSelectedCamera.position, tfSelectedCamera.position + tfSelectedCamera.forward * fCamHeight, fSinBlend);
    qRot = Quaternion.LookRotation((Game21.GetBall().transform.position - v3Pos).normalized);

    // Add vertical motion to camera during fade out and in with sine function
    float fTmpTilt = fTiltAngle + Mathf.Sin(fShotTime * Mathf.PI) * fTiltAmp;
    // Negative x pitches the view upward: 5° at shot times 0 and 1, peaking at 12° halfway.
    qRot *= Quaternion.Euler(-fTmpTilt, 0.0f, 0.0f);

    // Add perlin noise to camea
    float fNoiseRotBlend = 1.0f;
    if(fSinBlend > 0.9f)
    {
      // Once the blend passes 0.9, noise fades to 10% of its strength, e.g. 0.95 gives a factor of
      // 0.55.
      fNoiseRotBlend = Mathf.Lerp(1.0f, 0.1f, Mathf.Clamp01((fSinBlend - 0.9f) / 0.1f));
    }
    qRot *= Quaternion.Euler(GetCurrentNoiseValue(CameraNoiseMinAmp, CameraNoiseMaxAmp) * fNoiseRotBlend);

    // Zoom out during shot followup to include ball and player
    if(ball != null && Game21.GetActivePlayerConsecutiveShotsCount() == 0)
    {
      // With default multipliers, shot time 0.5 gives sin(π/4) ≈ 0.71 and a FOV of about 0.58
      // times the original. Shot time 1, which also covers a ball outside a no-bounce shot, gives
      // 0.4 times.
      _camSettings._FOV = _camSettingsOriginal._FOV * Mathf.Lerp(FOVShotStartMult, FOVShotEndMult, Mathf.Clamp01(Mathf.Sin(Mathf.Clamp01(fShotTime) * Mathf.PI * 0.5f)));
    }

    // Blend to lookat positiona
    if(!_bInitialized)
    {
      transform.rotation = qRot;
      _bInitialized = true;
    }
    else
    {
      // The velocity carries over between calls, while _fLookAtSlerp is zeroed after use below.
      // Each call therefore damps from 0 and moves the rotation only part of the way from the
      // current rotation toward qRot.
      _fLookAtSlerp = Mathf.SmoothDamp(_fLookAtSlerp, 1.0f, ref _fSmoothVelocity, fCurrentSmoothBallFollow, float.PositiveInfinity, fIncSeconds);
    }

    // Save settings
    _camSettings._v3Position = v3Pos;
    _camSettings._qRotation = Quaternion.Slerp(transform.rotation, qRot, _fLookAtSlerp);
    _fLookAtSlerp = 0.0f;

    return _camSettings;
  }

  public override void Reset()
  {
    _fCameraTimer = 0.0f;
    _bInitialized = false;
    // Pushes the settings captured in Awake back onto the camera at once.
    CameraBehaviour.ApplySettings(camera, _camSettingsOriginal);
  }

  /// <summary>
  /// Returns Euler angles in degrees that drift linearly between random targets, each axis on its
  /// own schedule.
  /// </summary>
  private Vector3 GetCurrentNoiseValue(float fMinAmp, float fMaxAmp)
  {
    Vector3 v3AngleNoise = Vector3.zero;

    // X component
    if(Time.time > _v3NoiseAngleDstTimes.x)
    {
      // Ping pong values so that previous desired is the new initial
      _v3NoiseAngleSrcValues.x = _v3NoiseAngleDstValues.x;
      // Magnitude lies between fMinAmp and fMaxAmp with a random sign, e.g. 3–10 degrees either
      // way with the default amplitudes.
      _v3NoiseAngleDstValues.x = Mathf.Lerp(fMinAmp, fMaxAmp, UnityEngine.Random.value) * (UnityEngine.Random.value < 0.5f ? -1.0f : 1.0f);
      _v3NoiseAngleSrcTimes.x = _v3NoiseAngleDstTimes.x;
      // The next target time is one period ahead at a random frequency; 3 Hz gives about 0.33 s.
      _v3NoiseAngleDstTimes.x = Time.time + (1.0f / Mathf.Lerp(CameraNoiseMinFreq, CameraNoiseMaxFreq, UnityEngine.Random.value));
    }

    // Y component
    if(Time.time > _v3NoiseAngleDstTimes.y)
    {
      // Ping pong values so that previous desired is the new initial
      _v3NoiseAngleSrcValues.y = _v3NoiseAngleDstValues.y;
      _v3NoiseAngleDstValues.y = Mathf.Lerp(fMinAmp, fMaxAmp, UnityEngine.Random.value) * (UnityEngine.Random.value < 0.5f ? -1.0f : 1.0f);
      _v3NoiseAngleSrcTimes.y = _v3NoiseAngleDstTimes.y;
      _v3NoiseAngleDstTimes.y = Time.time + (1.0f / Mathf.Lerp(CameraNoiseMinFreq, CameraNoiseMaxFreq, UnityEngine.Random.value));
    }

    // Z component
    if(Time.time > _v3NoiseAngleDstTimes.z)
    {
      // Ping pong values so that previous desired is the new initial
      _v3NoiseAngleSrcValues.z = _v3NoiseAngleDstValues.z;
      _v3NoiseAngleDstValues.z = Mathf.Lerp(fMinAmp, fMaxAmp, UnityEngine.Random.value) * (UnityEngine.Random.value < 0.5f ? -1.0f : 1.0f);
      _v3NoiseAngleSrcTimes.z = _v3NoiseAngleDstTimes.z;
      _v3NoiseAngleDstTimes.z = Time.time + (1.0f / Mathf.Lerp(CameraNoiseMinFreq, CameraNoiseMaxFreq, UnityEngine.Random.value));
    }
    
    // Mathf.Lerp clamps its fraction, so the angle holds at the target if a call comes after the
    // target time.
    v3AngleNoise.x = Mathf.Lerp(_v3NoiseAngleSrcValues.x, _v3NoiseAngleDstValues.x, (Time.time - _v3NoiseAngleSrcTimes.x) / (_v3NoiseAngleDstTimes.x - _v3NoiseAngleSrcTimes.x));
    v3AngleNoise.y = Mathf.Lerp(_v3NoiseAngleSrcValues.y, _v3NoiseAngleDstValues.y, (Time.time - _v3NoiseAngleSrcTimes.y) / (_v3NoiseAngleDstTimes.y - _v3NoiseAngleSrcTimes.y));
    v3AngleNoise.z = Mathf.Lerp(_v3NoiseAngleSrcValues.z, _v3NoiseAngleDstValues.z, (Time.time - _v3NoiseAngleSrcTimes.z) / (_v3NoiseAngleDstTimes.z - _v3NoiseAngleSrcTimes.z));
    
    return v3AngleNoise;
  }
}
