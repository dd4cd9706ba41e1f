/*
 * Drives one basketball player's scene object: its facing, walking to a point or following a
 * transform, holding and releasing the ball, hand IK while picking up the ball, three-point checks
 * and the Animator shot states. A shot runs in order. AttachBallToHand links the ball to the
 * dummy-ball helper and lets the controller shoot. SetShotAnimationState scrubs a frozen shot clip
 * as input changes. Shoot stores the result and plays the clip on. NeedsToShootBall reports when
 * the clip passes the release point, and then DetachBallAndShoot hands the ball to its flight. Set
 * the shot clip name and prepare duration before scrubbing or shooting.
 */
using UnityEngine;
using System;
using System.Linq;

using Framework.Utils;

namespace RalreVio {
public abstract class BasketballPlayerShoot : BasketballPlayer
{
#region PUBLIC FIELDS

	/// <summary>
	/// The state names carry the layer prefix because they are hashed with Animator.StringToHash
	/// and passed to CrossFade. They must match the controller's state paths exactly.
	/// </summary>
	public const string ANIMATOR_VAR_FLOAT_RUNSPEED = "Run Speed";
	public const string ANIMATOR_VAR_FLOAT_SHOTDIRECTION = "Shot Direction";
	public const string ANIMATOR_VAR_BOOL_FORCEIDLE = "Force Idle";
	public const string ANIMATOR_STATE_IDLE = "Base Layer.Idle";
	public const string ANIMATOR_STATE_WARMUP = "Base Layer.Warmup";
	public const string ANIMATOR_STATE_VICTORYLOW = "Base Layer.VictoryLow";
	public const string ANIMATOR_STATE_VICTORYMID = "Base Layer.VictoryMid";
	public const string ANIMATOR_STATE_VICTORYHI = "Base Layer.VictoryHi";
	public const string ANIMATOR_STATE_FAIL = "Base Layer.Fail";

	public enum AnimationState
	{
		Warmup = 0,
		Idle,
		VictoryLow,
		VictoryMid,
		VictoryHi,
		Fail
	}

	public const string ANIMATOR_VAR_TRIGGER_SHOOT = "Shoot";
	public const string ANIMATOR_VAR_TRIGGER_SHOOTSPECIAL = "Shoot Special";

#endregion

#region PUBLIC PROPERTIES

	public Vector3 Position
	{
		get { return _goPlayer.transform.position; }
		set { _goPlayer.transform.position = value; }
	}

	public Quaternion Rotation
	{
		get { return _goPlayer.transform.rotation; }
		set { _goPlayer.transform.rotation = value; }
	}

	public BallBehaviour.ShotResult CurrentShotResult
	{
		get { return _shotResult; }
	}

#endregion

#region PUBLIC METHODS

	// Constructor
	public BasketballPlayerShoot(GameObject playerGameObject, 
		string strPlayerDummyBallHelperName, 
		string strPlayerFeet3PointHelperName,
		BasketballPlayerControllerShoot playerControllerShoot,
		BasketballPlayerDesc playerDesc,
		BasketballGameShoot game,
		BasketballTeamSide teamSide) : base(playerDesc, game, teamSide, playerControllerShoot)
	{
		// Gives the controller a back-reference to this player.
		playerControllerShoot.Player = this;
		
		_goPlayer = playerGameObject;
		_playerController = (BasketballPlayerController)playerControllerShoot;
		// Each construction adds a new IK component to the player object.
		_playerComponentIK = playerGameObject.AddComponent<BasketballPlayerComponentIK>();
		_animatorPlayer = _goPlayer.GetComponent<Animator>();

		bp = game;

		// Joints
		if (strPlayerDummyBallHelperName != null && strPlayerDummyBallHelperName.Length > 0)
		{
			// A null or empty helper name leaves the dummy ball transform null. Ball linking and
			// the shot start position then depend on that null.
			_tfPlayerDummyBall = GameObjectUtils.SearchForChildByGameObject(_goPlayer, strPlayerDummyBallHelperName).transform;
		}
		else
		{
			_tfPlayerDummyBall = null;
		}

		// 3Pointer
		if (strPlayerFeet3PointHelperName != null && strPlayerFeet3PointHelperName.Length > 0)
		{
			_tfPlayerFeet3PointHelper = GameObjectUtils.SearchForChildByGameObject(_goPlayer, strPlayerFeet3PointHelperName).transform;
		}
		else
		{
			// Without this helper, CheckIfFeetPositionIs3Pointer logs a warning and returns false,
			// and GetFeetTipPosition throws.
			_tfPlayerFeet3PointHelper = null;
		}

		// Animation
		_bShotStateBeforeRelease = false;
		_fShotAnimTime = 0;
		// 0.5 is the centre of the left-right blend, the value SetShotAnimationState produces for
		// a direction of 0.
		_fShotBlendLeftRight = 0.5f;
		_tfLookAtAfterGoTo = null;

		// GoTo / Follow
		_bGoTo = false;

		// Animator
		_bShotTriggerMode = false;
		// This default trigger fires in trigger mode unless SetShotTriggerName replaces it.
		_strShotTriggerName = ANIMATOR_VAR_TRIGGER_SHOOT;
	}

