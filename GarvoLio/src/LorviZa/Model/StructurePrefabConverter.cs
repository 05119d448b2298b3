/*
 * Picks the concrete prefab class when structure data is read from JSON. ReadJson loads the
 * object, reads its "StructureType" name, parses that name to the enum and deserializes the same
 * object as the matching subclass. WriteJson passes the value back to the serializer, so the
 * StructureType property written there is what ReadJson reads later.
 */
using GarvoLio.Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace LorviZa.Model
{
    /// <summary>
        /// 構造体プレハブコンバータ
        /// </summary>
        [Serializable]
    public class StructurePrefabConverter : JsonConverter
    {
        /// <summary>
        /// 変換
        /// </summary>
        public override bool CanConvert(Type objectType)
        {
            // This returns true for every type, so which members the converter handles depends
            // only on where it is registered or attributed.
            return true;
        }

        /// <summary>
        /// JOSNを読み込む
        /// </summary>
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // This stays null when the kind matches no branch below, for example Properties, and
            // that null is what gets returned.
            StructurePrefabBase structurePrefabBase = null;

            // 回避 ロードエラー
            if (reader.TokenType == JsonToken.Null) return null;
            // Loading consumes the whole object from the reader and throws if the current token
            // does not start an object.
            var jObject = JObject.Load(reader);
            // If the key is absent, the indexer yields null and ToString throws.
            var structureTypeStr = jObject["StructureType"].ToString();
            // Parsing is case-sensitive and takes either a name or a number string, so "Cone"
            // gives StructureTypes.Cone; an unknown name throws.
            var structureType = (StructureTypes)Enum.Parse(typeof(StructureTypes), structureTypeStr);

            // JSONによって対応するクラスにデシリアライズさせタイプを取得する
            if (structureType == StructureTypes.Torus) {
                // ToObject uses a default serializer rather than the one passed in. StructureType
                // has no setter, so the instance's kind comes from its field initializer and not
                // from the JSON.
                structurePrefabBase = jObject.ToObject<StructureTorus>();
            }
            else if (structureType == StructureTypes.Pyramid) {
                structurePrefabBase = jObject.ToObject<StructurePyramid>();
            }
            else if (structureType == StructureTypes.Screen) {
                structurePrefabBase = jObject.ToObject<StructureScreen>();
            }
            else if (structureType == StructureTypes.Cube) {
                structurePrefabBase = jObject.ToObject<StructureCube>();
            }
            else if (structureType == StructureTypes.Sphere) {
                structurePrefabBase = jObject.ToObject<StructureSphere>();
            }
            else if (structureType == StructureTypes.Rectangle) {
                structurePrefabBase = jObject.ToObject<StructureRectangle>();
            }
            else if (structureType == StructureTypes.Cylinder) {
                structurePrefabBase = jObject.ToObject<StructureCylinder>();
            }
            else if (structureType == StructureTypes.Cone) {
                structurePrefabBase = jObject.ToObject<StructureCone>();
            }
            else if (structureType == StructureTypes.Triangle) {
                structurePrefabBase = jObject.ToObject<StructureTriangle>();
            }
            else if (structureType == StructureTypes.Plane) {
                structurePrefabBase = jObject.ToObject<StructurePlane>();
            }
            else if (structureType == StructureTypes.Human) {
                structurePrefabBase = jObject.ToObject<StructureHuman>();
            }
            else if (structureType == StructureTypes.Import) {
                structurePrefabBase = jObject.ToObject<StructureImport>();
            }
            else if (structureType == StructureTypes.Diagram) {
                structurePrefabBase = jObject.ToObject<StructureDiagram>();
            }

            // The result is typed as the base class, and callers receive the subclass chosen
            // above.
            return structurePrefabBase;
        }

        /// <summary>
        /// JSONへ変換
        /// </summary>
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            serializer.Serialize(writer, value);
        }
    }
}
