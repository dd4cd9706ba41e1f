/*
 * Drives one dunk-contest player. It wraps the player's GameObject and Animator, forwards each
 * lifecycle hook to its controller, and in late update copies the animator's root pose onto the
 * game's PlayerDummy. The ball passes between a dummy ball carried by the player and the game's
 * real ball: while the dummy is enabled, the real ball is linked to it and hidden. After a
 * successful dunk or a ball fail, fixed update moves the kinematic real ball along a parabola that
 * starts at the dummy. Once the ball is low enough and falling, it is released to rigidbody
 * physics with a matching velocity.
 */
using UnityEngine;
using Framework.Utils;

/**************************************************************************/ /*
	CScript: BasketballPlayerDunkContest
/**************************************************************************/ /**
*/
namespace RalreVio
{
	public class BasketballPlayerDunkContest : BasketballPlayer
	{								
		/***************************************************************
		 *
		 *	Constants
		 *
		 ***************************************************************/	

		public enum AnimationState
		{
			Idle = 0,
			Dunk,
			VictoryLow,
			VictoryMid,
			VictoryHi,
			Fail
		}	
		
		public const string ANIMATOR_STATE_IDLE = "Base Layer.Idle";
		public const string ANIMATOR_STATE_DUNK = "Base Layer.Dunk";
		public const string ANIMATOR_STATE_VICTORYLOW = "Base Layer.VictoryLow";
		public const string ANIMATOR_STATE_VICTORYMID = "Base Layer.VictoryMid";
		public const string ANIMATOR_STATE_VICTORYHI = "Base Layer.VictoryHi";
		public const string ANIMATOR_STATE_FAIL = "Base Layer.Fail";
		
		public const string ANIMATOR_VAR_TRIGGER_IDLE = "Idle";
		public const string ANIMATOR_VAR_TRIGGER_DUNK = "Dunk";
		public const string ANIMATOR_VAR_TRIGGER_VICTORYHI = "VictoryHi";
		public const string ANIMATOR_VAR_TRIGGER_VICTORYMID = "VictoryMid";
		public const string ANIMATOR_VAR_TRIGGER_VICTORYLOW = "VictoryLow";
		public const string ANIMATOR_VAR_TRIGGER_FAIL = "Fail";
		
		private const float SAFEDUNKPHYSICSVERTICALMARGIN = 1.0f;
														
		/***************************************************************
		 *
		 *	Variables
		 *
		 ***************************************************************/									
		
		protected BasketballGameDunkContest _game;
		protected GameObject _goPlayer;		
		
		protected Animator _animatorPlayer;
		protected BasketballPlayerComponentIK _playerComponentIK;
		protected Transform _tfPlayerDummyBall;
		
		/// <summary>
		/// StartDunkPhysics writes this parabola state and each fixed step reads it; the flag is
		/// cleared when the ball is handed to physics or by OnDunkReset.
		/// </summary>
		private bool _bDunkPhysicsPhase;
		private Vector3 _v3DunkBallStart;
		private Vector3 _v3DunkSuccessStartVelocity;
		private float _fDunkPhysicsTime;
	
		/***************************************************************
	 *
	 *	Functions
	 *
	 ***************************************************************/
		
		public BasketballPlayerDunkContest ( 
			GameObject playerGameObject,
			string strPlayerDummyBallHelperName,
			BasketballPlayerControllerDunkContest playerControllerDunk, 
			BasketballPlayerDesc playerDesc,
			BasketballGameDunkContest game,
			BasketballTeamSide teamSide
		) : base (											
			playerDesc, game, teamSide, playerControllerDunk )
		{	
			// The controller receives its Player here, before OnControllerStart runs, so it can
			// fetch the player back later.
			playerControllerDunk.Player = this;	// double binding
			
			_goPlayer = playerGameObject;
			_playerController = playerControllerDunk;			
			
			// player IK
			_playerComponentIK = playerGameObject.AddComponent<BasketballPlayerComponentIK>();

			// player
			_animatorPlayer = _goPlayer.GetComponent<Animator>();
			
			// game
			_game = game;									
			
        	// player's dummy ball
			if (strPlayerDummyBallHelperName!=null && strPlayerDummyBallHelperName.Length>0)
			{
        		// The dummy is looked up only when a name is given. Without a name it stays null,
        		// yet SetPlayerDummyBallEnabled, IsPlayerDummyBallEnabled and StartDunkPhysics all
        		// dereference it, so dunks need a helper name.
        		_tfPlayerDummyBall = GameObjectUtils.SearchForChildByGameObject(_goPlayer, strPlayerDummyBallHelperName).transform;
			}
			else
			{
        		_tfPlayerDummyBall = null;
			}
		}
					
		/***************************************************************/
				
