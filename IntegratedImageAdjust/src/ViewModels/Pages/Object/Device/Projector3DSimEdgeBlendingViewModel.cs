/*
 * Edits edge blending for one projector. UpdateShowData finds the projector's first edge-blending
 * entry, or adds a new one, and copies its switch, mode and edge flags into bindable properties.
 * After that, OnPropertyChanged passes each user change into that entry, to the projector's
 * controller and to the panel service. Two flags stop this forwarding: one while stored values are
 * being loaded, and one while a cancelled edge toggle is being undone. UpdateShowData must run
 * first, because it sets the projector id and the entry that every later change writes to.
 */
using System;
using CommunityToolkit.Mvvm.ComponentModel;
using IIAController.Controller;
using LorviZa.Controller;
using LorviZa.IntegratedImageAdjust;
using LorviZa.Model;
using LorviZa.Utilities;
using LorviZa.ViewModels.Common;
using LorviZa.Views.Pages.Object.Device;
using LorviZa.Views.Windows;

namespace LorviZa.ViewModels.Pages.Object.Device
{
    /// <summary>
    /// プロジェクター シミュレーション設定EdgeBlending画面
    /// (the page's DataContext for a 3D projector: the blend switch, mode and edges are kept in the
    /// projector's first edge-blending entry and sent to its controller and to
    /// Projector3DSimEdgeBlendingPanel, which does the edge-blend adjustment itself)
    /// </summary>
    public partial class Projector3DSimEdgeBlendingViewModel : BasePageViewModel
    {
        /// <summary>
        /// Language-resource keys for the reset confirmation dialog that ShowEdge shows.
        /// </summary>
        private const String O_FMP_Msg1 = "O_FMP_Msg1";
        private const String O_FMP_Msg2 = "O_FMP_Msg2";
        private const String GL_Reset = "GL_Reset";
        private const String GL_Cancel = "GL_Cancel";

        // ブレンド有効設定
        [ObservableProperty]
        private bool _isEbEnable;

        // 調整モード
        [ObservableProperty]
        private int _modeIdx;

        /// <summary>
        /// One flag per edge; each change goes through ShowEdge with that edge's location index.
        /// </summary>
        [ObservableProperty]
        private bool _isShowLeft;

        [ObservableProperty]
        private bool _isShowUpper;

        [ObservableProperty]
        private bool _isShowRight;

        [ObservableProperty]
        private bool _isShowLower;

        /// <summary>
        /// UpdateShowData points this at the projector's first edge-blending entry, or adds it as
        /// that entry.
        /// </summary>
        private EdgeBlendingAdjustData _ebAdjustData = new EdgeBlendingAdjustData();
        /// <summary>
        /// Empty until UpdateShowData runs; OnPropertyChanged uses it to look up the controller.
        /// </summary>
        private string _projectorObjId = string.Empty;
        /// <summary>
        /// True while UpdateShowData copies stored values into the properties, so OnPropertyChanged
        /// ignores those changes.
        /// </summary>
        private bool _outputChanged = false;
        /// <summary>
        /// True while ShowEdge undoes a cancelled toggle, so the undo does not re-enter ShowEdge
        /// and ask again.
        /// </summary>
        private bool _isPassiveFlg = false;

        /// <summary>
        /// 表示更新
        /// </summary>
        public override void UpdateShowData(string strObjId)
        {
            // The id is stored before the lookup, so it is kept even when the object is not a
            // projector.
            _projectorObjId = strObjId;
            var projectorObj = MasterDataManager.Default.GetObject(strObjId) as ProjectorObject;
            if (projectorObj == null)
            {
                // For an unknown id or a non-projector object, the properties and _ebAdjustData
                // keep their previous values.
                return;
            }
            if (projectorObj.AdjustInfo.EbHistory.AdjustDataList.Count > 0)
            {
                // Loading the stored settings under _outputChanged sends nothing to the device.
                _outputChanged = true;
                // Only the first entry in the list is used.
                _ebAdjustData = (EdgeBlendingAdjustData)projectorObj.AdjustInfo.EbHistory.AdjustDataList[0];
                IsEbEnable = _ebAdjustData.EbSetting.Enable;
                ModeIdx = _ebAdjustData.EbSetting.ControlMode;
                // Only the left location is checked; if it is null, all four edge flags keep their
                // current values.
                if (_ebAdjustData.EbLocationL != null)
                {
                    IsShowLeft = _ebAdjustData.EbLocationL.Enable;
                    IsShowUpper = _ebAdjustData.EbLocationT.Enable;
                    IsShowRight = _ebAdjustData.EbLocationR.Enable;
                    IsShowLower = _ebAdjustData.EbLocationB.Enable;
                }
                // Cleared here so that later user changes are sent again.
                _outputChanged = false;
            }
            else
            {
                // A projector with no edge blending entry gets one with the current defaults and
                // four edges, the entry Projector3DSimEdgeBlendingPanel then edits.
                _ebAdjustData = new EdgeBlendingAdjustData();
                // Only the switch state is copied; ModeIdx is not, and each edge starts from
                // EdgeBlendingLocation's defaults.
                _ebAdjustData.EbSetting.Enable = IsEbEnable;
                _ebAdjustData.EbLocationL = new EdgeBlendingLocation();
                _ebAdjustData.EbLocationT = new EdgeBlendingLocation();
                _ebAdjustData.EbLocationR = new EdgeBlendingLocation();
                _ebAdjustData.EbLocationB = new EdgeBlendingLocation();
                _ebAdjustData.AdjustDataType = AdjustDataTypes.EdgeBlendingData;
                // The history's current type is set only here; the stored-entry branch leaves it
                // as it is.
                projectorObj.AdjustInfo.EbHistory.CurrentAdjustDataType = AdjustDataTypes.EdgeBlendingData;
                projectorObj.AdjustInfo.EbHistory.AdjustDataList.Add(_ebAdjustData);
            }
        }

