// Stand-in for UnityEngine.Networking's UnityWebRequest: Get reads a local path or file:// URL at once
// (the game only fetches its own StreamingAssets with it).
using System;
using System.IO;

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public byte[] data { get; internal set; }
        public string text => data == null ? null : System.Text.Encoding.UTF8.GetString(data).TrimStart('\uFEFF');
    }

    public class UnityWebRequest : IDisposable
    {
        public string url { get; }
        public DownloadHandler downloadHandler { get; } = new DownloadHandler();
        public string error { get; private set; }
        UnityWebRequest(string url) { this.url = url; }
        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri);
        public AsyncOperation SendWebRequest()
        {
            var path = url.StartsWith("file://") ? new Uri(url).LocalPath : url;
            if (File.Exists(path)) downloadHandler.data = File.ReadAllBytes(path);
            else error = "Cannot connect to destination host";
            return new AsyncOperation();
        }
        public void Dispose() { }
    }
}
