/*
 * Drives one player's animator in the 21 game mode, on top of the shared shooting player.
 * Lifecycle calls go to the player controller. Public methods pick animator states and parameters.
 * OnPlayerUpdate then watches the current layer-0 state and reacts to it. JumpTo stores a target
 * that OnPlayerUpdate later feeds once to MatchTarget to place the left foot. The catch and pick
 * methods store the ball and raise _bCheckBallSwitchToDummy, and the real ball is then swapped for
 * the dummy ball at a fixed fraction of the clip. Reaching Idle Bounce clears the catch and pick
 * bools again.
 */
using UnityEngine;

namespace RalreVio
{
	/// <summary>
	/// Receives the dummy-ball and 3-point-foot helper names from the game, so a game must exist
	/// before any player is built.
	/// </summary>
	public class BasketballPlayer21 : BasketballPlayerShoot
	{
		#region Animation states
		/// <summary>
		/// Full state paths, compared to layer 0's current nameHash through Animator.StringToHash;
		/// they must match the animator controller's states exactly.
		/// </summary>
		private const string ANIMATOR_STATE_IDLE					= "Base Layer.Idle";
		private const string ANIMATOR_STATE_IDLEBOUNCE				= "Base Layer.Idle Bounce";
		private const string ANIMATOR_STATE_VICTORY					= "Base Layer.Victory";
		private const string ANIMATOR_STATE_FAIL					= "Base Layer.Fail";
		private const string ANIMATOR_STATE_TEASE					= "Base Layer.Tease";
		private const string ANIMATOR_STATE_INBOUNDSTEPSSHORT		= "Base Layer.2 Steps Small";
		private const string ANIMATOR_STATE_INBOUNDSTEPSMEDIUM		= "Base Layer.2 Steps Large";
		private const string ANIMATOR_STATE_INBOUNDSTEPSLONG		= "Base Layer.2 Steps Stride";
		private const string ANIMATOR_STATE_PICKBALLFROMGROUND		= "Base Layer.Pick Ball From Ground";
		private const string ANIMATOR_STATE_CATCHBALL				= "Base Layer.Catch Ball";
		private const string ANIMATOR_STATE_CATCHBALLHIGH			= "Base Layer.Catch Ball High";
		private const string ANIMATOR_STATE_SHOOT					= "Base Layer.Shoot";
		private const string ANIMATOR_STATE_SHOOTAWKWARD			= "Base Layer.Shoot Awkward";
		private const string ANIMATOR_STATE_SHOOTFADEAWAY			= "Base Layer.Shoot Fadeaway";
		private const string ANIMATOR_STATE_RUN						= "Base Layer.Run";

		/// <summary>
		/// Parameter names that must exist in the animator controller with the matching float, bool
		/// or trigger type.
		/// </summary>
		private const string ANIMATOR_VAR_FLOAT_RUN					= "Run";
		private const string ANIMATOR_VAR_FLOAT_SPRINT				= "Sprint";
		private const string ANIMATOR_VAR_FLOAT_SPRINTSPEED			= "Sprint Speed";
		private const string ANIMATOR_VAR_BOOL_CATCHBALL			= "Catch Ball";
		private const string ANIMATOR_VAR_BOOL_CATCHBALLHIGH		= "Catch Ball High";
		private const string ANIMATOR_VAR_BOOL_PICKBALLFROMGROUND	= "Pick Ball From Ground";
		private const string ANIMATOR_VAR_FLOAT_IDLEBOUNCE			= "Idle Bounce";
		private const string ANIMATOR_VAR_FLOAT_WALKBOUNCING		= "Walk Bouncing";
		private const string ANIMATOR_VAR_FLOAT_RUNBOUNCING			= "Run Bouncing";

		private const string ANIMATOR_TRIGGER_STEPBACK				= "Step Back";

		/// <summary>
		/// Each value cross-fades to the state of the same name in ChangeAnimationState.
		/// </summary>
		public enum AnimationState21
		{
			Victory,
			Fail,
			Tease,
			InboundStepsShort,
			InboundStepsMedium,
			InboundStepsLong,
		}

		public enum ShotType
		{
			Normal,
			Awkward,
			Fadeaway
		}
		#endregion

