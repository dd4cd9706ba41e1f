/*
 * Wraps an App42 Game.Score behind IPlatformNetworkScore, so callers read score fields without
 * touching the SDK type. Each getter forwards to the wrapped score, and when that score is null it
 * returns a neutral default: DateTime.MinValue, an empty string or 0.
 */
using System;
using Framework.PlatformNetwork;
using com.shephertz.app42.paas.sdk.csharp.game;

namespace Framework.PlatformNetwork.App42
{
	public class App42Score : IPlatformNetworkScore 
	{
		private Game.Score _app42Score;
		
		#region Constructor
		public App42Score(Game.Score score)
		{
			_app42Score = score;
		}
		#endregion
		#region Public methods
	
		public System.DateTime GetCreatedOn ()
		{
			if (_app42Score != null)
				return _app42Score.GetCreatedOn();
			return DateTime.MinValue;
		}

		/// <summary>
		/// The rank stays a string, just as the SDK returns it.
		/// </summary>
		public System.String  GetRank ()
		{
			if (_app42Score != null)
				return _app42Score.GetRank();
			return string.Empty;
		}

		public System.String  GetScoreId ()
		{
			if (_app42Score != null)
				return _app42Score.GetScoreId();
			return string.Empty;
		}

		public System.String  GetUserName ()
		{
			if (_app42Score != null)
				return _app42Score.GetUserName();
			return string.Empty;
		}

		public System.Double  GetValue ()
		{
			if (_app42Score != null)
				return _app42Score.GetValue();
			return 0;
		}
		#endregion
	}

}
