/*
 * Moves a basketball along scripted parabolas for shots, passes and blocks, then hands it to the
 * Unity rigidbody. Shoot picks a target point from the ShotResult type and deviation, turns it
 * into a launch velocity with ComputeLaunchVelocity, and sets a ShotStage. FixedUpdate then
 * advances the ball from closed-form positions, and each scripted board or rim bounce restarts the
 * parabola from the bounce point with a new velocity. Once the ball drops below the rim or passes
 * behind the board plane, the rigidbody takes over and _gameShot.OnShotResult is called. Pass and
 * ShootBlocked drive their own timers in the same FixedUpdate, and LinkBallTo pins the ball to a
 * transform.
 */
using UnityEngine;
using Framework.Utils;
using RalreVio;

public class BallBehaviour : MonoBehaviour {

	/// <summary>
	/// Outcome of a shot. The first constructor describes a scripted outcome with a deviation and a
	/// flight time. The second builds a UnityPhysics shot that carries only a launch velocity.
	/// </summary>
	public struct ShotResult {
		public BallBehaviour.ShotType _shotType;  // if type is Success_Clean, _v2Deviation is not used
		public Vector2 _v2Deviation;  // x: left-right, y: up-down
		public float _fDuration;
		public Vector3 _v3PhysicsInitialVelocity;
		public ShotResult(ShotType shotType, Vector2 v2Deviation, float fDuration) 
		{
			this._shotType = shotType;
			this._v2Deviation = v2Deviation;
			this._fDuration = fDuration;
			this._v3PhysicsInitialVelocity = Vector3.zero;
		}
		/// <summary>
		/// Flight time is the horizontal distance times 1.2 over 6.25, so 6.25 m gives 1.2 s. With
		/// default gravity of -9.81 and no height change, the arc to the rim needs 5.21 horizontal
		/// and 5.89 vertical, about 7.86 in all. Only that speed is kept, applied along v3Look, so
		/// v3Look's length scales it.
		/// </summary>
		public ShotResult(Vector3 v3PlayerPos, Vector3 v3RimPos, Vector3 v3Look, Vector3 v3DeviationFromTargetPlane) 
		{
			Vector3 v3FromPlayerToTargetPlane = v3RimPos - v3PlayerPos;
			v3FromPlayerToTargetPlane.y = 0;
			float fExpectedTime = v3FromPlayerToTargetPlane.magnitude *1.2f / 6.25f;  // *1.2 is because board is usually further than rim position for throw duration purposes

			this._shotType = ShotType.UnityPhysics;
			this._v2Deviation = Vector2.zero;
			this._fDuration = 0;
			this._v3PhysicsInitialVelocity = v3Look * BallBehaviour.ComputeLaunchVelocity(v3PlayerPos, v3RimPos, fExpectedTime).magnitude;
		}
		/// <summary>
		/// UnityPhysics and every Miss_ type return false.
		/// </summary>
		public bool IsSuccess() 
		{
			return (this._shotType == ShotType.Success_Clean || this._shotType == ShotType.Success_Rim ||
				    this._shotType == ShotType.Success_Board || this._shotType == ShotType.Success_BoardRim);
		}

	}

	public enum ShotType {
		Success_Clean,
		Success_Rim,
		Success_Board,
		Success_BoardRim,
		Miss_Air,
		Miss_Rim,
		Miss_Board,
		Miss_BoardRim,
		UnityPhysics
	}

	/// <summary>
	/// What FixedUpdate waits for next. Waiting_Board sphere-casts for a board hit, and Waiting_Rim
	/// tests for a rim touch. Waiting_UnityPhysics flies freely until the shot ends, sphere-casting
	/// only for Miss_Air.
	/// </summary>
	enum ShotStage {
		Waiting_UnityPhysics,
		Waiting_Board,
		Waiting_Rim
	}

	const float PASSHEIGHT = 1.3f;  // ball height on pass

	/// <summary>
	/// While non-null, LateUpdate copies this transform's position and rotation onto the ball every
	/// frame.
	/// </summary>
	Transform _tfLinkTo;

	// Throwing stuff
	bool _bShot;
	bool _bShootingOurPhysics;
	bool _bShotSuccess;
	BasketballGame _gameShot;
	BasketballPlayer _shotPlayer;
	RimBehaviour _shotRim;
	ShotResult _shotResult;
	ShotStage _shotStage;
	/// <summary>
	/// Time since the current parabola segment started, reset to 0 on each bounce. After a
	/// UnityPhysics shot reports, it is set to -1 so the report timer stops.
	/// </summary>
	float _fShotTime;
	float _fShotDuration;
	Vector3 _v3ShotStart;
	Vector3 _v3ShotTarget;
	Vector3 _v3InitialShotVelocity;
	float _fSpinSpeed;
	/// <summary>
	/// Scripted board and rim bounces of the current shot. Spin reverses once this is non-zero, and
	/// IsShotInNoBounceTrajectory reads it.
	/// </summary>
	int _nBounceCount;
	/// <summary>
	/// Time.time of the last scripted board or rim bounce. The value -100 means the shot has had
	/// none.
	/// </summary>
	float _fLastBounceTime;

	/// <summary>
	/// Makes the net drop, net sound and net jump of a successful shot happen once per shot.
	/// </summary>
	bool _bShotSuccessHandled;

