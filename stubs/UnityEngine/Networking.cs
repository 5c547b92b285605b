// Stand-in for the Unity engine's web requests (not the engine itself): UnityWebRequest.Post with a
// WWWForm makes a real HTTP request. Hosts are mapped by the setting GAME_HOSTS, e.g.
// "api.example=127.0.0.1:8099,levels.example=127.0.0.1:8099": a mapped host is reached over plain
// HTTP at the given address; a host that is not mapped is not called and answers a network error.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value));
        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public string text { get; internal set; } = "";
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation { }

    public class UnityWebRequest : IDisposable
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(20) };
        readonly string url;
        readonly WWWForm form;
        public bool chunkedTransfer;
        public bool isNetworkError { get; private set; }
        public bool isHttpError { get; private set; }
        public string error { get; private set; }
        public long responseCode { get; private set; }
        public DownloadHandler downloadHandler { get; } = new DownloadHandler();

        UnityWebRequest(string url, WWWForm form) { this.url = url; this.form = form; }

        public static UnityWebRequest Post(string uri, WWWForm formData) => new UnityWebRequest(uri, formData);

        /// The address that the GAME_HOSTS setting gives the URL's host, or null when it is not mapped.
        public static string MapUrl(string url)
        {
            var uri = new Uri(url);
            var map = (Environment.GetEnvironmentVariable("GAME_HOSTS") ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries)
                .Select(p => p.Split('=')).Where(p => p.Length == 2).ToDictionary(p => p[0].Trim(), p => p[1].Trim());
            return map.TryGetValue(uri.Host, out var address) ? "http://" + address + uri.PathAndQuery : null;
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var op = new UnityWebRequestAsyncOperation();
            var target = MapUrl(url);
            if (target == null)
            {
                isNetworkError = true; error = "Cannot resolve destination host";
                op.isDone = true;
                return op;
            }
            Task.Run(async () =>
            {
                try
                {
                    using var response = await client.PostAsync(target, new FormUrlEncodedContent(form.fields));
                    responseCode = (long)response.StatusCode;
                    downloadHandler.text = await response.Content.ReadAsStringAsync();
                    if (!response.IsSuccessStatusCode) { isHttpError = true; error = "HTTP/1.1 " + responseCode; }
                }
                catch (Exception e) { isNetworkError = true; error = e.Message; }
                op.isDone = true;
            });
            return op;
        }

        public void Dispose() { }
    }
}
