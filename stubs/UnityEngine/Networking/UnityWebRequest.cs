// Stand-in for Unity (UnityEngine.Networking), written from this project's calls. Not Unity's code.
// The request is real HTTP (System.Net.Http); its completion is delivered on the host's frame, as Unity does on its player loop.
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public enum Result
        {
            InProgress,
            Success,
            ConnectionError,
            ProtocolError
        }

        private static readonly HttpClient s_Client = new HttpClient();

        private readonly string m_Url;
        private readonly CancellationTokenSource m_Abort = new CancellationTokenSource();

        public Result result { get; private set; } = Result.InProgress;
        public DownloadHandler downloadHandler { get; } = new DownloadHandler();

        private UnityWebRequest(string url)
        {
            m_Url = url;
        }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri);
        }

        /// <summary>
        /// Each call here starts another HTTP request, whereas Unity throws
        /// InvalidOperationException when the same request is sent a second time.
        /// </summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            return new UnityWebRequestAsyncOperation(Send());
        }

        private async Task Send()
        {
            try
            {
                using (var response = await s_Client.GetAsync(m_Url, m_Abort.Token).ConfigureAwait(false))
                {
                    downloadHandler.text = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    result = response.IsSuccessStatusCode ? Result.Success : Result.ProtocolError;
                }
            }
            catch (Exception e) when (e is HttpRequestException || e is OperationCanceledException)
            {
                result = Result.ConnectionError;
            }
        }

        // Aborts the request if it is still running.
        public void Dispose()
        {
            m_Abort.Cancel();
        }
    }

    public class DownloadHandler
    {
        public string text { get; internal set; }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequestAsyncOperation(Task request) : base(request)
        {
        }
    }
}
