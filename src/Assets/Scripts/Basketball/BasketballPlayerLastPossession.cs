/*
 * Drives one basketball player's animation and ball handling in the last-possession mode. It turns
 * outcomes decided elsewhere (pass, dribble, dunk, steal, intercept, block) into Animator triggers
 * and parameters. Each action method only records state and fires a trigger. The per-frame
 * OnPlayerUpdate then watches the current Animator state and normalized time to release, catch or
 * drop the ball at fixed moments. Holding the ball is shown by swapping renderers between the real
 * ball and a dummy ball on the player's hand. A pass links two players: the sender's Pass primes
 * the receiver's fields, and each side finishes its half in its own update.
 */
using UnityEngine;

namespace RalreVio {
public class BasketballPlayerLastPossession : BasketballPlayerShoot 
{
	const string ANIMATOR_STATE_IDLE = "Base Layer.Idle";
	const string ANIMATOR_STATE_IDLEDEFENSE = "Base Layer.Idle Defense";
	const string ANIMATOR_STATE_IDLEATTACK = "Base Layer.Idle Attack";
	const string ANIMATOR_STATE_IDLEBOUNCE = "Base Layer.Idle Bounce";
	const string ANIMATOR_STATE_VICTORYHI = "Base Layer.Victory Hi";
	const string ANIMATOR_STATE_VICTORYMID = "Base Layer.Victory Mid";
	const string ANIMATOR_STATE_VICTORYLOW = "Base Layer.Victory Low";
	const string ANIMATOR_STATE_FAIL = "Base Layer.Fail";
	const string ANIMATOR_STATE_FAIL2 = "Base Layer.Fail 2";
	const string ANIMATOR_STATE_SHOOT = "Base Layer.Shoot";
	const string ANIMATOR_STATE_DRIBBLEFAIL = "Base Layer.Dribble Fail";
	const string ANIMATOR_STATE_DUNK = "Base Layer.Dunk";
	const string ANIMATOR_STATE_DUNKSHORT = "Base Layer.Dribble + Dunk Short";
	const string ANIMATOR_STATE_RUN = "Base Layer.Run";
	const string ANIMATOR_STATE_RECEIVE = "Base Layer.Receive";
	const string ANIMATOR_STATE_RECEIVESHORT = "Base Layer.Receive Short";
	const string ANIMATOR_STATE_PASS = "Base Layer.Pass";
	const string ANIMATOR_VAR_FLOAT_RUN = "Run";
	const string ANIMATOR_VAR_FLOAT_RUNSPEED = "Run Speed";
	const string ANIMATOR_VAR_FLOAT_IDLEBOUNCE = "Idle Bounce";
	const string ANIMATOR_VAR_FLOAT_WALKBOUNCING = "Walk Bouncing";
	const string ANIMATOR_VAR_FLOAT_RUNBOUNCING = "Run Bouncing";
	const string ANIMATOR_VAR_FLOAT_INTERCEPTDIRECTION = "Intercept Direction";
	const string ANIMATOR_VAR_FLOAT_STEALDIRECTION = "Steal Direction";
	const string ANIMATOR_VAR_FLOAT_DEFENSEIDLETYPE = "Defense Idle Type";
	const string ANIMATOR_VAR_FLOAT_ATTACKIDLETYPE = "Attack Idle Type";
	const string ANIMATOR_VAR_FLOAT_DRIBBLEDIRECTION = "Dribble Direction";
	const string ANIMATOR_VAR_TRIGGER_INTERCEPTFAIL = "Intercept Fail";
	const string ANIMATOR_VAR_TRIGGER_INTERCEPTSUCCESS = "Intercept Success";
	const string ANIMATOR_VAR_TRIGGER_STEALFAIL = "Steal Fail";
	const string ANIMATOR_VAR_TRIGGER_STEALSUCCESS = "Steal Success";
	const string ANIMATOR_VAR_TRIGGER_BLOCKFAIL = "Block Fail";
	const string ANIMATOR_VAR_TRIGGER_BLOCKSUCCESS = "Block Success";
	const string ANIMATOR_VAR_TRIGGER_DRIBBLESUCCESS = "Dribble Success";
	const string ANIMATOR_VAR_TRIGGER_DRIBBLEFAIL = "Dribble Fail";
	const string ANIMATOR_VAR_TRIGGER_RECEIVE = "Receive";
	const string ANIMATOR_VAR_TRIGGER_RECEIVE_SHORT = "Receive Short";
	const string ANIMATOR_VAR_TRIGGER_DUNK = "Dunk";
	const string ANIMATOR_VAR_TRIGGER_DUNKSHORT = "Dunk Short";
	const string ANIMATOR_VAR_TRIGGER_PASS = "Pass";
	const string ANIMATOR_VAR_BOOL_DEFENSEMODE = "Defense Mode";

	/// <summary>
	/// Normalized-time windows, as a fraction of one loop of the clip, for MatchTarget. The first
	/// pair pulls the dunking hand to the rim and the second pulls the right foot to the landing
	/// spot. The ground-to-rim end also marks when the ball is released into the hoop.
	/// </summary>
	const float MATCHTARGET_DUNK_GROUNDTORIM_TIMESTART = 0.185f;
	const float MATCHTARGET_DUNK_GROUNDTORIM_TIMEEND = 0.35f;
	const float MATCHTARGET_DUNK_RIMTOGROUND_TIMESTART = 0.78f;
	const float MATCHTARGET_DUNK_RIMTOGROUND_TIMEEND = 0.82f;

	/// <summary>
	/// Short-dunk windows come in left and right sets, and m_bDribbleIsLeft picks the set. For
	/// example, a left short dunk reaches the rim between 0.39 and 0.47.
	/// </summary>
	const float MATCHTARGET_DUNKSHORT_LEFT_GROUNDTORIM_TIMESTART = 0.39f;
	const float MATCHTARGET_DUNKSHORT_LEFT_GROUNDTORIM_TIMEEND = 0.47f;
	const float MATCHTARGET_DUNKSHORT_LEFT_RIMTOGROUND_TIMESTART = 0.8f;
	const float MATCHTARGET_DUNKSHORT_LEFT_RIMTOGROUND_TIMEEND = 0.84f;

