// Stands in for JsonFx.Json's member rules (JsonFx 1.x), as System.Text.Json options: public fields and
// properties that can be both read and written (private setters too), enums by name, and untyped values
// read as plain strings, numbers, booleans, dictionaries and arrays.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;

namespace JsonFx.Json
{
    internal static class JsonFxOptions
    {
        public static readonly JsonSerializerOptions Plain = Create(false);
        public static readonly JsonSerializerOptions Pretty = Create(true);

        private static JsonSerializerOptions Create(bool indented)
        {
            var resolver = new DefaultJsonTypeInfoResolver();
            resolver.Modifiers.Add(ReadWriteMembersOnly);
            var options = new JsonSerializerOptions
            {
                IncludeFields = true,
                WriteIndented = indented,
                TypeInfoResolver = resolver,
            };
            options.Converters.Add(new JsonStringEnumConverter());
            options.Converters.Add(new PlainObjectConverter());
            return options;
        }

        private static void ReadWriteMembersOnly(JsonTypeInfo typeInfo)
        {
            if (typeInfo.Kind != JsonTypeInfoKind.Object)
            {
                return;
            }
            for (int i = typeInfo.Properties.Count - 1; i >= 0; i--)
            {
                var property = typeInfo.Properties[i].AttributeProvider as PropertyInfo;
                if (property == null)
                {
                    continue;
                }
                MethodInfo setter = property.GetSetMethod(true);
                if (setter == null)
                {
                    typeInfo.Properties.RemoveAt(i);
                }
                else if (!setter.IsPublic)
                {
                    typeInfo.Properties[i].Set = (target, value) => property.SetValue(target, value);
                }
            }
        }

        private class PlainObjectConverter : JsonConverter<object>
        {
            public override object Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
            {
                switch (reader.TokenType)
                {
                    case JsonTokenType.String:
                        return reader.GetString();
                    case JsonTokenType.True:
                        return true;
                    case JsonTokenType.False:
                        return false;
                    case JsonTokenType.Null:
                        return null;
                    case JsonTokenType.Number:
                        int i;
                        long l;
                        if (reader.TryGetInt32(out i))
                        {
                            return i;
                        }
                        if (reader.TryGetInt64(out l))
                        {
                            return l;
                        }
                        return reader.GetDouble();
                    case JsonTokenType.StartArray:
                        var list = new List<object>();
                        while (reader.Read() && reader.TokenType != JsonTokenType.EndArray)
                        {
                            list.Add(Read(ref reader, typeof(object), options));
                        }
                        return list.ToArray();
                    case JsonTokenType.StartObject:
                        var dictionary = new Dictionary<string, object>();
                        while (reader.Read() && reader.TokenType != JsonTokenType.EndObject)
                        {
                            string name = reader.GetString();
                            reader.Read();
                            dictionary[name] = Read(ref reader, typeof(object), options);
                        }
                        return dictionary;
                }
                throw new JsonException("Unexpected " + reader.TokenType);
            }

            public override void Write(Utf8JsonWriter writer, object value, JsonSerializerOptions options)
            {
                JsonSerializer.Serialize(writer, value, value.GetType(), options);
            }
        }
    }
}