		#region Constants
		/// <summary>
		/// Fractions of one clip cycle (normalized time) after which the real ball is hidden and
		/// the dummy ball shown, one per catch or pick state.
		/// </summary>
		private const float BALLSWITCHTIME_PICKBALLFROMGROUND	= 0.33f;
		private const float BALLSWITCHTIME_CATCHBALL			= 0.67f;
		private const float BALLSWITCHTIME_CATCHBALLHIGH		= 0.38f;
		#endregion

		#region Variables
		private BasketballGame21 _game;
		/// <summary>
		/// Ball this player currently holds or is about to take; cleared when
		/// SetPlayerDummyBallEnabled disables the dummy ball.
		/// </summary>
		private GameObject _goGameBall;

		/// <summary>
		/// Written by JumpTo and read by OnPlayerUpdate when it issues MatchTarget for an inbound
		/// step state.
		/// </summary>
		private Vector3 _v3JumpTarget;
		
		/// <summary>
		/// Cleared by JumpTo and set after the first MatchTarget, so each jump issues MatchTarget
		/// only once.
		/// </summary>
		private bool _bMatchTargetCalled;
		/// <summary>
		/// Raised by PickBallFromGround, CatchBall and CatchBallHigh, and lowered once the switch
		/// to the dummy ball happens.
		/// </summary>
		private bool _bCheckBallSwitchToDummy;
		#endregion

		public BasketballPlayer21(GameObject playerGameObject, BasketballPlayerController21 playerController, BasketballPlayerDesc playerDesc,
								 BasketballGame21 game, BasketballTeamSide teamSide) :
			base(playerGameObject, game.PlayerDummyBallHelperName, game.Player3PointFootHelperName, playerController, playerDesc, game, teamSide)
		{
			_game = game;
			// No ball is held until a bounce, catch or pick method supplies one.
			_goGameBall = null;
		}

		public override void OnPlayerStart()
		{
			_playerController.OnControllerStart();
		}
	
		public override void OnPlayerFixedUpdate()
		{
			_playerController.OnControllerFixedUpdate();
		}
		
