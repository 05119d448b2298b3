/*
 * Parses an INI-style file into a flat dictionary and maps it onto objects through reflection.
 * Load stores each "key = value" line under "section.key", or, after a "[[parent[item]]]" header,
 * in a per-item dictionary inside a list kept under the parent name. MapTo then builds a T from
 * that dictionary, naming each property by its PrjsPropName attribute or its own name, and
 * MapNestedObject recurses into class-typed properties, using special key patterns for list items,
 * warp grids, uniformity grids and masking bitmap lines. Load must run before MapTo, since MapTo
 * reads only what Load stored.
 */
using LorviZa.Model;
using System;
using System.Collections.Generic;
using Path = System.IO.Path;
using System.IO;
using GarvoLio.Data;
using System.Reflection;
using System.Globalization;

namespace LorviZa.Controller
{
    public class IniConfig
    {
        /// <summary>
        /// Holds string values under dotted keys, and List&lt;Dictionary&lt;string, object&gt;&gt;
        /// values under array parent names.
        /// </summary>
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        /// <summary>
        /// Always returns 0; a missing file throws from ReadAllLines. Blank lines and lines
        /// starting with ";" or "#" are skipped, as are lines with no "=" or with "=" as the first
        /// character. A later duplicate key overwrites the earlier value.
        /// </summary>
        public int  Load(string path)
        {
            int ret = 0;

            string currentSection = string.Empty;
            string parentSectionName = string.Empty;
            string arraySectionName = string.Empty;
            var lines = File.ReadAllLines(path);
            foreach (var line in lines)
            {
                var trimmedLine = line.Trim();

                if (string.IsNullOrEmpty(trimmedLine) || trimmedLine.StartsWith(";") || trimmedLine.StartsWith("#"))
                {
                    continue;
                }

                // 检查数组内的 section 
                if (trimmedLine.StartsWith("[[") && trimmedLine.EndsWith("]]"))
                {
                    // For example, "[[Items[A]]]" gives fullName "Items[A]", parent "Items" and
                    // item "A"; a name with no "[" makes Substring throw.
                    string fullName = trimmedLine.Substring(2, trimmedLine.Length - 4);
                    int startIndex = fullName.IndexOf("[");
                    int endIndex = fullName.IndexOf("]");
                    parentSectionName = fullName.Substring(0, startIndex);
                    arraySectionName = fullName.Substring(startIndex + 1, endIndex - startIndex - 1);
                    continue;
                }

                // A plain section header changes the key prefix but does not clear
                // parentSectionName, so once an array header has been seen, every later key goes
                // into an array item.
                if (trimmedLine.StartsWith("[") && trimmedLine.EndsWith("]"))
                {
                   currentSection = trimmedLine.Substring(1, trimmedLine.Length - 2);
                   continue;
                }

                var kvp = trimmedLine.IndexOf('=');

                if (kvp <= 0)
                {
                   continue;
                }

                var key = trimmedLine.Substring(0, kvp).Trim();
                var value = trimmedLine.Substring(kvp + 1).Trim();
                string newKey = string.Empty;

                // For example, "Width = 10" under [Screen] is stored as "Screen.Width" with the
                // value "10"; values stay strings.
                if (!String.IsNullOrEmpty(currentSection))
                {
                   newKey += currentSection + ".";
                }
                
                newKey += key;

                if (!string.IsNullOrEmpty(parentSectionName))
                {
                    List<Dictionary<string, object>> arrayValues = null;
                    if (this._values.ContainsKey(parentSectionName))
                    {
                       arrayValues = this._values[parentSectionName] as List<Dictionary<string, object>>;
                    }
                    else
                    {
                        arrayValues = new List<Dictionary<string, object>>();
                        this._values[parentSectionName] = arrayValues;
                    }

                    Dictionary<string, object> arrayItemSection = null;

                    foreach (var item in arrayValues)
                    {
                        // The == operator on two object operands compares references, so only keys
                        // that follow the same header line match the same item; repeating a header
                        // with the same name starts a new item.
                        if (item[parentSectionName] == (object)arraySectionName)
                        {
                            arrayItemSection = item;
                            break;
                        }
                    }

                    if (arrayItemSection == null)
                    {
                        arrayItemSection = new Dictionary<string, object>();
                        arrayItemSection[parentSectionName] = arraySectionName;
                        arrayValues.Add(arrayItemSection);
                    }
                    
                    arrayItemSection[newKey] = value;
                }
                else
                {
                    _values[newKey] = value;
                }
            }

            return ret;
        }