		public Vector3 Position
		{
			get
			{
				return _goPlayer.transform.position;
			}
			
			set
			{
				_goPlayer.transform.position = value;
			}
		}
		
		public Quaternion Rotation
		{
			get
			{
				return _goPlayer.transform.rotation;								
			}
			
			set
			{
				_goPlayer.transform.rotation = value;								
			}						
		}
					
		/***************************************************************/

		public override GameObject GetPlayerGameObject() { return _goPlayer; }
		
		public override void OnPlayerStart() 
		{
			_playerController.OnControllerStart();	
		}
		
		public override void OnPlayerFixedUpdate() 
		{			
			_playerController.OnControllerFixedUpdate();
			
			if (_bDunkPhysicsPhase)
			{
				// parabolic movement
				_fDunkPhysicsTime += Time.deltaTime;
				Vector3 v3CurrentBallPos = _game.GetBall().transform.position;
				// Horizontal motion is linear in time and height follows y0 + vy*t + g*t*t/2. For
				// example, y0 = 3, vy = -2 and g = -9.81 give 3 - 0.8 - 0.78 = 1.42 at t = 0.4.
				// Inside FixedUpdate, Time.deltaTime is the fixed step.
				Vector3 v3ParabolicBallPos = _v3DunkBallStart + _v3DunkSuccessStartVelocity * _fDunkPhysicsTime;
				v3ParabolicBallPos.y = _v3DunkBallStart.y + _v3DunkSuccessStartVelocity.y * _fDunkPhysicsTime + 0.5f * Physics.gravity.y * _fDunkPhysicsTime * _fDunkPhysicsTime;				
				
					// This is the velocity that would carry the ball from where it is now to this
					// step's point on the parabola. Handing it to physics lets the motion continue
					// the curve without a jump.
					Vector3 v3RequiredBallVelocity = (v3ParabolicBallPos-v3CurrentBallPos)/Time.deltaTime;
					// In the example the ball is below 2 and falling by then, so it switches to
					// physics. A ball-fail throw starts upward, so it is released only on the way
					// down.
					if ( v3CurrentBallPos.y < (_v3DunkBallStart.y-1.0f) && v3RequiredBallVelocity.y<0 )	// ensure a safe vertical margin to switch to physics mode
					{
						_bDunkPhysicsPhase = false;
						_game.GetBall().rigidbody.isKinematic = false;
						_game.GetBall().rigidbody.velocity = v3RequiredBallVelocity;
					}
					else
					{
						_game.GetBall().transform.position = v3ParabolicBallPos;
					}
			}
		}
		
		public override void OnPlayerUpdate() 
		{			
			_playerController.OnControllerUpdate();
		}

		public override void OnPlayerLateUpdate() 
		{		
			// link game dummy to player's
			_game.PlayerDummy.transform.position = _animatorPlayer.rootPosition;
			_game.PlayerDummy.transform.rotation = _animatorPlayer.rootRotation;
						
			_playerController.OnControllerLateUpdate();
			
		}
		
		public override void OnPlayerEnd() 
		{
			_playerController.OnControllerEnd();
		}
		
		/***************************************************************/
		
		public void LookAt(Vector3 v3Position)
		{
			Vector3 v3PlayerLookatPos = v3Position;
			// The target's height is replaced by the player's own, so the turn is about the
			// vertical axis only and the player never tilts.
			v3PlayerLookatPos.y = _goPlayer.transform.position.y;
			
			_goPlayer.transform.LookAt(v3PlayerLookatPos, Vector3.up);				
		}		
		
		// new animation state
		public void ChangeAnimationState(AnimationState newState)	
		{
			// Each state only sets its trigger and the Animator performs the transition. A trigger
			// that no transition consumes stays set.
			switch (newState)
			{
				case AnimationState.Dunk:
					_animatorPlayer.SetTrigger(ANIMATOR_VAR_TRIGGER_DUNK);
								break;
								
				case AnimationState.Idle:
					_animatorPlayer.SetTrigger(ANIMATOR_VAR_TRIGGER_IDLE);
								break;
				case AnimationState.VictoryLow:
					_animatorPlayer.SetTrigger(ANIMATOR_VAR_TRIGGER_VICTORYLOW);
								break;
				case AnimationState.VictoryMid:
					_animatorPlayer.SetTrigger(ANIMATOR_VAR_TRIGGER_VICTORYMID);
								break;
				case AnimationState.VictoryHi:
					_animatorPlayer.SetTrigger(ANIMATOR_VAR_TRIGGER_VICTORYHI);
								break;
				case AnimationState.Fail:
					_animatorPlayer.SetTrigger(ANIMATOR_VAR_TRIGGER_FAIL);
								break;
			}				
		}
		
		/***************************************************************/
		
		public Transform GetDummyBallTransform() { return _tfPlayerDummyBall; }																
		
