/*
 * Holds one lens aspect-ratio record read with Json.NET: throw-ratio text, then screen-size limits
 * and calculation values in Fix, Min and Max groups, then a limit value and five parameters.
 * Twelve numeric entries are object-typed properties whose setters turn whatever token arrives
 * (null, string, float, int, double or long) into a private float, so each getter hands back a
 * boxed float. Each of those setters runs the same branch chain, never throws, and stores 0 for
 * anything it cannot read. The third calculation value of each group and the other string fields
 * are kept exactly as read.
 */
using System.Globalization;
using Newtonsoft.Json;

namespace ProjectorSettingSimulator.ProjectorModel.Json.LensData
{
    /// <summary>
    /// Only members marked with JsonProperty are read or written, so a new field needs the
    /// attribute or it is silently skipped during deserialization.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class AspectRatio
    {
        /// <summary>
        /// Throw ratio values stay as raw strings here; any numeric parsing happens wherever they
        /// are consumed.
        /// </summary>
        [JsonProperty]
        public string MinThrowRatioValue;

        /// <summary>
        /// Kept as text like MinThrowRatioValue; when the key is absent from the JSON the field
        /// stays null.
        /// </summary>
        [JsonProperty]
        public string MaxThrowRatioValue;

        /// <summary>
        /// Typed as object so the JSON value can arrive as a number or as a quoted string; the
        /// setter always stores a float and the getter always returns that boxed float, never the
        /// original token.
        /// </summary>
        [JsonProperty]
        public object FixMinScreenSize
        {
            // A new box is made on every read, so callers must unbox with a (float) cast; casting
            // the result straight to double or int throws InvalidCastException, and two reads are
            // never the same object.
            get => _fixMinScreenSize;
            // With Json.NET's default settings a JSON integer reaches this setter as a long and a
            // fractional number as a double. The float and int branches are therefore reached only
            // when code assigns those types directly. An object or array token falls to the final
            // else.
            set
            {
                // A JSON null becomes 0, so callers cannot tell a missing limit from a real zero.
                if (value == null)
                {
                    // Returning early keeps null out of the type tests below, although each of
                    // those tests would also reject null.
                    _fixMinScreenSize = 0;
                    return;
                }

                // Quoted numbers are parsed with float.TryParse under the invariant culture, so
                // "1.5" reads the same whatever the current culture; unparsable text falls
                // through to 0.
                if (value is string strValue)
                {
                    // strValue がnullや空文字である場合にも対応
                    if (string.IsNullOrEmpty(strValue))
                    {
                        // Only an empty string is caught here; whitespace-only text such as "   "
                        // has no digits, fails TryParse below, and also ends as 0.
                        _fixMinScreenSize = 0;  // デフォルト値
                    }
                    else if (float.TryParse(strValue, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out float parsedValue))
                    {
                        // Worked examples under these styles: "1,234.5" gives 1234.5 because the
                        // comma is the invariant group separator, " 2.5 " gives 2.5 because
                        // surrounding whitespace is allowed, and "1e2" gives 100 through the
                        // exponent flag.
                        _fixMinScreenSize = parsedValue;
                    }
                    else
                    {
                        // Text such as "abc" or "12cm" lands here with nothing logged, so a
                        // malformed entry reads the same as a real 0.
                        _fixMinScreenSize = 0;  // デフォルト値
                    }
                }
                else if (value is float floatValue)
                {
                    // Stored unchanged; under default Json.NET settings this only happens when
                    // code assigns a float, not during deserialization.
                    _fixMinScreenSize = floatValue;
                }
                else if (value is int intValue)
                {
                    // Every int up to 2^24 converts to float exactly; a larger one such as
                    // 16,777,217 rounds to 16,777,216.
                    _fixMinScreenSize = intValue;
                }
                else if (value is double doubleValue)
                {
                    // Narrowing to float loses precision beyond about seven significant digits,
                    // for example 123.456789 is stored as roughly 123.45679.
                    _fixMinScreenSize = (float)doubleValue;
                }
                else if (value is long longValue)
                {
                    // A long converts to float implicitly; values above 2^24 (16,777,216) can lose
                    // their lowest digits.
                    _fixMinScreenSize = longValue;
                }
                else
                {
                    // Catches every other type, including bool, decimal, or a JToken for a nested
                    // object or array; for example, true is stored as 0, not 1.
                    _fixMinScreenSize = 0;  // デフォルト値
                }
            }
        }

        /// <summary>
        /// Same conversion rules as FixMinScreenSize: null, empty, unparsable or unexpected input
        /// all become 0.
        /// </summary>
        [JsonProperty]
        public object FixMaxScreenSize
        {
            // Boxes a fresh float on each read, as FixMinScreenSize does, so it too must be
            // unboxed with (float).
            get => _fixMaxScreenSize;
            // Each setter writes only its own backing field, so the order in which Json.NET
            // assigns the properties does not change the result.
            set
            {
                // Null and an absent key both give 0: when the key is missing this setter never
                // runs and the field keeps its default of 0.
                if (value == null)
                {
                    _fixMaxScreenSize = 0;
                    return;
                }

                // A quoted "0" and an unparsable string both end as 0 here, so the stored value
                // cannot show which of the two was read.
                if (value is string strValue)
                {
                    // strValue がnullや空文字である場合にも対応
                    if (string.IsNullOrEmpty(strValue))
                    {
                        _fixMaxScreenSize = 0;  // デフォルト値
                    }
                    else if (float.TryParse(strValue, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out float parsedValue))
                    {
                        _fixMaxScreenSize = parsedValue;
                    }
                    else
                    {
                        _fixMaxScreenSize = 0;  // デフォルト値
                    }
                }
                else if (value is float floatValue)
                {
                    _fixMaxScreenSize = floatValue;
                }
                else if (value is int intValue)
                {
                    _fixMaxScreenSize = intValue;
                }
                else if (value is double doubleValue)
                {
                    // A double outside float range becomes infinity when narrowed; for example,
                    // 1e39 is stored as positive infinity.
                    _fixMaxScreenSize = (float)doubleValue;
                }
                else if (value is long longValue)
                {
                    // The same long-to-float rounding applies as in FixMinScreenSize: 16,777,217
                    // is stored as 16,777,216.
                    _fixMaxScreenSize = longValue;
                }
                else
                {
                    _fixMaxScreenSize = 0;  // デフォルト値
                }
            }
        }

        /// <summary>
        /// Same conversion rules as FixMinScreenSize; the result is always a float.
        /// </summary>
        [JsonProperty]
        public object FixCaluclateValue1
        {
            get => _fixCaluclateValue1;
            // Converts on its own, apart from FixCaluclateValue2 and FixCaluclateValue3; nothing
            // here requires the three calculation values to arrive together.
            set
            {
                if (value == null)
                {
                    _fixCaluclateValue1 = 0;
                    return;
                }

                // Parses with the invariant culture like every converting setter, so "0.75" reads
                // as 0.75 even on a machine whose culture uses a decimal comma.
                if (value is string strValue)
                {
                    // strValue がnullや空文字である場合にも対応
                    if (string.IsNullOrEmpty(strValue))
                    {
                        _fixCaluclateValue1 = 0;  // デフォルト値
                    }
                    else if (float.TryParse(strValue, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out float parsedValue))
                    {
                        _fixCaluclateValue1 = parsedValue;
                    }
                    else
                    {
                        _fixCaluclateValue1 = 0;  // デフォルト値
                    }
                }
                else if (value is float floatValue)
                {
                    _fixCaluclateValue1 = floatValue;
                }
                else if (value is int intValue)
                {
                    _fixCaluclateValue1 = intValue;
                }
                else if (value is double doubleValue)
                {
                    _fixCaluclateValue1 = (float)doubleValue;
                }
                else if (value is long longValue)
                {
                    _fixCaluclateValue1 = longValue;
                }
                else
                {
                    // Unexpected token types end as 0 here, just as they do in the screen-size
                    // setters.
                    _fixCaluclateValue1 = 0;  // デフォルト値
                }
            }
        }

        /// <summary>
        /// Same conversion rules as FixMinScreenSize; the result is always a float.
        /// </summary>
        [JsonProperty]
        public object FixCaluclateValue2
        {
            get => _fixCaluclateValue2;
            // Its branches match FixCaluclateValue1 one for one. A change to the parsing rules has
            // to be repeated in all twelve converting setters, or the properties will read the
            // same JSON differently.
            set
            {
                if (value == null)
                {
                    _fixCaluclateValue2 = 0;
                    return;
                }

                if (value is string strValue)
                {
                    // strValue がnullや空文字である場合にも対応
                    if (string.IsNullOrEmpty(strValue))
                    {
                        _fixCaluclateValue2 = 0;  // デフォルト値
                    }
                    else if (float.TryParse(strValue, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out float parsedValue))
                    {
                        _fixCaluclateValue2 = parsedValue;
                    }
                    else
                    {
                        _fixCaluclateValue2 = 0;  // デフォルト値
                    }
                }
                else if (value is float floatValue)
                {
                    _fixCaluclateValue2 = floatValue;
                }
                else if (value is int intValue)
                {
                    _fixCaluclateValue2 = intValue;
                }
                else if (value is double doubleValue)
                {
                    // A JSON fraction such as 0.1 arrives as a double and is narrowed to the
                    // nearest float, about 0.100000001.
                    _fixCaluclateValue2 = (float)doubleValue;
                }
                else if (value is long longValue)
                {
                    _fixCaluclateValue2 = longValue;
                }
                else
                {
                    _fixCaluclateValue2 = 0;  // デフォルト値
                }
            }
        }

        /// <summary>
        /// Unlike values 1 and 2, the third value stays a raw string and gets no conversion.
        /// </summary>
        [JsonProperty]
        public string FixCaluclateValue3;

        /// <summary>
        /// Same conversion rules as FixMinScreenSize; the result is always a float.
        /// </summary>
        [JsonProperty]
        public object MinMinScreenSize
        {
            get => _minMinScreenSize;
            // The Min group repeats the Fix group's screen-size pair. Each setter takes its value
            // on its own, so a pair whose minimum is above its maximum is stored as read.
            set
            {
                if (value == null)
                {
                    _minMinScreenSize = 0;
                    return;
                }

                // Quoted and unquoted numbers lead to the same stored float: "120" and 120 both
                // give 120.
                if (value is string strValue)
                {
                    // strValue がnullや空文字である場合にも対応
                    if (string.IsNullOrEmpty(strValue))
                    {
                        _minMinScreenSize = 0;  // デフォルト値
                    }
                    else if (float.TryParse(strValue, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out float parsedValue))
                    {
                        _minMinScreenSize = parsedValue;
                    }
                    else
                    {
                        _minMinScreenSize = 0;  // デフォルト値
                    }
                }
                else if (value is float floatValue)
                {
                    _minMinScreenSize = floatValue;
                }
                else if (value is int intValue)
                {
                    _minMinScreenSize = intValue;
                }
                else if (value is double doubleValue)
                {
                    _minMinScreenSize = (float)doubleValue;
                }
                else if (value is long longValue)
                {
                    _minMinScreenSize = longValue;
                }
                else
                {
                    _minMinScreenSize = 0;  // デフォルト値
                }
            }
        }

        /// <summary>
        /// Same conversion rules as FixMinScreenSize; the result is always a float.
        /// </summary>
        [JsonProperty]
        public object MinMaxScreenSize
        {
            get => _minMaxScreenSize;
            set
            {
                if (value == null)
                {
                    _minMaxScreenSize = 0;
                    return;
                }

                // A negative string such as "-3" parses to -3 because the Float style allows a
                // leading sign; no range limit is applied afterwards.
                if (value is string strValue)
                {
                    // strValue がnullや空文字である場合にも対応
                    if (string.IsNullOrEmpty(strValue))
                    {
                        _minMaxScreenSize = 0;  // デフォルト値
                    }
                    else if (float.TryParse(strValue, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out float parsedValue))
                    {
                        _minMaxScreenSize = parsedValue;
                    }
                    else
                    {
                        _minMaxScreenSize = 0;  // デフォルト値
                    }
                }
                else if (value is float floatValue)
                {
                    _minMaxScreenSize = floatValue;
                }
                else if (value is int intValue)
                {
                    _minMaxScreenSize = intValue;
                }
                else if (value is double doubleValue)
                {
                    // Narrowing keeps about seven significant digits, as in FixMinScreenSize.
                    _minMaxScreenSize = (float)doubleValue;
                }
                else if (value is long longValue)
                {
                    _minMaxScreenSize = longValue;
                }
                else
                {
                    _minMaxScreenSize = 0;  // デフォルト値
                }
            }
        }

        /// <summary>
        /// Same conversion rules as FixMinScreenSize; the result is always a float.
        /// </summary>
        [JsonProperty]
        public object MaxMinScreenSize
        {
            get => _maxMinScreenSize;
            set
            {
                if (value == null)
                {
                    _maxMinScreenSize = 0;
                    return;
                }

                // Same string handling as the Fix group: empty or unparsable text gives 0, and
                // readable text is parsed with the invariant culture.
                if (value is string strValue)
                {
                    // strValue がnullや空文字である場合にも対応
                    if (string.IsNullOrEmpty(strValue))
                    {
                        _maxMinScreenSize = 0;  // デフォルト値
                    }
                    else if (float.TryParse(strValue, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out float parsedValue))
                    {
                        _maxMinScreenSize = parsedValue;
                    }
                    else
                    {
                        _maxMinScreenSize = 0;  // デフォルト値
                    }
                }
                else if (value is float floatValue)
                {
                    _maxMinScreenSize = floatValue;
                }
                else if (value is int intValue)
                {
                    _maxMinScreenSize = intValue;
                }
                else if (value is double doubleValue)
                {
                    // 1e39 or any other double beyond float range is stored as infinity, not
                    // clamped.
                    _maxMinScreenSize = (float)doubleValue;
                }
                else if (value is long longValue)
                {
                    _maxMinScreenSize = longValue;
                }
                else
                {
                    _maxMinScreenSize = 0;  // デフォルト値
                }
            }
        }

        /// <summary>
        /// Same conversion rules as FixMinScreenSize; the result is always a float.
        /// </summary>
        [JsonProperty]
        public object MaxMaxScreenSize
        {
            get => _maxMaxScreenSize;
            set
            {
                if (value == null)
                {
                    _maxMaxScreenSize = 0;
                    return;
                }

                // Thousands separators are accepted here as well, so "2,000" is stored as 2000.
                if (value is string strValue)
                {
                    // strValue がnullや空文字である場合にも対応
                    if (string.IsNullOrEmpty(strValue))
                    {
                        _maxMaxScreenSize = 0;  // デフォルト値
                    }
                    else if (float.TryParse(strValue, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out float parsedValue))
                    {
                        _maxMaxScreenSize = parsedValue;
                    }
                    else
                    {
                        _maxMaxScreenSize = 0;  // デフォルト値
                    }
                }
                else if (value is float floatValue)
                {
                    _maxMaxScreenSize = floatValue;
                }
                else if (value is int intValue)
                {
                    _maxMaxScreenSize = intValue;
                }
                else if (value is double doubleValue)
                {
                    _maxMaxScreenSize = (float)doubleValue;
                }
                else if (value is long longValue)
                {
                    _maxMaxScreenSize = longValue;
                }
                else
                {
                    // Any token type not listed above, such as bool, is stored as 0.
                    _maxMaxScreenSize = 0;  // デフォルト値
                }
            }
        }

        /// <summary>
        /// Same conversion rules as FixMinScreenSize; the result is always a float.
        /// </summary>
        [JsonProperty]
        public object MinCaluclateValue1
        {
            get => _minCaluclateValue1;
            set
            {
                if (value == null)
                {
                    _minCaluclateValue1 = 0;
                    return;
                }

                // The Min group's calculation values follow the same string rules as the screen
                // sizes: empty or unparsable text gives 0.
                if (value is string strValue)
                {
                    // strValue がnullや空文字である場合にも対応
                    if (string.IsNullOrEmpty(strValue))
                    {
                        _minCaluclateValue1 = 0;  // デフォルト値
                    }
                    else if (float.TryParse(strValue, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out float parsedValue))
                    {
                        _minCaluclateValue1 = parsedValue;
                    }
                    else
                    {
                        _minCaluclateValue1 = 0;  // デフォルト値
                    }
                }
                else if (value is float floatValue)
                {
                    _minCaluclateValue1 = floatValue;
                }
                else if (value is int intValue)
                {
                    // Exact for any int up to 16,777,216; beyond that the low digits are rounded
                    // away.
                    _minCaluclateValue1 = intValue;
                }
                else if (value is double doubleValue)
                {
                    _minCaluclateValue1 = (float)doubleValue;
                }
                else if (value is long longValue)
                {
                    _minCaluclateValue1 = longValue;
                }
                else
                {
                    _minCaluclateValue1 = 0;  // デフォルト値
                }
            }
        }

        /// <summary>
        /// Same conversion rules as FixMinScreenSize; the result is always a float.
        /// </summary>
        [JsonProperty]
        public object MinCaluclateValue2
        {
            get => _minCaluclateValue2;
            set
            {
                if (value == null)
                {
                    _minCaluclateValue2 = 0;
                    return;
                }

                // Text is parsed with the invariant culture, with whitespace, a sign, a decimal
                // point, an exponent and thousands separators allowed.
                if (value is string strValue)
                {
                    // strValue がnullや空文字である場合にも対応
                    if (string.IsNullOrEmpty(strValue))
                    {
                        _minCaluclateValue2 = 0;  // デフォルト値
                    }
                    else if (float.TryParse(strValue, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out float parsedValue))
                    {
                        _minCaluclateValue2 = parsedValue;
                    }
                    else
                    {
                        _minCaluclateValue2 = 0;  // デフォルト値
                    }
                }
                else if (value is float floatValue)
                {
                    _minCaluclateValue2 = floatValue;
                }
                else if (value is int intValue)
                {
                    _minCaluclateValue2 = intValue;
                }
                else if (value is double doubleValue)
                {
                    _minCaluclateValue2 = (float)doubleValue;
                }
                else if (value is long longValue)
                {
                    _minCaluclateValue2 = longValue;
                }
                else
                {
                    _minCaluclateValue2 = 0;  // デフォルト値
                }
            }
        }

        /// <summary>
        /// Stays a raw string with no conversion, like FixCaluclateValue3.
        /// </summary>
        [JsonProperty]
        public string MinCaluclateValue3;

        /// <summary>
        /// Same conversion rules as FixMinScreenSize; the result is always a float.
        /// </summary>
        [JsonProperty]
        public object MaxCaluclateValue1
        {
            // The getter returns the stored float boxed anew on each read; unbox it with (float).
            get => _maxCaluclateValue1;
            set
            {
                if (value == null)
                {
                    _maxCaluclateValue1 = 0;
                    return;
                }

                // A quoted value follows the same rules as in every other converting setter, e.g.
                // "1e-1" gives 0.1.
                if (value is string strValue)
                {
                    // strValue がnullや空文字である場合にも対応
                    if (string.IsNullOrEmpty(strValue))
                    {
                        _maxCaluclateValue1 = 0;  // デフォルト値
                    }
                    else if (float.TryParse(strValue, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out float parsedValue))
                    {
                        _maxCaluclateValue1 = parsedValue;
                    }
                    else
                    {
                        _maxCaluclateValue1 = 0;  // デフォルト値
                    }
                }
                else if (value is float floatValue)
                {
                    _maxCaluclateValue1 = floatValue;
                }
                else if (value is int intValue)
                {
                    _maxCaluclateValue1 = intValue;
                }
                else if (value is double doubleValue)
                {
                    // The double-to-float narrowing is the same as in the other setters, so 0.1
                    // becomes about 0.100000001.
                    _maxCaluclateValue1 = (float)doubleValue;
                }
                else if (value is long longValue)
                {
                    _maxCaluclateValue1 = longValue;
                }
                else
                {
                    _maxCaluclateValue1 = 0;  // デフォルト値
                }
            }
        }

        /// <summary>
        /// Same conversion rules as FixMinScreenSize; the result is always a float.
        /// </summary>
        [JsonProperty]
        public object MaxCaluclateValue2
        {
            get => _maxCaluclateValue2;
            set
            {
                if (value == null)
                {
                    _maxCaluclateValue2 = 0;
                    return;
                }

                // An empty string and a missing key both leave this value at 0.
                if (value is string strValue)
                {
                    // strValue がnullや空文字である場合にも対応
                    if (string.IsNullOrEmpty(strValue))
                    {
                        _maxCaluclateValue2 = 0;  // デフォルト値
                    }
                    else if (float.TryParse(strValue, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out float parsedValue))
                    {
                        _maxCaluclateValue2 = parsedValue;
                    }
                    else
                    {
                        _maxCaluclateValue2 = 0;  // デフォルト値
                    }
                }
                else if (value is float floatValue)
                {
                    _maxCaluclateValue2 = floatValue;
                }
                else if (value is int intValue)
                {
                    _maxCaluclateValue2 = intValue;
                }
                else if (value is double doubleValue)
                {
                    _maxCaluclateValue2 = (float)doubleValue;
                }
                else if (value is long longValue)
                {
                    _maxCaluclateValue2 = longValue;
                }
                else
                {
                    _maxCaluclateValue2 = 0;  // デフォルト値
                }
            }
        }

        /// <summary>
        /// Stays a raw string with no conversion, like FixCaluclateValue3.
        /// </summary>
        [JsonProperty]
        public string MaxCaluclateValue3;

        /// <summary>
        /// Kept as raw text with no conversion, unlike the object-typed limits; code that reads it
        /// must parse it itself and handle null when the key is absent.
        /// </summary>
        [JsonProperty]
        public string MaxLimitValue;

        /// <summary>
        /// Parameter1 through Parameter5 are plain strings read and written unchanged; a key
        /// missing from the JSON leaves its field null.
        /// </summary>
        [JsonProperty]
        public string Parameter1;

        [JsonProperty]
        public string Parameter2;

        [JsonProperty]
        public string Parameter3;

        [JsonProperty]
        public string Parameter4;

        [JsonProperty]
        public string Parameter5;

        // バッキングフィールド
        private float _fixMinScreenSize;
        /// <summary>
        /// These backing fields are private and have no JsonProperty attribute, so only the
        /// object-typed properties above are serialized.
        /// </summary>
        private float _fixMaxScreenSize;
        /// <summary>
        /// Each backing field starts at 0, the same value the setters store for null or unreadable
        /// input, so an instance built in code without setting a property also reads as 0.
        /// </summary>
        private float _fixCaluclateValue1;
        private float _fixCaluclateValue2;
        private float _minMinScreenSize;
        private float _minMaxScreenSize;
        private float _maxMinScreenSize;
        private float _maxMaxScreenSize;
        private float _minCaluclateValue1;
        private float _minCaluclateValue2;
        private float _maxCaluclateValue1;
        private float _maxCaluclateValue2;
    }
}
