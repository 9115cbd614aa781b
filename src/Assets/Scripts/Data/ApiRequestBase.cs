/*
 * Shared request machinery. A subclass constructor fills uri, method and parameters, and lists its
 * success statuses. Execute builds the HttpRequestMessage, runs Fetch on a worker task and
 * forwards download progress to the handler each frame. When the task ends, Execute stores the
 * status and raw bytes, then either parses them with TParser or, for other statuses, reads an
 * error code from the body. Run picks the success or failure hook from IsSuccess, and
 * SendCoroutine then calls the matching handler method.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Selririx.Api;
using Selririx.Moefan.Managers;
using UnityEngine;

namespace Selririx.Moefan.Data
{
    // APIリクエストの基底
    // Send()はすぐに戻り、HTTP通信はTaskで行う。結果はApiRequestRunner上のコルーチンで待つので、
    // ハンドラはメインループ上で呼ばれる
    public abstract class ApiRequestBase<TParser, TData> : ApiRequest<TData> where TParser : ApiParser<TData>, new()
    {
        protected Uri uri;
        protected ApiRequestHttpMethod method;
        /// <summary>
        /// Filled by subclass constructors before Send. It becomes a form body for POST and PUT, or
        /// a query string for every other method.
        /// </summary>
        protected Dictionary<string, string> parameters = new Dictionary<string, string>();
        /// <summary>
        /// Replaced by a fresh object at the start of each Execute, so it holds only the latest
        /// attempt. Data is set only after a successful parse; Error is set only when a non-success
        /// body had an error field.
        /// </summary>
        protected ApiResponse<TData> response;

        /// <summary>
        /// True after a transport failure, a cancellation or a parse failure. An HTTP error status
        /// alone leaves it false; IsSuccess then fails on the status code instead.
        /// </summary>
        private bool isError;
        /// <summary>
        /// Meaningful only while isError is true. Execute does not clear it, so it keeps its last
        /// value after a later success.
        /// </summary>
        private RequestError requestError;

        public ApiRequestBase()
        {
        }

        public ApiRequestHandler<TData> ApiRequestHandler { get; set; }

        // 成功とみなすステータスコード
        protected abstract List<int> GetApiSuccessStatusCodes();

        // 成功時、ハンドラより前に呼ばれる
        protected virtual void OnApiSuccess()
        {
        }

        // 失敗時、ハンドラより前に呼ばれる
        protected virtual void OnApiFailure()
        {
        }

        public ApiResponse<TData> GetApiResponse()
        {
            return response;
        }

        public bool IsError()
        {
            return isError;
        }

        public RequestError GetRequestError()
        {
            return requestError;
        }

        public void Send()
        {
            // OnSendBefore runs synchronously on the caller, before any network work starts.
            if (ApiRequestHandler != null)
            {
                ApiRequestHandler.OnSendBefore();
            }
            // The coroutine runs on ApiRequestRunner's instance rather than on the caller's
            // object.
            ApiRequestRunner.Instance.StartCoroutine(SendCoroutine());
        }

        private IEnumerator SendCoroutine()
        {
            yield return Run();

            // Without a handler, the hooks inside Run have still run; only the handler callbacks
            // are skipped.
            if (ApiRequestHandler == null)
            {
                yield break;
            }
            if (IsSuccess())
            {
                ApiRequestHandler.OnSuccess(this);
            }
            else
            {
                ApiRequestHandler.OnFailure(this);
            }
        }

        // 通信してフックを呼ぶ(ハンドラは呼ばない)
        internal IEnumerator Run()
        {
            // Yielding the nested iterator makes Unity run Execute to completion before a hook is
            // chosen. Other coroutines can yield on Run to get the hooks without the handler.
            yield return Execute();

            if (IsSuccess())
            {
                OnApiSuccess();
            }
            else
            {
                OnApiFailure();
            }
        }

        internal bool IsSuccess()
        {
            // The short-circuit means the status code is never read after a transport failure. A
            // parse failure counts as failure even when the status was 201.
            return !isError && GetApiSuccessStatusCodes().Contains(response.StatusCode);
        }

        // 1回のHTTP通信
        internal virtual IEnumerator Execute()
        {
            // Per-attempt state is reset first, so nothing from an earlier Execute leaks into this
            // one.
            isError = false;
            response = new ApiResponse<TData>();

            var message = CreateRequestMessage();
            var progress = new Progress();
            // Fetch runs on the thread pool, so the coroutine only polls and never blocks the
            // frame.
            var task = Task.Run(() => Fetch(message, progress));

            var reported = 0;
            while (!task.IsCompleted)
            {
                // Resumes on the first frame where the task has ended or new bytes have arrived.
                // Progress is reported at most once per frame with the cumulative count: if the
                // count goes from 0 to 32768 between checks, the handler sees 32768 once.
                yield return new WaitUntil(() => task.IsCompleted || progress.downloaded != reported);
                if (progress.downloaded != reported)
                {
                    reported = progress.downloaded;
                    if (ApiRequestHandler != null)
                    {
                        ApiRequestHandler.OnProgress(this, reported, progress.length);
                    }
                }
            }

            if (task.IsFaulted || task.IsCanceled)
            {
                isError = true;
                // A canceled task, or one whose inner exception is a TaskCanceledException, maps
                // to TimedOut; any other exception maps to Error.
                requestError = task.IsCanceled || task.Exception.InnerException is TaskCanceledException ? RequestError.TimedOut : RequestError.Error;
                Debug.Log("Request Error. " + uri + " " + (task.IsCanceled ? "Canceled" : task.Exception.InnerException.Message));
                yield break;
            }

            response.StatusCode = task.Result.statusCode;
            response.Content = task.Result.content;

            // Only success statuses are parsed. A parse exception turns the request into an error,
            // so IsSuccess returns false and OnApiFailure runs.
            if (GetApiSuccessStatusCodes().Contains(response.StatusCode))
            {
                try
                {
                    response.Data = new TParser().Parse(response.Content);
                }
                catch (Exception e)
                {
                    Debug.Log("Parse Error. " + uri + " " + e.Message);
                    isError = true;
                    requestError = RequestError.Error;
                }
            }
            else
            {
                try
                {
                    // The body is read as JSON with an error field, which is copied to
                    // response.Error. An unreadable or non-JSON body is ignored, leaving Error
                    // unset.
                    var error = JsonFx.Json.JsonReader.Deserialize<ApiDataError>(response.ContentAsText);
                    if (error != null)
                    {
                        response.Error = error.error;
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        internal virtual HttpRequestMessage CreateRequestMessage()
        {
            HttpRequestMessage message;
            // POST and PUT send parameters as an application/x-www-form-urlencoded body. Every
            // other method is sent as GET with the parameters in the query.
            switch (method)
            {
                case ApiRequestHttpMethod.Post:
                case ApiRequestHttpMethod.Put:
                    message = new HttpRequestMessage(method == ApiRequestHttpMethod.Post ? HttpMethod.Post : HttpMethod.Put, uri);
                    message.Content = new FormUrlEncodedContent(parameters);
                    break;
                default:
                    var target = uri;
                    if (parameters.Count > 0)
                    {
                        var query = new FormUrlEncodedContent(parameters).ReadAsStringAsync().Result;
                        // The separator depends on the existing query. For example, base
                        // users/search plus aliasId=abc gives users/search?aliasId=abc, while a
                        // uri that already has ?a=1 gets &aliasId=abc appended.
                        target = new Uri(uri + (uri.Query.Length > 0 ? "&" : "?") + query);
                    }
                    message = new HttpRequestMessage(HttpMethod.Get, target);
                    break;
            }
            // Every request, whatever its method, carries the application version header.
            message.Headers.Add("X-App-Version", GlobalSetting.ApplicationVersion);
            return message;
        }

        private static async Task<Result> Fetch(HttpRequestMessage message, Progress progress)
        {
            // ResponseHeadersRead returns as soon as the headers arrive, so the length is known
            // before the body streams in and progress can grow during the download. The using
            // block disposes the response once the body has been copied.
            using (var res = await ApiRequestRunner.Client.SendAsync(message, HttpCompletionOption.ResponseHeadersRead))
            {
                // -1 when the server sends no Content-Length, which is passed unchanged to
                // OnProgress as the total.
                progress.length = (int)(res.Content.Headers.ContentLength ?? -1);
                var stream = await res.Content.ReadAsStreamAsync();
                var memory = new MemoryStream();
                var buffer = new byte[16 * 1024];
                int read;
                // Reads up to 16384 bytes at a time. downloaded is a running total, so a
                // 40000-byte body ends at 40000 however the reads split.
                while ((read = await stream.ReadAsync(buffer, 0, buffer.Length)) > 0)
                {
                    memory.Write(buffer, 0, read);
                    progress.downloaded += read;
                }
                return new Result { statusCode = (int)res.StatusCode, content = memory.ToArray() };
            }
        }

        private class Progress
        {
            /// <summary>
            /// Volatile because the worker task writes these while the coroutine reads them on the
            /// main thread.
            /// </summary>
            public volatile int downloaded;
            public volatile int length = -1;
        }

        private class Result
        {
            public int statusCode;
            public byte[] content;
        }

        // エラー時のbody
        private class ApiDataError
        {
            /// <summary>
            /// The field name must match the JSON key error for the deserializer to fill it.
            /// </summary>
            public string error;
        }
    }
}
