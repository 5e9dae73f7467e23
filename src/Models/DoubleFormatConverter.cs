/*
 * A write-only Json.NET converter that writes doubles as fixed four-decimal strings in invariant
 * culture.
 */
using Newtonsoft.Json;
using System;

namespace DriverApp.Models
{
    public class DoubleFormatConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType) => objectType == typeof(double);

        public override bool CanRead => false;

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer) => throw new NotSupportedException();

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // Writes a JSON string, not a number. F4 rounds, so 1.23456 becomes "1.2346", and the
            // decimal separator is always a dot whatever the device locale.
            writer.WriteValue(((double)value).ToString("F4", System.Globalization.CultureInfo.InvariantCulture));
        }
    }
}
