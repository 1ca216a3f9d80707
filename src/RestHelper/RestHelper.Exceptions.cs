/*
 * Exceptions thrown by the helper: UrlDispenser raises one when no base URL is set, and Rest
 * raises one for a non-success HTTP response.
 */
using System;
using System.Net;

namespace RestHelper.Exceptions
{
    public class BaseUrlMissingException : Exception
    {
        public BaseUrlMissingException()
        {
        }
    }

    public class ServerFailedException : Exception
    {
        /// <summary>
        /// Status code of the failed response; the reason phrase becomes Message.
        /// </summary>
        public HttpStatusCode ResponseStatusCode { get; private set; }

        public ServerFailedException(HttpStatusCode responseStatusCode, string responseReasonPhrase) : base(responseReasonPhrase)
        {
            ResponseStatusCode = responseStatusCode;
        }
    }
}
