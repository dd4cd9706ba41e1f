using System;
using System.IO;
using System.Reflection;
using com.shephertz.app42.paas.sdk.csharp;
using Framework.PlatformNetwork;
using Framework.PlatformNetwork.App42;
using RalreVio;
using SimpleJSON;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // The network managers as the game's scene holds them, on the App42 stand-in; each device keeps its own files.
    public class ApplicationNetworkTests : IDisposable
    {
        private readonly string _run = Guid.NewGuid().ToString("N");

        public ApplicationNetworkTests()
        {
            App42Cloud.Reset();
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", null);
        }

        internal static void Set(object target, string field, object value)
        {
            target.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(target, value);
        }

        internal static bool RunUntil(Func<bool> done)
        {
            for (int frame = 0; frame < 30 * 30 && !done(); ++frame)
                EngineHost.Frame();
            return done();
        }

        // Starts the game on a device (a folder of its own), as the scene would, and waits for its sign-in.
        internal ApplicationNetwork StartDevice(string device)
        {
            Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", Path.Combine(Path.GetTempPath(), "net-" + _run, device));
            EngineHost.Reset();
            if (PersistenceManager.Instance != null)
                PersistenceManager.Reset();
            GameObject go = new GameObject("Network");
            App42Provider provider = go.AddComponent<App42Provider>();
            Set(provider, "_apiKey", "api-key");
            Set(provider, "_secretKey", "secret-key");
            Set(provider, "_adminKey", "admin-key");
            Set(go.AddComponent<PlatformNetworkManager>(), "_provider", provider);
            ClientMessageScheduler scheduler = go.AddComponent<ClientMessageScheduler>();
            Set(scheduler, "_msgIntervalSeconds", 0.1f);
            Set(scheduler, "_msgRetrySeconds", 5f);
            Set(scheduler, "_msgTimeoutSeconds", 10f);
            go.AddComponent<FacebookValbeza>();
            go.AddComponent<Twitter>();
            ApplicationNetwork network = go.AddComponent<ApplicationNetwork>();
            go.AddComponent<ConnectionManager>();
            Assert.True(RunUntil(network.IsLogged));
            return network;
        }

        [Fact]
        public void NewInstallBecomesAGuestAndLogsIn()
        {
            ApplicationNetwork network = StartDevice("new");

            Assert.NotNull(App42Cloud.FindUser(network.GetUserName()));
            Assert.True(network.IsGuestUser());
            Assert.False(network.IsLoggedInRalreVio());
            Assert.False(string.IsNullOrEmpty(network.GetProfileName()));
        }

        [Fact]
        public void NicknameChangeComesBack()
        {
            ApplicationNetwork network = StartDevice("nick");
            string answered = null;
            network.OnProfileNameEvent += (success, writing, name) => answered = success && writing ? name : "refused";

            network.Cmd_SetProfileName("Rookie");

            Assert.True(RunUntil(() => answered != null));
            Assert.Equal("Rookie", answered);
            Assert.Equal("Rookie", network.GetProfileName());
        }
    }
}
