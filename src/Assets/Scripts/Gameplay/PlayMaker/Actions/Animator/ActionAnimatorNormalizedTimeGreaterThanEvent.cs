/*
 * Watches one Animator layer and sends an FSM event, then finishes, once the state playing there
 * is the named one and its looped normalized time is past a threshold. OnEnter resolves and caches
 * the Animator, then runs the test once, so a condition that already holds fires in the same
 * frame. OnUpdate repeats the test each frame until it succeeds. CheckPlaybackTime both tests and
 * sends, and it returns true only after the event has gone out.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{

	[ActionCategory("CALRIRIA")]
	[Tooltip("Send Message when animator state normalized time greater than")]
	public class ActionAnimatorNormalizedTimeGreaterThanEvent : FsmStateAction
	{
		[RequiredField]
		[CheckForComponent(typeof(Animator))]
		[Tooltip("The Target. An Animator component is required")]
		public FsmOwnerDefault Character;

		[Tooltip("Where to send the event.")]
		public FsmEventTarget EventTarget;
		[RequiredField]
		[Tooltip("The event to send. NOTE: Events must be marked Global to send between FSMs.")]
		public FsmEvent SendEvent;

		[Tooltip("The animator state it should be in.")]
		public FsmString StringState;
		[Tooltip("The state layer.")]
		public FsmInt LayerState;

		[Tooltip("The normalized time to compare to.")]
		public FsmFloat TimeCompare;

		/// <summary>
		/// Cached in OnEnter; it stays null when the owner or its Animator is missing, and then
		/// every later check returns false.
		/// </summary>
		private Animator _animator;

		public override void Reset()
		{
			Character = null;
			EventTarget = null;
			SendEvent = null;
			StringState = null;
			LayerState = null;
			TimeCompare = null;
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

			if (CheckPlaybackTime())
			{
				Finish();
			}
		}

		public override void OnUpdate()
		{
			if (CheckPlaybackTime())
			{
				Finish();
			}
		}
		bool CheckPlaybackTime()
		{
			if (_animator == null) {
				return false;
			}
			
			if (EventTarget == null) {
				return false;
			}
			
			if (SendEvent == null) {
				return false;
			}
			
			if (StringState == null) {
				return false;
			}
			
			if (LayerState == null) {
				return false;
			}
			
			if (TimeCompare == null) {
				return false;
			}

			if (_animator != null)
			{
				int start_animator_state_name_id = _animator.GetCurrentAnimatorStateInfo (LayerState.Value).nameHash;
				// The wanted state name is hashed the same way as the state info's nameHash, so
				// the two int hashes can be compared directly.
				int wanted_animator_state_id = Animator.StringToHash (StringState.Value);

				if( start_animator_state_name_id == wanted_animator_state_id )
				{
					// Mathf.Repeat wraps the normalized time into [0,1), so a looping state is
					// compared within each cycle: 2.3 becomes 0.3, and with TimeCompare 0.5 the
					// event waits until that third cycle is past halfway. With the strict
					// comparison, a TimeCompare of 1 or more never fires.
					float fNormalizedTime = Mathf.Repeat((_animator.GetCurrentAnimatorStateInfo (LayerState.Value)).normalizedTime, 1.0f);
					
					if( fNormalizedTime > TimeCompare.Value )
					{
						Fsm.Event(EventTarget, SendEvent);
						
						return true;
					}
				}
			}

			return false;
		}
	}
}