		public override void OnPlayerUpdate()
		{
			// Base update runs first, then the controller, so state checks below see this frame's
			// controller decisions.
			base.OnPlayerUpdate();
			
			bool bResetAnimations = false;

			_playerController.OnControllerUpdate();

			// Check animation state transitions to dummy ball and reset animations.
			Animator animator = _goPlayer.GetComponent<Animator>();
			// While in Idle Bounce, only the bool reset below runs, and both the match-target and
			// ball-switch checks wait.
			if(_goPlayer.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).nameHash == Animator.StringToHash(ANIMATOR_STATE_IDLEBOUNCE))
			{
				bResetAnimations = true;
			}
			else
			{
				// The weight mask matches only x and z position with zero rotation weight, so the
				// foot lands over the target without changing height or facing.
				if(!_bMatchTargetCalled)
				{
					if(animator.GetCurrentAnimatorStateInfo(0).nameHash == Animator.StringToHash(ANIMATOR_STATE_INBOUNDSTEPSSHORT))
					{
						_animatorPlayer.MatchTarget(_v3JumpTarget, _goPlayer.transform.rotation, AvatarTarget.LeftFoot, 
													new MatchTargetWeightMask(Vector3.right + Vector3.forward, 0.0f), 0.24f, BALLSWITCHTIME_CATCHBALL);
						_bMatchTargetCalled = true;
					}
					else if(animator.GetCurrentAnimatorStateInfo(0).nameHash == Animator.StringToHash(ANIMATOR_STATE_INBOUNDSTEPSMEDIUM))
					{
						_animatorPlayer.MatchTarget(_v3JumpTarget, _goPlayer.transform.rotation, AvatarTarget.LeftFoot, 
													new MatchTargetWeightMask(Vector3.right + Vector3.forward, 0.0f), 0.22f, 0.71f);
						_bMatchTargetCalled = true;
					}
					else if(animator.GetCurrentAnimatorStateInfo(0).nameHash == Animator.StringToHash(ANIMATOR_STATE_INBOUNDSTEPSLONG))
					{
						_animatorPlayer.MatchTarget(_v3JumpTarget, _goPlayer.transform.rotation, AvatarTarget.LeftFoot, 
													new MatchTargetWeightMask(Vector3.right + Vector3.forward, 0.0f), 0.21f, 0.7f);
						_bMatchTargetCalled = true;
					}
				}
					
			
				// Each catch or pick state has its own threshold, and a state other than these
				// three leaves the flag raised for later frames.
				if(_bCheckBallSwitchToDummy)
				{
					if(animator.GetCurrentAnimatorStateInfo(0).nameHash == Animator.StringToHash(ANIMATOR_STATE_PICKBALLFROMGROUND))
					{
						// Mathf.Repeat keeps only the fraction of the cycle, e.g. normalizedTime
						// 1.4 gives 0.4, which is past 0.33 and triggers the switch.
						if(Mathf.Repeat(animator.GetCurrentAnimatorStateInfo(0).normalizedTime, 1.0f) > BALLSWITCHTIME_PICKBALLFROMGROUND)
						{
							SetPlayerDummyBallEnabled(_goGameBall, true);
							_bCheckBallSwitchToDummy = false;
						}
					}
					else if(animator.GetCurrentAnimatorStateInfo(0).nameHash == Animator.StringToHash(ANIMATOR_STATE_CATCHBALL))
					{
						if(Mathf.Repeat(animator.GetCurrentAnimatorStateInfo(0).normalizedTime, 1.0f) > BALLSWITCHTIME_CATCHBALL)
						{
							SetPlayerDummyBallEnabled(_goGameBall, true);
							_bCheckBallSwitchToDummy = false;
						}
					}
					else if(animator.GetCurrentAnimatorStateInfo(0).nameHash == Animator.StringToHash(ANIMATOR_STATE_CATCHBALLHIGH))
					{
						if(Mathf.Repeat(animator.GetCurrentAnimatorStateInfo(0).normalizedTime, 1.0f) > BALLSWITCHTIME_CATCHBALLHIGH)
						{
							SetPlayerDummyBallEnabled(_goGameBall, true);
							_bCheckBallSwitchToDummy = false;
						}
					}
				}
			}
			// Reset animations changes
			if(bResetAnimations)
			{
				// Clearing these bools makes IsPickingOrCatchingBall report false from here on.
				_goPlayer.GetComponent<Animator>().SetBool(ANIMATOR_VAR_BOOL_CATCHBALL, false);
				_goPlayer.GetComponent<Animator>().SetBool(ANIMATOR_VAR_BOOL_CATCHBALLHIGH, false);
				_goPlayer.GetComponent<Animator>().SetBool(ANIMATOR_VAR_BOOL_PICKBALLFROMGROUND, false);
			}
		}
	
		public override void OnPlayerLateUpdate()
		{
			// Only the player returned by GetPlayer21 moves the shared PlayerDummy to this
			// animator's root pose, done in LateUpdate after animation has been evaluated.
			if(this == _game.GetPlayer21()) 
			{
				_game.PlayerDummy.transform.position = _animatorPlayer.rootPosition;
				_game.PlayerDummy.transform.rotation = _animatorPlayer.rootRotation;
			}
			
			_playerController.OnControllerLateUpdate();
		}
		
		public override void OnPlayerEnd()
		{
			_playerController.OnControllerEnd();
		}

		#region Public methods

		public void ChangeAnimationState(AnimationState21 newState)
		{
			// Playback speed returns to 1 before every cross-fade, and each fade lasts 0.1
			// seconds; a value outside the enum changes only the speed.
			_animatorPlayer.speed = 1.0f;
			float fCrossFadeTime = 0.1f;
			if(newState == AnimationState21.Fail)
			{
				_animatorPlayer.CrossFade(Animator.StringToHash(ANIMATOR_STATE_FAIL), fCrossFadeTime);
			}
			else if(newState == AnimationState21.Victory)
			{
				_animatorPlayer.CrossFade(Animator.StringToHash(ANIMATOR_STATE_VICTORY), fCrossFadeTime);
			}
			else if(newState == AnimationState21.Tease)
			{
				_animatorPlayer.CrossFade(Animator.StringToHash(ANIMATOR_STATE_TEASE), fCrossFadeTime);
			}
			else if(newState == AnimationState21.InboundStepsShort)
			{
				_animatorPlayer.CrossFade(Animator.StringToHash(ANIMATOR_STATE_INBOUNDSTEPSSHORT), fCrossFadeTime);
			}
			else if(newState == AnimationState21.InboundStepsMedium)
			{
				_animatorPlayer.CrossFade(Animator.StringToHash(ANIMATOR_STATE_INBOUNDSTEPSMEDIUM), fCrossFadeTime);
			}
			else if(newState == AnimationState21.InboundStepsLong)
			{
				_animatorPlayer.CrossFade(Animator.StringToHash(ANIMATOR_STATE_INBOUNDSTEPSLONG), fCrossFadeTime);
			}
		}

