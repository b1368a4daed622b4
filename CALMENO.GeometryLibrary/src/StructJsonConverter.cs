using System;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace CALMENO.GeometryLibrary
{
    /// <summary>
    /// JSON form of a geometry struct: an object with every instance field (internal ones too)
    /// by name; struct fields nest the same way, other fields use the default serializer.
    /// </summary>
    public class StructJsonConverter<T> : JsonConverter<T> where T : struct
    {
        /// <summary>
        /// NonPublic takes private and internal fields alike, so a struct round-trips without
        /// public members; static fields are left out.
        /// </summary>
        private const BindingFlags FieldFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        public override T Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            // ReadValue leaves the reader on the object's EndObject token, which is where
            // System.Text.Json expects a converter to stop.
            return (T)ReadValue(ref reader, typeof(T), options);
        }

        public override void Write(Utf8JsonWriter writer, T value, JsonSerializerOptions options)
        {
            WriteValue(writer, value, typeof(T), options);
        }

        /// <summary>
        /// Only structs that are not primitives, enums, decimal or Nullable&lt;T&gt; are split into
        /// fields. Decimal is itself a struct, so without this test its fields would be written. A
        /// nullable goes through the serializer, so null reads and writes as JSON null.
        /// </summary>
        private static bool IsComposite(Type type)
        {
            return type.IsValueType && !type.IsPrimitive && !type.IsEnum && type != typeof(decimal)
                && Nullable.GetUnderlyingType(type) == null;
        }

        private static void WriteValue(Utf8JsonWriter writer, object value, Type type, JsonSerializerOptions options)
        {
            if (!IsComposite(type))
            {
                JsonSerializer.Serialize(writer, value, type, options);
                return;
            }
            writer.WriteStartObject();
            // Field order in the output does not matter to ReadValue, which matches fields by
            // name.
            foreach (var field in type.GetFields(FieldFlags))
            {
                writer.WritePropertyName(field.Name);
                WriteValue(writer, field.GetValue(value), field.FieldType, options);
            }
            writer.WriteEndObject();
        }

        private static object ReadValue(ref Utf8JsonReader reader, Type type, JsonSerializerOptions options)
        {
            if (!IsComposite(type))
            {
                return JsonSerializer.Deserialize(ref reader, type, options);
            }
            if (reader.TokenType != JsonTokenType.StartObject)
            {
                throw new JsonException($"An object was expected for {type.Name}.");
            }
            // The struct is created boxed and zeroed, with no constructor run, so a field absent
            // from the JSON stays 0, false or null. SetValue changes the box itself, which it
            // would not do to an unboxed copy.
            object result = RuntimeHelpers.GetUninitializedObject(type);
            while (reader.Read() && reader.TokenType != JsonTokenType.EndObject)
            {
                // The reader is on a property name here; names must match the fields exactly, case
                // included.
                string name = reader.GetString();
                // Moves onto the value, which is the position both Skip and ReadValue start from.
                reader.Read();
                var field = type.GetField(name, FieldFlags);
                if (field == null)
                {
                    // Skip passes over the whole value, nested objects and arrays included, so
                    // unknown members are ignored.
                    reader.Skip();
                    continue;
                }
                field.SetValue(result, ReadValue(ref reader, field.FieldType, options));
            }
            return result;
        }
    }

    /// <summary>
    /// Converts a geometry struct to and from its JSON text (see <see cref="StructJsonConverter{T}"/>).
    /// </summary>
    public class StructJsonTypeConverter<T> : TypeConverter where T : struct
    {
        /// <summary>
        /// Built once per T and reused for every conversion of that type.
        /// </summary>
        private static readonly JsonSerializerOptions Options = new JsonSerializerOptions
        {
            Converters = { new StructJsonConverter<T>() }
        };

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return destinationType == typeof(string) || base.CanConvertTo(context, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string text)
            {
                // Text that is not valid JSON for T throws JsonException.
                return JsonSerializer.Deserialize<T>(text, Options);
            }
            return base.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // A value that is not a T, null included, goes to the base converter.
            if (destinationType == typeof(string) && value is T structValue)
            {
                return JsonSerializer.Serialize(structValue, Options);
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
