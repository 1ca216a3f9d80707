/*
 * Order endpoint built on ResourceBase that supplies the cached access token on every request.
 * Inherited calls pick the token up in PreCall, after the connectivity check, while the Post
 * overload taking an order sends its own HttpClient request and turns a failed response into an
 * Exception.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using DalveLix.Common;
using DalveLix.Common.Cache;
using DalveLix.Dtos;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.Connectivity.Abstractions;
using RestHelper;

namespace DalveLix.Resources.Impl
{
    public class OrderResource : ResourceBase<OrderDto>, IOrderResource
    {
        readonly IApplicationCache _applicationCache;

        public OrderResource(ICommonSettings settings, IConnectivity connectivity, IApplicationCache applicationCache)
            : base(settings, connectivity)
        {
            _applicationCache = applicationCache;

        }

        protected override string GetResName()
        {
            return "order";
        }
        /// <summary>
        /// Posts the order as UTF-8 JSON with the cached token as bearer; it does not go through
        /// PreCall, so no connectivity check runs here.
        /// </summary>
        public async Task Post(OrderDto order)
        {
            using (var httpClient = new HttpClient())
            {
                httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", _applicationCache.Token);
                var json = JsonConvert.SerializeObject(order);
                var cont = new StringContent(json, Encoding.UTF8, "application/json");
                using (var response = await httpClient.PostAsync(UrlDispenser.CreateResourceUrl(_settings.ApiUrl, GetResName()), cont))
                {
                    if (!response.IsSuccessStatusCode)
                    {
                        String errorBody = await response.Content.ReadAsStringAsync();
                        // A failed response is expected to carry a JSON object with an
                        // ExceptionMessage field, whose text is passed through
                        // Utilities.GetNotify.
                        JObject obj = JObject.Parse(errorBody);
                        var exceptionMessage = obj["ExceptionMessage"].ToString();
                        throw new Exception(Utilities.GetNotify(exceptionMessage));
                    }
                }
            }
        }


        protected override void PreCall()
        {
            base.PreCall();
            _restHelper.AddBearerToken(_applicationCache.Token);
        }
    }
}
