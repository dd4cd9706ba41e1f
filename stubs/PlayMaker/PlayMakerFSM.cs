// Stand-in for PlayMaker's PlayMakerFSM component (HutongGames PlayMaker, outside code): it holds one state
// machine and runs it in the frame loop of the engine.
using HutongGames.PlayMaker;
using UnityEngine;

public class PlayMakerFSM : MonoBehaviour
{
	private Fsm _fsm;
	private bool _bRestartPending;

	public Fsm Fsm
	{
		get
		{
			if (_fsm == null)
			{
				_fsm = new Fsm(this);
			}
			return _fsm;
		}
	}

	public FsmVariables FsmVariables
	{
		get { return Fsm.Variables; }
	}

	public string ActiveStateName
	{
		get { return Fsm.ActiveStateName; }
	}

	public void SendEvent(string eventName)
	{
		Fsm.Event(eventName);
	}

	void Start()
	{
		if (!Fsm.Started)
		{
			Fsm.Start();
		}
	}

	void OnEnable()
	{
		if (_bRestartPending && !Fsm.Started)
		{
			Fsm.Start();
		}
		_bRestartPending = false;
	}

	void OnDisable()
	{
		if (Fsm.RestartOnEnable && Fsm.Started)
		{
			Fsm.Stop();
			_bRestartPending = true;
		}
	}

	void Update()
	{
		Fsm.Update();
	}
}
