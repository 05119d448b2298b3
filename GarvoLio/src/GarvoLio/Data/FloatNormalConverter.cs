/*
 * Newtonsoft converters for float and double values; they read values through Convert and write
 * zero as positive zero.
 */
using System;
using Newtonsoft.Json;

namespace GarvoLio.Data
{
    public class FloatNormalConverter : JsonConverter<float>
    {
        public override float ReadJson(JsonReader reader, Type objectType, float existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            // Convert.ToSingle turns the boxed token value into a float; a null token value gives
            // 0.
            return Convert.ToSingle(reader.Value);
        }

        public override void WriteJson(JsonWriter writer, float value, JsonSerializer serializer)
        {

            // Negative zero compares equal to 0.0f, so -0.0f is written as 0 rather than -0.
            if (value == 0.0f)
            {
                writer.WriteValue(0.0f);
                return;
            }

            writer.WriteValue(value);
        }
    }

    public class DoubleNormalConverter : JsonConverter<Double>
    {
        public override double ReadJson(JsonReader reader, Type objectType, double existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            return Convert.ToDouble(reader.Value);
        }

        public override void WriteJson(JsonWriter writer, double value, JsonSerializer serializer)
        {

            // The same check as in the float converter: -0.0 is written as positive 0.0.
            if (value == 0.0)
            {
                writer.WriteValue(0.0);
                return;
            }

            writer.WriteValue(value);
        }
    }
}
