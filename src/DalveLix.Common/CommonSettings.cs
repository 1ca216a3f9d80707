/*
 * Provides the endpoint settings read from environment variables, a message-name constant, and a
 * helper that turns an API error message into user-facing text.
 */
using System;

namespace DalveLix.Common
{
    public interface ICommonSettings
    {
        string ApiUrl { get; }
        string TokenUrl { get; }
    }

    public class CommonSettings : ICommonSettings
    {
        public string ApiUrl
        {
            // Read on every access, not cached, so a changed environment variable takes effect on
            // the next read; an unset variable falls back to a fixed local default.
            get { return Environment.GetEnvironmentVariable("DALVELIX_API_URL") ?? "http://localhost:5080/api/"; }
        }

        public string TokenUrl
        {
            get { return Environment.GetEnvironmentVariable("DALVELIX_TOKEN_URL") ?? "http://localhost:5080/token"; }
        }
    }

    public static class CommonMessage
    {
        public const string ClearCart = "ClearCart";
    }

    public static class Utilities
    {
        /// <summary>
        /// The user's text out of the API's ExceptionMessage
        /// </summary>
        public static string GetNotify(string exceptionMessage)
        {
            // Null, empty or whitespace-only input yields a fixed fallback message; anything else
            // is returned trimmed.
            return string.IsNullOrWhiteSpace(exceptionMessage) ? "Si è verificato un errore imprevisto." : exceptionMessage.Trim();
        }
    }
}
