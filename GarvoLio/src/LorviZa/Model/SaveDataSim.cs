/*
 * Root of the simulator save file. SaveDataBase carries the header (data type, project name,
 * times, data version and app version), and SaveDataSim adds one list for each kind of saved
 * content. Every list starts empty rather than null, so a file that lacks a key still loads into
 * usable lists. After deserialization, OnDeserializedMethod moves items read from the legacy
 * ScenceItemList key into SceneItemList.
 */
using GarvoLio.Data;
using System;
using System.Collections.Generic;

namespace LorviZa.Model
{
    [Serializable]
    public class SaveDataBase
    {
        public SaveDataTypes DataType { get; set; }
        public string ProjectName { get; set; }
        public string CreateTime { get; set; }
        public string UpdateTime { get; set; }
        /// <summary>
        /// The initializer runs at construction, before a deserializer fills the properties, so a
        /// file without DataVersion loads as the current version (2.2), while a file holding 1.5
        /// keeps 1.5.
        /// </summary>
        public double DataVersion { get; set; } = SaveDataVersion.CurrentVersion;
        public string AppVersion { get; set; } = "";
    }

    /// <summary>
    /// シミュレーターセーブ用データ
    /// </summary>
    [Serializable]
    public class SaveDataSim : SaveDataBase
    {
        public List<ObjectTreeNode> MenuDatas { get; set; } = new List<ObjectTreeNode>();
        public List<SceneObject> SceneList { get; set; } = new List<SceneObject>();
        public List<StageObject> StageList { get; set; } = new List<StageObject>();
        public List<ContentsOutlineSimObject> ContentsOutlineSimObjects { get; set; } = new List<ContentsOutlineSimObject>();
        public List<StructureObject> StructureList { get; set; } = new List<StructureObject>();
        /// <summary>
        /// プロジェクタリスト
        /// </summary>
        public List<ProjectorObject> ProjectorList { get; set; } = new List<ProjectorObject>();
        /// <summary>
        /// ファンモータ保存
        /// </summary>
        public List<FmpObject> FmpObjects { get; set; } = new List<FmpObject>();
        /// <summary>
        /// ファンモータ保存
        /// </summary>
        public List<FmpOutput> FmpOutputs { get; set; } = new List<FmpOutput>();
        /// <summary>
        /// カメラ保存
        /// </summary>
        public List<CameraObject> CameraObjects { get; set; } = new List<CameraObject>();
        /// <summary>
        /// ライト保存
        /// </summary>
        public List<LightObject> LightList { get; set; } = new List<LightObject>();
        /// <summary>
        /// シーン内アイテム保存
        /// </summary>
        public List<SceneItemObject> SceneItemList { get; set; } = new List<SceneItemObject>();
        /// <summary>
        /// LEDディスプレイ保存
        /// </summary>
        public List<LedDisplayObject> LedDisplayList { get; set; } = new List<LedDisplayObject>();

        public List<DimensionObject> DimensionList { get; set; } = new List<DimensionObject>();
        /// <summary>
        /// collect機能　IScollectの保存用データ
        /// </summary>
        public List<CollectObject> CollectList { get; set; } = new List<CollectObject>();

        //旧データだが前方互換のためのデータ
        [Newtonsoft.Json.JsonProperty("ScenceItemList", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore, DefaultValueHandling = Newtonsoft.Json.DefaultValueHandling.Ignore)]
        public List<SceneItemObject> TempSceneItemList { get; set; }

        /// <summary>
        /// 逆シリアル化処理
        /// </summary>
        [System.Runtime.Serialization.OnDeserialized]
        internal void OnDeserializedMethod(System.Runtime.Serialization.StreamingContext context)
        {
            //旧データを新データに変換
            if (this.TempSceneItemList != null && this.TempSceneItemList.Count > 0 &&
                this.SceneItemList.Count == 0)
            {
                // This runs after every key has been read, so key order in the file does not
                // matter. It copies only when the legacy list has items and the new one is empty:
                // a file with 3 items under ScenceItemList and none under SceneItemList ends with
                // those 3, and if both keys hold items the new list wins. The list reference moves
                // as it is, without a copy.
                this.SceneItemList = this.TempSceneItemList;
            }
            // Clearing it every time means the next save leaves out the legacy key, because null
            // is ignored on write, so only SceneItemList is written.
            TempSceneItemList = null;
        }
    }
}