	// General Ball properties
	int _nCartID;
	int _nBallID;
	/// <summary>
	/// Flight time in seconds from a scripted rim hit to the next aimed point. BoardHitDuration
	/// plays the same role after a board hit.
	/// </summary>
	public float RimHitDuration = 0.3f;
	public float BoardHitDuration = 0.4f;
	public float RimSuccessMargin = 0.2f;  // additional radius to take into account that a ball may enter the rim and bounce back outside, when computing a rim-success trajectory
	public float ImpactMagnitudeSoundThreshold = 1.0f;  // ball must have a speed at least of this magnitude to trigger sound

	// Passing stuff
	bool _bPass;
	Vector3 _v3PassStart;
	Vector3 _v3PassTarget;
	Vector3 _v3InitialPassVelocity;
	float _fPassDuration;
	float _fPassTime;

	// Block stuff
	bool _bShotBlocked;
	bool _bShotBlockedIsPass;
	Vector3 _v3BlockShotStart;
	Vector3 _v3BlockPosition;
	float _fBlockedShotDuration;
	float _fBlockedShotTime;

	public BallBehaviour.ShotResult CurrentShotResult { 
		get {
			return this._shotResult;
		}
	}

	public int CartID {
		get {
			return this._nCartID;
		}
		set {
			this._nCartID = value;
		}
	}
	public int BallID {
		get {
			return this._nBallID;
		}
		set {
			this._nBallID = value;
		}
	}



	void Awake() {
		_tfLinkTo = null;
		_bShot = false;
		_bShootingOurPhysics = false;
		_nBounceCount = 0;
		_fShotTime = 0;
		_fLastBounceTime = -100;
		_nCartID = -1;
		_nBallID = -1;
	}