	public override GameObject GetPlayerGameObject()
	{
		return _goPlayer;
	}
		
	public override void OnPlayerUpdate()
	{
		// Following takes precedence over GoTo; while a follow target exists, arrival checks for
		// GoTo are skipped.
		if(_tfToFollow != null)
		{
			Vector3 oldP = _goPlayer.transform.position;
			Vector3 target = _tfToFollow.position;
			// The target's height is replaced by the player's own, so LookAt only turns the player
			// about the vertical axis.
			target.y = _goPlayer.transform.position.y;
			_goPlayer.transform.LookAt(target, Vector3.up);
			_goPlayer.transform.position = oldP;
		}
		else if(_bGoTo)
		{
			Vector3 pos = _goPlayer.transform.position;
			float distance = Vector3.Distance(pos, _v3GoTo);
			// A negative dot means the destination now lies behind the player's forward, so it was
			// overshot. Example: a player facing +z with the destination at z = -0.5 gives a dot
			// of -0.5 and stops.
			float dot = Vector3.Dot(_v3GoTo-pos, _goPlayer.GetComponent<Animator>().transform.forward);
			if(distance < 0.1f || dot < 0)
			{
				StopGoingTo();
			}
		}
	}

	public void LookAt(Vector3 v3Position)
	{
		Vector3 target = v3Position;
		target.y = _goPlayer.transform.position.y;

		_goPlayer.transform.LookAt(target, Vector3.up);	
	}

	public void ChangeAnimationState(AnimationState newState)
	{
		// Restores normal playback, since scrubbing in SetShotAnimationState freezes the Animator
		// at speed 0.
		_animatorPlayer.speed = 1;
		float fCrossDur = 0.1f;
		if(newState == AnimationState.Warmup)
		{
			_animatorPlayer.CrossFade(Animator.StringToHash(ANIMATOR_STATE_WARMUP), fCrossDur);
		}
		else if(newState == AnimationState.Idle)
		{
			// Idle also raises the ForceIdle bool, which nothing here lowers again.
			_animatorPlayer.SetBool(ANIMATOR_VAR_BOOL_FORCEIDLE, true);
			_animatorPlayer.CrossFade(Animator.StringToHash(ANIMATOR_STATE_IDLE), fCrossDur);
		}
		else if(newState == AnimationState.VictoryLow)
		{
			_animatorPlayer.CrossFade(Animator.StringToHash(ANIMATOR_STATE_VICTORYLOW), fCrossDur);
		}
		else if(newState == AnimationState.VictoryMid)
		{
			_animatorPlayer.CrossFade(Animator.StringToHash(ANIMATOR_STATE_VICTORYMID), fCrossDur);
		}
		else if(newState == AnimationState.VictoryHi)
		{
			_animatorPlayer.CrossFade(Animator.StringToHash(ANIMATOR_STATE_VICTORYHI), fCrossDur);
		}
		else if(newState == AnimationState.Fail)
		{
			_animatorPlayer.CrossFade(Animator.StringToHash(ANIMATOR_STATE_FAIL), fCrossDur);
		}
	}

