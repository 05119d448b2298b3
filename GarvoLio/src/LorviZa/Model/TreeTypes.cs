namespace LorviZa.Model
{
    /// <summary>
    /// ツリータイプ
    /// </summary>
    public enum TreeTypes
    {
        /// <summary> 指定しない </summary>
        ALL,

        /// <summary> レイアウトのみ </summary>
        Layout,

        /// <summary> システムのみ </summary>
        System,

        /// <summary> レイアウトとシステム </summary>
        LayoutAndSystem,

        /// <summary> 図面 </summary>
        Drawing,
        // Names that callers in the other projects use, where no member above means the same
        COLLECTION,
        Contents,
        Device,
        DeviceList,
        DeviceType,
        DimensionActive,
        DimensionContentArea,
        DimensionSim,
        DimensionView,
        EMPTY,
        FmpOutput,
        Global,
        Group,
        Layer,
        MAINTREE,
        MixedType,
        ModelViewer,
        None,
        Normal,
        Object,
        ObjectDiasble,
        ObjectType,
        Organization,
        Output,
        Parent,
        Parts,
        Project,
        Projector,
        SceneType,
        Simulation,
        StageSim,
        TreeObject,
        TreeView3DSim,
        Unknown,
    }
}
