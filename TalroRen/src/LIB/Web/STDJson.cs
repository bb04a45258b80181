/*
 * Posts an object as form-encoded JSON and reads back a JSON reply. SendJson puts the serialized
 * object in a single form field named by className and posts it with a 5-second client timeout. It
 * then unwraps the response body through CheckAndDeserialize. Every path ends by setting an
 * EsitiPost code on the caller's PostResult and returning that same object.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

using Newtonsoft.Json;

namespace TalroRen.LIB.Web
{
    public class STDJson
    {
        public async Task<PostResult<T>> SendJson<T>(string url, object objClass, PostResult<T> result, string className)
        {
            // A null object is rejected before any client is created; result is dereferenced here,
            // so it must not be null.
            if (objClass == null) { result.esito = EsitiPost.InvalidParameters; return result; }

            try
            {
                using (var httpClient = new HttpClient()) 
                {
                    httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                    httpClient.Timeout = TimeSpan.FromSeconds(5);
                    var httpContent = SerializeAndEncode(objClass, className);

                    using (var response = await httpClient.PostAsync(url, httpContent).ConfigureAwait(false))
                    {
                        try
                        {
                            // Any non-2xx status ends here with ErrorPostStatusCode, and the body
                            // is not read.
                            response.EnsureSuccessStatusCode();
                        }
                        catch (Exception)
                        {
                            result.esito = EsitiPost.ErrorPostStatusCode;
                            return result;
                        }

                        result.content = await CheckAndDeserialize<T>(response);
                    }

                    // A null content covers both a failed unwrap and a body that deserializes to
                    // null. For a non-nullable value type T, default(T) is not null, so this check
                    // does not catch those failures.
                    if (result.content == null) { result.esito = EsitiPost.CheckAndDeserializeError; return result; }

                    result.esito = EsitiPost.OK;
                    return result;
                }
            }
            catch (Exception)
            {
                // Any other exception, including the cancellation from the 5-second timeout or a
                // network failure, is reported as Timeout.
                result.esito = EsitiPost.Timeout;
                return result;
            }
        }

        public FormUrlEncodedContent SerializeAndEncode(object objClass, string className)
        {
            var serializedObj = JsonConvert.SerializeObject(objClass);
            var values = new Dictionary<string, string>
            {
                { className, serializedObj }
            };

            // For className "fromDevice" the body is fromDevice=<url-encoded JSON>.
            return new FormUrlEncodedContent(values);
        }

        public async Task<T> CheckAndDeserialize<T>(HttpResponseMessage response)
        {
            try
            {
                var jsonResult = await response.Content.ReadAsStringAsync();
                // Strips the wrapper {"fromServer": from the response: 14 characters from index 0
                // here and the closing brace below, so {"fromServer":{"a":1}} becomes {"a":1}. A
                // shorter response throws and gives default(T).
                jsonResult = jsonResult.Remove(0, 14);

                return JsonConvert.DeserializeObject<T>(jsonResult.Remove(jsonResult.Length - 1));
            }
            catch (Exception)
            {
                return default(T);
            }
        }
    }
}
