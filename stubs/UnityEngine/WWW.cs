// Stand-in for the Unity engine: WWW. http(s) URLs are fetched in the background through
// System.Net.Http; file: URLs are read at once (so they are done when constructed). A coroutine
// that yields a WWW resumes when it is done.
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>
    /// Until its task completes, error reads null and bytes empty; text decodes bytes as UTF-8
    /// without a leading byte order mark.
    /// </summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        private static readonly HttpClient _client = new HttpClient();
        private readonly Task _task;
        private byte[] _bytes = new byte[0];
        private string _error;

        public WWW(string url)
        {
            this.url = url;
            if (url != null && url.StartsWith("file:", StringComparison.OrdinalIgnoreCase))
            {
                _task = Task.CompletedTask;
                try
                {
                    _bytes = File.ReadAllBytes(new Uri(url).LocalPath);
                }
                catch (Exception e)
                {
                    _error = e.Message;
                }
            }
            else
            {
                _task = Task.Run(Fetch);
            }
        }

        private async Task Fetch()
        {
            try
            {
                using (HttpResponseMessage response = await _client.GetAsync(url))
                {
                    _bytes = await response.Content.ReadAsByteArrayAsync();
                    if (!response.IsSuccessStatusCode)
                    {
                        _error = (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                }
            }
            catch (Exception e)
            {
                _error = e.Message;
            }
        }

        public string url { get; private set; }

        public bool isDone => _task.IsCompleted;

        public override bool keepWaiting => !isDone;

        /// <summary>
        /// Progress only jumps from 0 to 1 in this stub; Unity reports fractional download
        /// progress.
        /// </summary>
        public float progress => isDone ? 1f : 0f;

        public string error => isDone ? _error : null;

        public byte[] bytes => isDone ? _bytes : new byte[0];

        public string text
        {
            get
            {
                byte[] b = bytes;
                int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(b, skip, b.Length - skip);
            }
        }

        public void Dispose()
        {
        }
    }
}
