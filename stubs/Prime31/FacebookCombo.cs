// Stands in for Prime31's Facebook plugin (sign-in, permissions, the current user, dialogs): no Facebook here.
// The session opens for the Facebook account the device holds (deviceAccountId, one of App42Cloud's Facebook
// accounts, whose friends the App42 stand-in serves), and stays open from one launch to the next, kept in the device's
// folder as the plugin keeps it; dialogs are recorded, logged and succeed.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using com.shephertz.app42.paas.sdk.csharp;

namespace Prime31
{
    public enum FacebookSessionDefaultAudience { None, OnlyMe, Friends, Everyone }

    public class P31Error
    {
        public int code;
        public string message;
        public Dictionary<string, object> userInfo;
    }

    public class FacebookMeResult
    {
        public string id;
        public string name;
        public string username;
    }

    public static class FacebookManager
    {
        public static Action sessionOpenedEvent;
        public static Action<P31Error> loginFailedEvent;
        public static Action reauthorizationSucceededEvent;
        public static Action<P31Error> reauthorizationFailedEvent;
        public static Action<Dictionary<string, object>> shareDialogSucceededEvent;
        public static Action<P31Error> shareDialogFailedEvent;
        public static Action<string> dialogCompletedWithUrlEvent;
        public static Action<P31Error> dialogFailedEvent;
    }

    public static class FacebookCombo
    {
        public static string deviceAccountId;
        public static readonly List<Dictionary<string, string>> shownDialogs = new List<Dictionary<string, string>>();
        private static List<object> _permissions;

        private static string SessionFile
        {
            get { return Path.Combine(UnityEngine.Application.persistentDataPath, "FacebookSession.txt"); }
        }

        public static void init()
        {
            _permissions = File.Exists(SessionFile) ? new List<object>(File.ReadAllLines(SessionFile)) : null;
        }

        public static bool isSessionValid()
        {
            return _permissions != null;
        }

        public static void loginWithReadPermissions(string[] permissions)
        {
            if (App42Cloud.FindFacebookAccount(deviceAccountId) == null)
            {
                P31Error error = new P31Error();
                error.code = 1;
                error.message = "No Facebook account on this device";
                if (FacebookManager.loginFailedEvent != null)
                    FacebookManager.loginFailedEvent(error);
                return;
            }
            _permissions = new List<object>(permissions);
            File.WriteAllLines(SessionFile, permissions);
            if (FacebookManager.sessionOpenedEvent != null)
                FacebookManager.sessionOpenedEvent();
        }

        public static void reauthorizeWithPublishPermissions(string[] permissions, FacebookSessionDefaultAudience audience)
        {
            _permissions.AddRange(permissions);
            File.WriteAllLines(SessionFile, _permissions.Cast<string>());
            if (FacebookManager.reauthorizationSucceededEvent != null)
                FacebookManager.reauthorizationSucceededEvent();
        }

        public static object getSessionPermissions()
        {
            return new List<object>(_permissions);
        }

        public static string getAccessToken()
        {
            return isSessionValid() ? App42Cloud.FacebookToken(deviceAccountId) : string.Empty;
        }

        public static void logout()
        {
            _permissions = null;
            File.Delete(SessionFile);
        }

        public static void showDialog(string method, Dictionary<string, string> parameters)
        {
            Dictionary<string, string> dialog = new Dictionary<string, string>(parameters);
            dialog["method"] = method;
            shownDialogs.Add(dialog);
            UnityEngine.Debug.Log("Facebook dialog: " + string.Join(", ", dialog.Select(p => p.Key + "=" + p.Value)));
            if (FacebookManager.dialogCompletedWithUrlEvent != null)
                FacebookManager.dialogCompletedWithUrlEvent("fbconnect://success?post_id=" + shownDialogs.Count);
        }
    }

    public class Facebook
    {
        public static readonly Facebook instance = new Facebook();

        /// <summary>
        /// The handler runs before getMe returns, where the plugin's call waits for a reply from
        /// Facebook's Graph API.
        /// </summary>
        public void getMe(Action<string, FacebookMeResult> completionHandler)
        {
            if (!FacebookCombo.isSessionValid())
            {
                completionHandler("The session is not open", null);
                return;
            }
            FacebookMeResult me = new FacebookMeResult();
            me.id = FacebookCombo.deviceAccountId;
            me.name = App42Cloud.FindFacebookAccount(me.id).Name;
            me.username = me.name;
            completionHandler(null, me);
        }
    }
}
