/*
 * Response helpers for ApiClient: Get<T> reads the body synchronously and deserializes it with
 * Json.NET, and GetLocation returns the Location header's original string.
 */
using System.Net.Http;
using System.Windows.Forms;
using Newtonsoft.Json;

namespace StreamApiTestClient.Extensions
{
    public static class HttpExtensions
    {
        public static T Get<T>(this HttpResponseMessage message)
        {
            var val = message.Content.ReadAsStringAsync().Result;


            return JsonConvert.DeserializeObject<T>(val);
        }

        public static string GetLocation(this HttpResponseMessage message)
        {
            if(message.Headers.Location != null)
                return message.Headers.Location.OriginalString;

            // Returns an empty string, not null, when there is no Location header.
            return "";
        }
    }
}
