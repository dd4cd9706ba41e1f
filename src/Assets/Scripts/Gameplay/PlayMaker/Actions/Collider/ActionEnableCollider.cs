/*
 * Sets the enabled flag of a collider on the owner or chosen object, either once on entry or, with
 * EveryFrame, again each frame, so other changes to it are overridden while the state is active.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("CALRIRIA")]
	[Tooltip("Enable/Disable collider")]
	public class ActionEnableCollider : FsmStateAction
	{
		[RequiredField]
		[CheckForComponent(typeof(Collider))]
		[Tooltip("The target. A collider component is required")]
		public FsmOwnerDefault Target;

		[Tooltip("The state to change to")]
		public bool Enable;

		[Tooltip("Repeat every frame.")]
		public bool EveryFrame;

		private Collider _collider;

		public override void Reset()
		{
			Target = null;
			Enable = true;
		}

		public override void OnEnter()
		{
			var go = Fsm.GetOwnerDefaultTarget(Target);

			if (go == null)
			{
				Finish();
				return;
			}
			_collider = go.GetComponent<Collider>();

			if (_collider == null)
			{
				Finish();
				return;
			}

			_collider.enabled = Enable;
			
            if (!EveryFrame) {
                Finish();
            }
		}

		public override void OnUpdate()
		{			
			// Unity's bool conversion treats a missing or destroyed collider as false, so the
			// update skips it rather than touching it.
			if(_collider)
				_collider.enabled = Enable;
		}
	}
}
