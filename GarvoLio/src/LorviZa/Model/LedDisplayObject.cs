/*
 * Extends GeneralObject with an LED display's model name, control-box and power-box flags, a base
 * map path and its enable flag, a view type, model data and a texture pointer. Each property reads
 * and writes a private field declared below it. The constructor marks the object as a
 * layout-and-system item in the tree.
 */
using Newtonsoft.Json;

using System;

namespace LorviZa.Model
{
    /// <summary>
    /// LedDisplay用の構造体
    /// </summary>
    [Serializable]
    public class LedDisplayObject : GeneralObject
    {
        /// <summary>
        /// FMP内に保存する際のフォルダ名
        /// </summary>
        public string ModelName { get => modelName; set => modelName = value; }
        /// <summary>
        /// ControlBoxの有無(削除予定)
        /// </summary>
        /// <remarks>LedCabinetの1つが常にマスターとして動作するため、モデルクラスとしてはControlBoxの有無を持たなくても問題はない。</remarks>
        public bool IsControlBox { get => isControlBox; set => isControlBox = value; }
        /// <summary>
        /// PowerBoxの有無(削除予定)
        /// </summary>
        /// <remarks>将来的にPowerBoxを必要としないLedCabinetの動作を検討するためUIとしては維持する。</remarks>
        public bool IsPowerBox { get => isPowerBox; set => isPowerBox = value; }
        /// <summary>
        /// FMP内に保存する際のファイルパス
        /// </summary>
        public string BaseMapPath { get => baseMapPath; set => baseMapPath = value; }
        /// <summary>
        /// DisplayとDisplayPanelの表示モード
        /// </summary>
        /// <remarks>DisplayはDisplayPanelの寸法を変更する機能を有しているため、DisplayPanelの元寸法を保持する仕組みを損失しないように対処する。</remarks>
        public LedDisplayViewType LedDisplayViewType { get => ledDisplayViewType; set => ledDisplayViewType = value; }
        /// <summary>
        /// LED KitModelの情報
        /// </summary>
        public LedDisplayModelData LedDisplayModelData { get => ledDisplayModelData; set => ledDisplayModelData = value; }
        public bool IsEnabledBaseMap { get => isEnabledBaseMap; set => isEnabledBaseMap = value; }
        /// <summary>
        /// The texture pointer is excluded from JSON, so a loaded object holds IntPtr.Zero here
        /// until code assigns a pointer at run time.
        /// </summary>
        [JsonIgnore]
        public IntPtr TextureSender { get => _textureSender; set => _textureSender = value; }

        private bool isEnabledBaseMap;
        private string modelName = "";
        /// <summary>
        /// Both box flags start true, while the base-map enable flag starts false.
        /// </summary>
        private bool isControlBox = true;
        private bool isPowerBox = true;
        private string baseMapPath = "";
        private LedDisplayViewType ledDisplayViewType;
        /// <summary>
        /// This field has no initializer, so LedDisplayModelData is null on a new object until
        /// assigned, unlike the string fields, which start empty.
        /// </summary>
        private LedDisplayModelData ledDisplayModelData;

        private IntPtr _textureSender = IntPtr.Zero;

        /// <summary>
        /// 初期化
        /// </summary>
        public LedDisplayObject() : base()
        {
            // Runs after GeneralObject's constructor, so TreeTypes.LayoutAndSystem replaces any
            // tree type set there.
            TreeType = TreeTypes.LayoutAndSystem;
        }
    }
}
