/*
 * Keeps a per-request timeout in the request's property bag under one fixed key, so a message
 * handler can read it back when the request is sent.
 */
using System;
using System.Net.Http;

namespace TalroRen.LIB
{
    public static class HttpRequestExtensions
    {
        const string TimeoutPropertyKey = "RequestTimeout";

        public static void SetTimeout(this HttpRequestMessage request, TimeSpan? timeout)
        {
            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }

            request.Properties[TimeoutPropertyKey] = timeout;
        }

        public static TimeSpan? GetTimeout(this HttpRequestMessage request)
        {
            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }

            // A missing key, a stored null or a value of another type all give null, and the
            // caller then uses its own default.
            if (request.Properties.TryGetValue(TimeoutPropertyKey, out object value) &&
                value is TimeSpan timeout)
            {
                return timeout;
            }

            return null;
        }
    }
}
