/*
 * Wraps HttpWebRequest's Begin/End calls in tasks so callers can await the request stream and the
 * response. Each method creates a TaskCompletionSource, starts the Begin call with the request
 * passed as its state, and completes the task from the callback. GoogleLoginProvider writes and
 * closes the request stream before it awaits the response.
 */
using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;

namespace Telerik.Windows.Controls.Cloud.Authentication
{
    internal static class HttpWebRequestExt
    {
        public static Task<Stream> GetRequestStreamAsync(this HttpWebRequest request)
        {
            var taskComplete = new TaskCompletionSource<Stream>();

            request.BeginGetRequestStream(asyncResult =>
            {
                try
                {
                    // The request comes back as AsyncState because it is passed as the last
                    // argument of the Begin call.
                    var webRequest = (HttpWebRequest)asyncResult.AsyncState;
                    var requestStream = webRequest.EndGetRequestStream(asyncResult);
                    taskComplete.TrySetResult(requestStream);
                }
                catch (Exception ex)
                {
                    taskComplete.SetException(ex);
                }
            }, request);

            return taskComplete.Task;
        }

        public static Task<HttpWebResponse> GetResponseAsync(this HttpWebRequest request)
        {
            var taskComplete = new TaskCompletionSource<HttpWebResponse>();

            request.BeginGetResponse(asyncResult =>
            {
                try
                {
                    var webRequest = (HttpWebRequest)asyncResult.AsyncState;
                    var webResponse = (HttpWebResponse)webRequest.EndGetResponse(asyncResult);
                    taskComplete.TrySetResult(webResponse);
                }
                catch (WebException exception)
                {
                    var webResponse = (HttpWebResponse)exception.Response;
                    taskComplete.TrySetResult(webResponse);
                }
                catch (Exception exception)
                {
                    taskComplete.SetException(exception);
                }
            }, request);

            return taskComplete.Task;
        }
    }
}
