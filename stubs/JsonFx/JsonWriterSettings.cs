// Stands in for JsonFx.Json's JsonWriterSettings (JsonFx 1.x): how JsonWriter lays out its text.
namespace JsonFx.Json
{
    public class JsonWriterSettings
    {
        public bool PrettyPrint { get; set; }
    }
}
