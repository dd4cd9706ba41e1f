// Stand-in for PlayMaker's built-in Wait action (HutongGames PlayMaker, outside code): the state's action finishes once
// the time given has passed in game time.
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	public class Wait : FsmStateAction
	{
		public FsmFloat time;

		private float _startTime;

		public override void Reset()
		{
			time = 1f;
		}

		public override void OnEnter()
		{
			_startTime = Time.time;
		}

		public override void OnUpdate()
		{
			if (Time.time - _startTime >= time.Value)
			{
				Finish();
			}
		}
	}
}
