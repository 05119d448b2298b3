namespace LorviZa.Model
{
    /// <summary>
    /// ストラクチャータイプ．
    /// </summary>
    public enum StructureTypes
    {
        /// <summary> スクリーンを表す構造物に割り当てる値． </summary>
        Screen = 0,

        /// <summary> キューブを表す構造物に割り当てる値． </summary>
        Cube = 1,

        /// <summary> スフィアを表す構造物に割り当てる値． </summary>
        Sphere = 2,

        /// <summary> シリンダーを表す構造物に割り当てる値． </summary>
        Cylinder = 3,

        /// <summary> ピラミッドを表す． </summary>
        Pyramid = 4,

        /// <summary> コーンを表す．　</summary>
        Cone = 5,

        /// <summary> トライアングルを表す． </summary>
        Triangle = 6,

        /// <summary> トーラスを表す． </summary>
        Torus = 7,

        /// <summary> ドローイングを表す． </summary>
        Drawing = 8,

        /// <summary> 矩形(Prism)を表す． </summary>
        Rectangle = 9,

        /// <summary> ユーザ入力したデータの構造物である． </summary>
        User = 10,

        /// <summary> ステージ構造物． </summary>
        Stage = 11,

        /// <summary> 平面構造物． </summary>
        Plane = 12,

        /// <summary> 図面構造物． </summary>
        Diagram = 13,

        /// <summary> 読み込みで作成された構造物． </summary>
        Import = 14,

        /// <summary> GeoSim読み込みで作成された構造物． </summary>
        GeoSimImport = 15,

        /// <summary> Gridの定義． </summary>
        Properties = 16,

        /// <summary> 人型． </summary>
        Human = 17,
        // Names that callers in the other projects use, where no member above means the same
        Arc = 18,
        Balcony = 19,
        Chair = 20,
        ExternalObject = 21,
        FakeRiver = 22,
        FloorDiagram = 23,
        HeadSphere = 24,
        ImageMarker = 25,
        Light = 26,
        LightStandFace = 27,
        None = 28,
        Polygon = 29,
        RainEave = 30,
        Spotlight = 31,
        ToFloor = 32,
        Unknown = 33,
        Wall = 34,
        defaultstructure = 35,
        ShieldPlane = 36,
        Stroke = 37,
        // Prop shapes, which UpdateObjectMsg never clamps to the stage, unlike Sphere..Torus
        PropSphere = 38,
        PropCylinder = 39,
        PropCone = 40,
        PropPyramid = 41,
        PropTorus = 42,
    }
}
