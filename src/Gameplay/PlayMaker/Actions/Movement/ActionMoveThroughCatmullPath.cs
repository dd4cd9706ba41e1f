/*
 * Moves an Animator-driven character along a CatmullPath. A named speed parameter drives root
 * motion, the horizontal distance covered each frame is accumulated, and the root position and
 * rotation are snapped to the path point at that distance. After DelayStart it moves until the
 * accumulated distance reaches the path length, then holds the character at the path end for
 * DelayEnd and finishes. OnExit zeroes the speed whenever the state is left, including before the
 * path ends.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("CALRIRIA")]
	[Tooltip("Move character through a catmull path")]
	public class ActionMoveThroughCatmullPath : FsmStateAction
	{
		[RequiredField]
		[CheckForComponent(typeof(Animator))]
		[Tooltip("The target character. An Animator component is required")]
		public FsmGameObject Character;

		[Tooltip("The start delay in seconds")]
		public FsmFloat DelayStart;

		[Tooltip("The end delay in seconds")]
		public FsmFloat DelayEnd;

		[Tooltip("The speed var name in the animator component")]
		public FsmString SpeedName;

		[Tooltip("The speed value to assign to the animator component when moving")]
		public FsmFloat Speed;

		[RequiredField]
		[CheckForComponent(typeof(CatmullPath))]
		[Tooltip("The GameObject containing the path. A CatmullPath component is required")]
		public FsmGameObject ObjectCatmullPath;
		
		private Animator _animator;
		private CatmullPath _catmullPath;
		
		private float _fTime;
		/// <summary>
		/// Distance travelled along the path so far, built only from horizontal root-motion deltas.
		/// </summary>
		private float _fDistance;
		
		bool _bStarted, _bFinishedMoveTo;
		
		public override void Reset()
		{
			Character = null;
			Speed = null;
			DelayStart = 0.0f;
			DelayEnd = 0.0f;
			SpeedName = string.Empty;
			Speed = 1.0f;
			ObjectCatmullPath=null;

			_bStarted = false;
			_bFinishedMoveTo = false;
			_fDistance = 0.0f;
		}
		
		public override void OnEnter()
		{
			if (Character == null)
			{
				Finish();
				return;
			}
			
			var go = Character.Value;
			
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
			
			if(ObjectCatmullPath == null)
			{
				Finish();
				return;
			}
			
			if(ObjectCatmullPath.Value == null)
			{
				Finish();
				return;
			}
			
			_catmullPath = ObjectCatmullPath.Value.GetComponent<CatmullPath>();
			
			if(_catmullPath == null)
			{
				Finish();
				return;
			}
			
			_fTime = 0f;
			_fDistance= 0.0f;
			_bStarted = false;
			_bFinishedMoveTo = false;
		}
		
		public override void OnUpdate()
		{	
			if(!_bStarted)
			{
				_fTime += Time.deltaTime;
				
				if(_fTime >= DelayStart.Value)
				{
					_bStarted = true;
					
					_bFinishedMoveTo = false;
					
					_animator.SetFloat(SpeedName.Value, Speed.Value);
				}
			}
			else
			{
				if(_bFinishedMoveTo == false)
				{
					_animator.SetFloat(SpeedName.Value, Speed.Value);
					Vector3 delta = _animator.deltaPosition;
					// Vertical motion is dropped, so bobbing or slopes do not advance progress: a
					// step of (0.3, 0.1, 0.4) adds 0.5 times Time.timeScale.
					delta.y = 0f;
					_fDistance += delta.magnitude * Time.timeScale;
					
					if(_fDistance >= _catmullPath.GetPathLength())
					{
						//we finished
						_animator.SetFloat(SpeedName.Value, 0.0f);
						
						_bFinishedMoveTo = true;
						
						_fTime = 0f;
					}
					else
					{
						Vector3 position, forward;
						
						// The pose is written only when EvaluateUsingDistance returns true;
						// otherwise the character keeps its root-motion position for that frame.
						if(_catmullPath.EvaluateUsingDistance(_fDistance, out position, out forward) == true)
						{
							_animator.rootPosition = position;
							
							_animator.rootRotation = Quaternion.LookRotation(forward);
						}
					}
				}
				else
				{
					_fTime += Time.deltaTime;
					
					Vector3 position, forward;
					// During the end delay the character is pinned to the path's end point and
					// heading each frame, so leftover root motion cannot drift it away.
					float fDistance = _catmullPath.GetPathLength();
					
					if(_catmullPath.EvaluateUsingDistance(fDistance, out position, out forward) == true)
					{
						_animator.rootPosition = position;
						
						_animator.rootRotation = Quaternion.LookRotation(forward);
					}
					
					if(_fTime >= DelayEnd.Value)
					{						
						Finish();
					}
				}
			}
		}
		
		public override void OnExit()
		{
			// These are null when OnEnter ended early; the speed parameter was then never set and
			// is left alone.
			if (_animator == null || _catmullPath == null)
			{
				return;
			}
			
			_animator.SetFloat(SpeedName.Value, 0.0f);
		}
	}
}
