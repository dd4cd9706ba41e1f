/*
 * Compares two floats and sends a message named by Equal, LessThan or GreaterThan to a target
 * object, testing the equal case within Tolerance first. With EveryFrame the comparison repeats
 * each frame. After the first match, _bMatch stops any further sends unless KeepCalling is set.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("CALRIRIA")]
	[Tooltip("Compare floats and send messages")]
	public class ActionFloatCompareSendMessage : FsmStateAction
	{
		[RequiredField]
		[Tooltip("The first float variable.")]
		public FsmFloat Float1;
		
		[RequiredField]
		[Tooltip("The second float variable.")]
		public FsmFloat Float2;
		
		[RequiredField]
		[Tooltip("Tolerance for the equal test (almost equal).")]
		public FsmFloat Tolerance;
		
		[RequiredField]
		[Tooltip("GameObject to send the message to.")]
		public FsmOwnerDefault MessageTarget;
		
		[Tooltip("Message sent if Float 1 equals Float 2 (within Tolerance)")]
		public string Equal;
		
		[Tooltip("Message sent if Float 1 is less than Float 2")]
		public string LessThan;
		
		[Tooltip("Message sent if Float 1 is greater than Float 2")]
		public string GreaterThan;
		
		[Tooltip("Repeat every frame. Useful if the variables are changing and you're waiting for a particular result.")]
		public bool EveryFrame;

		[Tooltip("Keep calling after first match")]
		public bool KeepCalling;

		/// <summary>
		/// Set when a message is sent and cleared only in OnEnter, so each entry into the state
		/// allows a new first match.
		/// </summary>
		private bool _bMatch;

		public override void Reset()
		{
			Float1 = 0f;
			Float2 = 0f;
			Tolerance = 0f;
			MessageTarget = null;
			Equal = string.Empty;
			LessThan = string.Empty;
			GreaterThan = string.Empty;
			EveryFrame = false;
			KeepCalling = false;
		}

		public override void OnEnter()
		{
			_bMatch = false;

			DoCompare();

			if (!EveryFrame)
			{
				Finish();
			}
		}

		public override void OnUpdate()
		{
			DoCompare();
		}

		/// <summary>
		/// Editor check that warns when all three message names are empty, because then no branch
		/// could ever send.
		/// </summary>
		public override string ErrorCheck()
		{
			if (Equal == string.Empty && LessThan == string.Empty && GreaterThan == string.Empty)
			{
				return "Action sends no events!";
			}
			return string.Empty;
		}

		void DoCompare()
		{
			var go = Fsm.GetOwnerDefaultTarget(MessageTarget);
			
			if (go == null)
			{
				return;
			}
			
			if(_bMatch == true && KeepCalling == false)
			{
				return;
			}
			
			// Equal is tested first, so it wins inside the tolerance band even when the values
			// differ: with Float1 1.05, Float2 1.0 and Tolerance 0.1, only Equal is sent. An empty
			// name skips its branch and lets the next one be tried.
			if (Equal.Length > 0 && Mathf.Abs(Float1.Value - Float2.Value) <= Tolerance.Value)
			{
				go.SendMessage(Equal);
				
				_bMatch = true;
			}
			else if (LessThan.Length > 0 && Float1.Value < Float2.Value)
			{
				go.SendMessage(LessThan);
				
				_bMatch = true;
			}
			else if (GreaterThan.Length > 0 && Float1.Value > Float2.Value)
			{
				go.SendMessage(GreaterThan);

				_bMatch = true;
			}
		}
	}
}
