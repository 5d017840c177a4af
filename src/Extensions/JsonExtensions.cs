/*
 * Serializes any object to indented JSON with Json.NET, for request bodies.
 */
using Newtonsoft.Json;

namespace StreamApiTestClient.Extensions
{
    public static class JsonExtensions
    {
        public static string ToJson<T>(this T obj)
        {
            return JsonConvert.SerializeObject(obj, Formatting.Indented);
        }
    }
}
