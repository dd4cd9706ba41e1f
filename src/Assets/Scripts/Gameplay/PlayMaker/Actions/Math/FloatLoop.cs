/*
 * Wraps a float variable into the range from zero up to LoopRange with Mathf.Repeat, either once
 * on entry or each frame with EveryFrame.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("CALRIRIA")]
	[Tooltip("Loops a float (equivalent modulus operator)")]
	public class FloatLoop : FsmStateAction
	{
		[RequiredField]
		[UIHint(UIHint.Variable)]
		[Tooltip("The float variable to loop.")]
		public FsmFloat FloatVariable;
		
		[RequiredField]
		[Tooltip("Loop the float in this range.")]
		public FsmFloat LoopRange;
		
		[Tooltip("Repeate every frame. Useful if the variables are changing.")]
		public bool EveryFrame;

		public override void Reset()
		{
			FloatVariable = null;
			LoopRange = null;
			EveryFrame = false;
		}

		public override void OnEnter()
		{
			// Mathf.Repeat also maps negative values upward: with LoopRange 360, -30 becomes 330
			// and 370 becomes 10.
			FloatVariable.Value = Mathf.Repeat(FloatVariable.Value, LoopRange.Value);
			
			if (!EveryFrame)
			{
				Finish();
			}
		}

		public override void OnUpdate()
		{
			FloatVariable.Value = Mathf.Repeat(FloatVariable.Value, LoopRange.Value);
		}
	}
}
