/*
 * Plays a clip by resource path on a named channel and checks that playing state is kept per
 * channel. The clip counts as playing on Music but not on FX, and stopping Music ends it.
 */
using Framework.Audio;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class AudioManagerTests
    {
        [Fact]
        public void AClipPlaysOnItsChannelUntilTheChannelIsStopped()
        {
            EngineHost.Reset();
            new GameObject("AudioManager").AddComponent<AudioManager>();
            AudioManager audio = AudioManager.Instance;

            audio.CreateAudioAndPlay("Audio/Music/menu_loop", "Music", false, null, true);
            Assert.True(audio.IsAudioPlaying("Audio/Music/menu_loop", "Music"));
            Assert.False(audio.IsAudioPlaying("Audio/Music/menu_loop", "FX"));

            audio.StopChannel("Music");
            Assert.False(audio.IsAudioPlaying("Audio/Music/menu_loop", "Music"));
        }
    }
}