		public void SetPlayerDummyBallEnabled(bool bEnabled)
		{
			BallBehaviour ballBehaviout = _game.GetBall().gameObject.GetComponent<BallBehaviour>();
			// Enabling links the real ball to the dummy and shows only the dummy. Disabling passes
			// null to unlink it and shows only the real ball, so exactly one of the two is
			// visible.
			ballBehaviout.LinkBallTo(bEnabled ? _tfPlayerDummyBall : null );
			_tfPlayerDummyBall.renderer.enabled = bEnabled;
			_game.GetBall().renderer.enabled = !bEnabled;
		}
		
		public bool IsPlayerDummyBallEnabled()
		{			
			// The dummy's renderer doubles as the state flag, so anything else that toggles this
			// renderer changes the answer.
			return ( _tfPlayerDummyBall.renderer.enabled );			
		}
		
		public float GetDistanceToRim(RimBehaviour rim)
		{
			// calcula la distancia en el plano xz
			
			Vector3 v3A = rim.transform.position;
			Vector3 v3B = _goPlayer.transform.position;
			
			v3A.y = 0.0f;
			v3B.y = 0.0f;

			// Height is ignored: a rim at (0, 3, 4) and a player at the origin give 4, not 5.
			return (Vector3.Distance(v3A, v3B));			
		}
		
		/***************************************************************/
		
		public void PlayDunk()
		{
			_animatorPlayer.Play ("MateA");
		}		
		
		/***************************************************************/
		
		public void OnDunkReset()
		{
			// Leaves the real ball kinematic and stops the parabola, so the ball stays where it is
			// until something else moves it.
			SetPlayerDummyBallEnabled(false);
			
			// game			
			_game.GetBall().rigidbody.isKinematic = true;
			
			_bDunkPhysicsPhase = false;
		}
		
		public void OnDunkStart()
		{
			SetPlayerDummyBallEnabled(true);
		}
								
		/// <summary>
		/// Launches the parabola downward at 1 to 3 units per second with at most 0.2 of horizontal
		/// drift, so the ball drops almost straight from where the dummy was.
		/// </summary>
		public void OnDunkSuccess()
		{	
			// parabolic movement to reach the "complete" state on totally precise positions
			StartDunkPhysics( new Vector3 (
				Random.Range(-0.2f, 0.2f), 
				Random.Range(-3.0f, -1.0f), 
				Random.Range(-0.2f, 0.2f) 
				) );		
		}
		
		public void OnDunkEnd()		
		{	
			
		}
		
		/***************************************************************/
		
		public void OnDunkFailA()
		{
			// A cross-fade of zero length switches to the fail state at once, with no blend from
			// the current pose.
			_animatorPlayer.CrossFade("MateA Fail", 0.0f);	// <- workaround			
		}
		
		public void OnDunkFailB()
		{
			_animatorPlayer.CrossFade("MateB Fail", 0.0f);	// <- workaround
		}
		
		public void OnDunkFailC()
		{
		}
		
		/***************************************************************/

		public void OnDunkBallFail()
		{
			Vector3 v3SafeVelocity = new Vector3 (
				Random.Range (-3.0f, 3.0f), Random.Range (3.0f, 5.0f), Random.Range (-3.0f, 3.0f) );
			
			// If the throw points behind the rim, x and z are negated so the ball leaves on the
			// rim's forward side. For example, forward (0,0,1) and velocity (1,4,-2) give a dot
			// product of -2, and the velocity becomes (-1,4,2). The dot product also includes y,
			// so a tilted rim affects this test.
			if ( Vector3.Dot(v3SafeVelocity, _game.Rim.transform.forward )<0 )
			{
				v3SafeVelocity.x = -v3SafeVelocity.x;
				v3SafeVelocity.z = -v3SafeVelocity.z;
			}			
			
			StartDunkPhysics( v3SafeVelocity );
		}
		
		/***************************************************************/
		//	<helpers>
		/***************************************************************/
		
		private void StartDunkPhysics(Vector3 v3Velocity)
		{
			// game			
			SetPlayerDummyBallEnabled(false);
			// Disabling the dummy first unlinks and shows the real ball. Making the ball kinematic
			// then lets the fixed-update parabola, not the physics engine, move it.
			_game.GetBall().rigidbody.isKinematic = true;			
					
			_bDunkPhysicsPhase = true;
			
			// The start point is the dummy's position even though its renderer is now off, so the
			// ball leaves from where the player was carrying it.
			_v3DunkBallStart = _tfPlayerDummyBall.position;
			_v3DunkSuccessStartVelocity = v3Velocity;
			_fDunkPhysicsTime = 0.0f;
		}
		
		/***************************************************************/
		//	</helpers>
		/***************************************************************/
	}
}
