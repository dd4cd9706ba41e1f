// Stand-in for NGUI's UISpriteAnimation: shows on the UISprite of its object, framesPerSecond in real time, the sprites
// whose names start with namePrefix, in name order; it stops on the last one unless it loops. spriteNames stands for the
// sprite names of the atlas (art, which the scene gives).
using System.Collections.Generic;
using UnityEngine;

public class UISpriteAnimation : MonoBehaviour
{
	public int framesPerSecond = 30;
	public string namePrefix = "";
	public bool loop = true;
	public string[] spriteNames = new string[0];

	private List<string> _frames = new List<string>();
	private string _framesPrefix;
	private int _index;
	private float _delta;
	private bool _active = true;

	public bool isPlaying
	{
		get { return enabled && _active; }
	}

	void Update()
	{
		if (!_active || framesPerSecond <= 0)
			return;
		if (_framesPrefix != namePrefix)
			RebuildFrames();
		if (_frames.Count < 2)
		{
			_active = loop;
			return;
		}

		_delta += RealTime.deltaTime;
		float rate = 1f / framesPerSecond;
		while (_active && _delta >= rate)
		{
			_delta -= rate;
			if (_index + 1 < _frames.Count)
				++_index;
			else if (loop)
				_index = 0;
			else
				_active = false;
		}
		ShowFrame();
	}

	public void Reset()
	{
		_active = true;
		_index = 0;
		_delta = 0f;
		RebuildFrames();
		ShowFrame();
	}

	private void RebuildFrames()
	{
		_framesPrefix = namePrefix;
		_frames.Clear();
		foreach (string name in spriteNames)
		{
			if (name.StartsWith(namePrefix))
				_frames.Add(name);
		}
		_frames.Sort(string.CompareOrdinal);
	}

	private void ShowFrame()
	{
		UISprite sprite = GetComponent<UISprite>();
		if (sprite != null && _index < _frames.Count)
			sprite.spriteName = _frames[_index];
	}
}
