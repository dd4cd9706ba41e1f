/*
 * Base for the effects a ScreenChannel runs when it changes screens. Each action has a fixed type,
 * an ID and a channel chosen in Setup, and a Working flag that subclasses raise while they animate
 * and Reset lowers. Subclasses supply Setup and Update.
 */
using System;

namespace Framework.GUI.ScreenActions
{
	public abstract class ScreenAction
	{
		/// <summary>
		/// Each value is a single bit, so several can be ORed into the mask that
		/// GotoScreenInfo.SetupScreenActions reads.
		/// </summary>
		[Flags]
		public enum ScreenActionID
		{
			Transition_Center	= 1 << 0,
			Transition_Left		= 1 << 1,
			Transition_Right	= 1 << 2,
			Transition_Top		= 1 << 3,
			Transition_Bottom	= 1 << 4,
			Fade_In				= 1 << 5
		}
		
		public enum ScreenActionType
		{
			Transition = 0,
			Fade
		}

		public ScreenAction(ScreenActionType type)
		{
			_type = type;
		}

		public void Reset()
		{
			_working = false;
		}

		public abstract void Setup(ScreenActionID id, ScreenChannel channel);
		public abstract void Update();

		// Fields
		private ScreenChannel _channel;
		
		private ScreenActionType _type;
		
		private ScreenActionID _id;
		
		private bool _working;

		public ScreenActionType Type
		{
			get { return _type; }
			set { _type = value; }
		}
		
		
		public ScreenActionID Id
		{
			get { return _id; }
			set { _id = value; }
		}
		
		public bool Working
		{
			get { return _working; }
			protected set { _working = value; }
		}
		
		public ScreenChannel Channel
		{
			get	{ return _channel; }
			protected set { _channel = value; }
		}
	}
}
