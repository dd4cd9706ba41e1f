// Stands in for the studio's web site (http://studio.example), which the game loads to check that the device is online:
// its requests are answered here, on this machine, as long as the network is on.
using System;

internal static class StudioWebSite
{
    internal static byte[] Get(string url)
    {
        Uri uri;
        if (!Uri.TryCreate(url, UriKind.Absolute, out uri) || uri.Host != "studio.example")
            return null;
        return System.Text.Encoding.UTF8.GetBytes("<html><body>RalreVio</body></html>");
    }
}
