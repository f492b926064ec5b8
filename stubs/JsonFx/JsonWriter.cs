// Stands in for JsonFx.Json's JsonWriter (JsonFx 1.x): writes objects as JSON text, handing on to System.Text.Json.
using System.Text.Json;

namespace JsonFx.Json
{
    public class JsonWriter
    {
        public static string Serialize(object value)
        {
            return Serialize(value, new JsonWriterSettings());
        }

        public static string Serialize(object value, JsonWriterSettings settings)
        {
            if (value == null)
            {
                return "null";
            }
            return JsonSerializer.Serialize(value, value.GetType(), settings.PrettyPrint ? JsonFxOptions.Pretty : JsonFxOptions.Plain);
        }
    }
}
