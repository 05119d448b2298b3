using Newtonsoft.Json;
using System;
using static Newtonsoft.Json.JsonConvert;

namespace LorviZa.Utilities
{
    public class ObjectUtils
    {
        /// <summary>
        /// Deep Clone Using Json
        /// </summary>
        public static T CloneJson<T>(T source)
        {
            // Don't serialize a null object, simply return the default for that object
            if (Object.ReferenceEquals(source, default))
            {
                return default;
            }

            // Replace makes the deserializer build fresh collections instead of adding to ones the
            // constructor already filled, which would duplicate items.
            var jsonSerializerSettings = new JsonSerializerSettings()
            {
                ObjectCreationHandling = ObjectCreationHandling.Replace,
            };

            return DeserializeObject<T>(SerializeObject(source), jsonSerializerSettings);
        }
    }
}