	const float MATCHTARGET_DUNKSHORT_RIGHT_GROUNDTORIM_TIMESTART = 0.32f;
	const float MATCHTARGET_DUNKSHORT_RIGHT_GROUNDTORIM_TIMEEND = 0.48f;
	const float MATCHTARGET_DUNKSHORT_RIGHT_RIMTOGROUND_TIMESTART = 0.82f;
	const float MATCHTARGET_DUNKSHORT_RIGHT_RIMTOGROUND_TIMEEND = 0.85f;

	/// <summary>
	/// Distances in world units, between the two players or from player to rim, below which the
	/// short receive or the short dunk is chosen.
	/// </summary>
	const float PLAYERDISTANCE_SHORTPASS = 5f;
	const float PLAYERDISTANCE_SHORTDUNK = 5.5f;

	/// <summary>
	/// Normalized times at which the ball switches between the real ball and the hand dummy in the
	/// receive and dribble-fail clips. TIME_PASS_TO_EXIT_HAND is the point in the Pass clip where
	/// the ball leaves the passer's hand.
	/// </summary>
	const float BALLSWITCHTIME_RECEIVE = 0.56f;
	const float BALLSWITCHTIME_RECEIVE_SHORT = 0.45f;
	const float BALLSWITCHTIME_DRIBBLELEFTFAIL = 0.56f;
	const float BALLSWITCHTIME_DRIBBLERIGHTFAIL = 0.53f;
	const float TIME_PASS_TO_EXIT_HAND = 0.3f;
	/// <summary>
	/// Seconds of flight left at which the receiver starts its catch animation. The short catch
	/// starts later, with 0.4 s left instead of 0.7 s.
	/// </summary>
	const float TIME_PASS_REMAINING_TO_PLAY_RECEIVE = 0.7f;
	const float TIME_PASS_REMAINING_TO_PLAY_RECEIVE_SHORT = 0.4f;

	/// <summary>
	/// Delays in seconds before the steal or intercept trigger fires. A value of 0 still waits for
	/// the next OnPlayerUpdate, as traced there.
	/// </summary>
	const float TIME_DELAY_STEAL_SUCCESS_LEFT = 0.4f;
	const float TIME_DELAY_STEAL_SUCCESS_RIGHT = 0.4f;
	const float TIME_DELAY_STEAL_FAIL_LEFT = 0f;
	const float TIME_DELAY_STEAL_FAIL_RIGHT = 0f;
	const float TIME_DELAY_INTERCEPT_LEFT = 0f;
	const float TIME_DELAY_INTERCEPT_RIGHT = 0f;

	/// <summary>
	/// Local-space offsets from the player's root to the hand during a block and during a left or
	/// right intercept. They are converted to world space with TransformPoint.
	/// </summary>
	const float POS_HANDBLOCKOFFSET_X = 0.37f;
	const float POS_HANDBLOCKOFFSET_Y = 2.54f;
	const float POS_HANDBLOCKOFFSET_Z = -0.21f;

	const float POS_HANDINTERCEPTOFFSET_LEFT_X = -0.99f;
	const float POS_HANDINTERCEPTOFFSET_LEFT_Y = 1.27f;
	const float POS_HANDINTERCEPTOFFSET_LEFT_Z = -0.03f;

	const float POS_HANDINTERCEPTOFFSET_RIGHT_X = 0.9f;
	const float POS_HANDINTERCEPTOFFSET_RIGHT_Y = 1.3f;
	const float POS_HANDINTERCEPTOFFSET_RIGHT_Z = 0.14f;

	public enum ShotType
	{
		Normal,
	};

	public enum PassResult
	{
		Success,
		Fail,
		Intercept, // performed by defender
	};

	public enum AnimationStateLastPossession
	{
		VictoryHi,
		VictoryMid,
		VictoryLow,
		Fail,
		Fail2,
	};

	private BasketballGameLastPossession m_game;
	/// <summary>
	/// Real ball this player currently holds or dribbles, or null when nothing is held.
	/// IsPlayerDummyBallEnabled and GoTo read it, and the dribble-fail drop clears it so that drop
	/// happens once.
	/// </summary>
	private GameObject m_goGameBall;
	private int m_nLinePosition;

	/// <summary>
	/// These flags make each of a dunk's two MatchTarget calls run once per dunk. Both reset
	/// whenever the player is outside the dunk states.
	/// </summary>
	private bool m_bMatchTargetStartCalled = false;
	private bool m_bMatchTargetEndCalled = false;
	/// <summary>
	/// Ground landing point computed at dunk start and reused by the foot MatchTarget.
	/// </summary>
	private Vector3 m_v3FootDunkLandPos = Vector3.zero;

	/// <summary>
	/// Set when a catch animation starts, and cleared once the ball has been moved onto the hand
	/// dummy.
	/// </summary>
	private bool m_bCheckBallSwitchToDummy = false;

	private Transform m_tfBallDummy = null;

	/// <summary>
	/// On the sender, m_bPassSending stays set until the ball leaves the hand. On the receiver,
	/// m_bPassWaitingToReceive stays set until the catch animation starts. After a successful Pass
	/// both players reference the same ball, sender and target.
	/// </summary>
	private bool m_bPassSending = false;
	private bool m_bPassWaitingToReceive = false;
	private bool m_bReceiveShort = false;
	private PassResult m_ePassResult = PassResult.Success;
	private Vector3 m_v3PassInterceptedPos = Vector3.zero;
	private BallBehaviour m_ballPassing;
	private BasketballPlayerLastPossession m_playerPassFrom;
	private BasketballPlayerLastPossession m_playerPassTo;

	private bool m_bDribbleIsLeft = false;
	private bool m_bIsPlayingDribbleFail = false;

	private bool m_bStealIsLeft = false;
	private bool m_bStealIsSuccess = false;
	
