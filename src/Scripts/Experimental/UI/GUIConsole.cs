/*
 * Keeps a rolling, filtered list of log lines for an on-screen console. HandleLog takes a log
 * message's text, stack trace and type, drops the message if it contains any substring in
 * ignoreContains, stamps it with the elapsed fixedTime and appends it. VisibleString checks a
 * line's Diagnostics tag against filterMessageByTag and strips the tag for display.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Framework.Debugging
{
	public class GUIConsole : MonoBehaviour
	{
		private List<String>	debugtext = new List<String>();
		private List<String>	ignoreContains = new List<String>();

		private Rect	area = new Rect(0, 200, Screen.width, Screen.height * 0.06f);
		private Vector2	scroll = Vector2.zero;

		static float	_updateInterval = 0.5f;

		[SerializeField]
		private static bool	_active = true;


		private bool	_hide = true;

		private float	accum = 0;
		private int		frames = 0;
		private float	timeleft;
		private string	_fps = string.Empty;

		/// <summary>
		/// Indexed like Diagnostics.MessageTypeTags, with one entry per category up to
		/// UserApplication; a false entry hides lines that carry that tag.
		/// </summary>
		private bool[] filterMessageByTag = 
		{
			true					// None
			,true					// Framework
			,true					// FWNetwork
			,true					// FWStats
			,true					// FWAudio
			,true					// UserApplication
		};

		bool _captureScreenshot = false;


		void Awake()
		{
			ignoreContains.Add("Skipping profile frame");
		}

		void OnEnable()
		{
		}

		void OnDisable()
		{
		}


		private void HandleLog(string logString, string stackTrace, LogType type)
		{
			bool bIgnore = false;

			foreach (string ignoreStr in ignoreContains)
			{
				if (logString.Contains(ignoreStr))
				{
					bIgnore = true;
					break;
				}
			}

			if (bIgnore == false)
			{
				// Example: a fixedTime of 3725.4 truncates to 3725 seconds, which gives 1 hour, 62
				// % 60 = 2 minutes and 5 seconds, so the line starts with 01.02.05.
				debugtext.Add(string.Format("{0:00}.{1:00}.{2:00} {3}", (int)Time.fixedTime / 3600, ((int)Time.fixedTime / 60) % 60, (int)Time.fixedTime % 60, logString));

				// Adding the 501st line drops the oldest one, so the list never holds more than
				// 500.
				if (debugtext.Count > 500)
				{
					debugtext.RemoveAt(0);
				}
			}
		}



		void OnGUI()
		{
		}


		private bool VisibleString(string message, out string messageNoTag)
		{
			messageNoTag = message;

			// filter
			int indexTagType = message.IndexOf("(#)");

			if (indexTagType != -1)
			{

				for (int i = 1; i < Diagnostics.MessageTypeTags.Length; i++)
				{
					string strTag = Diagnostics.MessageTypeTags[i];

					int indexTag = message.IndexOf(strTag, indexTagType);

					if (indexTag != -1)
					{
						if (filterMessageByTag[i] == false)
						{
							messageNoTag = message;
							return false;
						}
						else
						{
							// The first tag in array order that is found after the first "(#)" is
							// the one used. Example: "a (#)FW: b" loses its tag and becomes "a
							// b".
							messageNoTag = message.Substring(0, indexTagType) + message.Substring(indexTag + strTag.Length);
							break;
						}
					}
				}


			}

			return true;
		}
		
		/// <summary>
		/// The field is static, so this one switch covers every GUIConsole.
		/// </summary>
		public static bool Active
		{
			get { return _active; }
			set { _active = value; }
		}

		// Update is called once per frame
		void Update()
		{

		}
	}
}
