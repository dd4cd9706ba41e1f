// Stands in for Prime31's Twitter plugin (sign-in and posting): no Twitter here. The login dialog signs in the
// account the device holds (deviceAccount), and posts are recorded and logged.
using System;
using System.Collections.Generic;

namespace Prime31
{
    public static class TwitterManager
    {
        public static Action<string> loginSucceededEvent;
        public static Action<string> loginFailedEvent;
        public static Action<object> requestDidFinishEvent;
        public static Action<string> requestDidFailEvent;
    }

    public static class TwitterCombo
    {
        public static string deviceAccount;
        public static readonly List<string> posts = new List<string>();
        private static bool _loggedIn;

        public static void init(string consumerKey, string consumerSecret)
        {
        }

        public static bool isLoggedIn()
        {
            return _loggedIn;
        }

        public static void logout()
        {
            _loggedIn = false;
        }

        /// <summary>
        /// Sign-in here finishes within the call, firing loginSucceededEvent or loginFailedEvent at
        /// once, while the Prime31 plugin reports the result later, after the user answers its
        /// dialog.
        /// </summary>
        public static void showLoginDialog()
        {
            _loggedIn = deviceAccount != null;
            if (_loggedIn && TwitterManager.loginSucceededEvent != null)
                TwitterManager.loginSucceededEvent(deviceAccount);
            else if (!_loggedIn && TwitterManager.loginFailedEvent != null)
                TwitterManager.loginFailedEvent("No Twitter account on this device");
        }

        public static void postStatusUpdate(string status)
        {
            postStatusUpdate(status, null);
        }

        public static void postStatusUpdate(string status, string pathToImage)
        {
            if (!_loggedIn)
            {
                if (TwitterManager.requestDidFailEvent != null)
                    TwitterManager.requestDidFailEvent("Not logged in");
                return;
            }
            posts.Add(pathToImage == null ? status : status + " [" + pathToImage + "]");
            UnityEngine.Debug.Log("Twitter post: " + posts[posts.Count - 1]);
            if (TwitterManager.requestDidFinishEvent != null)
                TwitterManager.requestDidFinishEvent(status);
        }
    }
}
