// Stands in for the Unity engine: a web request that never reaches the network. A file:// URL is read from disk;
// any other URL ends at once with an error.
using System;
using System.IO;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction
    {
        public WWW(string url)
        {
            this.url = url;
            try
            {
                if (url.StartsWith("file://")) bytes = File.ReadAllBytes(new Uri(url).LocalPath);
                else error = "No network here: " + url;
            }
            catch (Exception e)
            {
                error = e.Message;
            }
        }

        public string url { get; }

        public byte[] bytes { get; } = new byte[0];

        public string error { get; }

        public bool isDone
        {
            // Always true here; in Unity it stays false until the download ends.
            get { return true; }
        }

        public override bool keepWaiting
        {
            get { return !isDone; }
        }

        public static string EscapeURL(string s)
        {
            return Uri.EscapeDataString(s).Replace("%20", "+");
        }
    }
}
