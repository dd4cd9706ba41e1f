/*
 * Computes the camera settings for each frame of a last-possession scene. By default the camera
 * sits at InitialPosition and looks at the active player's chest, or at the ball while the ball
 * renders. While the HUD's dribbling minigame runs, it orbits the active player and writes its own
 * transform directly. While the pass minigame runs, it looks at the midpoint between players 1 and
 * 2. Position is eased with SmoothDamp after the first call, and rotation is slerped from the
 * transform's current rotation. Near, far and FOV are copied from the settings captured in Awake.
 */
using UnityEngine;
public class CameraLastPossessionBehaviour : CameraBehaviour
{
	public BasketballGameLastPossession GameObjectLogic;
	public Transform InitialPosition;
	public float DistanceFromPlayerBulletTime = 4.0f;
	public float SpeedBulletTime = 0.1f;
	public float HeightBulletTime = 2.0f;
	
	public float SmoothTime = 1.0f;
	public float CameraSlerp = 0.5f;
	public float CameraSlerpBall = 0.02f;
	bool _bInitialized;
	Vector3 _v3SmoothVelocity;
	CameraSettings _camSettings;
	CameraSettings _camOriginalSettings;
	float _fTime;

	void Awake()
	{
		_bInitialized = false;
		_v3SmoothVelocity = Vector3.zero;
		_camSettings = new CameraSettings();
		// Snapshot taken once; every later result reuses its near, far and FOV values unchanged.
		_camOriginalSettings = GetSettings(camera);
		_fTime = 0;
	}
	
	public override CameraSettings GetCurrentSettings(float fIncSeconds)
	{
        //////////////////BULLET TIME
		_fTime+=fIncSeconds;
        Vector3 v3Pos = InitialPosition.position;

        Vector3 v3LookAt = GameObjectLogic.GetActivePlayerLastPossession().GetPlayerGameObject().
            GetComponent<Animator>().GetBoneTransform(HumanBodyBones.Chest).position;

        v3LookAt.y = 0;
        if (GameObjectLogic.GetBall().renderer.enabled)
        {
            v3LookAt = GameObjectLogic.GetBall().transform.position;
        }
        // Whichever target was picked, its height is forced to 3 units, so only its x and z
        // survive unless the dribbling branch replaces the target.
        v3LookAt.y = 3.0f;
        
        Screen_LastPossessionHUDBehaviour pLPGUI = GameScreenManager.Instance.GetScreen((int)GameScreenManager.ScreenID.HUDLastPossession).GetComponent<Screen_LastPossessionHUDBehaviour>();

        if (pLPGUI.IsDribblingMinigameEnabled)
        {
            // Orbit angle grows by about 0.314 rad per second of accumulated time, so one lap
            // takes about 20 s. For example, at _fTime = 5 the angle is about 1.57 and the offset
            // is about (4, 2, 0) with the default distance and height.
            v3Pos = new Vector3(Mathf.Sin(_fTime*3.14f*0.1f) *DistanceFromPlayerBulletTime ,HeightBulletTime, Mathf.Cos(_fTime*3.14f*0.1f)*DistanceFromPlayerBulletTime);
            v3Pos += GameObjectLogic.GetActivePlayerLastPossession().Position;
            v3LookAt = GameObjectLogic.GetActivePlayerLastPossession().Position + Vector3.up;

            Quaternion  qRot = Quaternion.LookRotation((v3LookAt - v3Pos).normalized);

            // Writing the transform here means the SmoothDamp and Slerp below start from this same
            // point and facing, so the orbit is not eased.
            transform.position = v3Pos ;
            transform.rotation = qRot;

        }
        else if (pLPGUI.IsPassMinigameEnabled)
        {
            v3LookAt = (GameObjectLogic.GetPlayer(1).Position+GameObjectLogic.GetPlayer(2).Position)*0.5f;
        }
        if(_bInitialized)
        {
            // The first call takes the target as is, so the camera does not sweep in from wherever
            // it was left.
            v3Pos = Vector3.SmoothDamp(transform.position, v3Pos, ref _v3SmoothVelocity, SmoothTime, Mathf.Infinity, fIncSeconds);
        }else{
            _bInitialized = true;
        }
		Vector3 v3Dir = (v3LookAt - v3Pos).normalized;
        Quaternion qDesiredRot = Quaternion.LookRotation(v3Dir);
	    float fDesiredFOV = _camOriginalSettings._FOV;
        BallBehaviour pBall = GameObjectLogic.GetBall();

		_camSettings._v3Position = v3Pos;
		_camSettings._near = _camOriginalSettings._near;
        _camSettings._far = _camOriginalSettings._far;
		_camSettings._FOV = fDesiredFOV;
        // The slerp factor is CameraSlerpBall while the ball renders and CameraSlerp otherwise;
        // each call moves that fraction of the way from the current rotation.
        float fCameraSlep = GameObjectLogic.GetBall().renderer.enabled ? CameraSlerpBall : CameraSlerp;
        _camSettings._qRotation = Quaternion.Slerp(transform.rotation, qDesiredRot, fCameraSlep);
		
		return _camSettings;
	}
	
	public override void Reset()
	{
        // Only the orbit clock is rewound; _bInitialized and the smoothing velocity keep their
        // values.
        _fTime = 0.0f;
    }
}
