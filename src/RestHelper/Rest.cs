/*
 * Sends JSON HTTP requests for one resource type T to a URL fixed at construction, and turns each
 * response body into a T or a sequence of T with Json.NET. The configuration calls (FatherParam,
 * AddBearerToken, AddOrUpdateCustomHeader) change instance state and return the same object, so
 * they can be chained before a request. Every request reads that state through the HttpClient
 * property, which builds a new client for each call; the client is disposed when the call ends. A
 * non-success status raises ServerFailedException with the status code and reason phrase instead
 * of returning a value.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using RestHelper.Exceptions;

namespace RestHelper
{
    public class Rest<T> : IRest<T>
    {
        /// <summary>
        /// Current target URL. It starts equal to _originalUrl and is replaced each time
        /// FatherParam formats the template.
        /// </summary>
        private string _url;
        private readonly int _timeOut;
        private string _bearerToken;

        private readonly List<KeyValuePair<string, string>> _customHeaders;
        /// <summary>
        /// Unchanged template, kept so FatherParam always formats from the constructor's URL and
        /// not from an earlier result.
        /// </summary>
        private readonly string _originalUrl;

        /// <summary>
        /// Builds a new HttpClient on each read, with the timeout in seconds, a bearer header only
        /// when a token is set, and every stored custom header. Each caller wraps it in using, so
        /// it lives for one request.
        /// </summary>
        private HttpClient HttpClient
        {
            get
            {
                var httpClient = new HttpClient() {Timeout = new TimeSpan(0, 0, _timeOut)};

                if (!string.IsNullOrEmpty(_bearerToken))
                    httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", _bearerToken);

                foreach (var customHeader in _customHeaders)
                    httpClient.DefaultRequestHeaders.Add(customHeader.Key, customHeader.Value);

                return httpClient;
            }
        }

        public Rest(string url, int timeOutSeconds = 15)
        {
            _customHeaders = new List<KeyValuePair<string, string>>();
            _timeOut = timeOutSeconds;

            if (url.EndsWith("/"))
                url = url.TrimEnd('/');
            
            _originalUrl = url;
            _url  = url;
        }

        public Rest<T> FatherParam(object fatherParam)
        {
            _url = string.Format(_originalUrl, fatherParam);
            return this;
        }

        /// <summary>
        /// Every later request sends the stored token as an Authorization Bearer header; a null or
        /// empty token sends no Authorization header.
        /// </summary>
        public Rest<T> AddBearerToken(string bearerToken)
        {
            _bearerToken = bearerToken;
            return this;
        }

        /// <summary>
        /// Removing every entry with the same key (case-sensitive ==) before adding keeps one value
        /// per key, so a second call with a key replaces the first value.
        /// </summary>
        public Rest<T> AddOrUpdateCustomHeader(string key, string headerValue)
        {
          _customHeaders.RemoveAll(h => h.Key == key);
          var customHeader = new KeyValuePair<string, string>(key, headerValue);
          _customHeaders.Add(customHeader);

          return this;
        }

        /// <summary>
        /// Fetches the whole collection at _url and reads the body as a JSON array of T.
        /// </summary>
        public async Task<IEnumerable<T>> Get()
        {
            using (var client = HttpClient)
            using (var response = await client.GetAsync(_url))
            using (var receiveStream = await response.Content.ReadAsStreamAsync())
            using (var readStream = new StreamReader(receiveStream, Encoding.UTF8))
            {
                // The status is checked before the body is read, so an error body is never parsed;
                // the caller gets only the status and reason phrase.
                if (!response.IsSuccessStatusCode)
                    throw new ServerFailedException(response.StatusCode, response.ReasonPhrase);

                var stringContent = readStream.ReadToEnd();

                return JsonConvert.DeserializeObject<IEnumerable<T>>(stringContent);
            }
        }

        public async Task<T> Get(object id)
        {
            using (var client = HttpClient)
            {
                var url = $"{_url}/{id}";

                using (var response = await client.GetAsync(url))
                using (var receiveStream = await response.Content.ReadAsStreamAsync())
                using (var readStream = new StreamReader(receiveStream, Encoding.UTF8))
                {
                    if (!response.IsSuccessStatusCode)
                        throw new ServerFailedException(response.StatusCode, response.ReasonPhrase);

                    var stringContent = readStream.ReadToEnd();

                    return JsonConvert.DeserializeObject<T>(stringContent);
                }
            }
        }

        /// <summary>
        /// Builds a query string from the dictionary, URL-encoding each key and value, and expects
        /// a JSON array back.
        /// </summary>
        public async Task<IEnumerable<T>> Get(Dictionary<string, string> queryParams)
        {
            using (var client = HttpClient)
            {
                var stringBuilder = new StringBuilder(_url);
                stringBuilder.Append("?");

                // The separator is empty for the first pair and "&" after that, so {a:"1", b:"x
                // y"} gives "?a=1&b=x+y". An empty dictionary leaves a bare trailing "?".
                var separator = string.Empty;
                foreach (var queryParam in queryParams)
                {
                    stringBuilder.Append($"{separator}{WebUtility.UrlEncode(queryParam.Key)}={WebUtility.UrlEncode(queryParam.Value)}");
                    separator = "&";
                }

                using (var response = await client.GetAsync(stringBuilder.ToString()))
                using (var receiveStream = await response.Content.ReadAsStreamAsync())
                using (var readStream = new StreamReader(receiveStream, Encoding.UTF8))
                {
                    if (!response.IsSuccessStatusCode)
                        throw new ServerFailedException(response.StatusCode, response.ReasonPhrase);

                    var stringContent = readStream.ReadToEnd();

                    return JsonConvert.DeserializeObject<IEnumerable<T>>(stringContent);
                }
            }
        }

        /// <summary>
        /// Sends obj as a UTF-8 JSON body to _url with no id segment, and returns the response body
        /// read as T.
        /// </summary>
        public async Task<T> Post(T obj)
        {
            using (var client = HttpClient)
            {
                var content = new StringContent(JsonConvert.SerializeObject(obj), Encoding.UTF8, "application/json");

                using (var response = await client.PostAsync(_url, content))
                {
                    if (!response.IsSuccessStatusCode)
                        throw new ServerFailedException(response.StatusCode, response.ReasonPhrase);

                    var receiveStream = await response.Content.ReadAsStreamAsync();

                    using (var readStream = new StreamReader(receiveStream, Encoding.UTF8))
                    {
                        if (!response.IsSuccessStatusCode)
                            throw new ServerFailedException(response.StatusCode, response.ReasonPhrase);

                        var stringContent = readStream.ReadToEnd();

                        return JsonConvert.DeserializeObject<T>(stringContent);
                    }
                }
            }
        }

        /// <summary>
        /// Sends obj as JSON to "{_url}/{id}". The returned T is built from the response body, not
        /// taken from obj.
        /// </summary>
        public async Task<T> Put(object id, T obj)
        {
            using (var client = HttpClient)
            {
                var url = $"{_url}/{id}";
                var content = new StringContent(JsonConvert.SerializeObject(obj), Encoding.UTF8, "application/json");


                using (var response = await client.PutAsync(url, content))
                {
                    if (!response.IsSuccessStatusCode)
                        throw new ServerFailedException(response.StatusCode, response.ReasonPhrase);

                    var receiveStream = await response.Content.ReadAsStreamAsync();

                    using (var readStream = new StreamReader(receiveStream, Encoding.UTF8))
                    {
                        if (!response.IsSuccessStatusCode)
                            throw new ServerFailedException(response.StatusCode, response.ReasonPhrase);

                        var stringContent = readStream.ReadToEnd();

                        return JsonConvert.DeserializeObject<T>(stringContent);
                    }
                }
            }
        }

        /// <summary>
        /// Returns true for any success status, including a reply with no body, because the body is
        /// not read. A failure throws, so this method never returns false.
        /// </summary>
        public async Task<bool> Delete(object id)
        {
            using (var client = HttpClient)
            {
                var url = $"{_url}/{id}";

                using (var response = await client.DeleteAsync(url))
                {
                    if (!response.IsSuccessStatusCode)
                        throw new ServerFailedException(response.StatusCode, response.ReasonPhrase);

                    return true;
                }
            }
        }
    }
}
