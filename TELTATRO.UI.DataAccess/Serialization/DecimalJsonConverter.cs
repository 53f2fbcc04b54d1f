/*
 * Write-only Newtonsoft converter for the numeric types that IsNumber accepts; CanRead is false,
 * so reading falls back to the serializer's default handling and ReadJson is never reached.
 */
using System;
using System.Globalization;
using Newtonsoft.Json;
using TELTATRO.Common.OtherExtensions;

namespace TELTATRO.UI.DataAccess.Serialization;

internal class DecimalJsonConverter : JsonConverter
{
    public DecimalJsonConverter()
    {
    }

    public override bool CanRead => false;

    public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
    {
        throw new NotImplementedException("Unnecessary because CanRead is false. The type will skip the converter.");
    }

    public override bool CanConvert(Type objectType)
    {
        return objectType.IsNumber();
    }

    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
    {
        if (value is decimal decimalValue)
        {
            // Dividing by a one with 28 decimal places strips trailing zeros from the decimal's
            // scale, so 2.50m is written as 2.5 rather than 2.50.
            writer.WriteRawValue((decimalValue / 1.0000000000000000000000000000m).ToString(CultureInfo.InvariantCulture));
        }
        else if (value is float floatValue)
        {
            // Values are written raw in invariant culture, so the decimal separator is '.'
            // whatever the thread culture.
            writer.WriteRawValue((floatValue / 1.000000f).ToString(CultureInfo.InvariantCulture));
        }
        else if (value is double doubleValue)
        {
            writer.WriteRawValue((doubleValue / 1.0).ToString(CultureInfo.InvariantCulture));
        }
        else
        {
            // Other numeric types, such as int, go through JsonConvert.ToString for their standard
            // JSON text.
            writer.WriteRawValue(JsonConvert.ToString(value));
        }
    }
}