		/// <summary>
		/// Stores the chosen shot state name through the base class; a value outside the enum
		/// leaves the previous name.
		/// </summary>
		public void ChooseShotAnimation(ShotType type)
		{
			switch(type)
			{
				case ShotType.Normal:
				{
					SetShotAnimationStateName(ANIMATOR_STATE_SHOOT);
					break;
				}
				case ShotType.Awkward:
				{
					SetShotAnimationStateName(ANIMATOR_STATE_SHOOTAWKWARD);
					break;
				}
				case ShotType.Fadeaway:
				{
					SetShotAnimationStateName(ANIMATOR_STATE_SHOOTFADEAWAY);
					break;
				}
			}
		}

		public void SetPlayerSprint(float fSpeed, float fSprintSpeed)
		{
			_goPlayer.GetComponent<Animator>().SetFloat(ANIMATOR_VAR_FLOAT_SPRINT, fSpeed);
			_goPlayer.GetComponent<Animator>().SetFloat(ANIMATOR_VAR_FLOAT_SPRINTSPEED, fSprintSpeed);
		}

		/// <summary>
		/// Links the real ball to the dummy-ball transform and shows the dummy ball, or unlinks it
		/// and hides the dummy ball, keeping the real ball's renderer the opposite of the dummy's.
		/// With a null ball, only the dummy's visibility changes and the stored ball becomes null.
		/// </summary>
		public void SetPlayerDummyBallEnabled(GameObject goRealBall, bool bEnabled)
		{
			if(goRealBall != null)
			{
				// Position ball in hands without changing duumyball position
				BallBehaviour ball = goRealBall.GetComponent<BallBehaviour>();
				// Passing null unlinks the ball when disabling.
				ball.LinkBallTo((bEnabled) ? GetDummyBallTransform() : null);
			}
			
			// Store currently managed or referenced ball.
			if(bEnabled)
			{
				_goGameBall = goRealBall;
			}
			else
			{
				_goGameBall = null;
			}
			
			// Set dummy ball visible in hands
			GetDummyBallTransform().renderer.enabled = bEnabled;

			// Set real ball invisible
			if(goRealBall != null)
			{
				// Real and dummy ball renderers are always set opposite, so only one ball shows.
				goRealBall.renderer.enabled = !bEnabled;
			}
		}

		/// <summary>
		/// Shows the dummy ball at once and sets the walk and run bounce blends to 1 and 0;
		/// RunBouncing sets the reverse.
		/// </summary>
		public void WalkBouncing(GameObject goBall)
		{
			SetPlayerDummyBallEnabled(goBall, true);

			_goPlayer.GetComponent<Animator>().SetFloat(ANIMATOR_VAR_FLOAT_WALKBOUNCING, 1.0f);
			_goPlayer.GetComponent<Animator>().SetFloat(ANIMATOR_VAR_FLOAT_RUNBOUNCING, 0.0f);
			
			_goGameBall = goBall;
		}

		public void RunBouncing(GameObject goBall)
		{
			SetPlayerDummyBallEnabled(goBall, true);

			_goPlayer.GetComponent<Animator>().SetFloat(ANIMATOR_VAR_FLOAT_WALKBOUNCING, 0.0f);
			_goPlayer.GetComponent<Animator>().SetFloat(ANIMATOR_VAR_FLOAT_RUNBOUNCING, 1.0f);

			_goGameBall = goBall;
		}

		/// <summary>
		/// The dummy ball is not shown here; OnPlayerUpdate switches it once Pick Ball From Ground
		/// passes 33% of its cycle.
		/// </summary>
		public void PickBallFromGround(GameObject goBall)
		{
			_bCheckBallSwitchToDummy = true;

			_goPlayer.GetComponent<Animator>().SetBool(ANIMATOR_VAR_BOOL_PICKBALLFROMGROUND, true);

			_goGameBall = goBall;
		}

