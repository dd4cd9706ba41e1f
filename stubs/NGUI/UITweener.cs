// Stand-in for NGUI's UITweener: the base of the tweens. After its delay, an enabled tween moves its factor from 0 to 1
// (or back, played in reverse) over its duration on the engine's frames, in real time, applies it to its value and,
// at the end, disables itself.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public float delay = 0f;
	public float duration = 1f;

	private bool _started;
	private float _startTime;
	private float _factor;
	private bool _forward = true;

	protected void Update()
	{
		if (!_started)
		{
			_started = true;
			_startTime = RealTime.time + delay;
		}
		if (RealTime.time < _startTime)
			return;

		float step = duration > 0f ? RealTime.deltaTime / duration : 1f;
		Sample(_factor + (_forward ? step : -step));
		if (_forward ? _factor >= 1f : _factor <= 0f)
			enabled = false;
	}

	public void PlayForward()
	{
		Play(true);
	}

	public void PlayReverse()
	{
		Play(false);
	}

	public void ResetToBeginning()
	{
		_started = false;
		Sample(_forward ? 0f : 1f);
	}

	protected void Sample(float factor)
	{
		_factor = Mathf.Clamp01(factor);
		OnUpdate(_factor);
	}

	protected abstract void OnUpdate(float factor);

	protected static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T tween = go.GetComponent<T>();
		if (tween == null)
			tween = go.AddComponent<T>();
		tween._started = false;
		tween._factor = 0f;
		tween._forward = true;
		tween.duration = duration;
		tween.enabled = true;
		return tween;
	}

	private void Play(bool forward)
	{
		_forward = forward;
		enabled = true;
	}
}