	private bool m_bInterceptIsSuccess = false;
	private bool m_bInterceptIsLeft = false;

	/// <summary>
	/// Countdown in seconds for a delayed steal or intercept trigger; a negative value means
	/// nothing is pending.
	/// </summary>
	private float m_fDelayTimer = 0f;

	private bool m_bDelayStealTrigger = false;
	private bool m_bDelayInterceptTrigger = false;

	/// <summary>
	/// The base class receives the dummy-ball and three-point foot helper names taken from the
	/// game. No ball is held at creation.
	/// </summary>
	public BasketballPlayerLastPossession(GameObject playerGameObject, BasketballPlayerControllerLastPossession playerController, BasketballPlayerDesc playerDesc, BasketballGameLastPossession game, BasketballTeamSide teamSide, int nLinePosition)
		: base(playerGameObject, game.PlayerDummyBallHelperName, game.Player3PointFootHelperName, playerController, playerDesc, game, teamSide)
	{
		m_game = game;
		m_goGameBall = null;
		m_nLinePosition = nLinePosition;
	}

	private int LinePosition
	{
		get { return m_nLinePosition; }
	}

	/// <summary>
	/// Must run before the first OnPlayerUpdate. It caches the hand dummy transform, which later
	/// updates dereference without a null check, and sets the delay timer to -1 so no steal or
	/// intercept trigger is pending.
	/// </summary>
	public override void OnPlayerStart()
	{
		_playerController.OnControllerStart();

		m_bMatchTargetStartCalled = false;
		m_bMatchTargetEndCalled = false;

		m_bPassSending = false;
		m_bPassWaitingToReceive = false;
		m_bReceiveShort = false;

		m_tfBallDummy = GetDummyBallTransform();

		m_fDelayTimer = -1f;
	}

	public override void OnPlayerFixedUpdate()
	{
		_playerController.OnControllerFixedUpdate();
	}

