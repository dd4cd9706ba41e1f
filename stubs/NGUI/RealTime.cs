// Stand-in for NGUI's RealTime: the engine's clock, unaffected by the time scale (a paused game still animates its UI).
using UnityEngine;

public static class RealTime
{
	public static float time
	{
		get { return Time.realtimeSinceStartup; }
	}

	public static float deltaTime
	{
		get { return Time.unscaledDeltaTime; }
	}
}
