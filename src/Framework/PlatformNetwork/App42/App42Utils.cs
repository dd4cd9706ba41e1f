/*
 * Decodes an App42 error JSON string into the HTTP error code, the app error code, the message and
 * the details. All four outputs start as 0 or an empty string and keep those values if parsing
 * returns null.
 */
using SimpleJSON;

public class App42Utils
{
	public App42Utils ()
	{
	}
	
	public static void GetExceptionParameters(string json, out int code, out int appcode, out string message, out string details)
	{
		code = 0;
		appcode = 0;
		message = string.Empty;
		details = string.Empty;
		JObject jsonClass = JSON.Parse(json);
		if (jsonClass != null) {
			code = (int)jsonClass["httpErrorCode"].AsInt;
			appcode = (int)jsonClass["appErrorCode"].AsInt;
			message = jsonClass["message"];
			details = jsonClass["details"];
		}
	}
}
