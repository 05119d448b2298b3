/*
 * Parses a JSON array into AutoBlackPolygon records with Newtonsoft.Json; the text "null" yields
 * null and malformed JSON throws.
 */
using Newtonsoft.Json;

namespace LorviZa.Model
{
    public class AutoBlackResultUtils
    {
        public static AutoBlackPolygon[] LoadFromJsonData(string jsonData)
        {
            return JsonConvert.DeserializeObject<AutoBlackPolygon[]>(jsonData);
        }
    }
}
