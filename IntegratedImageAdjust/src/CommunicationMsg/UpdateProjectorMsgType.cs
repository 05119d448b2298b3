/*
 * Lists the kinds of projector update message. Each member carries a Description attribute from
 * System.ComponentModel with a Japanese label for that kind of update.
 */
using System.ComponentModel;

namespace LorviZa.CommunicationMsg;

/// <summary>
/// No member has an explicit value, so they number from 0 in declaration order: ProjectorType is 0
/// and GeoSaveIndex is 12. Inserting or reordering members shifts every later number.
/// </summary>
public enum UpdateProjectorMsgType
{
    [Description("プロジェクタータイプ更新")]
    UpdateProjectorMsgType_ProjectorType, // カスタマイズされたプロジェクタータイプ

    [Description("レンズタイプ更新")]
    UpdateProjectorMsgType_LensType, // カスタマイズされたレンズタイプ

    [Description("外観更新")]
    UpdateProjectorMsgType_Appearance, // カスタマイズされた外観

    [Description("照度更新")]
    UpdateProjectorMsgType_Illuminance,

    [Description("レンズ回転更新")]
    UpdateProjectorMsgType_LensRotate,

    [Description("画像表示方向更新")]
    UpdateProjectorMsgType_ImageDirection,

    [Description("投射方式更新")]
    UpdateProjectorMsgType_ProjectionMethod,

    [Description("投写距離更新")]
    UpdateProjectorMsgType_DistanceMin,

    [Description("レンズシフト(V)更新")]
    UpdateProjectorMsgType_LensShiftV,

    [Description("レンズシフト(H)更新")]
    UpdateProjectorMsgType_LensShiftH,

    [Description("レンズズーム更新")]
    UpdateProjectorMsgType_LensZoom,

    [Description("装置名更新")]
    UpdateProjectorMsgType_ShowName,

    [Description("幾何補正ファイルの保存インデックスを更新")]
    UpdateProjectorMsgType_GeoSaveIndex,
}