	public bool IsInShotStateBeforeBallRelease()
	{
		return _bShotStateBeforeRelease;
	}

	public float GetCurrentShotAnimT()
	{
		return _fShotAnimTime;
	}

	public float GetCurrentShotBlendLeftRight()
	{
		return _fShotBlendLeftRight;
	}

	public Transform GetDummyBallTransform()
	{
		return _tfPlayerDummyBall;
	}

	public void SetShotTriggerMode(bool bValue)
	{
		_bShotTriggerMode = bValue;
	}

	public bool UsesShotTriggerMode()
	{
		return _bShotTriggerMode;
	}

	public void AttachBallToHand(GameObject goBall)
	{
		// Cleared first, so a null object, or one without BallBehaviour, leaves no ball attached.
		// The shot animation values reset in every case.
		_ball = null;
		if(goBall != null)
		{
			_ball = goBall.GetComponent<BallBehaviour>();
			if(_ball != null)
			{
				_ball.LinkBallTo(_tfPlayerDummyBall);
				BasketballPlayerControllerShoot controller = GetController<BasketballPlayerControllerShoot>();
				controller.SetCanShoot(true);
			}
		}
		_fShotAnimTime = 0;
		_fShotBlendLeftRight = 0.5f;
	}

	public void DetachBallAndShoot()
	{
		if(_ball)
		{
			_ball.LinkBallTo(null);
			// The ball starts its flight from the hand helper's current position, since unlinking
			// leaves it wherever it was.
			_ball.transform.position = _tfPlayerDummyBall.transform.position;
			_ball.Shoot(bp, this, bp.GetRim(), _shotResult, 300);
			_ball = null;
			// Ends the before-release phase that Shoot began.
			_bShotStateBeforeRelease = false;
		}
	}

	public void DetachBallAndShootBlocked(Vector3 v3BlockPosition, float fShotDuration)
	{
		if(_ball)
		{
			_ball.LinkBallTo(null);
			_ball.ShootBlocked(bp, v3BlockPosition, fShotDuration);
			_ball = null;
			_bShotStateBeforeRelease = false;
		}
	}

	public void DropBall()
	{
		if(_ball)
		{
			_ball.LinkBallTo(null);
			// Making the rigidbody non-kinematic hands the ball to physics. The velocity change
			// adds one unit of speed along the player's forward, since forward is a unit vector.
			_ball.rigidbody.isKinematic = false;
			_ball.rigidbody.AddForce(_goPlayer.transform.forward, ForceMode.VelocityChange);
		}
	}

	public bool HasBallAttachedToHand()
	{
		return (_ball != null);
	}

	public BallBehaviour GetBallAttachedToHand()
	{
		return _ball;
	}

	public void OnMatchHandsBallPick(Transform tfLeftHand, Transform tfRightHand, string strAnimStatePickBallName,
		int nLayer, float fAnimStart, float fAnimPickEnd, float fAnimEnd)
	{
		// IK is turned off on every call and on again only inside the pick window, so the hands
		// return to the pure animation once the window ends.
		_playerComponentIK.DisableIK();

		if(tfLeftHand != null && tfRightHand && _animatorPlayer != null)
		{
			if(_animatorPlayer.GetCurrentAnimatorStateInfo(nLayer).nameHash == Animator.StringToHash(strAnimStatePickBallName))
			{
				float fCurrentBallPickT = _animatorPlayer.GetCurrentAnimatorStateInfo(nLayer).normalizedTime;
				if(fCurrentBallPickT > fAnimStart && fCurrentBallPickT < fAnimPickEnd)
				{
					_playerComponentIK.EnableIK();

					// The hands blend toward the ball as the clip runs from start to pick end.
					// Example: with a start of 0.2, a pick end of 0.5 and a current time of 0.35,
					// fT is 0.5.
					float fT = (fCurrentBallPickT - fAnimStart)/(fAnimPickEnd - fAnimStart);
					_playerComponentIK.SetHandPositions(tfLeftHand.position, tfRightHand.position, fT);
				}
				else if(fCurrentBallPickT >= fAnimPickEnd && fCurrentBallPickT < fAnimEnd)
				{
					_playerComponentIK.EnableIK();

					// The hands blend back out from pick end to end. Example: with a pick end of
					// 0.5, an end of 0.8 and a current time of 0.65, fT is 1 - 0.15/0.3 = 0.5.
					float fT = 1 - (fCurrentBallPickT - fAnimPickEnd)/(fAnimEnd - fAnimPickEnd);
					_playerComponentIK.SetHandPositions(tfLeftHand.position, tfRightHand.position, fT);
				}
			}
		}
	}

