using Framework.Audio;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class AudioManagerTests
    {
        [Fact]
        public void MusicLoopPlaysOnItsChannelUntilStoppedWhileAnEffectIsOverAfterItsFrame()
        {
            EngineHost.Reset();
            new GameObject("AudioManager").AddComponent<AudioManager>();
            AudioManager audio = AudioManager.Instance;

            audio.CreateAudioAndPlay("Audio/Music/menu_loop", "Music", false, null, true);
            audio.CreateAudioAndPlay("Audio/Fx/click", "FX");
            Assert.True(audio.IsAudioPlaying("Audio/Fx/click", "FX"));
            Assert.False(audio.IsAudioPlaying("Audio/Music/menu_loop", "FX"));

            EngineHost.Frames(5);
            Assert.True(audio.IsAudioPlaying("Audio/Music/menu_loop", "Music"));
            Assert.False(audio.IsAudioPlaying("Audio/Fx/click", "FX"));

            audio.StopChannel("Music");
            Assert.False(audio.IsAudioPlaying("Audio/Music/menu_loop", "Music"));
        }
    }
}
