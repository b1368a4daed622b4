/*
 * Runs one HTTP request per call on the thread pool, through a single HttpClient shared by all
 * instances. The outcome is reduced to one string: the response body; or the body prefixed with
 * the status code and reason when the status is not a success; or the exception text when sending
 * fails. That string goes to the finished action. The action is queued on the dispatcher when one
 * was given, and otherwise runs on the pool thread. MakeRequest and UploadFiles return at once,
 * before any reply arrives.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace AtenaStudio.Utils
{
    /// <summary>
    /// Sends one web request in the background (a GET, or a multipart POST with files) and hands
    /// the server's answer, or the error message, to the finished action on the dispatcher's
    /// thread.
    /// </summary>
    public class AsyncWebRequestHelper
    {
        /// <summary>
        /// Static, so the 30-second timeout applies to every request from every instance.
        /// </summary>
        private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        private readonly string url;
        private readonly Action<string> finishedAction;
        private readonly Dispatcher dispatcher;

        /// <summary>
        /// The url is used only by MakeRequest; UploadFiles takes its own address. finishedAction
        /// and dispatcher may each be null.
        /// </summary>
        public AsyncWebRequestHelper(string url, Action<string> finishedAction, Dispatcher dispatcher)
        {
            this.url = url;
            this.finishedAction = finishedAction;
            this.dispatcher = dispatcher;
        }

        public void MakeRequest()
        {
            run(() => client.GetAsync(url));
        }

        /// <summary>
        /// Posts the parameters as form fields and each file as a part named by its key.
        /// </summary>
        public void UploadFiles(string uploadUrl, Dictionary<string, byte[]> files, string contentType, Dictionary<string, string> parameters)
        {
            // The content is built on the caller's thread. Null dictionaries therefore throw here,
            // before any request starts.
            var content = new MultipartFormDataContent();
            foreach (var parameter in parameters)
            {
                // A null value is sent as an empty field rather than being left out.
                content.Add(new StringContent(parameter.Value ?? string.Empty), parameter.Key);
            }
            foreach (var file in files)
            {
                var fileContent = new ByteArrayContent(file.Value);
                fileContent.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue(contentType);
                // The key serves as both the part name and the file name. Every file shares the
                // single contentType given.
                content.Add(fileContent, file.Key, file.Key);
            }
            run(() => client.PostAsync(uploadUrl, content));
        }

        private void run(Func<Task<HttpResponseMessage>> send)
        {
            Task.Run(async () =>
            {
                string message;
                try
                {
                    // The response is disposed once its body has been read.
                    using (HttpResponseMessage response = await send())
                    {
                        message = await response.Content.ReadAsStringAsync();
                        if (!response.IsSuccessStatusCode)
                        {
                            // For example, a 404 reply becomes "Server answered 404 (Not Found). "
                            // followed by the body the server sent.
                            message = string.Format("Server answered {0} ({1}). {2}", (int)response.StatusCode, response.ReasonPhrase, message);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Covers failures such as timeouts or lost connections. The inner exception's
                    // message is appended, since the outer message alone often gives no cause.
                    message = ex.InnerException != null ? ex.Message + " " + ex.InnerException.Message : ex.Message;
                }
                finish(message);
            });
        }

        private void finish(string message)
        {
            // With no action, the result is discarded.
            if (finishedAction == null)
            {
                return;
            }
            if (dispatcher != null)
            {
                // BeginInvoke queues the call and does not wait, so the pool thread ends without
                // waiting for the UI.
                dispatcher.BeginInvoke(finishedAction, message);
            }
            else
            {
                finishedAction(message);
            }
        }
    }
}
