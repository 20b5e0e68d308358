/*
 * Json.NET wrapper: null serializes to an empty string, and null or empty text deserializes to a
 * new T from Activator, so null comes back as an instance rather than null.
 */
using System;
using Newtonsoft.Json;

namespace GarneVio.Business
{
    public static class ObjectSerializer
    {
        public static string SerializeObject(object o)
        {
            if (o == null)
            {
                return string.Empty;
            }

            return JsonConvert.SerializeObject(o);
        }

        public static T DeserializeObject<T>(string o)
        {
            if (string.IsNullOrEmpty(o)) return Activator.CreateInstance<T>();

            return JsonConvert.DeserializeObject<T>(o);
        }
    }
}