	public void DisableIK()
	{
		_playerComponentIK.DisableIK();
	}

	public Vector3 GetFeetTipPosition()
	{
		return _tfPlayerFeet3PointHelper.position;
	}

	public bool CheckIfFeetPositionIs3Pointer(GameObject go3PointColliders)
	{
		// check if is inside 3point zone (all 3pointers must be triggers)
		if(_tfPlayerFeet3PointHelper == null)
		{
			Debug.LogWarning("No player 3point helper");
			return false;
		}

		// GetComponents only reads colliders on this object, not on its children.
		Collider[] allColliders = go3PointColliders.GetComponents<Collider>();
		foreach(Collider collider in allColliders)
		{
			if(collider is SphereCollider)
			{
				SphereCollider sphereColl = collider as SphereCollider;
				Vector3 v3SphereCenterWS = go3PointColliders.transform.TransformPoint(sphereColl.center);
				// Only the x scale is used, so the world radius is right when the scale is
				// uniform. Example: a radius of 5 with a scale of 2 gives 10.
				float fSphereRadiusWS = go3PointColliders.transform.lossyScale.x*sphereColl.radius;
				if(Vector3.Distance(_tfPlayerFeet3PointHelper.position, v3SphereCenterWS) < fSphereRadiusWS)
				{
					// Being inside any zone collider means the feet are not at a three-point spot.
					// True is returned only when the feet are outside all of them, including when
					// there are no colliders.
					return false;
				}
			}
			else
			{
				// bounds is the collider's world axis-aligned box, so this test is box-shaped even
				// for rotated or mesh colliders.
				if(collider.bounds.Contains(_tfPlayerFeet3PointHelper.position))
				{
					return false;
				}
			}
		}

		return true;
	}

	public float GetDistanceToRim(RimBehaviour rim)
	{
		Vector3 v3Rim = rim.transform.position;
		Vector3 v3Me = _goPlayer.transform.position;

		// ignore y
		v3Rim.y = 0;
		v3Me.y = 0;
		
		return Vector3.Distance(v3Rim, v3Me);
	}

	public void SetShotAnimationStateName(string strName)
	{
		_strShotAnimStateName = strName;
	}

	public void SetShotTriggerName(string strName)
	{
		_strShotTriggerName = strName;
	}

	public void SetAnimShotPrepareArmsDuration(float fLength)
	{
		_fShotPrepareArmsAnimDuration = fLength;
	}

