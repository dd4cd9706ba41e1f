/*
 * Holds, from its constructor, the App42 Social.Friends object that serves as the platform
 * network's friends object.
 */
using Framework.PlatformNetwork;
using com.shephertz.app42.paas.sdk.csharp.social;

namespace Framework.PlatformNetwork.App42
{
	public class App42Friends : IPlatformNetworkFriends
	{
		private Social.Friends _app42Friend;

		#region Constructor
		public App42Friends(Social.Friends friend)
		{
			_app42Friend = friend;
		}
		#endregion
	}
}