	/// <summary>
	/// Per frame, after the base and controller updates, the steps run in this order: fire delayed
	/// triggers, drop the ball on a failed dribble, handle the dunk release and MatchTarget, swap a
	/// caught ball onto the hand, start the receiver's catch, then release the sender's pass.
	/// </summary>
	public override void OnPlayerUpdate()
	{
		base.OnPlayerUpdate();

		_playerController.OnControllerUpdate();

		Animator animatorCurrent = _goPlayer.GetComponent<Animator>();

		// Example: Steal with delay 0 sets the timer to 0, so on the next frame 0 minus deltaTime
		// is negative and the trigger fires then. With a delay of 0.4, it fires on the first frame
		// where the summed deltaTime reaches 0.4. If both flags are set, the intercept wins.
		if(m_fDelayTimer >= 0f)
		{
			m_fDelayTimer -= Time.deltaTime;
			if(m_fDelayTimer <= 0f)
			{
				if(m_bDelayInterceptTrigger == true)
				{
					if(m_bInterceptIsSuccess == true)
					{
						_goPlayer.GetComponent<Animator>().SetTrigger(ANIMATOR_VAR_TRIGGER_INTERCEPTSUCCESS);
					}
					else
					{
						_goPlayer.GetComponent<Animator>().SetTrigger(ANIMATOR_VAR_TRIGGER_INTERCEPTFAIL);
					}					
				}
				else if(m_bDelayStealTrigger == true)
				{
					if(m_bStealIsSuccess == true)
					{
						_goPlayer.GetComponent<Animator>().SetTrigger(ANIMATOR_VAR_TRIGGER_STEALSUCCESS);
					}
					else
					{
						_goPlayer.GetComponent<Animator>().SetTrigger(ANIMATOR_VAR_TRIGGER_STEALFAIL);
					}
				}

				m_bDelayInterceptTrigger = false;
				m_bDelayStealTrigger = false;
				m_fDelayTimer = -1f;
			}
		}

		// Animation "Dribble Fail"
		if(animatorCurrent.GetCurrentAnimatorStateInfo(0).nameHash == Animator.StringToHash(ANIMATOR_STATE_DRIBBLEFAIL))
		{
			// Mathf.Repeat keeps only the fraction of normalizedTime, so a looping state is
			// compared within its current loop. Once past the switch time, the real ball appears
			// at the dummy's position and is pushed sideways at 1 unit/s, toward the player's left
			// for a left dribble.
			float fBallSwitchTime = m_bDribbleIsLeft ? BALLSWITCHTIME_DRIBBLELEFTFAIL : BALLSWITCHTIME_DRIBBLERIGHTFAIL;

			if(Mathf.Repeat(animatorCurrent.GetCurrentAnimatorStateInfo(0).normalizedTime, 1) > fBallSwitchTime)
			{
				if(m_goGameBall != null)
				{
					m_goGameBall.transform.position = m_tfBallDummy.position;
					m_goGameBall.rigidbody.isKinematic = false;
					m_goGameBall.rigidbody.velocity = _goPlayer.transform.right * (m_bDribbleIsLeft ? -1f : 1f);

					// Hiding the dummy also nulls m_goGameBall, so this drop and the notification
					// run only once per dribble fail.
					SetPlayerDummyBallEnabled(m_goGameBall, false);

					m_game.NotifyActionKeyMomentFinished();
				}
			}
		}
		// Animation dunk
		if(animatorCurrent.GetCurrentAnimatorStateInfo(0).nameHash == Animator.StringToHash(ANIMATOR_STATE_DUNK) || 
		   animatorCurrent.GetCurrentAnimatorStateInfo(0).nameHash == Animator.StringToHash(ANIMATOR_STATE_DUNKSHORT))
		{
			// A dunk counts as done once past the ground-to-rim window. For example, normalized
			// 0.36 is past 0.35 for the full dunk; the short dunk must pass 0.47 (left) or 0.48
			// (right).
			bool bDunkDone = false;
			if(animatorCurrent.GetCurrentAnimatorStateInfo(0).nameHash == Animator.StringToHash(ANIMATOR_STATE_DUNK))
			{
				if(Mathf.Repeat(animatorCurrent.GetCurrentAnimatorStateInfo(0).normalizedTime, 1f) > MATCHTARGET_DUNK_GROUNDTORIM_TIMEEND)
				{
					bDunkDone = true;
				}
			}
			else if(animatorCurrent.GetCurrentAnimatorStateInfo(0).nameHash == Animator.StringToHash(ANIMATOR_STATE_DUNKSHORT))
			{
				float fEndTimeOff = m_bDribbleIsLeft ? MATCHTARGET_DUNKSHORT_LEFT_GROUNDTORIM_TIMEEND : MATCHTARGET_DUNKSHORT_RIGHT_GROUNDTORIM_TIMEEND;
				if(Mathf.Repeat(animatorCurrent.GetCurrentAnimatorStateInfo(0).normalizedTime, 1f) > fEndTimeOff)
				{
					bDunkDone = true;
				}
			}
			if(bDunkDone == true)
			{
				BallBehaviour ball = m_game.Ball;
				// If ball dummy enabled -> Since there has been an "Action Key Pressed" notification, the ball is still in the attackking player's hand because the dunk has not finished yet, so at this time it's safe to "release" the ball in the right place
				if(m_tfBallDummy.renderer.enabled == true)
				{
					// The ball is placed its own radius below the rim center and dropped at 2
					// units/s with up to 0.2 units/s of random horizontal drift. Disabling the
					// dummy stops this from repeating on later frames.
					ball.rigidbody.isKinematic = false;
					ball.rigidbody.velocity = -Vector3.up * 2f + new Vector3(Random.Range(-0.2f, 0.2f), 0f, Random.Range(-0.2f, 0.2f));
					ball.transform.position = m_game.Rim.transform.position - Vector3.up * ball.GetRadius();
					SetPlayerDummyBallEnabled(ball.gameObject, false);

					m_game.NotifyActionKeyMomentFinished();
				}
			}

			if(!m_bMatchTargetStartCalled)
			{
				// Set up the predicted "foot" landing coords with the rough direction the feet are heading to, so iteration over this MatchTarget call can translate hand dunk stop height to foot position
				Vector3 v3PlayerToRim = _animatorPlayer.GetBoneTransform(HumanBodyBones.RightHand).position - m_game.GetRim().transform.position;
				// Flattening to the horizontal plane and normalizing gives a unit direction from
				// the rim toward the hand. Example: with rim radius 0.25, the hand target lies
				// 0.25 toward the player on the rim edge, and the foot landing spot lies 0.5 out
				// at y = 0.
				v3PlayerToRim.y = 0f;
				v3PlayerToRim.Normalize();
				Vector3 v3DunkTargetPos = m_game.GetRim().transform.position + v3PlayerToRim * m_game.GetRim().RimRadius;
				m_v3FootDunkLandPos = m_game.GetRim().transform.position + v3PlayerToRim * m_game.GetRim().RimRadius * 2f;
				m_v3FootDunkLandPos.y = 0f;

				// Call MatchTarget on dunk animation start
				if(animatorCurrent.GetCurrentAnimatorStateInfo(0).nameHash == Animator.StringToHash(ANIMATOR_STATE_DUNK))
				{
					// Position weight is 1 on all axes and rotation weight is 0, so only the
					// hand's position is pulled toward the rim.
					_animatorPlayer.MatchTarget(v3DunkTargetPos,
					                           _goPlayer.transform.rotation,
					                           AvatarTarget.RightHand,
					                           new MatchTargetWeightMask(Vector3.one, 0f),
					                           MATCHTARGET_DUNK_GROUNDTORIM_TIMESTART,
					                           MATCHTARGET_DUNK_GROUNDTORIM_TIMEEND);
				}
				else
				{
					float fStartTime = m_bDribbleIsLeft ? MATCHTARGET_DUNKSHORT_LEFT_GROUNDTORIM_TIMESTART : MATCHTARGET_DUNKSHORT_RIGHT_GROUNDTORIM_TIMESTART;
					float fEndTime = m_bDribbleIsLeft ? MATCHTARGET_DUNKSHORT_LEFT_GROUNDTORIM_TIMEEND : MATCHTARGET_DUNKSHORT_RIGHT_GROUNDTORIM_TIMEEND;
					// A left short dunk matches the left hand; both short-dunk variants land on
					// the right foot below.
					_animatorPlayer.MatchTarget(v3DunkTargetPos,
					                           _goPlayer.transform.rotation,
					                           m_bDribbleIsLeft ? AvatarTarget.LeftHand : AvatarTarget.RightHand,
					                           new MatchTargetWeightMask(Vector3.one, 0f),
					                           fStartTime,
					                           fEndTime);
				}
				m_bMatchTargetStartCalled = true;
			}
			else if(!m_bMatchTargetEndCalled)
			{
				// Call MatchTarget on dunk animation end
				if(animatorCurrent.GetCurrentAnimatorStateInfo(0).nameHash == Animator.StringToHash(ANIMATOR_STATE_DUNK))
				{
					// Issued on a later frame while still in a dunk state, targeting the landing
					// point saved at dunk start.
					_animatorPlayer.MatchTarget(m_v3FootDunkLandPos,
					                           _goPlayer.transform.rotation,
					                           AvatarTarget.RightFoot,
					                           new MatchTargetWeightMask(Vector3.one, 0f),
					                           MATCHTARGET_DUNK_RIMTOGROUND_TIMESTART,
					                           MATCHTARGET_DUNK_RIMTOGROUND_TIMEEND);
				}
				else
				{
					float fStartTime = m_bDribbleIsLeft ? MATCHTARGET_DUNKSHORT_LEFT_RIMTOGROUND_TIMESTART : MATCHTARGET_DUNKSHORT_RIGHT_RIMTOGROUND_TIMESTART;
					float fEndTime = m_bDribbleIsLeft ? MATCHTARGET_DUNKSHORT_LEFT_RIMTOGROUND_TIMEEND : MATCHTARGET_DUNKSHORT_RIGHT_RIMTOGROUND_TIMEEND;
					_animatorPlayer.MatchTarget(m_v3FootDunkLandPos,
					                           _goPlayer.transform.rotation,
					                           AvatarTarget.RightFoot,
					                           new MatchTargetWeightMask(Vector3.one, 0f),
					                           fStartTime,
					                           fEndTime);
				}
				m_bMatchTargetEndCalled = true;
			}
		}
		else
		{
			// Leaving both dunk states re-arms the two MatchTarget calls for the next dunk.
			m_bMatchTargetStartCalled = false;
			m_bMatchTargetEndCalled = false;
		}

		// Wait the animation to make the ball switch from real ball model to dummy ball model -> This trick gives the feeling to the player that the ball is still in his hand :)
		if(m_bCheckBallSwitchToDummy)
		{
			// Past 0.56 of Receive, or 0.45 of Receive Short, the ball is told the pass was
			// received and is shown on the hand dummy. In any other state the flag stays set and
			// the check waits.
			if(animatorCurrent.GetCurrentAnimatorStateInfo(0).nameHash == Animator.StringToHash(ANIMATOR_STATE_RECEIVE))
			{
				if(Mathf.Repeat(animatorCurrent.GetCurrentAnimatorStateInfo(0).normalizedTime, 1) > BALLSWITCHTIME_RECEIVE)
				{
					m_ballPassing.NotifyPassReceived();
					SetPlayerDummyBallEnabled(m_ballPassing.gameObject, true);

					m_bCheckBallSwitchToDummy = false;
				}
			}
			else if(animatorCurrent.GetCurrentAnimatorStateInfo(0).nameHash == Animator.StringToHash(ANIMATOR_STATE_RECEIVESHORT))
			{
				if(Mathf.Repeat(animatorCurrent.GetCurrentAnimatorStateInfo(0).normalizedTime, 1) > BALLSWITCHTIME_RECEIVE_SHORT)
				{
					m_ballPassing.NotifyPassReceived();
					SetPlayerDummyBallEnabled(m_ballPassing.gameObject, true);

					m_bCheckBallSwitchToDummy = false;
				}
			}
		}

		// Wait for passing animation to happen
		if(m_bPassWaitingToReceive)
		{
			// Last possession trick: player to pass to is already precomputed from the server, so check if the ball is near the player, then we start the receiving animation
			if(m_ballPassing.renderer.enabled)
			{
				// While the ball is visible in flight, its remaining flight time decides when the
				// catch starts. For example, 0.65 s left is below 0.7 and starts the normal catch,
				// but it is not below 0.4 for a short one.
				if(m_bReceiveShort)
				{
					if(m_ballPassing.GetRemainingPassTime() < TIME_PASS_REMAINING_TO_PLAY_RECEIVE_SHORT)
					{
						// Look to passing player
						LookAt(m_playerPassFrom._goPlayer.transform.position);

						_goPlayer.GetComponent<Animator>().SetTrigger(ANIMATOR_VAR_TRIGGER_RECEIVE_SHORT);

						m_bCheckBallSwitchToDummy = true;
						m_bPassWaitingToReceive = false;
					}
				}
				else
				{
					if(m_ballPassing.GetRemainingPassTime() < TIME_PASS_REMAINING_TO_PLAY_RECEIVE)
					{
						// Look to passing player
						LookAt(m_playerPassFrom._goPlayer.transform.position);

						_goPlayer.GetComponent<Animator>().SetTrigger(ANIMATOR_VAR_TRIGGER_RECEIVE);

						m_bCheckBallSwitchToDummy = true;
						m_bPassWaitingToReceive = false;
					}
				}
			}
			else
			{
				// While the ball is not yet visible, the time left is estimated from the pass
				// duration and the passer's Pass clip. Nothing happens while the passer is outside
				// the Pass state.
				Animator animatorPassing = m_playerPassFrom._goPlayer.GetComponent<Animator>();

				float fPassDuration = GetPassDuration(m_playerPassFrom, this);
				if(animatorPassing.GetCurrentAnimatorStateInfo(0).nameHash == Animator.StringToHash(ANIMATOR_STATE_PASS))
				{
					if(m_bReceiveShort)
					{
						float fCurrentAnimTime = Mathf.Repeat(animatorPassing.GetCurrentAnimatorStateInfo(0).normalizedTime, 1f);
						// Example: players 4 units apart give a 0.5 s duration. At normalized 0.1
						// of Pass, 0.5 + (0.1 - 0.3) = 0.3, which is below 0.4, so the short catch
						// starts.
						float fPassTimeLeft = fPassDuration + (fCurrentAnimTime - TIME_PASS_TO_EXIT_HAND);
						if(fPassTimeLeft < TIME_PASS_REMAINING_TO_PLAY_RECEIVE_SHORT)
						{
							// Look to passing player
							LookAt(m_playerPassFrom._goPlayer.transform.position);
							
							_goPlayer.GetComponent<Animator>().SetTrigger(ANIMATOR_VAR_TRIGGER_RECEIVE_SHORT);
							
							m_bCheckBallSwitchToDummy = true;
							m_bPassWaitingToReceive = false;
						}
					}
					else
					{
						float fCurrentAnimTime = Mathf.Repeat(animatorPassing.GetCurrentAnimatorStateInfo(0).normalizedTime, 1f);
						float fPassTimeLeft = fPassDuration + (fCurrentAnimTime - TIME_PASS_TO_EXIT_HAND);
						if(fPassTimeLeft < TIME_PASS_REMAINING_TO_PLAY_RECEIVE)
						{
							// Look to passing player
							LookAt(m_playerPassFrom._goPlayer.transform.position);
							
							_goPlayer.GetComponent<Animator>().SetTrigger(ANIMATOR_VAR_TRIGGER_RECEIVE);
							
							m_bCheckBallSwitchToDummy = true;
							m_bPassWaitingToReceive = false;
						}
					}

				}
			}
		}

		// Wait for passing animation to happen
		if(m_bPassSending)
		{
			// This is a weird trick, because GameObject is enabled in LastPossession (to give navigation/smooth look feeling), but maybe the ball visuals stay under the hand animation head (which is more of a transform) for a couple of frames, so this is used just to force the 'still missing to get disabled' ball to land back in the dummy ball position, avoiding a visual brief 'leak'
			m_ballPassing.transform.position = m_tfBallDummy.position;

			// The ball is released past normalized 0.3 of this player's Pass clip, the same
			// TIME_PASS_TO_EXIT_HAND handed to ball.Pass. Each of the three handled results clears
			// m_bPassSending, so the release happens once.
			if(animatorCurrent.GetCurrentAnimatorStateInfo(0).nameHash == Animator.StringToHash(ANIMATOR_STATE_PASS))
			{
				if(Mathf.Repeat(animatorCurrent.GetCurrentAnimatorStateInfo(0).normalizedTime, 1) > TIME_PASS_TO_EXIT_HAND)
				{
					if(m_ePassResult == PassResult.Success) // perform pass right now --> this means that on server side, the pass was successful, but the player may be late on the server in his animation, so notify efectively on server side in this precise moment
					{
						m_ballPassing.Pass(m_game, m_playerPassTo, TIME_PASS_TO_EXIT_HAND, GetPassDuration(this, m_playerPassTo));
						SetPlayerDummyBallEnabled(m_ballPassing.gameObject, false);
						m_bPassSending = false;
					}
					else if(m_ePassResult == PassResult.Fail) // perform explosion/whatever at final place
					{
						SetPlayerDummyBallEnabled(m_ballPassing.gameObject, false);
						m_bPassSending = false;

						// On a failed pass the ball becomes physics-driven and is thrown at 7
						// units/s forward and 2 upward. The game is then notified that the action
						// moment ended.
						m_ballPassing.gameObject.rigidbody.isKinematic = false;
						m_ballPassing.gameObject.rigidbody.velocity = _goPlayer.transform.forward * 7f + Vector3.up * 2f;

						m_game.NotifyActionKeyMomentFinished();
					}
					else if(m_ePassResult == PassResult.Intercept) // perform pass right now but to the intersection between the pass and the defender -> This way, the defender catches the ball when they expect to
					{
						// The ball flies to the defender's hand point stored in Pass, with 0.1 as
						// the time argument.
						m_ballPassing.PassIntercepted(m_game, m_v3PassInterceptedPos, 0.1f);
						SetPlayerDummyBallEnabled(m_ballPassing.gameObject, false);
						m_bPassSending = false;
					}
					else
					{
						Debug.LogError("Pass result not considered");
					}
					
				}
			}
		}
	}

