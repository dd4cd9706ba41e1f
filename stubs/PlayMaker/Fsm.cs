// Stand-in for PlayMaker's Fsm and FsmState (HutongGames PlayMaker, outside code): the states of a machine, each with
// its actions and the events that lead out of it. The first state is the start state. Each frame the active state's
// unfinished actions are updated; when all have finished the state sends "FINISHED". An event leads through the
// active state's transitions, then through the global ones.
using System.Collections.Generic;
using UnityEngine;

namespace HutongGames.PlayMaker
{
	public class FsmState
	{
		public string Name;
		public List<FsmStateAction> Actions = new List<FsmStateAction>();
		public Dictionary<string, string> Transitions = new Dictionary<string, string>();

		public FsmState(string name)
		{
			Name = name;
		}
	}

	public class Fsm
	{
		private const string EVENT_FINISHED = "FINISHED";

		public List<FsmState> States = new List<FsmState>();
		public Dictionary<string, string> GlobalTransitions = new Dictionary<string, string>();
		public FsmVariables Variables = new FsmVariables();
		public bool RestartOnEnable = true;

		private PlayMakerFSM _owner;
		private FsmState _activeState;
		private FsmState _nextState;
		private bool _bProcessing;

		public Fsm(PlayMakerFSM owner)
		{
			_owner = owner;
		}

		public bool Started { get; private set; }

		public string ActiveStateName
		{
			get { return _activeState != null ? _activeState.Name : string.Empty; }
		}

		public void Start()
		{
			Stop();
			Started = true;
			_nextState = States.Count > 0 ? States[0] : null;
			Process(false);
		}

		public void Stop()
		{
			ExitState();
			_activeState = null;
			_nextState = null;
			Started = false;
		}

		public void Update()
		{
			if (_activeState != null)
			{
				Process(true);
			}
		}

		public void Event(string eventName)
		{
			FsmState state = FindTransition(eventName);

			if (state != null)
			{
				_nextState = state;
				Process(false);
			}
		}

		public void Event(FsmEventTarget eventTarget, FsmEvent fsmEvent)
		{
			Event(fsmEvent.Name);
		}

		public GameObject GetOwnerDefaultTarget(FsmOwnerDefault ownerDefault)
		{
			if (ownerDefault == null)
			{
				return null;
			}
			return ownerDefault.GameObject != null ? ownerDefault.GameObject.Value : _owner.gameObject;
		}

		private FsmState FindTransition(string eventName)
		{
			string stateName;

			if (_activeState == null)
			{
				return null;
			}
			if (!_activeState.Transitions.TryGetValue(eventName, out stateName) && !GlobalTransitions.TryGetValue(eventName, out stateName))
			{
				return null;
			}
			return States.Find(state => state.Name == stateName);
		}

		// Events sent while the actions run are taken once the running action returns.
		private void Process(bool bUpdate)
		{
			if (_bProcessing)
			{
				return;
			}
			_bProcessing = true;

			if (bUpdate)
			{
				RunActions(false);
			}
			while (_nextState != null)
			{
				FsmState state = _nextState;
				_nextState = null;
				ExitState();
				_activeState = state;
				RunActions(true);
			}
			_bProcessing = false;
		}

		private void RunActions(bool bEnter)
		{
			FsmState state = _activeState;

			foreach (FsmStateAction action in state.Actions)
			{
				if (bEnter)
				{
					action.Fsm = this;
					action.Finished = false;
					action.OnEnter();
				}
				else if (!action.Finished)
				{
					action.OnUpdate();
				}
				if (_nextState != null || _activeState != state)
				{
					return;
				}
			}
			if (state.Actions.TrueForAll(action => action.Finished))
			{
				_nextState = FindTransition(EVENT_FINISHED);
			}
		}

		private void ExitState()
		{
			if (_activeState != null)
			{
				foreach (FsmStateAction action in _activeState.Actions)
				{
					action.OnExit();
				}
			}
		}
	}
}
