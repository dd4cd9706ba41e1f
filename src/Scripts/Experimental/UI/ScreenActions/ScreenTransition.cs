/*
 * Slides a ScreenChannel's screens when its GotoScreenInfo changes the stack. On a push, the
 * requested screen enters from the edge named by the ID while the current top screen heads the
 * opposite way. On a pop, the screen beneath the top one comes back from that edge. Center, or an
 * explicit Position, places the screen at once without animating it. Update eases both screens
 * each frame; once TransitionTime has passed, it snaps them to the centre and calls
 * SetActiveScreen with false for the screen that moved out.
 */
using System;
using UnityEngine;
using Framework.Utils;

namespace Framework.GUI.ScreenActions
{
	public class ScreenTransition : ScreenAction {

		#region Private Vars

		private GameObject _screen = null;
		private GameObject _topScreen = null;
		
		private Vector3 	_screenEndPos;
		private float		_screenDepth;
		
		private Vector3		_topScreenEndPos;
		private float 		_topScreenDepth;
		
		private float 	_time;
		private float 	_elapsedTime;

		#endregion Private Vars

		#region Public Vars

		/// <summary>
		/// Rate of the exponential ease in SmoothApproach; TransitionTime is how long Update runs
		/// before snapping.
		/// </summary>
		public readonly float TransitionSpeed = 11.0f;
		public readonly float TransitionTime = 0.6f;
		
		/// <summary>
		/// Gap in z between the current top screen and a screen pushed onto it, used on channels
		/// that are not 3D.
		/// </summary>
		public readonly float DepthGap = 0.1f;
		
		public readonly Vector3 CenterPosition = new Vector3(0.0f, 0.0f, 0.0f);
		
		/// <summary>
		/// Local start points for a screen entering from each side; the screen being replaced
		/// leaves toward the opposite point.
		/// </summary>
		public readonly Vector3 LeftPosition = new Vector3(-1370.8f, 0.0f, 0.0f);
		
		public readonly Vector3 RightPosition = new Vector3(1370.8f, 0.0f, 0.0f);
		
		public readonly Vector3 TopPosition = new Vector3(0.0f, 844.8f, 0.0f);
		
		public readonly Vector3 BottomPosition = new Vector3(0.0f, -844.8f, 0.0f);

		#endregion Public Vars

		#region Constructor

		public ScreenTransition() : base(ScreenActionType.Transition)
		{
		}
		
		#endregion Constructor
		
		public override void Setup(ScreenActionID id, ScreenChannel channel)
		{
			_screen = null;
			_topScreen = null;
			
			if (channel != null)
			{
				Channel = channel;

				ScreenManager screenManager = Channel.ScreenManager;

				bool bByPass = false;

				// A non-zero requested Position overrides the direction, so the screen is placed
				// there instantly.
				if (Channel.GotoScreenInfo.Position != Vector2.zero)
				{
					// Direction, force to be Center
					id = ScreenAction.ScreenActionID.Transition_Center;

					bByPass = true;
				}

				if (Channel.GotoScreenInfo.Mode != GotoScreenInfo.GotoScreenMode.REMOVE_Screen)
				{
					Working = true;

					_screen = screenManager.GetScreen(Channel.GotoScreenInfo.ScreenID);
				
					_topScreen = Channel.PeekScreen(0);
						
					ComputeDepths(true);

					// ComputeDepths has already used the old top screen, so a modal push is still
					// layered against it, even though that screen is left where it is.
					if (Channel.GotoScreenInfo.Modal != GotoScreenInfo.ModalMode.None)
					{
						_topScreen = null;
					}
				}
				else // Pop
				{	
					// A pop in the Center direction moves nothing, because _screen stays null and
					// Working is false.
					Working = (id != ScreenActionID.Transition_Center);
					
					if (Working)
					{
						// Current go back to previous
						_screen = Channel.PeekScreen(1);
						
						_topScreen = Channel.PeekScreen(0);
						
						ComputeDepths(false);
						
						// If the new forground screen has some modal behaviour, do not animate the background screen in
						ScreenBehaviour scrable = _topScreen.GetComponent<ScreenBehaviour>();

						if ((int)scrable.Modal != (int)GotoScreenInfo.ModalMode.None)
						{
							_screen = null;
						}
					}

				}

				if (_screen != null)
				{
					Vector3 startPosition = Vector3.zero;
					
					switch (id)
					{
						// Center is an instant placement: Working is cleared, so Update leaves
						// both screens where Setup put them.
						case ScreenActionID.Transition_Center:
						{
							Working = false;
							
							if (!bByPass)
							{
								startPosition.x = CenterPosition.x;
								startPosition.y = CenterPosition.y;
							}
							else
							{
								startPosition.x = Channel.GotoScreenInfo.Position.x;
								startPosition.y = Channel.GotoScreenInfo.Position.y;
							}

						}break;
					
						case ScreenActionID.Transition_Left:
						{
							startPosition.x = LeftPosition.x;
							startPosition.y = LeftPosition.y;
						}break;
						
						case ScreenActionID.Transition_Right:
						{
							startPosition.x = RightPosition.x;
							startPosition.y = RightPosition.y;
						}break;
						
						case ScreenActionID.Transition_Top:
						{
							startPosition.x = TopPosition.x;
							startPosition.y = TopPosition.y;
						}break;
						
						case ScreenActionID.Transition_Bottom:
						{
							startPosition.x = BottomPosition.x;
							startPosition.y = BottomPosition.y;
						}break;
					}
					
					startPosition.z = _screenDepth;
					
					_screen.transform.localPosition = startPosition;
					
					Channel.SetActiveScreen(_screen, true);
				}
				
				if (Working)
				{
					_time = TransitionTime;
					_elapsedTime = 0.0f;
				
					if (_screen != null)
					{
						_screenEndPos = CenterPosition;
					}

					if (_topScreen != null)
					{
						// The leaving screen exits on the side opposite the entry side; for
						// example, entering from Left sends it to RightPosition.
						switch (id)
						{	
							case ScreenActionID.Transition_Left:
							{
								_topScreenEndPos = RightPosition;
							}break;	
						
							case ScreenActionID.Transition_Right:
							{
								_topScreenEndPos = LeftPosition;
							}break;	
						
							case ScreenActionID.Transition_Top:
							{
								_topScreenEndPos = BottomPosition;
							}break;	
						
							case ScreenActionID.Transition_Bottom:
							{
								_topScreenEndPos = TopPosition;
							}break;
						}
					}
				}
			}
			else
			{
				Working = false;
			}
		}
		