		/// <summary>
		/// The switch happens in OnPlayerUpdate after 67% of Catch Ball.
		/// </summary>
		public void CatchBall(GameObject goBall)
		{
			_bCheckBallSwitchToDummy = true;

			_goPlayer.GetComponent<Animator>().SetBool(ANIMATOR_VAR_BOOL_CATCHBALL, true);

			_goGameBall = goBall;
		}

		/// <summary>
		/// The switch happens in OnPlayerUpdate after 38% of Catch Ball High.
		/// </summary>
		public void CatchBallHigh(GameObject goBall)
		{
			_bCheckBallSwitchToDummy = true;
	
			_goPlayer.GetComponent<Animator>().SetBool(ANIMATOR_VAR_BOOL_CATCHBALLHIGH, true);
			
			_goGameBall = goBall;
		}

		public void StepBack()
		{
			_goPlayer.GetComponent<Animator>().SetTrigger(ANIMATOR_TRIGGER_STEPBACK);
		}

		/// <summary>
		/// Reads the current layer-0 state, so during a transition the source state is the one
		/// tested.
		/// </summary>
		public bool IsIdleOrRunning()
		{
			if(_goPlayer.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).nameHash == Animator.StringToHash(ANIMATOR_STATE_IDLE) ||
					_goPlayer.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).nameHash == Animator.StringToHash(ANIMATOR_STATE_RUN))
			{
				return true;
			}
			return false;
		}

		public bool IsIdleBouncing()
		{
			if(_goPlayer.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).nameHash == Animator.StringToHash(ANIMATOR_STATE_IDLEBOUNCE))
			{
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// Reads the request bool, not the state, so it is true from the request until Idle Bounce
		/// clears it, even before the clip starts.
		/// </summary>
		public bool IsPickingBallFromGround()
		{
			return _goPlayer.GetComponent<Animator>().GetBool(ANIMATOR_VAR_BOOL_PICKBALLFROMGROUND);
		}

		public bool IsCatchingBall()
		{
			return _goPlayer.GetComponent<Animator>().GetBool(ANIMATOR_VAR_BOOL_CATCHBALL);
		}

		public bool IsCatchingBallHigh()
		{
			return _goPlayer.GetComponent<Animator>().GetBool(ANIMATOR_VAR_BOOL_CATCHBALLHIGH);
		}
		
		public bool IsPickingOrCatchingBall()
		{
			return IsPickingBallFromGround() || IsCatchingBall() || IsCatchingBallHigh();
		}

		/// <summary>
		/// Uses the Run float at 1.0 as the movement parameter for the base class helper; GoTo does
		/// the same.
		/// </summary>
		public void FollowObject(Transform tfObjectToFollow)
		{
			FollowObject(ANIMATOR_VAR_FLOAT_RUN, 1.0f, tfObjectToFollow);
		}

		public void GoTo(Vector3 v3Position, Transform tfLookAtAfterGoTo = null)
		{
			GoTo(ANIMATOR_VAR_FLOAT_RUN, 1.0f, v3Position, tfLookAtAfterGoTo);
		}

		/// <summary>
		/// Picks the inbound step variant by straight-line distance with strict comparisons. A
		/// distance equal to the short bound gives medium, and anything at or past the medium bound
		/// gives long.
		/// </summary>
		public void JumpTo(Vector3 v3Target)
		{
			float distanceToTarget = Vector3.Distance(_goPlayer.transform.position, v3Target);
			if(distanceToTarget < _game.BoundsMaxJumpShort)
			{
				ChangeAnimationState(AnimationState21.InboundStepsShort);
			}
			else if(distanceToTarget < _game.BoundsMaxJumpMedium)
			{
				ChangeAnimationState(AnimationState21.InboundStepsMedium);
			}
			else
			{
				ChangeAnimationState(AnimationState21.InboundStepsLong);
			}
			// The new state shows in the animator only on a later frame, and OnPlayerUpdate then
			// uses this target and the cleared flag.
			_v3JumpTarget = v3Target;
			_bMatchTargetCalled = false;
		}
		#endregion
	}
}
