// Stands in for the web sites the game loads, answered inside the program, without any request leaving it, as long as
// the network is on: the studio's site (http://studio.example), loaded to check that the device is online, and
// Facebook's profile pictures (http://graph.facebook.com/<id>/picture), which are art: a blank image. No other address
// answers.
using System;

internal static class WebSites
{
    internal static byte[] Get(string url)
    {
        Uri uri;
        if (!Uri.TryCreate(url, UriKind.Absolute, out uri))
            return null;
        if (uri.Host == "studio.example")
            return System.Text.Encoding.UTF8.GetBytes("<html><body>RalreVio</body></html>");
        if (uri.Host == "graph.facebook.com" && uri.AbsolutePath.EndsWith("/picture"))
            return new byte[0];
        return null;
    }
}
