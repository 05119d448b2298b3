using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace LorviZa.Extensions
{
    /// <summary>
    /// Helpers the program uses on settings files and values: objects to and from JSON files,
    /// trimmed lines of a text file, a number as an int.
    /// </summary>
    public static class Extensions
    {
        /// <summary>Writes the object as indented JSON to the file, creating its folder, replacing the file.</summary>
        public static void ObjectToJson(this object obj, string filePath)
        {
            string directory = Path.GetDirectoryName(filePath);
            if (!string.IsNullOrEmpty(directory))
            {
                Directory.CreateDirectory(directory);
            }
            File.WriteAllText(filePath, JsonConvert.SerializeObject(obj, Formatting.Indented));
        }

        /// <summary>Reads the JSON file as T; default (null) when the file is missing or does not parse.</summary>
        public static T JsonToObject<T>(string filePath)
        {
            if (!File.Exists(filePath))
            {
                return default;
            }
            try
            {
                return JsonConvert.DeserializeObject<T>(File.ReadAllText(filePath));
            }
            catch (JsonException)
            {
                return default;
            }
        }

        /// <summary>The lines trimmed, without the empty ones.</summary>
        public static string[] GetTrimValue(this string[] lines)
        {
            return lines.Select(line => line.Trim()).Where(line => line.Length > 0).ToArray();
        }

        /// <summary>The number rounded to the nearest int.</summary>
        public static int ToInt(this double value)
        {
            return Convert.ToInt32(value);
        }
    }
}
