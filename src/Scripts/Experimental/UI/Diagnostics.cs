/*
 * Wraps Unity's console logging in static methods that carry Conditional attributes, so every call
 * to them is removed at compile time unless the calling code defines UNITY_EDITOR or one of the
 * listed WANT_ symbols. Assert reports where a failed check was made and then pauses the editor.
 * The untyped Message, MessageWarning and MessageError overloads all follow the same path: a
 * string message with arguments goes through string.Format, and anything else is logged as given.
 * MessageTypeTags pairs each MessageType with the prefix that the console filter looks for.
 */
using System;
using System.Diagnostics;

namespace Framework.Debugging
{
	public class Diagnostics
	{
		/// <summary>
		/// The ordinal of each value indexes MessageTypeTags, and _Count_ equals the number of
		/// categories declared before it.
		/// </summary>
		public enum MessageType
		{
			None,
			Framework,
			FrameworkNet,
			FrameworkStats,
			FrameworkAudio,
			UserApplication,
			_Count_
		}

		/// <summary>
		/// Every tag starts with "(#)", which GUIConsole.VisibleString looks for before it tries to
		/// match a whole tag.
		/// </summary>
		public static string[] MessageTypeTags = new string[]
		{
			"(#)None:",
			"(#)FW:",

			"(#)FWNet:",
			"(#)FWStats:",
			"(#)FWAudio:",

			"(#)UserApplication:",
			
			"(#)Unknow"
		};

		[Conditional("UNITY_EDITOR")]
		[Conditional("WANT_ASSERTS")]
		public static void Assert(bool test, string message)
		{
			if (test == false)
			{
				StackTrace stackTrace = new StackTrace(true);

				// Frame 0 is Assert itself, so frame 1 is its caller; passing true to StackTrace
				// asks for file and line information.
				StackFrame frame = stackTrace.GetFrame(1);

				String trace = "Filename: " + frame.GetFileName() + ":" + frame.GetFileLineNumber() + "\nMethod: " + frame.GetMethod();

				UnityEngine.Debug.LogError(trace);
				UnityEngine.Debug.Break();
			}
		}

	
		[Conditional("UNITY_EDITOR")]
		[Conditional("WANT_CONSOLE")]
		[Conditional("WANT_LOGS")]
		public static void Message(MessageType type, object message, params object[] p)
		{
		}

		[Conditional("UNITY_EDITOR")]
		[Conditional("WANT_LOGS")]
		[Conditional("WANT_CONSOLE")]
		public static void Message(object message, params object[] p)
		{
			if (message is string)
			{
				// Without arguments the text never goes through string.Format, so any braces in it
				// are logged as they are.
				if (p != null && p.Length > 0)
				{
					String strMsg = string.Format(message as string, p);

					UnityEngine.Debug.Log(strMsg);
				}
				else
					UnityEngine.Debug.Log(message);
			}
			else
				UnityEngine.Debug.Log(message);
		}

		[Conditional("UNITY_EDITOR")]
		[Conditional("WANT_LOGS")]
		[Conditional("WANT_CONSOLE")]
		public static void MessageWarning(MessageType type, object message, params object[] p)
		{
		}

		[Conditional("UNITY_EDITOR")]
		[Conditional("WANT_LOGS")]
		[Conditional("WANT_CONSOLE")]
		public static void MessageWarning(object message, params object[] p)
		{
			if (message is string)
			{
				if (p != null && p.Length > 0)
				{
					String strMsg = string.Format(message as string, p);

					UnityEngine.Debug.LogWarning(strMsg);
				}
				else
					UnityEngine.Debug.LogWarning(message);
			}
			else
				UnityEngine.Debug.LogWarning(message);
		}

		[Conditional("UNITY_EDITOR")]
		[Conditional("WANT_LOGS")]
		[Conditional("WANT_CONSOLE")]
		public static void MessageError(MessageType type, object message, params object[] p)
		{
		}

		[Conditional("UNITY_EDITOR")]
		[Conditional("WANT_LOGS")]
		[Conditional("WANT_CONSOLE")]
		public static void MessageError(object message, params object[] p)
		{
			if (message is string)
			{
				if (p != null && p.Length > 0)
				{
					String strMsg = string.Format(message as string, p);

					UnityEngine.Debug.LogError(strMsg);
				}
				else
					UnityEngine.Debug.LogError(message);
			}
			else
				UnityEngine.Debug.LogError(message);
		}
	}
}