	public void SetShotAnimationState(float fAnimT, float fDirection)
	{
		_fShotAnimTime = fAnimT;
		_fShotBlendLeftRight = fDirection;

		// map fDirection to fCorrectFinalT
		float fCorrectFinalT = fDirection;
		if(Mathf.Abs(fCorrectFinalT) < GlobalParams._fMaxInputLateralBoard)
		{
			fCorrectFinalT = 0;
		}
		else 
		{
			if(fDirection < 0)
			{
				// negative, just divide by max possible value
				fCorrectFinalT = -(-fDirection-GlobalParams._fMaxInputLateralBoard)/(GlobalParams._fMaxInputLateralAirball - GlobalParams._fMaxInputLateralBoard);
			}
			if(fDirection > 0)
			{
				fCorrectFinalT = (fDirection-GlobalParams._fMaxInputLateralBoard)/(GlobalParams._fMaxInputLateralAirball - GlobalParams._fMaxInputLateralBoard);
			}
		}
		
		// Maps the direction from [-1, 1] to the blend range [0, 1]: -1 gives 0, 0 gives 0.5 and 1
		// gives 1.
		_animatorPlayer.SetFloat(ANIMATOR_VAR_FLOAT_SHOTDIRECTION, (fDirection + 1)*0.5f);

		// only update current player is in shot mode! If not, user is dragging camera in
		if(bp.IsPlayerCurrentlyInShotMode(this))
		{
			BasketballPlayerControllerShoot controller = GetController<BasketballPlayerControllerShoot>();
			// Scrubbing happens only before release and outside trigger mode. Speed 0 freezes the
			// pose, and the third argument of Play is a normalized time. Example: an fAnimT of 0.5
			// with a duration of 0.4 shows the clip at 0.2.
			if(!controller.IsReleased() && !_bShotTriggerMode)
			{
				_animatorPlayer.speed = 0;
				_animatorPlayer.Play(Animator.StringToHash(_strShotAnimStateName), 0, _fShotAnimTime*_fShotPrepareArmsAnimDuration);
			}
		}
		else
		{
			// Critical when user releases shot -> check again
			BasketballPlayerControllerShoot controller = GetController<BasketballPlayerControllerShoot>();
			controller.SetIsDragReleased(false);
		}

	}

	public void SetAnimRunSpeed(float fSpeed)
	{
		_animatorPlayer.SetFloat(ANIMATOR_VAR_FLOAT_RUNSPEED, fSpeed);
	}

	public void Shoot(BallBehaviour.ShotResult shotResult)
	{
		_shotResult = shotResult;
		_animatorPlayer.speed = 1;
		if(!_bShotTriggerMode)
		{
			// There is no transition time on layer 0, and playback starts at the normalized time
			// where scrubbing at fAnimT = 1 would end. The clip therefore runs on from the fully
			// prepared arms.
			_animatorPlayer.CrossFade(Animator.StringToHash(_strShotAnimStateName), 0, 0, _fShotPrepareArmsAnimDuration);
		}
		else
		{
			_animatorPlayer.SetTrigger(_strShotTriggerName);
		}
		// Stays true until the ball is released by DetachBallAndShoot or
		// DetachBallAndShootBlocked.
		_bShotStateBeforeRelease = true;
	}

	public bool NeedsToShootBall(int nLayer, float fAnimShotStart)
	{
		if(_ball)
		{
			if(_animatorPlayer.GetCurrentAnimatorStateInfo(nLayer).nameHash == Animator.StringToHash(_strShotAnimStateName))
			{
				// Repeat wraps the time of a looping state into [0, 1); for example, 1.3 becomes
				// 0.3 before the comparison.
				float fCurrentT = Mathf.Repeat(_animatorPlayer.GetCurrentAnimatorStateInfo(nLayer).normalizedTime, 1);
				
				if(fCurrentT > fAnimShotStart)
				{
					return true;
				}
			}
		}

		return false;
	}

	public void FollowObject(string strRunVarName, float fSpeed, Transform tfObjectToFollow)
	{
		_strRunVarName = strRunVarName;
		// Following overrides any active GoTo in OnPlayerUpdate and GetTargetMovingTo, and it does
		// not clear the GoTo flag.
		_tfToFollow = tfObjectToFollow;
		_animatorPlayer.SetFloat(strRunVarName, fSpeed);
	}

