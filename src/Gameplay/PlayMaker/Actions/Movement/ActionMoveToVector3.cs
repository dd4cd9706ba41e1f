/*
 * Runs the same three-phase move as the object-based variant, but the destination is a Vector3
 * read from an FSM variable each frame. Because of that, the arrival test follows changes to the
 * variable, while facing is set only once, when the start delay ends. OnEnter caches the Animator
 * and zeroes the speed parameter. OnUpdate waits DelayStart, turns and sets the speed, stops
 * within 0.1 units horizontally or once the point falls behind, then waits DelayEnd before
 * finishing.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("CALRIRIA")]
	[Tooltip("Move character from one place to another (Vector3)")]
	public class ActionMoveToVector3 : FsmStateAction
	{
		[RequiredField]
		[CheckForComponent(typeof(Animator))]
		[Tooltip("The target. An Animator component is required")]
		public FsmOwnerDefault Character;
		
		[Tooltip("The start Delay")]
		public FsmFloat DelayStart;
		[Tooltip("The end Delay")]
		public FsmFloat DelayEnd;

		[Tooltip("The Speed var")]
		public FsmString SpeedName;

		[Tooltip("The Speed value")]
		public FsmFloat Speed;
		
		[Tooltip("The move destination")]
		public FsmVector3 Destination;
		
		private Animator _animator;
		
		private float _fTime;
		
		bool _bStarted, _bFinishedMoveTo;
		
		public override void Reset()
		{
			Character = null;
			Speed = null;
			DelayStart = 0.0f;
			DelayEnd = 0.0f;
			SpeedName = string.Empty;
			Speed = 1.0f;
		}
		
		public override void OnEnter()
		{
			var go = Fsm.GetOwnerDefaultTarget(Character);
			
			if (go == null)
			{
				Finish();
				return;
			}
			_animator = go.GetComponent<Animator>();
			
			if (_animator == null)
			{
				Finish();
				return;
			}

			if(Destination == null)
			{
				Finish();
				return;
			}

			_fTime = 0f;
			_bStarted = false;
			_bFinishedMoveTo = false;
			
			_animator.SetFloat(SpeedName.Value, 0.0f);
		}
		
		public override void OnUpdate()
		{	
			Vector3 anim_pos = _animator.rootPosition;
			
			Vector3 target_pos = Destination.Value;
			
			anim_pos.y = 0.0f;
			target_pos.y = 0.0f;
			
			float fDist = Vector3.Distance(anim_pos, target_pos);
			
			if(!_bStarted)
			{
				_fTime += Time.deltaTime;
				
				if(_fTime >= DelayStart.Value)
				{
					_bStarted = true;
					
					_bFinishedMoveTo = false;
					
					if(Mathf.Approximately(fDist, 0.0f) == false)
					{
						// After this single turn, the character keeps the heading that root motion
						// gives it; later changes to Destination do not rotate it.
						_animator.rootRotation = Quaternion.LookRotation(target_pos - anim_pos);
					}
					
					_animator.SetFloat(SpeedName.Value, Speed.Value);
				}
			}
			else
			{
				if(_bFinishedMoveTo == false)
				{
					// Facing +z from the origin toward (0,0,2), the dot is 2 and walking
					// continues. At (0,0,2.05) the distance is 0.05, so it stops. A step that
					// lands at (0,0,2.3) gives a dot of -0.3 and also stops.
					float dot = Vector3.Dot(target_pos - anim_pos, _animator.transform.forward);
					
					if(fDist < 0.1f || dot < 0.0f)
					{
						_animator.SetFloat(SpeedName.Value, 0.0f);
						
						_bFinishedMoveTo = true;
						
						_fTime = 0f;
					}
				}
				else
				{
					_fTime += Time.deltaTime;
					
					if(_fTime >= DelayEnd.Value)
					{
						Finish();
					}
				}
			}
		}
	}
}
