/*
 * Client-user endpoint that adds token-based login, registration, password reset and Facebook
 * sign-in to the generic ResourceBase calls. The access token lives in the shared
 * IApplicationCache: Login fills it once through GetToken, PreCall attaches it to every inherited
 * helper call, and Put sends it on its own request. Register, ResetPassword, LoginWithFacebook and
 * GetToken each use a fresh HttpClient without authorization, and all but GetToken convert a
 * failed response into an Exception built from the server's ExceptionMessage.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using DalveLix.Common;
using DalveLix.Common.Cache;
using DalveLix.Common.Exceptions;
using DalveLix.Dtos;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.Connectivity.Abstractions;
using RestHelper;

namespace DalveLix.Resources.Impl
{
    public class UserResource : ResourceBase<ClientUserDto>, IUserResource
    {
        IApplicationCache _applicationCache;
        
        public UserResource(ICommonSettings settings, IConnectivity connectivity, IApplicationCache applicationCache)
            : base(settings, connectivity)
        {
            _applicationCache = applicationCache;
        }

        protected override string GetResName()
        {
            return "clientuser";
        }

        /// <summary>
        /// Sends the external token and temporary password as a form post to the facebooklogin
        /// sub-path, then logs in with the returned mail address and the same temporary password.
        /// </summary>
        public async Task<ClientUserDto> LoginWithFacebook(string token,string tempPsw)
        {
            using (HttpClient httpClient = new HttpClient())
            {
                var facebookLoginUrl = UrlDispenser.CreateResourceUrl(_settings.ApiUrl, string.Format("{0}/facebooklogin", GetResName()));
                var postArgs = new List<KeyValuePair<string, string>>();
                postArgs.Add(new KeyValuePair<string, string>("token", token));
                postArgs.Add(new KeyValuePair<string, string>("psw", tempPsw));
               
                var srvResponse = await httpClient.PostAsync(facebookLoginUrl, new FormUrlEncodedContent(postArgs));

                if (!srvResponse.IsSuccessStatusCode)
                {
                    String errorBody = await srvResponse.Content.ReadAsStringAsync();
                    // Only bodies starting with a brace are parsed, so a non-JSON error page
                    // yields an empty object and a null message instead of a parse exception.
                    JObject obj = errorBody.TrimStart().StartsWith("{") ? JObject.Parse(errorBody) : new JObject();
                    var exceptionMessage = obj["ExceptionMessage"]?.ToString();
                    throw new Exception(Utilities.GetNotify(exceptionMessage));
                }

                else
                {
                    string userJson;
                    using (StreamReader reader = new StreamReader(await srvResponse.Content.ReadAsStreamAsync(), Encoding.UTF8))
                    {
                        userJson = reader.ReadToEnd();
                    }

                    var facebookResponse = JsonConvert.DeserializeObject<FacebookUserResponse>(userJson);
                    // If the cache already holds a token, Login skips these credentials and
                    // returns the user for that token.
                    return await Login(facebookResponse.Mail, tempPsw);
                }

            }
            
        }

        /// <summary>
        /// Obtains and caches a token only when none is cached, then reads the user with id 1
        /// straight from the helper, bypassing PreCall and its connectivity check.
        /// </summary>
        public async Task<ClientUserDto> Login(string username, string password)
        {
           
            if (String.IsNullOrEmpty(_applicationCache.Token))
            {
                var token = await GetToken(username, password);
                _applicationCache.Token = token;
                // Setting the helper's bearer here covers the Get below, because this path does
                // not run PreCall.
                AddBearerToken(token);
            }
            return await this._restHelper.Get(1);
        }

        /// <summary>
        /// Posts the new user as JSON to the base clientuser URL with no Authorization header;
        /// success returns nothing.
        /// </summary>
        public async Task Register(ClientUserDto newUser)
        {
            using (var httpClient = new HttpClient())
            {
                var json = JsonConvert.SerializeObject(newUser);
                var cont = new StringContent(json, Encoding.UTF8, "application/json");
                using (var response = await httpClient.PostAsync(UrlDispenser.CreateResourceUrl(_settings.ApiUrl, GetResName()), cont))
                {
                    if (!response.IsSuccessStatusCode)
                    {
                        String errorBody = await response.Content.ReadAsStringAsync();
                        JObject obj = errorBody.TrimStart().StartsWith("{") ? JObject.Parse(errorBody) : new JObject();
                        var exceptionMessage = obj["ExceptionMessage"]?.ToString();
                        throw new Exception(Utilities.GetNotify(exceptionMessage));
                    }
                }
            }
        }

        /// <summary>
        /// Overload taking an int id, so it is chosen over the inherited Put(object, T) when the
        /// argument is statically an int; it sends the cached token itself and returns no data.
        /// </summary>
        public async Task Put(int id,ClientUserDto userEdit)
        {
            using (var httpClient = new HttpClient())
            {

                httpClient.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", _applicationCache.Token);
                var json = JsonConvert.SerializeObject(userEdit);
                var cont = new StringContent(json, Encoding.UTF8, "application/json");
                // The id goes after a question mark: id 7 gives clientuser/?7, which is then
                // combined with the API URL.
                using (var response = await httpClient.PutAsync(UrlDispenser.CreateResourceUrl(_settings.ApiUrl, string.Format("{0}/?{1}", GetResName(),id)), cont))
                {
                    if (!response.IsSuccessStatusCode)
                    {
                        String errorBody = await response.Content.ReadAsStringAsync();
                        JObject obj = errorBody.TrimStart().StartsWith("{") ? JObject.Parse(errorBody) : new JObject();
                        var exceptionMessage = obj["ExceptionMessage"]?.ToString();
                        throw new Exception(Utilities.GetNotify(exceptionMessage));
                    }
                }
            }
        }

        /// <summary>
        /// Runs the offline check, then copies the current cached token onto the helper, so token
        /// changes reach every later inherited call.
        /// </summary>
        protected override void PreCall()
        {
            base.PreCall();
            _restHelper.AddBearerToken(_applicationCache.Token);
        }

        /// <summary>
        /// Requests a token with the OAuth 2 password grant as a form post to TokenUrl, independent
        /// of ApiUrl.
        /// </summary>
        public async Task<string> GetToken(string username, string password)
        {
            using (var httpClient = new HttpClient())
            {
                var postArgs = new List<KeyValuePair<string, string>>();
                postArgs.Add(new KeyValuePair<string, string>("grant_type", "password"));
                postArgs.Add(new KeyValuePair<string, string>("username", username));
                postArgs.Add(new KeyValuePair<string, string>("password", password));
                using (var httpResponseMessage = await httpClient.PostAsync(_settings.TokenUrl, new FormUrlEncodedContent(postArgs)))
                {
                    // Any non-success status, whatever the body, becomes LoginFailException.
                    if (!httpResponseMessage.IsSuccessStatusCode)
                    throw new LoginFailException();
                    
                    using (StreamReader reader = new StreamReader(await httpResponseMessage.Content.ReadAsStreamAsync(), Encoding.UTF8))
                    {
                        var tokenJson = reader.ReadToEnd();
                        // Json.NET matches JSON names case-insensitively, so access_token fills
                        // Access_token; only that value is returned.
                        return JsonConvert.DeserializeObject<TokenInfo>(tokenJson).Access_token;
                    }
                }
            }
            
        }

        /// <summary>
        /// Sends a GET to clientuser/requestresetpassword with the email as query value and returns
        /// nothing on success.
        /// </summary>
        public async Task ResetPassword(string email)
        {
            using (var httpClient = new HttpClient())
            {
                var url = UrlDispenser.CreateResourceUrl(_settings.ApiUrl, string.Format("clientuser/requestresetpassword?email={0}", WebUtility.UrlEncode(email)));
                using (var response = await httpClient.GetAsync(url))
                {
                    if (!response.IsSuccessStatusCode)
                    {
                        String errorBody = await response.Content.ReadAsStringAsync();
                        JObject obj = errorBody.TrimStart().StartsWith("{") ? JObject.Parse(errorBody) : new JObject();
                        var exceptionMessage = obj["ExceptionMessage"]?.ToString();
                        throw new Exception(Utilities.GetNotify(exceptionMessage));
                    }
                }
            }
        }
    }

    /// <summary>
    /// Shape of the successful facebooklogin response; only Mail is read.
    /// </summary>
    public class FacebookUserResponse
    {
        public string Mail { get; set; }
    }

    /// <summary>
    /// Deserialized token endpoint response; Expires_in and UserName are filled when the JSON
    /// carries matching names.
    /// </summary>
    public class TokenInfo
    {
        public string Access_token { get; set; }
        public int Expires_in { get; set; }
        public string UserName { get; set; }
    }
}