	/// <summary>
	/// Runs the pass, block and scripted-shot updates independently each step, then the report
	/// timer for UnityPhysics shots.
	/// </summary>
	void FixedUpdate() {

		// Pass
		if (_bPass) {
			// The position is recomputed from the start point and total elapsed time, so per-step
			// errors do not build up. Horizontal motion is linear and the vertical part adds
			// gravity.
			_fPassTime += Time.deltaTime;
			Vector3 v3NewPosition = _v3PassStart + _v3InitialPassVelocity * _fPassTime;
			v3NewPosition.y = _v3PassStart.y + _v3InitialPassVelocity.y * _fPassTime + 0.5f * Physics.gravity.y * _fPassTime * _fPassTime;
			transform.position = v3NewPosition;
		}

		// Shot Blocked
		if (_bShotBlocked) {
			_fBlockedShotTime += Time.deltaTime;
			// A block moves the ball in a straight line to the block point over the given
			// duration. It then releases the rigidbody with a horizontal push back toward where
			// the ball came from.
			if (_fBlockedShotTime >= _fBlockedShotDuration) {
				transform.position = _v3BlockPosition;
				Vector3 v3Throw = _v3BlockShotStart - _v3BlockPosition;
				v3Throw.y = 0;
				if (_bShotBlockedIsPass) {
					v3Throw = v3Throw.normalized * 4;
				}
				else {
					// A blocked shot flies back at 7 to 11 units per second horizontally, and an
					// intercepted pass at 4.
					v3Throw = v3Throw.normalized * (7 + Random.Range(0f, 4f));
					v3Throw += Vector3.up * Random.Range(2f, 2f);
				}
				// Turning kinematic off gives the ball to Unity physics before the game is
				// notified.
				rigidbody.isKinematic = false;
				rigidbody.velocity = v3Throw;
				_bShotBlocked = false;
				if (_bShotBlockedIsPass) {
					_gameShot.OnPassIntercepted();
				}
				else {
					_gameShot.OnShotBlocked();
				}
			}
			else {
				transform.position = Vector3.Lerp(_v3BlockShotStart, _v3BlockPosition, _fBlockedShotTime / _fBlockedShotDuration);
			}
		}

		// Shoot
		if (_bShootingOurPhysics) {
			bool bNeedBoardColliderCheck = false;
			bool bShotEndedWithCollision = false;
			bool bShotFinished = false;

			_fShotTime += Time.deltaTime;
			// Closed-form position at _fShotTime. v3Movement is this step's displacement from the
			// current position, and v3InstantVelocity is the finite-difference velocity that later
			// bounces reflect or replace.
			Vector3 v3FinalPositionOnFrame = _v3ShotStart + _v3InitialShotVelocity * _fShotTime;
			v3FinalPositionOnFrame.y = _v3ShotStart.y + _v3InitialShotVelocity.y * _fShotTime + 0.5f * Physics.gravity.y * _fShotTime * _fShotTime;
			Vector3 v3Movement = v3FinalPositionOnFrame - transform.position;
			Vector3 v3InstantVelocity = (v3FinalPositionOnFrame - transform.position) / Time.deltaTime;

			// The board is only checked while heading for it, or during an airball's free flight.
			// A successful ball in free flight is never cast, so it cannot bounce from inside the
			// rim onto the board.
			if (_shotStage == ShotStage.Waiting_Board) {
				bNeedBoardColliderCheck = true;
			}
			else if (_shotStage == ShotStage.Waiting_Rim) { 
				bNeedBoardColliderCheck = false;
			}
			else if (_shotStage == ShotStage.Waiting_UnityPhysics) {
				if (_bShotSuccess) {
					bNeedBoardColliderCheck = false;
				} else if (_shotResult._shotType == ShotType.Miss_Air) {
					bNeedBoardColliderCheck = true;
				}
			}
			
			// the detection is way better with sphere cast, but we cannot let board bounces be continual
			// because if we dont stop at rim level, we could bounce the ball straight from inside the rim into the board, and this is not desired if its a success!
			if (bNeedBoardColliderCheck) {  
				// Casts the ball's sphere along this step's movement for its full length. The loop
				// stops at the first hit whose collider is not the ball's own.
				RaycastHit[] raycastHits = Physics.SphereCastAll (transform.position, GetRadius(), v3Movement, Vector3.Distance(transform.position, v3FinalPositionOnFrame));
				for (int i = 0; i < raycastHits.Length && !bShotEndedWithCollision; ++i) {
					if (raycastHits[i].collider == collider) {
						continue;
					}
					bShotEndedWithCollision = true;
					// Mirror of the incoming velocity about the hit normal, scaled by the ball
					// material's bounciness. Only airballs keep it directly; board shots use it to
					// predict where to aim next.
					Vector3 v3ShotBounce = Vector3.Reflect(v3InstantVelocity, raycastHits[i].normal) * collider.material.bounciness;
					SingletonComponent<Framework.Audio.AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._asndBallBoard[Random.Range(0, GlobalParams._asndBallBoard.Length)] , GlobalParams._sndChannelBall , false , gameObject );
					if (_shotResult._shotType == ShotType.Miss_Air) {
						v3InstantVelocity = v3ShotBounce;
					}
					else if (_shotStage == ShotStage.Waiting_Board) {
						_fLastBounceTime = Time.time;
						if (_shotResult._shotType == ShotType.Success_Board) {
							// A scripted board hit always reaches the rim center in
							// BoardHitDuration, whatever the real reflection was.
							v3InstantVelocity = ComputeLaunchVelocity(v3FinalPositionOnFrame, _shotRim.transform.position, BoardHitDuration);
							_shotStage = ShotStage.Waiting_UnityPhysics;
						}
						else if (_shotResult._shotType == ShotType.Miss_Board) {
							// Aims at a point pushed out of the miss radius so the rebound lands
							// clear of the rim.
							Vector3 v3MissPoint = ComputeClosestBoardBounceMissPosition(v3FinalPositionOnFrame, GetRadius(), v3ShotBounce, _shotRim.transform, _shotRim.RimHitMissRadius);
							v3InstantVelocity = ComputeLaunchVelocity(v3FinalPositionOnFrame, v3MissPoint, BoardHitDuration);
							_shotStage = ShotStage.Waiting_UnityPhysics;
						}
						else if (_shotResult._shotType == ShotType.Success_BoardRim) {
							// Aims at the rim circle point nearest the projected rebound. Stage
							// becomes Waiting_Rim so a rim touch is scripted next.
							Vector3 v3RimShotPoint = ComputeClosestBoardBounceRimPosition(v3FinalPositionOnFrame, v3ShotBounce, _shotRim.transform.position, _shotRim.RimHitSuccessRadius);
							v3InstantVelocity = ComputeLaunchVelocity(v3FinalPositionOnFrame, v3RimShotPoint, BoardHitDuration);
							_shotStage = ShotStage.Waiting_Rim;
						}
						else if (_shotResult._shotType == ShotType.Miss_BoardRim) {
							Vector3 v3RimShotPoint = ComputeClosestBoardBounceRimPosition(v3FinalPositionOnFrame, v3ShotBounce, _shotRim.transform.position, _shotRim.RimHitMissRadius);
							v3InstantVelocity = ComputeLaunchVelocity(v3FinalPositionOnFrame, v3RimShotPoint, BoardHitDuration);
							_shotStage = ShotStage.Waiting_Rim;
						}
					}
					// Starts a new parabola segment at this step's end point. The ball is not
					// moved on a step that ends in a board hit, and the next step continues from
					// the hit point.
					_v3InitialShotVelocity = v3InstantVelocity;
					_v3ShotStart = v3FinalPositionOnFrame;
					_fShotTime = 0.0f;
					++_nBounceCount;
				}
			}
			else {
				Vector3 v3RimPointOfCollisionOnMiss;
				// Rim contact is only tested while in Waiting_Rim. The test also yields a point on
				// the rim, used to make the net jump there.
				if (_shotStage == ShotStage.Waiting_Rim && TestRimBallCollision(v3FinalPositionOnFrame,GetRadius(),_shotRim.transform.position,_shotRim.RimRadius,out v3RimPointOfCollisionOnMiss)) {
					_shotRim.MakeNetUpwardsJumpFromRimHit(v3RimPointOfCollisionOnMiss);
					_fLastBounceTime = Time.time;
					SingletonComponent<Framework.Audio.AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._asndBallRim[Random.Range(0, GlobalParams._asndBallRim.Length)],GlobalParams._sndChannelBall, false, gameObject);

					// Rim-success types are sent straight into the rim center over RimHitDuration.
					if (_shotResult._shotType == ShotType.Success_Rim || _shotResult._shotType == ShotType.Success_BoardRim) {
						v3InstantVelocity = ComputeLaunchVelocity(v3FinalPositionOnFrame, _shotRim.transform.position, RimHitDuration);
						_v3InitialShotVelocity = v3InstantVelocity;
						_v3ShotStart = v3FinalPositionOnFrame;
						_fShotTime = 0.0f;
						++_nBounceCount;
						
						_shotStage = ShotStage.Waiting_UnityPhysics;
					} else if (_shotResult._shotType == ShotType.Miss_Rim || _shotResult._shotType == ShotType.Miss_BoardRim) {
						float fShotSpeed = v3InstantVelocity.magnitude;
						if (Vector3.Dot(v3InstantVelocity, _shotRim.transform.forward) < 0) {
							v3InstantVelocity.z = -v3InstantVelocity.z;
						}
						// The rebound is at least 5 units per second before bounciness is applied.
						if (fShotSpeed < 5f) {
							fShotSpeed = 5f;
						}
						// fix ball to be outside rim
						if (v3FinalPositionOnFrame.y < _shotRim.transform.position.y) {
							v3FinalPositionOnFrame.y = _shotRim.transform.position.y;
						}
						if (_shotRim.IsWorldPositionBehindRimCenter(transform.position)) {
							v3FinalPositionOnFrame.z = _shotRim.transform.position.z;
						}
						// Rebound direction runs from the rim center out through the ball, times
						// speed and bounciness.
						v3InstantVelocity = (v3FinalPositionOnFrame - _shotRim.transform.position).normalized * fShotSpeed * collider.material.bounciness;
						if (v3InstantVelocity.y<0) {
							v3InstantVelocity.y = 0;
						}
						// Pushes the ball along its rebound until it is clear of the miss radius
						// plus its own radius. For example, a 0.3 miss radius, 0.12 ball radius
						// and 0.35 distance give a 0.07 push.
						float fDistToFix = ((_shotRim.RimHitMissRadius + GetRadius()) - Vector3.Distance(_shotRim.transform.position, v3FinalPositionOnFrame));
						if (fDistToFix > 0) {
							v3FinalPositionOnFrame += v3InstantVelocity.normalized * fDistToFix;
						}

						_v3InitialShotVelocity = v3InstantVelocity;
						_v3ShotStart = v3FinalPositionOnFrame;
						_fShotTime = 0.0f;
						++_nBounceCount;
						
						_shotStage = ShotStage.Waiting_UnityPhysics;
					}
				}
			}