        /// <summary>
        /// プロパティ変更時の処理
        /// </summary>
        protected override void OnPropertyChanged(System.ComponentModel.PropertyChangedEventArgs e)
        {
            // The base call comes first, so bindings are notified even when the device update
            // below is skipped.
            base.OnPropertyChanged(e);
            if (_outputChanged || _isPassiveFlg) return;

            // パネルの更新
            var panel = App.GetService<Projector3DSimEdgeBlendingPanel>();

            switch (e.PropertyName)
            {
                // ブレンド有効: 1 on, 0 off; the edges are shown again only in manual mode (ModeIdx 0).
                case nameof(IsEbEnable):
                    _ebAdjustData.EbSetting.Enable = IsEbEnable;
                    // Sent only when the controller registered for this projector id is a
                    // ProjectorController.
                    if (ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, _projectorObjId) is ProjectorController projectorController)
                    {
                        projectorController.SetBlendMode(IsEbEnable ? 1 : 0);
                    }
                    if (panel != null)
                    {
                        for (int location = 0; location < 4; location++)
                        {
                            // Example: LineFlg 0b0101 with blending on and ModeIdx 0 enables left
                            // (bit 0) and right (bit 2); turning blending off disables all four
                            // edges.
                            panel.SetEdgeBlendingAreaEnable(location, IsEbEnable && ModeIdx == 0 && (panel.LineFlg & (1 << location)) != 0);
                        }
                        if (IsEbEnable)
                        {
                            panel.UpdateProjectingMarkers();
                        }
                        panel.SetBackgroundImage(IsEbEnable);
                    }
                    break;

                // 調整モード: 0 manual, any other value automatic, each with its own blend image.
                case nameof(ModeIdx):
                    _ebAdjustData.EbSetting.ControlMode = ModeIdx;
                    _ebAdjustData.ImagePath = ModeIdx == 0 ? "manual_Edgeblending.png" : "ContentEdgeBlend.png";
                    if (panel != null)
                    {
                        for (int location = 0; location < 4; location++)
                        {
                            // Unlike the IsEbEnable case, this ignores the blend switch: in manual
                            // mode the marked edges are enabled even when blending is off.
                            panel.SetEdgeBlendingAreaEnable(location, ModeIdx == 0 && (panel.LineFlg & (1 << location)) != 0);
                        }
                        // The background is shown as enabled whatever IsEbEnable is; UploadData
                        // runs after the areas are updated.
                        panel.SetBackgroundImage(true);
                        panel.UploadData();
                    }
                    break;

                case nameof(IsShowLeft):
                    // The lambda lets ShowEdge undo this particular property after a cancelled
                    // dialog.
                    ShowEdge(0, _ebAdjustData.EbLocationL, IsShowLeft, () => IsShowLeft = false, panel);
                    break;
                case nameof(IsShowUpper):
                    ShowEdge(1, _ebAdjustData.EbLocationT, IsShowUpper, () => IsShowUpper = false, panel);
                    break;
                case nameof(IsShowRight):
                    ShowEdge(2, _ebAdjustData.EbLocationR, IsShowRight, () => IsShowRight = false, panel);
                    break;
                case nameof(IsShowLower):
                    ShowEdge(3, _ebAdjustData.EbLocationB, IsShowLower, () => IsShowLower = false, panel);
                    break;
            }
        }

        /// <summary>
        /// Shows or hides one edge (0 left, 1 upper, 2 right, 3 lower; LineFlg bit 1 &lt;&lt; location).
        /// The first edge turned on while ReloadFlg is clear asks to reset; cancel turns it off again.
        /// </summary>
        private void ShowEdge(int location, EdgeBlendingLocation ebLocation, bool isShow, Action revert, Projector3DSimEdgeBlendingPanel? panel)
        {
            // Only turning an edge on can prompt. Once ReloadFlg is set after a confirmation,
            // later edges turn on without asking.
            if (isShow && !_ebAdjustData.ReloadFlg)
            {
                bool? result = MessageBoxWindow.ShowDialog(null
                                          , LanguageUtils.GetLanguageText(O_FMP_Msg1)
                                          , LanguageUtils.GetLanguageText(O_FMP_Msg2)
                                          , LanguageUtils.GetLanguageText(GL_Reset)
                                          , LanguageUtils.GetLanguageText(GL_Cancel));
                // Only an explicit false cancels; a null result carries on as Reset.
                if (result == false)
                {
                    // The guard keeps OnPropertyChanged from handling the undo, so the entry and
                    // panel stay unchanged and the edge stays off.
                    _isPassiveFlg = true;
                    revert();
                    _isPassiveFlg = false;
                    return;
                }
                _ebAdjustData.ReloadFlg = true;
            }
            // The entry is updated even when there is no panel.
            ebLocation.Enable = isShow;
            if (panel != null)
            {
                // Example: turning location 2 on with LineFlg 0b0001 gives 0b0101; turning it off
                // again gives 0b0001.
                panel.LineFlg = isShow ? panel.LineFlg | (1 << location) : panel.LineFlg & ~(1 << location);
                panel.SetEdgeBlendingAreaEnable(location, isShow);
                panel.UpdateProjectingMarkers();

                //個別に対応中はマーカー表示・選択を有効にできない
                panel.CalcIndividualBlending();
            }
        }
    }
}