	/// <summary>
	/// Only the active player copies its Animator root pose onto the shared PlayerDummy.
	/// </summary>
	public override void OnPlayerLateUpdate()
	{
		// We are also going to "tuck" the player dummy helper right on top to take care of navigation
		if(this == m_game.GetActivePlayerLastPossession())
		{
			m_game.PlayerDummy.transform.position = _animatorPlayer.rootPosition;
			m_game.PlayerDummy.transform.rotation = _animatorPlayer.rootRotation;
		}

		_playerController.OnControllerLateUpdate();
	}

	public override void OnPlayerEnd()
	{
		_playerController.OnControllerEnd();
	}

	/// <summary>
	/// Besides switching defense mode, each call picks idle variant 0 or 1 for both defense and
	/// attack, each with a 50% chance.
	/// </summary>
	public void EnableDefenseMode(bool bEnable)
	{
		_goPlayer.GetComponent<Animator>().SetBool(ANIMATOR_VAR_BOOL_DEFENSEMODE, bEnable);

		_goPlayer.GetComponent<Animator>().SetFloat(ANIMATOR_VAR_FLOAT_DEFENSEIDLETYPE, Random.value < 0.5f ? 0f : 1f);
		_goPlayer.GetComponent<Animator>().SetFloat(ANIMATOR_VAR_FLOAT_ATTACKIDLETYPE, Random.value < 0.5f ? 0f : 1f);
	}

