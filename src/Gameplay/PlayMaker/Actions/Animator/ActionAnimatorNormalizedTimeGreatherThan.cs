using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[Tooltip("Send Message when animator state normalized time greater than")]
	[ActionCategory("G4M3")]
	public class ActionAnimatorNormalizedTimeGreaterThan : FsmStateAction
	{
		
		[RequiredField]
		[CheckForComponent(typeof(Animator))]
		[Tooltip("The Target. An Animator component is required")]
		public FsmOwnerDefault Character;
		
		public enum MessageType
		{
			SendMessage, SendMessageUpwards, BroadcastMessage
		};
		
		[RequiredField]
		[Tooltip("GameObject to send the message to.")]
		public FsmGameObject GameObjectMessage;
		
		[Tooltip("The animator state it should be in.")]
		public FsmString StringState;
		
		[Tooltip("The state layer.")]
		public FsmInt LayerState;
		
		[Tooltip("The normalized time to compare to.")]
		public FsmFloat TimeCompare;
		
		[Tooltip("The method to call when it is greater.")]
		public FsmString StringMessage;
		
		// Animator is private, what if Component is on another GameObject
		// and not the one you specify in Game Object var.
		private Animator _animator;
		
		public override void Reset()
		{
			Character = null;
			GameObjectMessage = null;
			StringState = null;
			LayerState = null;
			TimeCompare = null;
			StringMessage = null;
		}
		
		// Code that runs on entering the state.
		public override void OnEnter()
		{
			GameObject go= Fsm.GetOwnerDefaultTarget(Character);
			if (go == null)
			{
				Finish ();
				return;
			}
			
			_animator = go.GetComponent<Animator>();
			if (_animator == null)
			{
				Finish();
				return;
			}
			
			// Checking on enter lets a state that is already past the time send its message
			// without waiting a frame.
			if (CheckPlaybackTime()) 
				Finish();
		}
		
		// Code that runs every frame.
		public override void OnUpdate()
		{
			
			if (CheckPlaybackTime()) 
				Finish();
		}
		
		// This is where the we check playback time and send the message configured
		private bool CheckPlaybackTime()
		{
			// Any unset field means no message and no finish, so the action keeps polling every
			// frame.
			if (_animator == null)
				return false; // We better leave of the expensive CheckPlaybackTime(); code path
			
			if (GameObjectMessage == null)
				return false; // We better leave of the expensive CheckPlaybackTime(); code path
			
			if (StringState == null)
				return false; // We better leave of the expensive CheckPlaybackTime(); code path
			
			if (LayerState == null)
				return false; // We better leave of the expensive CheckPlaybackTime(); code path
			
			if (TimeCompare == null)
				return false; // We better leave of the expensive CheckPlaybackTime(); code path
			
			if (StringMessage == null)
				return false; // We better leave of the expensive CheckPlaybackTime(); code path
			
			if (_animator != null)
			{
				// Only the named state on this layer counts. Any other state returns false, and
				// the check repeats next frame.
				bool IsCurrentNormalizedTimeGreater = _animator.GetCurrentAnimatorStateInfo(LayerState.Value).nameHash == Animator.StringToHash(StringState.Value);
				
				if (IsCurrentNormalizedTimeGreater)
				{
					// Repeat keeps only the fraction of normalized time, so looping states compare
					// per cycle: 2.3 reads as 0.3, and a TimeCompare of 1 or more never passes.
					float currentTimePlayback = Mathf.Repeat(_animator.GetCurrentAnimatorStateInfo(LayerState.Value).normalizedTime, 1f);
					
					bool IsOverThan = currentTimePlayback > TimeCompare.Value;

					if (IsOverThan)
					{
						// Returning true makes the caller Finish, so the message goes out once per
						// state entry.
						GameObjectMessage.Value.SendMessage(StringMessage.Value);
						return true;
					}
				}
				
			}
			
			return false;
		}
	}
}
