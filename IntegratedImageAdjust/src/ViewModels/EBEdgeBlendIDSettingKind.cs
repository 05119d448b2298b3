namespace LorviZa.ViewModels
{
    /// <summary>
    /// Setting codes passed as the type of EdgeBlendingController.SendProjectorRmiaEBBLAllManualInfoCmd for one
    /// edge (middle digit: 1 left, 2 upper, 3 right, 4 lower), the same codes the onsite edge blending and
    /// black level pages send: 13x01 edge enable, 25x02 black level free shape.
    /// </summary>
    public enum EBEdgeBlendIDSettingKind : uint
    {
        LinkedEBSet_Left = 13101,
        LinkedEBSet_Upper = 13201,
        LinkedEBSet_Right = 13301,
        LinkedEBSet_Lower = 13401,
        BLLevel_SetFreeShape_Left = 25102,
        BLLevel_SetFreeShape_Upper = 25202,
        BLLevel_SetFreeShape_Right = 25302,
        BLLevel_SetFreeShape_Lower = 25402,
    }
}
