// Stands in for the ShepHertz App42 C# SDK (the services the game's App42 provider builds), over App42Cloud.
// The cloud here asks for no keys: the API, secret and admin keys the game gives are not kept.
using System;

namespace com.shephertz.app42.paas.sdk.csharp
{
    public interface App42CallBack
    {
        void OnSuccess(object response);
        void OnException(Exception ex);
    }

    // The SDK's error: its message is the flat JSON the App42 answer carries.
    public class App42Exception : Exception
    {
        public App42Exception(int httpErrorCode, int appErrorCode, string message, string details)
            : base("{\"httpErrorCode\":\"" + httpErrorCode + "\",\"appErrorCode\":\"" + appErrorCode + "\",\"message\":\"" + message + "\",\"details\":\"" + details + "\"}")
        {
        }
    }

    public abstract class App42Service
    {
        private string _sessionId;

        public void SetAdminKey(string adminKey)
        {
        }

        public void SetSessionId(string sessionId)
        {
            _sessionId = sessionId;
        }

        public string GetSessionId()
        {
            return _sessionId;
        }
    }

    public class ServiceAPI
    {
        public ServiceAPI(string apiKey, string secretKey)
        {
        }

        public user.UserService BuildUserService() { return new user.UserService(); }
        public game.GameService BuildGameService() { return new game.GameService(); }
        public game.ScoreBoardService BuildScoreBoardService() { return new game.ScoreBoardService(); }
        public pushNotification.PushNotificationService BuildPushNotificationService() { return new pushNotification.PushNotificationService(); }
        public social.SocialService BuildSocialService() { return new social.SocialService(); }
        public storage.StorageService BuildStorageService() { return new storage.StorageService(); }
        public customcode.CustomCodeService BuildCustomCodeService() { return new customcode.CustomCodeService(); }
        public log.LogService BuildLogService() { return new log.LogService(); }
    }
}