	/// <summary>
	/// Snaps to the bouncing idle with no blend and puts the ball on the hand. Clearing the catch
	/// flag stops a pending catch from running NotifyPassReceived again.
	/// </summary>
	public void SetAsAttackingPlayerWithBall(GameObject goBall)
	{
		_goPlayer.GetComponent<Animator>().SetBool(ANIMATOR_VAR_BOOL_DEFENSEMODE, false);

		_animatorPlayer.CrossFade(Animator.StringToHash(ANIMATOR_STATE_IDLEBOUNCE), 0f);

		SetPlayerDummyBallEnabled(goBall, true);

		m_bCheckBallSwitchToDummy = false;
	}

	/// <summary>
	/// Resets animator speed to 1 and cross-fades with duration 0.1 to the chosen victory or fail
	/// state.
	/// </summary>
	public void ChangeAnimationState(AnimationStateLastPossession newState)
	{
		_animatorPlayer.speed = 1f;

		float fBlendTime = 0.1f;
		if(newState == AnimationStateLastPossession.Fail)
		{
			_animatorPlayer.CrossFade(Animator.StringToHash(ANIMATOR_STATE_FAIL), fBlendTime);
		}
		else if(newState == AnimationStateLastPossession.Fail2)
		{
			_animatorPlayer.CrossFade(Animator.StringToHash(ANIMATOR_STATE_FAIL2), fBlendTime);
		}
		else if(newState == AnimationStateLastPossession.VictoryHi)
		{
			_animatorPlayer.CrossFade(Animator.StringToHash(ANIMATOR_STATE_VICTORYHI), fBlendTime);
		}
		else if(newState == AnimationStateLastPossession.VictoryMid)
		{
			_animatorPlayer.CrossFade(Animator.StringToHash(ANIMATOR_STATE_VICTORYMID), fBlendTime);
		}
		else if(newState == AnimationStateLastPossession.VictoryLow)
		{
			_animatorPlayer.CrossFade(Animator.StringToHash(ANIMATOR_STATE_VICTORYLOW), fBlendTime);
		}
	}