        /// <summary>
        /// Returns null for a missing key instead of throwing.
        /// </summary>
        public object GetValue(Dictionary<string, object> values, string key)
        {
            if (!values.TryGetValue(key, out var value))
            {
                return null;
            }

            return value;
        }

        /// <summary>
        /// Returns the attribute's Prop text when the attribute is present, otherwise the
        /// property's own name.
        /// </summary>
        public static string GetSerializeName(PropertyInfo property)
        {
            string name = "";
            var attribute = property.GetCustomAttribute<PrjsPropNameAttribute>();
            if (attribute != null)
            {
                name = attribute.Prop;
            }
            else
            {
                name = property.Name;
            }
            return name;
        }

        /// <summary>
        /// Each writable property is built by MapNestedObject with its serialized name as the
        /// section. A top-level string property fails in Activator.CreateInstance, and any
        /// exception leaves that property at its default while the rest continue.
        /// </summary>
        public  T MapTo<T>() where T : new()
        {
            T obj = new T();
            var properties = typeof(T).GetProperties();

           

            foreach (var prop in properties)
            {
                if (prop.CanWrite)
                {
                    try
                    {
                        string name = GetSerializeName(prop);

                        var value = MapNestedObject(_values, name, prop.PropertyType);
                        prop.SetValue(obj, value);
                    }
                    catch (Exception ex)
                    {
                    }           
                }
            }
            return obj;
        }

        /// <summary>
        /// Creates nestedType through its parameterless constructor. It then either fills the
        /// object from a special key pattern or maps each writable property: class-typed ones other
        /// than string recurse with the property's own name as the section, and other types are
        /// read from "section.name". Missing keys leave defaults, and errors for individual
        /// properties are ignored.
        /// </summary>
        private  object MapNestedObject(Dictionary<string, object> values, string sectionName, Type nestedType, string parentSectionName = "")
        {
            object obj = Activator.CreateInstance(nestedType);

