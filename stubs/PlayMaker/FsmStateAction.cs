// Stand-in for PlayMaker's FsmStateAction (HutongGames PlayMaker, outside code): the base of the actions that a
// state runs. A new action holds the defaults of its Reset, as one freshly added to a state does.
namespace HutongGames.PlayMaker
{
	public abstract class FsmStateAction
	{
		protected FsmStateAction()
		{
			Reset();
		}

		public Fsm Fsm { get; set; }

		public bool Finished { get; set; }

		public void Finish()
		{
			Finished = true;
		}

		public virtual void Reset()
		{
		}

		public virtual void OnEnter()
		{
		}

		public virtual void OnUpdate()
		{
		}

		public virtual void OnExit()
		{
		}

		public virtual string ErrorCheck()
		{
			return string.Empty;
		}
	}
}