			// Make the net move when going through. Note this doesn't work when the ball is behind the first bounce, but we always do the ejection because only the first counts.
			if (!bShotEndedWithCollision) {
				// When a successful ball first falls below rim height, its velocity is replaced
				// with a slow random downward drift through the net. Only clean shots make the net
				// jump upward.
				if (v3FinalPositionOnFrame.y < _shotRim.transform.position.y && v3InstantVelocity.y < 0 && !_bShotSuccessHandled && _bShotSuccess) {
					v3InstantVelocity = new Vector3(Random.Range(-0.8f, 0.8f),
					                                -1.5f,
					                                Random.Range(-0.8f, 0.8f));
					_v3InitialShotVelocity = v3InstantVelocity;
					_v3ShotStart = v3FinalPositionOnFrame;
					_fShotTime = 0;
					_shotStage = ShotStage.Waiting_UnityPhysics;
					if (_shotResult._shotType == ShotType.Success_Clean) {
						_shotRim.MakeNetUpwardsJumpFromShot();
					}
					SingletonComponent<Framework.Audio.AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._asndBallNet[Random.Range(0, GlobalParams._asndBallNet.Length)],GlobalParams._sndChannelBall,false,gameObject);
					_bShotSuccessHandled = true;
				}
				// The shot ends once the ball center is two radii below the rim while falling. For
				// a rim at 3.05 and a radius of 0.12, that is below 2.81.
				if (v3FinalPositionOnFrame.y < _shotRim.transform.position.y-GetRadius()*2f && v3InstantVelocity.y < 0) {
					bShotFinished = true;
				} 
				else if (!_shotRim.GetBoardPlane().GetSide(v3FinalPositionOnFrame) && Vector3.Dot(v3InstantVelocity, _shotRim.transform.forward) < 0) {
					// This automatically lets the ball bounce backwards through the board so the debug traslation code doesnt need any knowledge about miss_board to work
					bShotFinished = true;
				} 
				else {
					transform.position = v3FinalPositionOnFrame;
								
					// Spin axis is horizontal and perpendicular to the segment's start velocity,
					// and the spin direction flips after the first bounce.
					transform.Rotate(Vector3.Cross(_v3InitialShotVelocity,Vector3.up).normalized, Time.deltaTime * ((_nBounceCount == 0)?_fSpinSpeed:-_fSpinSpeed), Space.World);
				}
			}


			// Hands the ball to Unity physics with the current velocity, wakes it, then reports
			// the result to the game.
			if (bShotFinished) {
				_bShootingOurPhysics = false;
				rigidbody.isKinematic = false;
				rigidbody.velocity = v3InstantVelocity;
				rigidbody.WakeUp();
				_gameShot.OnShotResult(_shotPlayer, _shotRim, this, _shotResult);
			}			
		}

		// We need to set a timer to notify the game when the shot is over
		if (_shotResult._shotType == ShotType.UnityPhysics && _fShotTime > -0.5f) {
			_fShotTime += Time.deltaTime;
			if (_fShotTime > _fShotDuration) {
				_gameShot.OnShotResult(_shotPlayer, _shotRim, this, _shotResult);
				_fShotTime = -1;
			}
		}

	}

	/// <summary>
	/// Runs after Update-time animation, so the ball follows the linked transform's final pose for
	/// the frame.
	/// </summary>
	void LateUpdate() {
		if (_tfLinkTo != null) {
			transform.position = _tfLinkTo.transform.position;
			transform.rotation = _tfLinkTo.transform.rotation;
		}
	}
	
	void OnDrawGizmos () {
		// Draws the current segment's predicted parabola over the whole shot duration, green for
		// success and red for a miss.
		if (_bShootingOurPhysics && rigidbody.isKinematic) {
			Gizmos.color = _bShotSuccess ? Color.green : Color.red;
			int nSegments = 100;
			Vector3 v3LastPosition = Vector3.zero;
			Vector3 v3P = Vector3.zero;
			for (int i=0; i<nSegments; ++i) {
				float t = i / ((float)nSegments - 1) * _fShotDuration;
				v3P = _v3ShotStart + _v3InitialShotVelocity * t + Physics.gravity * 0.5f * t * t;
				if (i>0) {
					Gizmos.DrawLine (v3LastPosition, v3P);
				}
				v3LastPosition = v3P;
			}
		}
	}

	/// <summary>
	/// Plays a bounce sound only when the relative impact speed exceeds
	/// ImpactMagnitudeSoundThreshold.
	/// </summary>
	void OnCollisionEnter(Collision collision) {
		if (collision.relativeVelocity.magnitude > ImpactMagnitudeSoundThreshold)
			SingletonComponent<Framework.Audio.AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._asndBallGroundBounce[Random.Range(0, GlobalParams._asndBallGroundBounce.Length)] , GlobalParams._sndChannelBall , false , gameObject );
	}

	public float GetRadius() {
		// Half the renderer's world bounds height, treating the ball as a sphere.
		return renderer.bounds.size.y * 0.5f;
	}

	public void LinkBallTo(Transform tfParent) {
		_tfLinkTo = tfParent;
		// Kinematic mode stops physics from pulling the ball away from the transform it follows.
		rigidbody.isKinematic = true;
	}

	/// <summary>
	/// Stores the game, player and rim, picks _v3ShotTarget and _shotStage from the result type,
	/// then sets up the scripted or physics flight. OnShotBegin is called last, after all state is
	/// set.
	/// </summary>
	public void Shoot(BasketballGame game, BasketballPlayer player, RimBehaviour rim, BallBehaviour.ShotResult shotResult, float fSpinSpeed ) {
		_gameShot = game;
		_shotPlayer = player;
		_shotRim = rim;
		_shotResult = shotResult;
		_v3ShotTarget = rim.transform.position;
		_fSpinSpeed = fSpinSpeed;
		_bShotSuccessHandled = false;

		float fDeviationX = shotResult._v2Deviation.x;
		float fDeviationY = shotResult._v2Deviation.y;

		// Horizontal unit direction from the ball to the rim, and its horizontal perpendicular
		// used to widen the board edges by the ball radius.
		Vector3 v3Direction = rim.transform.position - transform.position;
		v3Direction.y = 0;
		v3Direction = v3Direction.normalized;
		Vector3 v3CrossDir = Vector3.Cross(v3Direction, Vector3.up);
		// For an airball, deviation x rotates the aim horizontally. Below _fMaxInputLateralBoard
		// it scales from 0 to the angle of the widened board edge, and beyond that from the edge
		// angle to _fShotMaxWideAngle. Half the board input with a 10-degree edge angle gives 5
		// degrees; negative x turns the other way.
		if (_shotResult._shotType == ShotType.Miss_Air) {
			_shotStage = ShotStage.Waiting_UnityPhysics;
			Vector3 v3TopLeft = rim.GetBoardCorner(RimBehaviour.BoardCorner.TopLeft) - v3CrossDir * GetRadius();
			Vector3 v3TopRight = rim.GetBoardCorner(RimBehaviour.BoardCorner.TopRight) + v3CrossDir * GetRadius();
			v3TopLeft.y = 0;
			v3TopRight.y = 0;
			float fMinAngleRotation = Vector3.Angle(v3Direction, (v3TopLeft - transform.position).normalized);
			float fMaxAngleRotation = Vector3.Angle(v3Direction, (v3TopRight - transform.position).normalized);
			float fActualRotation = 0;
			
			if (fDeviationX < 0) {  // deviation to board side left
				if (Mathf.Abs(fDeviationX) < GlobalParams._fMaxInputLateralBoard)
					fActualRotation = -Mathf.Lerp(0, fMinAngleRotation, Mathf.Abs(fDeviationX) / GlobalParams._fMaxInputLateralBoard);
				else {
					fActualRotation = -Mathf.Lerp(fMinAngleRotation, GlobalParams._fShotMaxWideAngle, (Mathf.Abs(fDeviationX) - GlobalParams._fMaxInputLateralBoard) / (GlobalParams._fMaxInputLateralAirball - GlobalParams._fMaxInputLateralBoard));
				}
			} else {
				if (Mathf.Abs(fDeviationX) < GlobalParams._fMaxInputLateralBoard)
					fActualRotation = Mathf.Lerp(0, fMaxAngleRotation, fDeviationX / GlobalParams._fMaxInputLateralBoard);
				else {
					fActualRotation = Mathf.Lerp(fMaxAngleRotation, GlobalParams._fShotMaxWideAngle, (Mathf.Abs(fDeviationX) - GlobalParams._fMaxInputLateralBoard) / (GlobalParams._fMaxInputLateralAirball - GlobalParams._fMaxInputLateralBoard));
				}
			}

			// Rotates the ball-to-rim vector about the vertical axis and adds it back to the ball
			// position.
			_v3ShotTarget = Quaternion.AngleAxis(fActualRotation, Vector3.up) * (rim.transform.position - transform.position) + transform.position;

			// Negative y pulls the target back toward the ball for a short airball. Otherwise the
			// target is placed past the top corner farther from the ball, plus
			// _fFarAirballMaxDeviation, at that corner's height.
			if (fDeviationY < 0) {
				_v3ShotTarget += (transform.position - _v3ShotTarget) * Mathf.Abs(fDeviationY) * GlobalParams._fNearAirballDeviation;
			} else {
				Vector3 v3TopBoardCornerNear = rim.GetBoardCorner(RimBehaviour.BoardCorner.TopLeft);
				Vector3 v3TopBoardCornerFar = rim.GetBoardCorner(RimBehaviour.BoardCorner.TopRight);
				Vector3 v3DirToTarget = _v3ShotTarget - transform.position;
				v3DirToTarget.y = 0;
				if (Vector3.Distance(transform.position,v3TopBoardCornerNear) < Vector3.Distance(transform.position,v3TopBoardCornerFar)) {
					float fTargetDistance = (new Vector3(v3TopBoardCornerFar.x,0,v3TopBoardCornerFar.z) - transform.position).magnitude + GetRadius();
					_v3ShotTarget.y = 0;
					_v3ShotTarget = transform.position + v3DirToTarget.normalized * (fTargetDistance + GlobalParams._fFarAirballMaxDeviation);
					_v3ShotTarget.y = v3TopBoardCornerFar.y;
				}
				else {
					float fTargetDistance = (new Vector3(v3TopBoardCornerNear.x,0,v3TopBoardCornerNear.z) - transform.position).magnitude + GetRadius();
					_v3ShotTarget.y = 0;
					_v3ShotTarget = transform.position + v3DirToTarget.normalized * (fTargetDistance + GlobalParams._fFarAirballMaxDeviation);
					_v3ShotTarget.y = v3TopBoardCornerNear.y;	
				}
			}

			_bShotSuccess = false;
		}
		else if (_shotResult._shotType == ShotType.Miss_Rim) {
			// Picks a random point within the miss radius, mirrored to the rim's forward side if
			// needed.
			Vector2 v2CircleMiss = Random.insideUnitCircle;
			Vector3 v3CircleMiss = new Vector3(v2CircleMiss.x, 0, v2CircleMiss.y);
			v3CircleMiss *= rim.RimHitMissRadius;
			if (Vector3.Dot(v3CircleMiss, rim.transform.forward) < 0) {
				// miss will always be in front of the board, so the ball doesnt go backwards and pass through the board
				v3CircleMiss = -v3CircleMiss;
			}
			_v3ShotTarget += v3CircleMiss;
			_shotStage = ShotStage.Waiting_Rim;
			_bShotSuccess = false;
		}		
		else if (_shotResult._shotType == ShotType.Miss_Board) {
			// Deviation x from -1 to 1 maps to 0 to 1 along the board's top edge: -1 is the
			// TopLeft corner, 0 the middle and 1 TopRight. Board misses aim one ball diameter
			// below that edge; board successes aim one radius below.
			_v3ShotTarget = Vector3.Lerp(rim.GetBoardCorner(RimBehaviour.BoardCorner.TopLeft), rim.GetBoardCorner(RimBehaviour.BoardCorner.TopRight), fDeviationX * 0.5f + 0.5f);
			_v3ShotTarget.y -= GetRadius() * 2f;
			_shotStage = ShotStage.Waiting_Board;
			_bShotSuccess = false;
		}
		else if (_shotResult._shotType == ShotType.Miss_BoardRim) {
			_v3ShotTarget = Vector3.Lerp(rim.GetBoardCorner(RimBehaviour.BoardCorner.TopLeft), rim.GetBoardCorner(RimBehaviour.BoardCorner.TopRight), fDeviationX * 0.5f + 0.5f);
			_v3ShotTarget.y -= GetRadius() * 2f;
			_shotStage = ShotStage.Waiting_Board;
			_bShotSuccess = false;
		}		
		else if (_shotResult._shotType == ShotType.Success_Clean) {
			_shotStage = ShotStage.Waiting_UnityPhysics;
			_bShotSuccess = true;
		}
		else if (_shotResult._shotType == ShotType.Success_Rim) {
			// Unlike Miss_Rim, the point lies on the circle of the success radius, not inside it.
			Vector2 v2CircleMiss = Random.insideUnitCircle.normalized;
			Vector3 v3CircleMiss = new Vector3(v2CircleMiss.x, 0, v2CircleMiss.y);
			v3CircleMiss *= rim.RimHitSuccessRadius;
			_v3ShotTarget += v3CircleMiss;
			_shotStage = ShotStage.Waiting_Rim;
			_bShotSuccess = true;
		}
		else if (_shotResult._shotType == ShotType.Success_Board) {
			_v3ShotTarget = Vector3.Lerp(rim.GetBoardCorner(RimBehaviour.BoardCorner.TopLeft), rim.GetBoardCorner(RimBehaviour.BoardCorner.TopRight), fDeviationX * 0.5f + 0.5f);
			_v3ShotTarget.y -= GetRadius();
			_shotStage = ShotStage.Waiting_Board;
			_bShotSuccess = true;
		}
		else if (_shotResult._shotType == ShotType.Success_BoardRim) {
			_v3ShotTarget = Vector3.Lerp(rim.GetBoardCorner(RimBehaviour.BoardCorner.TopLeft), rim.GetBoardCorner(RimBehaviour.BoardCorner.TopRight), fDeviationX * 0.5f + 0.5f);
			_v3ShotTarget.y -= GetRadius();
			_shotStage = ShotStage.Waiting_Board;
			_bShotSuccess = true;
		} 
			
		// Scripted shots use the result's duration to get the launch velocity. UnityPhysics shots
		// use the stored velocity directly and rely on the 2-second report timer.
		if (_shotResult._shotType != ShotType.UnityPhysics) {
			_fShotTime = 0;
			_fShotDuration = shotResult._fDuration;
			_bShot = true;
			_bShootingOurPhysics = true;
			_v3ShotStart = transform.position;
			_v3InitialShotVelocity = ComputeLaunchVelocity(transform.position, _v3ShotTarget, shotResult._fDuration);
			_nBounceCount = 0;
			_fLastBounceTime = -100;
		} else { // Default physics throw
			_fShotTime = 0;
			_fShotDuration = 2.0f;
			_bShot = true;
			_bShootingOurPhysics = false;
			_v3ShotStart = transform.position;
			_v3InitialShotVelocity = shotResult._v3PhysicsInitialVelocity;
			_nBounceCount = 0;
			_fLastBounceTime = -100;

			rigidbody.isKinematic = false;
			rigidbody.velocity = _v3InitialShotVelocity;
		}

		game.OnShotBegin(player, rim, this, shotResult);
	}

	/// <summary>
	/// Flies the ball to a point PASSHEIGHT above the receiver over fPassDuration. The pass does
	/// not stop by itself; NotifyPassReceived or PassIntercepted ends it.
	/// </summary>
	public void Pass(BasketballGame game, BasketballPlayer playerTo, float fSpinSpeed, float fPassDuration) {
		_gameShot = game;
		_bPass = true;
		_v3PassStart = transform.position;
		_v3PassTarget = playerTo.GetPlayerGameObject().transform.position + Vector3.up * PASSHEIGHT;
		_v3InitialPassVelocity = ComputeLaunchVelocity(_v3PassStart, _v3PassTarget, fPassDuration);
		_fPassDuration = fPassDuration;
		_fPassTime = 0;
		_fSpinSpeed = fSpinSpeed;

		rigidbody.isKinematic = true;
		renderer.enabled = true;
	}

	public void PassIntercepted(BasketballGame game, Vector3 v3InterceptPosition, float fPassDuration) {
		// ShootBlocked sets _bShotBlockedIsPass to false, so it must be set to true after this
		// call.
		ShootBlocked(game, v3InterceptPosition, fPassDuration);
		_bShotBlockedIsPass = true;
		_bPass = false;
	}

	public void ShootBlocked(BasketballGame game, Vector3 v3BlockPosition, float fShotDuration) {
		_gameShot = game;
		_bShotBlocked = true;
		_bShotBlockedIsPass = false;
		_v3BlockShotStart = transform.position;
		_v3BlockPosition = v3BlockPosition;
		_fBlockedShotDuration = fShotDuration;
		_fBlockedShotTime = 0;
	}

	/// <summary>
	/// Returns -1 when no pass is in flight.
	/// </summary>
	public float GetRemainingPassTime() {
		if (!_bPass)
			return -1;
		return _fPassDuration - _fPassTime;
	}

	public void NotifyPassReceived() {
		_gameShot.OnPassReceived();
		_bPass = false;
	}

	/// <summary>
	/// Scripted shots report elapsed over total time. Physics shots and idle balls report 1 or 0
	/// depending on whether a shot was made.
	/// </summary>
	public float GetShotNormalizedTime() {
		if (_bShootingOurPhysics)  // we are shooting, use our localy computed variables
			return _fShotTime / _fShotDuration;
		else {  // we are not shooting or it was physics shot, rely on _bShot
			return _bShot?1.0f:0.0f;
		}
	}

	public bool IsShotInNoBounceTrajectory() {
		return _nBounceCount == 0;
	}

	public float GetLastBounceRimOrBoardTime() {
		return _fLastBounceTime;
	}

	public void ResetBall(Vector3 v3Position) {
		_tfLinkTo = null;
		_bShot = false;
		_bShootingOurPhysics = false;
		_nBounceCount = 0;
		// Setting -1 keeps the UnityPhysics report timer from firing after a reset.
		_fShotTime = -1;
		_fLastBounceTime = -100;
		_nCartID = -1;
		_nBallID = -1;
		
		_bPass  = false;

		_bShotBlocked = false;

		rigidbody.isKinematic = true;
		transform.position = v3Position;
	}

	/// <summary>
	/// Solves start + v*T + 0.5*g*T^2 = end: horizontal parts are distance over T, and vertical
	/// adds -0.5*g*T. For a rise of 1 in 1 s with gravity -9.81, vy is 5.905. fDuration must be
	/// positive.
	/// </summary>
	private static Vector3 ComputeLaunchVelocity(Vector3 v3Start, Vector3 v3End, float fDuration) {
		Vector3 v3LaunchVelocity = Vector3.zero;
		v3LaunchVelocity = (v3End - v3Start) / fDuration;
		v3LaunchVelocity.y = (v3End.y - v3Start.y) / fDuration - Physics.gravity.y * 0.5f * fDuration;
		return v3LaunchVelocity;
	}

	/// <summary>
	/// Rejects the test when centers are farther apart than both radii. Otherwise it samples 16 rim
	/// points at 22.5-degree steps at rim height and returns true for the first one closer to the
	/// ball center than fRimRadius, outputting that point.
	/// </summary>
	private static bool TestRimBallCollision(Vector3 v3Ball, float fBallRadius, Vector3 v3Rim, float fRimRadius, out Vector3 v3CollisionPoint) {
		
		int nTests = 16;
		v3CollisionPoint = Vector3.zero;

		if (Vector3.Distance(v3Ball, v3Rim) > fBallRadius + fRimRadius)
			return false;

		for (int i = 0; i < nTests; ++i) {
			v3CollisionPoint.x = Mathf.Cos(Mathf.PI * 2 * ((float)i / nTests)) * fRimRadius;
			v3CollisionPoint.y = 0;
			v3CollisionPoint.z = Mathf.Sin(Mathf.PI * 2 * ((float)i / nTests)) * fRimRadius;
			v3CollisionPoint = v3CollisionPoint + v3Rim;
			if (Vector3.Distance(v3CollisionPoint, v3Ball) < fRimRadius) {
				return true;
			}
		}
		return false;

	}

	/// <summary>
	/// Projects the exit velocity forward by a time computed from its vertical part and the height
	/// above the rim, placing the point at rim height. It then returns whichever of 16 evenly
	/// spaced rim circle points is nearest.
	/// </summary>
	private static Vector3 ComputeClosestBoardBounceRimPosition(Vector3 v3Ball, Vector3 v3ExitVelocity, Vector3 v3Rim, float fRimRadius) {
		
		int nTests = 16;
		Vector3 v3TestPoint = Vector3.zero;
		Vector3 v3ClosestPositionToRim = Vector3.zero;
		float fClosestDist = Mathf.Infinity;
		
		float fTargetPointOfImpactTime = v3ExitVelocity.y/Physics.gravity.y + Mathf.Sqrt((v3ExitVelocity.y*v3ExitVelocity.y)/(Physics.gravity.y*Physics.gravity.y) - 2 * (v3Ball.y-v3Rim.y)/(Physics.gravity.y));
		Vector3 v3TargetPointOfImpactPosition = new Vector3(v3Ball.x + v3ExitVelocity.x*fTargetPointOfImpactTime, v3Rim.y, v3Ball.z + v3ExitVelocity.z * fTargetPointOfImpactTime);
		
		for (int i = 0; i < nTests; ++i) {
			v3TestPoint.x = Mathf.Cos(Mathf.PI * 2 * ((float)i / nTests)) * fRimRadius;
			v3TestPoint.y = 0;
			v3TestPoint.z = Mathf.Sin(Mathf.PI * 2 * ((float)i / nTests)) * fRimRadius;
			v3TestPoint += v3Rim;
			float fDist = Vector3.Distance(v3TestPoint, v3TargetPointOfImpactPosition);
			if (fDist < fClosestDist) {
				v3ClosestPositionToRim = v3TestPoint;
				fClosestDist = fDist;
			}
		}
		
		return v3ClosestPositionToRim;		
	}

	/// <summary>
	/// Projects the rebound to rim height in the same way as the rim version above. A point behind
	/// the plane through the rim center facing forward is moved onto that plane.
	/// </summary>
	private static Vector3 ComputeClosestBoardBounceMissPosition(Vector3 v3Ball, float fBallRadius, Vector3 v3ExitVelocity, Transform tfRim, float fRimRadius) {
		Vector3 v3MissPoint = Vector3.zero;
		Vector3 v3ClosestPositionToRim = Vector3.zero;
		
		float fTargetPointOfImpactTime = v3ExitVelocity.y/Physics.gravity.y + Mathf.Sqrt((v3ExitVelocity.y*v3ExitVelocity.y)/(Physics.gravity.y*Physics.gravity.y) - 2 * (v3Ball.y-tfRim.position.y)/(Physics.gravity.y));
		Vector3 v3TargetPointOfImpactPosition = new Vector3(v3Ball.x + v3ExitVelocity.x*fTargetPointOfImpactTime, tfRim.position.y, v3Ball.z + v3ExitVelocity.z * fTargetPointOfImpactTime);
		
		Plane boardPlane = new Plane(tfRim.forward, tfRim.position);
		if (!boardPlane.GetSide(v3TargetPointOfImpactPosition)) {
			//push to board plane
			v3TargetPointOfImpactPosition -= tfRim.forward * boardPlane.GetDistanceToPoint(v3TargetPointOfImpactPosition);
		}
		
		// A point closer than rim plus ball radius is pushed radially out to that distance. With a
		// 0.3 rim, a 0.12 ball and a 0.2 distance, it ends 0.42 from the center.
		if (Vector3.Distance(v3TargetPointOfImpactPosition, tfRim.position) < fRimRadius + fBallRadius) { 
			//hit rim, fix it 
			return tfRim.position + (v3TargetPointOfImpactPosition - tfRim.position).normalized * (fRimRadius + fBallRadius);
		}
		else { 
			return v3TargetPointOfImpactPosition;
		}		
	}
}