            // List items come from the array entries Load stored under sectionName, and each item
            // dictionary is mapped with no prefix; if nothing was stored, listValues is null, the
            // foreach throws, and the caller's catch absorbs it.
            if (nestedType == typeof(List<PrjsListItem>))
            {
                var list = obj as List<PrjsListItem>;
                var listValues = GetValue(values, sectionName) as List<Dictionary<string, object>>;
                foreach (var listValue in listValues)
                {
                    var item = MapNestedObject(listValue, "", typeof(PrjsListItem));
                    list.Add(item as PrjsListItem);
                }
                return obj;
            }
            else if (nestedType == typeof(PrjsGeometryOtherScreen))
            {
                PrjsGeometryOtherScreen prjsGeometryOtherScreen = obj as PrjsGeometryOtherScreen;

                // Reads keys "section.i,j" for i below 76 and j below 129, each holding "x,y"; for
                // example, "Warp.2,5" = "0.1,0.2" fills WarpData[2,5]. PointsY ends as the highest
                // row found plus one, and PointsX as the highest column in that row plus one.
                for (int i = 0 ; i < 76;  i++)
                {
                    for (int j = 0; j < 129; j++)
                    {
                        string Key = string.Format("{0}.{1},{2}", sectionName, i, j);
                        if (values.ContainsKey(Key))
                        {
                            var data = (values[Key] as string).Split(',');
                            prjsGeometryOtherScreen.WarpData[i, j] = new IIAPoint
                            {
                                X = double.Parse(data[0], CultureInfo.InvariantCulture), Y = double.Parse(data[1], CultureInfo.InvariantCulture),
                            };

                            prjsGeometryOtherScreen.PointsX = j + 1;
                            prjsGeometryOtherScreen.PointsY = i + 1;
                        }
                    }
                }

                return obj;
            }
            else if (nestedType == typeof(PrjsUniformityBackgrund))
            {
                PrjsUniformityBackgrund prjsUniformityBackgrund = obj as PrjsUniformityBackgrund;

                // Layer 0 uses keys "section.i,j", and layers 1 to 6 use "section.z,i,j", each
                // holding "x,y,z" parsed as invariant floats; PointsX and PointsY follow the last
                // key found across all layers.
                for (int z = 0; z < 7; z++)
                {
                    for (int i = 0; i < 100; i++)
                    {
                        for (int j = 0; j < 100; j++)
                        {
                            string Key = String.Empty;
                            if (z == 0)
                            {
                                Key = string.Format("{0}.{1},{2}", sectionName, i, j);
                            }
                            else
                            {
                                Key = string.Format("{0}.{1},{2},{3}", sectionName, z, i, j);
                            }

                            if (values.ContainsKey(Key))
                            {
                                var data = (values[Key] as string).Split(',');
                                prjsUniformityBackgrund.CorrectionData[z, i, j] = new IIAVector3
                                {
                                    X = float.Parse(data[0], CultureInfo.InvariantCulture), Y = float.Parse(data[1], CultureInfo.InvariantCulture), Z = float.Parse(data[2], CultureInfo.InvariantCulture),
                                };

                                
                                prjsUniformityBackgrund.PointsX = j + 1;
                                prjsUniformityBackgrund.PointsY = i + 1;
                            }
                        }
                    }
                }

                return obj;
            }
            else if (nestedType == typeof(PrjsMaskingBitmapData))
            {
                PrjsMaskingBitmapData prjsMaskingBitmapData = obj as PrjsMaskingBitmapData;

               

                // Values are collected from "parent.section_0", "parent.section_1" and so on until
                // the first missing index, so a gap ends the list; BitmapData stays null if index
                // 0 is absent.
                int i = 0;
                while (true)
                {
                    var key = string.Format("{0}.{1}_{2}", parentSectionName, sectionName, i);
                    if (values.ContainsKey(key))
                    {
                        var bitmapData = values[key] as string;
                        if (prjsMaskingBitmapData.BitmapData == null)
                        {
                            prjsMaskingBitmapData.BitmapData = new List<string>();
                        }
                        prjsMaskingBitmapData.BitmapData.Add(bitmapData);
                        i++;
                    }
                    else
                    {
                        break;
                    }
                }

                return obj;
            }

            var properties = nestedType.GetProperties();

            foreach (var prop in properties)
            {
                if (prop.CanWrite)
                {
                    string key = GetSerializeName(prop);

                    if (!String.IsNullOrEmpty(sectionName))
                    {
                        key = sectionName + "." + key;
                    }

                    try
                    {
                        // 如果属性是嵌套类型
                        if (prop.PropertyType.IsClass && prop.PropertyType != typeof(string))
                        {
                            // 递归地映射嵌套类型
                            string name = GetSerializeName(prop);
                            // The nested section is the property's own name and is not prefixed
                            // with the current section, which is passed only as the parent, as the
                            // masking bitmap keys need.
                            var nestedObj = MapNestedObject(values, name, prop.PropertyType, sectionName);
                            prop.SetValue(obj, nestedObj);
                        }
                        else
                        {
                            // 如果属性是基本类型或字符串
                            if (values.TryGetValue(key, out var value))
                            {
                                // Convert.ChangeType converts the stored string using the current
                                // culture; enum types or unparsable text throw, and the property
                                // keeps its default.
                                var convertedValue = Convert.ChangeType(value, prop.PropertyType);
                                prop.SetValue(obj, convertedValue);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                    }
                }
            }

            return obj;
        }
    }
}
