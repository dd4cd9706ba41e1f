using Framework.IO;
using Framework.PlatformNetwork;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class PersistenceTests
    {
        [Fact]
        public void GuestDataSavedIsLoadedBackWhole()
        {
            EngineHost.Reset();
            GuestUserData saved = new GuestUserData { PlatformUser = "guest_17", Password = "s3cret", Email = "ana@mail.example", ProfileName = "Ana", FacebookId = "100042", ValbezaPass = "league" };
            Assert.Equal(JSONSerializerResult.Success, JSONSerializer.SaveJSONObjectToFile("UserGuestData.json", saved));

            GuestUserData loaded = new GuestUserData();
            Assert.Equal(JSONSerializerResult.Success, JSONSerializer.LoadJSONObjectFromFile("UserGuestData.json", loaded));
            Assert.Equal("guest_17", loaded.PlatformUser);
            Assert.Equal("s3cret", loaded.Password);
            Assert.Equal("ana@mail.example", loaded.Email);
            Assert.Equal("Ana", loaded.ProfileName);
            Assert.Equal("100042", loaded.FacebookId);
            Assert.Equal("league", loaded.ValbezaPass);
            Assert.Equal(saved.UniqueGuid, loaded.UniqueGuid);
        }

        [Fact]
        public void GuestDataLoadFailsWhenNoFileWasSaved()
        {
            EngineHost.Reset();
            GuestUserData guest = new GuestUserData();
            string guid = guest.UniqueGuid;
            Assert.Equal(JSONSerializerResult.Failed, JSONSerializer.LoadJSONObjectFromFile("UserGuestData.json", guest));
            Assert.Equal(guid, guest.UniqueGuid);
        }
    }
}