	public void GoTo(string strRunVarName, float fSpeed, Vector3 v3Destiny, Transform tfLookAtAfterGoTo=null)
	{
		_strRunVarName = strRunVarName;
		_animatorPlayer.SetFloat(strRunVarName, fSpeed);
		
		_bGoTo = true;
		_v3GoTo = v3Destiny;
		_tfLookAtAfterGoTo = tfLookAtAfterGoTo;
		
		// Faces the destination at once, so the forward-dot overshoot test in OnPlayerUpdate
		// starts out positive.
		Vector3 oldP = _goPlayer.transform.position;
		Vector3 target = _v3GoTo;
		target.y = _goPlayer.transform.position.y;
		_goPlayer.transform.LookAt(target, Vector3.up);
		_goPlayer.transform.position = oldP;
	}

	public bool IsFollowingObject()
	{
		return _tfToFollow != null;
	}

	public bool IsGoingTo()
	{
		return _bGoTo;
	}
	
	public bool IsMovingToTarget()
	{
		return _bGoTo || _tfToFollow != null;
	}

	public bool AreInCollisionCourse(BasketballPlayerShoot playerShoot)
	{
		return false;
	}

	public Vector3 GetTargetMovingTo()
	{
		if(_tfToFollow != null)
		{
			return _tfToFollow.position;
		}
		else
		{
			if(_bGoTo)
			{
				return _v3GoTo;
			}
			else
			{
				// Zero is returned when the player is not moving, which looks the same as a real
				// target at the origin; check IsMovingToTarget first.
				return Vector3.zero;
			}
		}
	}

	public float GetFollowingObjectDistance(Vector3 v3Source)
	{
		if(_tfToFollow == null)
		{
			// -1 signals that there is no follow target, since real distances are never negative.
			return -1;
		}
		return Vector3.Distance(_tfToFollow.position, v3Source);
	}

	public void StopFollowingObject()
	{
		_tfToFollow = null;
		if(_strRunVarName != null && _strRunVarName.Length > 0)
		{
			_animatorPlayer.SetFloat(_strRunVarName, 0);
		}
	}

	public void StopGoingTo()
	{
		// If GoTo was given a null or empty run variable name, _bGoTo stays true here.
		if(_strRunVarName != null && _strRunVarName.Length > 0)
		{
			_bGoTo = false;
			_animatorPlayer.SetFloat(_strRunVarName, 0);
		}

		// The player turns toward the look-at target once on arrival, and then the target is
		// cleared.
		if(_tfLookAtAfterGoTo != null)
		{
			Vector3 target = _tfLookAtAfterGoTo.position;
			target.y = _goPlayer.transform.position.y;
			_goPlayer.transform.LookAt(target, Vector3.up);
			_tfLookAtAfterGoTo = null;
		}
	}

#endregion

#region PROTECTED FIELDS
	
	// Reference to belonging game
	protected BasketballGameShoot bp;
	// GameObject & Animator
	protected GameObject _goPlayer;
	protected Animator _animatorPlayer;
	// IK
	protected BasketballPlayerComponentIK _playerComponentIK;
	// Dummy ball position
	protected Transform _tfPlayerDummyBall;
	// 3point
	protected Transform _tfPlayerFeet3PointHelper;
	// Ball that is currently attached to the hand
	protected BallBehaviour _ball;
	// Animation
	protected BallBehaviour.ShotResult _shotResult;

#endregion

#region PRIVATE
	
	// Animation
	private bool _bShotStateBeforeRelease;
	/// <summary>
	/// When true, Shoot fires a trigger instead of playing the named shot state, and scrubbing is
	/// skipped.
	/// </summary>
	private bool _bShotTriggerMode;
	private float _fShotAnimTime;
	private float _fShotBlendLeftRight;
	/// <summary>
	/// Must be set before SetShotAnimationState, Shoot or NeedsToShootBall, because all three hash
	/// it.
	/// </summary>
	private string _strShotAnimStateName;
	private string _strShotTriggerName;
	/// <summary>
	/// Used as a normalized clip time, the fraction where the arm preparation ends, not as seconds.
	/// </summary>
	private float _fShotPrepareArmsAnimDuration;
	// GoTo / Follow
	private string _strRunVarName;
	private Transform _tfToFollow;
	private bool _bGoTo;
	private Vector3 _v3GoTo;
	private Transform _tfLookAtAfterGoTo;

#endregion
}
}
