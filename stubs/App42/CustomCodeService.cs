// Stands in for the App42 SDK's custom code, push notification and log services, over App42Cloud.
using SimpleJSON;

namespace com.shephertz.app42.paas.sdk.csharp.customcode
{
    public class CustomCodeService : App42Service
    {
        // The body crosses the wire as JSON text, and so does the answer; with the device's network off it never arrives.
        public void RunJavaCode(string name, JSONClass body, App42CallBack callBack)
        {
            if (!UnityEngine.EngineHost.NetworkAvailable)
            {
                App42Cloud.Fail(callBack, 0, 0, "Network unreachable", "Could not resolve host: network unreachable");
                return;
            }
            // Only this name is deployed here, and it runs in this process rather than on App42's
            // servers.
            if (name != RalreVioNetworkAPI.Name)
            {
                App42Cloud.Fail(callBack, 404, 1401, "Not Found", "Custom code '" + name + "' is not deployed.");
                return;
            }
            string answer = RalreVioNetworkAPI.Run(JSON.Parse(body.ToString()).AsObject).ToString();
            App42Cloud.Answer(callBack, JSON.Parse(answer));
        }
    }
}

namespace com.shephertz.app42.paas.sdk.csharp.pushNotification
{
    public class PushNotificationService : App42Service
    {
        /// <summary>
        /// Nothing reaches a device: the message is only added to App42Cloud.Pushes.
        /// </summary>
        public void SendPushMessageToUser(string userName, string message)
        {
            App42Cloud.Pushes.Add(userName + ": " + message);
        }
    }
}

namespace com.shephertz.app42.paas.sdk.csharp.log
{
    public class LogService
    {
        private void Log(string level, string message, string module, App42CallBack callBack)
        {
            App42Cloud.Logs.Add(level + " [" + module + "] " + message);
            App42Cloud.Answer(callBack, message);
        }

        public void Debug(string message, string module, App42CallBack callBack) { Log("DEBUG", message, module, callBack); }
        public void Error(string message, string module, App42CallBack callBack) { Log("ERROR", message, module, callBack); }
        public void Fatal(string message, string module, App42CallBack callBack) { Log("FATAL", message, module, callBack); }
        public void Info(string message, string module, App42CallBack callBack) { Log("INFO", message, module, callBack); }
    }
}
