// Stand-in for the backend SDK's request handling (SyriLin.Sdk.Core.Handlers.Common, .Result): one HTTP call to the
// backend, its JSON result mapped by the facade, ExecuteAsync throwing and TryExecuteAsync reporting the error.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SyriLin.Sdk.Core.Result;
using SyriLin.Sdk.Core.Serialization;

namespace SyriLin.Sdk.Core.Handlers.Common
{
    public class Request<TResult>
    {
        internal readonly Dictionary<string, JToken> Headers = new Dictionary<string, JToken>();
        private readonly IConnection app;
        private readonly string method;
        private readonly string path;
        private readonly JToken body;
        private readonly Func<JToken, TResult> read;

        internal Request(IConnection app, string method, string path, JToken body, Func<JToken, TResult> read)
        {
            this.app = app;
            this.method = method;
            this.path = path;
            this.body = body;
            this.read = read;
        }

        public async Task<TResult> ExecuteAsync()
        {
            var message = new HttpRequestMessage(new HttpMethod(this.method), this.app.BaseUrl + this.path);
            if (this.body != null)
            {
                message.Content = new StringContent(this.body.ToString(Formatting.None), Encoding.UTF8, "application/json");
            }

            foreach (var header in this.Headers)
            {
                message.Headers.TryAddWithoutValidation(header.Key, header.Value.ToString(Formatting.None));
            }

            message.Headers.Authorization = this.app.Authorization;

            using (var response = await this.app.Client.SendAsync(message))
            {
                var text = await response.Content.ReadAsStringAsync();
                var json = string.IsNullOrEmpty(text) ? new JObject() : JToken.Parse(text);
                if (!response.IsSuccessStatusCode)
                {
                    throw new EverliveException((string)json["message"] ?? response.ReasonPhrase, (int?)json["errorCode"] ?? (int)response.StatusCode);
                }

                return this.read(json["Result"]);
            }
        }

        public async Task<RequestResult<TResult>> TryExecuteAsync()
        {
            try
            {
                return new RequestResult<TResult>(await this.ExecuteAsync(), null);
            }
            catch (Exception e)
            {
                return new RequestResult<TResult>(default(TResult), e as EverliveException ?? new EverliveException(e.Message, 0));
            }
        }

        internal static JToken Serialize(object item)
        {
            return JToken.FromObject(item, Json.Serializer);
        }
    }
}

namespace SyriLin.Sdk.Core.Result
{
    public class RequestResult<T>
    {
        internal RequestResult(T value, EverliveException error)
        {
            this.Value = value;
            this.Error = error;
        }

        public bool Success
        {
            get { return this.Error == null; }
        }

        public T Value { get; private set; }

        public EverliveException Error { get; private set; }
    }

    public class EverliveException : Exception
    {
        public EverliveException(string message, int code)
            : base(message)
        {
            this.Code = code;
        }

        /// <summary>The backend's error code (e.g. 201 user exists, 205 invalid credentials, 401, 404).</summary>
        public int Code { get; private set; }
    }
}
