/*
 * Joins a base URL and a resource path with a slash between them. The base comes either from one
 * process-wide value set through SetBaseUrl or from an argument passed on each call.
 */
using RestHelper.Exceptions;

namespace RestHelper
{
    public class UrlDispenser
    {
        public static string BaseUrl { get; private set; }

        public static void SetBaseUrl(string baseUrl)
        {
            BaseUrl = !baseUrl.EndsWith("/") ? $"{baseUrl}/" : baseUrl;
        }

        public static string GetResource(string resource)
        {
            if (string.IsNullOrEmpty(BaseUrl))
                throw new BaseUrlMissingException();

            if (resource.StartsWith("/"))
                resource = resource.TrimStart('/');

            return $"{BaseUrl}{resource}";
        }

        public static string CreateResourceUrl(string baseUrl, string resource)
        {
            if (!baseUrl.EndsWith("/"))
                baseUrl = $"{baseUrl}/";

            if (resource.StartsWith("/"))
                resource = resource.TrimStart('/');

            return $"{baseUrl}{resource}";
        }
    }
}
