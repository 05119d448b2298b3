using System;
using GarvoLio.Data;

namespace LorviZa.Model
{
    /// <summary>
    /// プロパティプレハブクラス
    /// </summary>
    [Serializable]
    public class StructureProperties : StructurePrefabBase
    {

        /// <summary>
        /// 構造体種類
        /// </summary>
        private StructureTypes structureType = StructureTypes.Properties;

        /// <summary>
        /// 構造体種類
        /// </summary>
        public override StructureTypes StructureType
        {
            // Getter only, so this always reports Properties. The converter has no branch for this
            // type.
            get { return structureType; }
        }

        /// <summary>
        /// テクスチャ色
        /// </summary>
        private IIAColor color = new IIAColor(255, 255, 255, 255);

        /// <summary>
        /// テクスチャ色
        /// </summary>
        public IIAColor Color
        {
            // Defaults to opaque white, with all channels at 255.
            get { return this.color; }
            set { this.color = value; }
        }

        /// <summary>
        /// レンダーモード
        /// </summary>
        private StructureSettingProperties.StructureSettingRenderingMode renderingModeSelectIndex = StructureSettingProperties.StructureSettingRenderingMode.Transparent;

        /// <summary>
        /// レンダーモード
        /// </summary>
        public StructureSettingProperties.StructureSettingRenderingMode RenderingModeSelectIndex
        {
            // Defaults to Transparent rather than an opaque mode.
            get { return this.renderingModeSelectIndex; }
            set { this.renderingModeSelectIndex = value; }
        }

        /// <summary>
        /// 3Dファイルのパス
        /// </summary>
        private string base3DFilePath = "";

        /// <summary>
        /// 3Dファイルのパス
        /// </summary>
        public string Base3DFilePath
        {
            // An empty string, rather than null, means no 3D file has been chosen.
            get { return this.base3DFilePath; }
            set { this.base3DFilePath = value; }
        }

        /// <summary>
        /// テクスチャのパス
        /// </summary>
        private string baseMapPath = "";

        /// <summary>
        /// テクスチャのパス
        /// </summary>
        public string BaseMapPath
        {
            // An empty string means no texture. Whether the texture is used is controlled
            // separately by IsEnabledBaseMap.
            get { return this.baseMapPath; }
            set { this.baseMapPath = value; }
        }

        /// <summary>
        /// アルファ
        /// </summary>
        private float alpha = 255;

        /// <summary>
        /// アルファ
        /// </summary>
        public float Alpha
        {
            // Defaults to 255, which is on the same 0 to 255 scale as the colour channels, not 0
            // to 1. The setter does not clamp it.
            get { return this.alpha; }
            set { this.alpha = value; }
        }

        /// <summary>
        /// メタリック
        /// </summary>
        private float metalic = 0.0f;

        /// <summary>
        /// メタリック
        /// </summary>
        public float Metalic
        {
            // Defaults to 0.0. No range is enforced here.
            get { return this.metalic; }
            set { this.metalic = value; }
        }

        /// <summary>
        /// スムースネス
        /// </summary>
        private float smoothness = 0.0f;

        /// <summary>
        /// スムースネス
        /// </summary>
        public float Smoothness
        {
            // Defaults to 0.0, with no range enforced.
            get { return this.smoothness; }
            set { this.smoothness = value; }
        }

        /// <summary>
        /// タイリング横
        /// </summary>
        private float tilingX = 1;

        /// <summary>
        /// タイリング横
        /// </summary>
        public float TilingX
        {
            // Defaults to 1, meaning one repeat. Zero or negative values are stored as given.
            get { return this.tilingX; }
            set { this.tilingX = value; }
        }

        /// <summary>
        /// タイリング縦
        /// </summary>
        private float tilingY = 1;

        /// <summary>
        /// タイリング縦
        /// </summary>
        public float TilingY
        {
            get { return this.tilingY; }
            set { this.tilingY = value; }
        }

        /// <summary>
        /// アルベドマップ
        /// </summary>
        private bool isEnabledBaseMap = false;

        /// <summary>
        /// アルベドマップ
        /// </summary>
        public bool IsEnabledBaseMap
        {
            // Off by default, so BaseMapPath has no effect until this is set to true.
            get { return this.isEnabledBaseMap; }
            set { this.isEnabledBaseMap = value; }
        }

        /// <summary>
        /// 上下反転
        /// </summary>
        private bool isFlipV = false;

        /// <summary>
        /// 上下反転
        /// </summary>
        public bool IsFlipV
        {
            // Both flip flags default to false and can be set independently.
            get { return this.isFlipV; }
            set { this.isFlipV = value; }
        }

        /// <summary>
        /// 左右反転
        /// </summary>
        private bool isFlipH = false;

        /// <summary>
        /// 左右反転
        /// </summary>
        public bool IsFlipH
        {
            get { return this.isFlipH; }
            set { this.isFlipH = value; }
        }
    }
}
