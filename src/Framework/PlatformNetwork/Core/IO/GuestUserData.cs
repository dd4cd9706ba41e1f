/*
 * Holds a guest account's login and profile fields and converts them to and from a JSON node
 * through the IJSONSerializer interface. A new instance starts with every string field empty
 * except DeviceId, which stays null, and it gets a fresh GUID. Serializing writes up to seven
 * keys. Deserializing reads them back and turns any missing key into an empty string, so those
 * string fields are never null after a load. DeviceId and Credentials are neither written nor
 * read.
 */
using System;
using UnityEngine;
using Framework.IO;

namespace Framework.PlatformNetwork
{
    public class GuestUserData : IJSONSerializer
    {
        public GuestUserData()
        {
            Password = string.Empty;
            PlatformUser = string.Empty;
            FacebookId = string.Empty;
            Email = string.Empty;
            ProfileName = string.Empty;
            Credentials = 0;
            ValbezaPass = string.Empty;
            // Loading from JSON replaces this GUID with the stored one, or with an empty string
            // when the Guid key is missing, not with a new GUID.
            UniqueGuid = System.Guid.NewGuid().ToString();
        }

        void IJSONSerializer.OnJSONSerialize(JSONNode json, out JSONSerializerResult result)
        {
            result = JSONSerializerResult.Success;
            json.Add("platformUser", PlatformUser);
            json.Add("password", Password);
            json.Add("email", Email);
            // A null profile name is replaced by the platform user name, and the property itself
            // keeps that value after serializing.
            if (ProfileName == null)
            {
                ProfileName = PlatformUser;
            }
            json.Add("profileName", ProfileName);
            // The JSON key differs from the property name; the deserializer reads the same key, so
            // both places must change together.
            json.Add("endesapassword", ValbezaPass);

            // The FacebookId key is left out only when the id is null; an empty id is still
            // written.
            if (FacebookId != null)
            {
                json.Add("FacebookId", FacebookId);
            }

            json.Add("Guid", UniqueGuid);
        }

        void IJSONSerializer.ONJSONDeserialize(JSONNode json, out JSONSerializerResult result)
        {
            result = JSONSerializerResult.Success;
            PlatformUser = (string)json["platformUser"];
            if (PlatformUser == null)
            {
                PlatformUser = string.Empty;
            }

            Password = (string)json["password"];
            if (Password == null)
            {
                Password = string.Empty;
            }

            FacebookId = (string)json["FacebookId"];
            if( FacebookId == null )
            {
                FacebookId = string.Empty;
            }
           
            Email = (string)json["email"];
            if (Email == null)
            {
                Email = string.Empty;
            }
            UniqueGuid = (string)json["Guid"];
            if (UniqueGuid == null)
            {
                UniqueGuid = string.Empty;
            }

            ProfileName = (string)json["profileName"];
            if (ProfileName == null)
            {
                ProfileName = string.Empty;
            }

            ValbezaPass = (string)json["endesapassword"];
            if(ValbezaPass == null)
            {
                ValbezaPass = string.Empty;
            }

            FacebookId = (string)json["FacebookId"];
            if( FacebookId == null )
            {
                FacebookId = string.Empty;
            }
        }

        public string PlatformUser { get; set; }
        public string Password { get; set; }
        public string FacebookId { get; set; }
        public string Email { get; set; }
        public string ProfileName { get; set; }
        public string DeviceId { get; set; }
        public string UniqueGuid { get; set; }
        public int Credentials { get; set; }
        public string ValbezaPass { get; set; }
        
    }
}