	/// <summary>
	/// ShotType.Normal is the only case; it sets the base class's shot state to Base Layer.Shoot.
	/// </summary>
	public void ChooseShotAnimation(ShotType type)
	{
		switch(type)
		{
		case ShotType.Normal:
			SetShotAnimationStateName(ANIMATOR_STATE_SHOOT);
			break;
		}
	}

	/// <summary>
	/// The dummy renderer takes bEnabled and the real ball's renderer the opposite, so the ball
	/// shows either on the hand or as the real ball. Enabling with a ball calls LinkBallTo and
	/// records the ball in m_goGameBall; disabling clears m_goGameBall. A null ball still toggles
	/// the dummy.
	/// </summary>
	public void SetPlayerDummyBallEnabled(GameObject goRealBall, bool bEnabled)
	{
		if(goRealBall != null && bEnabled)
		{
			BallBehaviour ball = goRealBall.GetComponent<BallBehaviour>();
			ball.LinkBallTo(bEnabled ? goRealBall.transform : null);
		}
		if(bEnabled == true)
		{
			m_goGameBall = goRealBall;
		}
		else
		{
			m_goGameBall = null;
		}

		m_tfBallDummy.renderer.enabled = bEnabled;

		if(goRealBall != null)
		{
			goRealBall.renderer.enabled = !bEnabled;
		}
	}

	public bool IsPlayerDummyBallEnabled()
	{
		return m_goGameBall != null;
	}

	/// <summary>
	/// Shows the ball in hand and sets the walk-bounce blend to 1 and run-bounce to 0; RunBouncing
	/// does the reverse.
	/// </summary>
	public void WalkBouncing(GameObject goBall)
	{
		SetPlayerDummyBallEnabled(goBall, true);

		_goPlayer.GetComponent<Animator>().SetFloat(ANIMATOR_VAR_FLOAT_WALKBOUNCING, 1f);
		_goPlayer.GetComponent<Animator>().SetFloat(ANIMATOR_VAR_FLOAT_RUNBOUNCING, 0f);

		m_goGameBall = goBall;
	}

	public void RunBouncing(GameObject goBall)
	{
		SetPlayerDummyBallEnabled(goBall, true);

		_goPlayer.GetComponent<Animator>().SetFloat(ANIMATOR_VAR_FLOAT_WALKBOUNCING, 0f);
		_goPlayer.GetComponent<Animator>().SetFloat(ANIMATOR_VAR_FLOAT_RUNBOUNCING, 1f);

		m_goGameBall = goBall;
	}

	/// <summary>
	/// Only fires the success or fail block trigger; the ball is not moved here.
	/// </summary>
	public void Block(bool bSuccess, GameObject goBall)
	{
		_goPlayer.GetComponent<Animator>().SetTrigger(bSuccess ? ANIMATOR_VAR_TRIGGER_BLOCKSUCCESS : ANIMATOR_VAR_TRIGGER_BLOCKFAIL);
	}

	/// <summary>
	/// World position of the blocking hand; for a player at the origin facing +z it is (0.37, 2.54,
	/// -0.21).
	/// </summary>
	public Vector3 GetWorldBlockPosition()
	{
		return _goPlayer.transform.TransformPoint(new Vector3(POS_HANDBLOCKOFFSET_X, POS_HANDBLOCKOFFSET_Y, POS_HANDBLOCKOFFSET_Z));
	}

	/// <summary>
	/// A direction below 0.5 picks the left hand offset, and 0.5 or above picks the right. The same
	/// 0.5 split decides left or right in Dribble, Steal and Intercept.
	/// </summary>
	public Vector3 GetWorldInterceptPosition(float fDirection)
	{
		if(fDirection < 0.5f)
		{
			return _goPlayer.transform.TransformPoint(new Vector3(POS_HANDINTERCEPTOFFSET_LEFT_X, POS_HANDINTERCEPTOFFSET_LEFT_Y, POS_HANDINTERCEPTOFFSET_LEFT_Z));
		}
		else
		{
			return _goPlayer.transform.TransformPoint(new Vector3(POS_HANDINTERCEPTOFFSET_RIGHT_X, POS_HANDINTERCEPTOFFSET_RIGHT_Y, POS_HANDINTERCEPTOFFSET_RIGHT_Z));
		}
	}

	/// <summary>
	/// Called on the passer. A distance under 5 units selects short timing for both players. The
	/// sender gets the trigger, turns toward the receiver and releases the ball later in
	/// OnPlayerUpdate. Only on Success is the receiver primed to wait and catch; on Intercept the
	/// defender's hand point is stored now.
	/// </summary>
	public void Pass(BallBehaviour ball, BasketballPlayerLastPossession playerTo, BasketballPlayerLastPossession playerDefender, float fDefenderInterceptDirection, PassResult ePassResult)
	{
		bool bIsShortPassing = Vector3.Distance(_goPlayer.transform.position, playerTo._goPlayer.transform.position) < PLAYERDISTANCE_SHORTPASS;

		m_bPassSending = true;
		m_ePassResult = ePassResult;

		m_bPassWaitingToReceive = false;
		m_bReceiveShort = bIsShortPassing;

		m_ballPassing = ball;
		m_playerPassFrom = this;
		m_playerPassTo = playerTo;

		if(ePassResult == PassResult.Intercept)
		{
			m_v3PassInterceptedPos = playerDefender.GetWorldInterceptPosition(fDefenderInterceptDirection);
		}

		// Look to pass position
		_goPlayer.GetComponent<Animator>().SetTrigger(ANIMATOR_VAR_TRIGGER_PASS);
		Vector3 v3Forward = playerTo.Position;
		// Keeping the target at the passer's own height turns the player only around the vertical
		// axis.
		v3Forward.y = _goPlayer.transform.position.y;
		_goPlayer.transform.LookAt(v3Forward, Vector3.up);

		if(ePassResult == PassResult.Success)
		{
			playerTo.m_bPassSending = false;
			playerTo.m_bPassWaitingToReceive = true;

			playerTo.m_bReceiveShort = bIsShortPassing;
			
			playerTo.m_ballPassing = ball;
			playerTo.m_playerPassFrom = this;
			playerTo.m_playerPassTo = playerTo;
		}
	}

