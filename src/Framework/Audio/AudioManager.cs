/*
 * Keeps each named channel's sounds and fade state, creating a channel the first time any call
 * names it. Callers play, stop and fade channels by name, while Update runs once a frame to
 * advance every running fade and drop sounds that don't loop. A fade moves the channel's Fade
 * value from FadeFrom to FadeTo over _fadeTime seconds, counted in game time or real time per
 * channel. A fade-out started by StopChannel empties the channel when it ends.
 */
using System.Collections.Generic;
using UnityEngine;
using Framework.Utils;

namespace Framework.Audio
{
	// Plays the game's sounds on named channels, each with its own volume and fade
	public class AudioManager : SingletonComponent<AudioManager>
	{
		// Seconds a channel fade lasts
		[SerializeField]
		private float _fadeTime = 1.0f;

		private class Sound
		{
			public string ClipName;
			public bool Loop;
		}

		private class SoundChannel
		{
			public List<Sound> Sounds = new List<Sound>();
			public float Volume = 1.0f;
			public float Fade = 1.0f;
			public float FadeFrom = 1.0f;
			public float FadeTo = 1.0f;
			/// <summary>
			/// A negative value means no fade is running; SetFadeChannel sets it to 0 to start one
			/// and Update sets it back to -1 when the fade ends.
			/// </summary>
			public float FadeElapsed = -1.0f;
			/// <summary>
			/// When true the fade advances by unscaled real time, so it still progresses while
			/// Time.timeScale is 0.
			/// </summary>
			public bool FadeRealTime = false;
			public bool StopOnFadeEnd = false;
		}

		private Dictionary<string, SoundChannel> _channels = new Dictionary<string, SoundChannel>();
		private float _realTimePrev;

		protected override void Awake()
		{
			base.Awake();

			// Seeds the previous real time so the first Update measures its delta from Awake
			// rather than from zero.
			_realTimePrev = Time.realtimeSinceStartup;
		}

		private void Update()
		{
			float realTimeDelta = Time.realtimeSinceStartup - _realTimePrev;
			_realTimePrev = Time.realtimeSinceStartup;

			foreach (SoundChannel channel in _channels.Values)
			{
				// The clips are placeholders without length: a sound that doesn't loop is over after its frame
				channel.Sounds.RemoveAll(sound => !sound.Loop);

				if (channel.FadeElapsed >= 0.0f)
				{
					channel.FadeElapsed += channel.FadeRealTime ? realTimeDelta : Time.deltaTime;
					// Mathf.Lerp clamps its fraction to 0..1; e.g. with _fadeTime 1 a fade from 1
					// to 0 reads 0.75 after 0.25 s and settles at 0 once elapsed passes 1.
					channel.Fade = Mathf.Lerp(channel.FadeFrom, channel.FadeTo, channel.FadeElapsed / _fadeTime);

					if (channel.FadeElapsed >= _fadeTime)
					{
						channel.FadeElapsed = -1.0f;
						if (channel.StopOnFadeEnd)
						{
							channel.Sounds.Clear();
							channel.StopOnFadeEnd = false;
							// Restores full level so the next sound on this channel doesn't start
							// at the faded-out value.
							channel.Fade = 1.0f;
						}
					}
				}
			}
		}

		// Plays the clip at Resources path clipName on the channel, in place of what it played
		public void CreateAudioAndPlay(string clipName, string channelName, bool bFadeIn = false, GameObject source = null, bool bLoop = false)
		{
			SoundChannel channel = GetChannel(channelName);

			Sound sound = new Sound();
			sound.ClipName = clipName;
			sound.Loop = bLoop;

			channel.Sounds.Clear();
			channel.Sounds.Add(sound);
			// Cancels a fade-out that would empty the channel, so the new sound isn't cleared when
			// it ends; with bFadeIn the fade-in below replaces that fade instead.
			if (channel.StopOnFadeEnd && channel.FadeTo == 0.0f && !bFadeIn)
			{
				channel.FadeElapsed = -1.0f;
				channel.Fade = 1.0f;
			}
			// Cleared in every case so a pending fade-out can't remove the sound just added.
			channel.StopOnFadeEnd = false;

			if (bFadeIn)
			{
				// Fade-ins use scaled time, so they stop advancing while Time.timeScale is 0.
				SetFadeChannel(channelName, 0.0f, 1.0f, false);
			}
		}

		// A sound fading out to its stop counts only with bFadingOut
		public bool IsAudioPlaying(string clipName, string channelName, bool bFadingOut = false)
		{
			// Asking about an unknown channel creates it empty, so the answer is false.
			SoundChannel channel = GetChannel(channelName);
			if (channel.StopOnFadeEnd && !bFadingOut)
			{
				return false;
			}
			// A sound that doesn't loop is removed by the next Update, so it reads as playing only
			// until then.
			return channel.Sounds.Exists(sound => sound.ClipName == clipName);
		}

		public void StopChannel(string channelName, bool bFadeOut = false)
		{
			SoundChannel channel = GetChannel(channelName);

			if (bFadeOut)
			{
				// Starts from the current Fade so a fade already under way continues without a
				// jump.
				SetFadeChannel(channelName, channel.Fade, 0.0f, false);
				channel.StopOnFadeEnd = true;
			}
			else
			{
				channel.Sounds.Clear();
			}
		}

		public void SetFadeChannel(string channelName, float from, float to, bool bRealTime)
		{
			SoundChannel channel = GetChannel(channelName);

			// Fade takes the start value at once, so readers see it before the next Update;
			// calling again replaces any fade under way.
			channel.Fade = from;
			channel.FadeFrom = from;
			channel.FadeTo = to;
			channel.FadeElapsed = 0.0f;
			channel.FadeRealTime = bRealTime;
		}

		public void SetChannelVolume(string channelName, float volume)
		{
			GetChannel(channelName).Volume = volume;
		}

		private SoundChannel GetChannel(string channelName)
		{
			SoundChannel channel;
			// Never returns null; a null channelName makes the dictionary throw
			// ArgumentNullException.
			if (!_channels.TryGetValue(channelName, out channel))
			{
				channel = new SoundChannel();
				_channels.Add(channelName, channel);
			}
			return channel;
		}
	}
}
