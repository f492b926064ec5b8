// Stands in for JsonFx.Json's JsonReader (JsonFx 1.x): reads JSON text into objects, handing on to System.Text.Json.
using System.Text.Json;

namespace JsonFx.Json
{
    public class JsonReader
    {
        public static T Deserialize<T>(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return default(T);
            }
            return JsonSerializer.Deserialize<T>(value, JsonFxOptions.Plain);
        }
    }
}