	/// <summary>
	/// Stores the ball and the side. In the failed case OnPlayerUpdate drops the ball at the left
	/// or right switch time; the success case does not move the ball here.
	/// </summary>
	public void Dribble(GameObject goBall, bool bSuccess, float fDirection)
	{
		m_goGameBall = goBall;

		_goPlayer.GetComponent<Animator>().SetTrigger(bSuccess ? ANIMATOR_VAR_TRIGGER_DRIBBLESUCCESS : ANIMATOR_VAR_TRIGGER_DRIBBLEFAIL);
		_goPlayer.GetComponent<Animator>().SetFloat(ANIMATOR_VAR_FLOAT_DRIBBLEDIRECTION, fDirection);

		m_bDribbleIsLeft = fDirection < 0.5f;
		m_bIsPlayingDribbleFail = !bSuccess;
	}

	/// <summary>
	/// Only arms a delayed trigger: a successful steal waits 0.4 s, while a failed one fires on the
	/// next update. The direction float is set at once.
	/// </summary>
	public void Steal(bool bSuccess, float fDirection)
	{
		m_bStealIsLeft = fDirection < 0.5f;

		m_bDelayStealTrigger = true;
		m_fDelayTimer = m_bStealIsLeft ? (bSuccess ? TIME_DELAY_STEAL_SUCCESS_LEFT : TIME_DELAY_STEAL_FAIL_LEFT) : (bSuccess ? TIME_DELAY_STEAL_SUCCESS_RIGHT : TIME_DELAY_STEAL_FAIL_RIGHT);

		m_bStealIsSuccess = bSuccess;

		_goPlayer.GetComponent<Animator>().SetFloat(ANIMATOR_VAR_FLOAT_STEALDIRECTION, fDirection);
	}

	/// <summary>
	/// Both sides use a delay of 0, so the trigger fires on the next update.
	/// </summary>
	public void Intercept(bool bSuccess, float fDirection)
	{
		m_bInterceptIsSuccess = bSuccess;
		m_bInterceptIsLeft = fDirection < 0.5f;

		m_bDelayInterceptTrigger = true;
		m_fDelayTimer = m_bInterceptIsLeft ? TIME_DELAY_INTERCEPT_LEFT : TIME_DELAY_INTERCEPT_RIGHT;

		_goPlayer.GetComponent<Animator>().SetFloat(ANIMATOR_VAR_FLOAT_INTERCEPTDIRECTION, fDirection);
	}

	/// <summary>
	/// A player closer than 5.5 units to the rim gets the short dunk. On failure the dribble-fail
	/// trigger plays, so the ball drops as in Dribble. m_bDribbleIsLeft later selects the short
	/// dunk's timing and hand.
	/// </summary>
	public void DribbleAndDunk(GameObject goBall, bool bSuccess, float fDirection)
	{
		m_goGameBall = goBall;
		
		string strAnimationTrigger = GetDistanceToRim(m_game.Rim) < PLAYERDISTANCE_SHORTDUNK ? ANIMATOR_VAR_TRIGGER_DUNKSHORT : ANIMATOR_VAR_TRIGGER_DUNK;
		_goPlayer.GetComponent<Animator>().SetTrigger(bSuccess ? strAnimationTrigger : ANIMATOR_VAR_TRIGGER_DRIBBLEFAIL);
		_goPlayer.GetComponent<Animator>().SetFloat(ANIMATOR_VAR_FLOAT_DRIBBLEDIRECTION, fDirection);
		
		m_bDribbleIsLeft = fDirection < 0.5f;
		m_bIsPlayingDribbleFail = !bSuccess;
	}

	/// <summary>
	/// Returns false during any layer-0 transition, so a player still blending into idle does not
	/// count as idle.
	/// </summary>
	public bool IsIdle()
	{
		if(_goPlayer.GetComponent<Animator>().IsInTransition(0)){return false;}

		if(_goPlayer.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).nameHash == Animator.StringToHash(ANIMATOR_STATE_IDLE) ||
		   _goPlayer.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).nameHash == Animator.StringToHash(ANIMATOR_STATE_IDLEBOUNCE) ||
		   _goPlayer.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).nameHash == Animator.StringToHash(ANIMATOR_STATE_IDLEDEFENSE) ||
		   _goPlayer.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).nameHash == Animator.StringToHash(ANIMATOR_STATE_IDLEATTACK))
		{
			return true;
		}

		return false;
	}

	public void FollowObject(Transform tfObjectToFollow)
	{
		FollowObject(ANIMATOR_VAR_FLOAT_RUN, 1f, tfObjectToFollow);
	}
	
	/// <summary>
	/// Holding a ball drives the Run Bouncing parameter instead of Run.
	/// </summary>
	public void GoTo(Vector3 v3Position, Transform tfLookAtAfterGoTo = null)
	{
		if(m_goGameBall != null)
		{
			GoTo(ANIMATOR_VAR_FLOAT_RUNBOUNCING, 1f, v3Position, tfLookAtAfterGoTo);
		}
		else
		{
			GoTo(ANIMATOR_VAR_FLOAT_RUN, 1f, v3Position, tfLookAtAfterGoTo);
		}
	}
		
	/// <summary>
	/// Uses a speed of 8 units per second, so players 12 units apart give 1.5 s. The result sets
	/// both the receiver's catch timing and the duration passed to ball.Pass.
	/// </summary>
	protected float GetPassDuration(BasketballPlayerLastPossession playerFrom, BasketballPlayerLastPossession playerTo)
	{
		float fDuration = Vector3.Distance(playerFrom._goPlayer.transform.position, playerTo._goPlayer.transform.position) / 8f;
		return fDuration;
	}
};

}