		public override void Update()
		{
			if (Working)
			{
				// The timer ends the animation, not the distance: it runs until RealTimeDelta sums
				// to TransitionTime (0.6 s).
				float ratio = (_elapsedTime / _time);

				if (ratio < 1.0f)
				{
					if (_screen != null)
					{
						_screen.transform.localPosition = SmoothApproach(_screen.transform.localPosition, _screenEndPos, TransitionSpeed, _screenDepth);
					}
					
					if (_topScreen != null)
					{	
						_topScreen.transform.localPosition = SmoothApproach(_topScreen.transform.localPosition, _topScreenEndPos, TransitionSpeed, _topScreenDepth);
					}
					
					// check infinite loop
					_elapsedTime += GameScreenManager.Instance.RealTimeDelta;
				}
				else // Ending
				{
					// Snaps each moved screen to the exact centre in x and y, keeping its z,
					// because the ease never fully reaches its target.
					Working = false;

					if (_screen != null)
					{
						Vector3 newPos = CenterPosition;
						newPos.z = _screen.transform.localPosition.z;

						_screen.transform.localPosition = newPos;
					}

					if (_topScreen != null)
					{
						Vector3 newPos = CenterPosition;
						newPos.z = _topScreen.transform.localPosition.z;

						_topScreen.transform.localPosition = newPos;

						Channel.SetActiveScreen(_topScreen, false);
					}
				}
				
			}
		}
		
		#region Helpers
		
		/// <summary>
		/// Each call keeps exp(-RealTimeDelta × speed) of the remaining offset, so the total shrink
		/// depends only on elapsed time. At speed 11 over 0.6 s the factor is about exp(-6.6) ≈
		/// 0.0014, so a screen that starts 1370.8 from its target ends about 1.9 away before Update
		/// snaps it. Z is forced to depth on every step.
		/// </summary>
		private Vector3 SmoothApproach(Vector3 currentPosition, Vector3 targetPosition, float speed, float depth)
		{
			float deltaTime = GameScreenManager.Instance.RealTimeDelta * speed;

			Vector3 toTarget = currentPosition - targetPosition;

			Vector3 newPosition = targetPosition + toTarget * Mathf.Exp(-deltaTime);

			newPosition.z = depth;
			
			return newPosition;
		}
		
		/// <summary>
		/// On a push, the new screen's depth comes from the current top screen, or from
		/// Channel.Depth when there is none. On a pop, each screen keeps its own z and falls back
		/// to Channel.Depth when absent.
		/// </summary>
		private void ComputeDepths(bool pushScreen)
		{	
			if (pushScreen)
			{
				if (_topScreen != null)
				{
					_topScreenDepth = _topScreen.transform.localPosition.z;
				}
				else
				{
					_topScreenDepth = Channel.Depth;
				}

				//
				// For Push screen, nothing happen for screen depth in 3D
				if (Channel.Type != ScreenChannel.ChannelType.Channel_3D)
				{
					// Example: a top screen at z 5.0 puts the pushed screen at 4.9.
					_screenDepth = _topScreenDepth - DepthGap;
				}
			}
			else
			{
				_screenDepth = Channel.Depth;
				_topScreenDepth = Channel.Depth;
				
				if (_topScreen != null)
				{
					_topScreenDepth = _topScreen.transform.localPosition.z;
				}
				
				if (_screen != null)
				{
					_screenDepth = _screen.transform.localPosition.z;
				}
			}
		}
		
		#endregion Helpers
	}
}
