using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using LorviZa.Model;
using LorviZa.Service;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Contents;
using LorviZa.ViewModels.Camera;
using System.CodeDom.Compiler;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Net.Sockets;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using Wpf.Ui.Common;
using Wpf.Ui.Common.Interfaces;

namespace LorviZa.ViewModels
{
    public partial class ContentAreaProjectorAutoAdjustViewModel : BasePageViewModel, INavigationAware
    {
        #region Attributes

#if false // duplicate piece: the copy built is in ContentAreaProjectorAutoAdjustViewModel.cs
        /// <summary>
        /// Backing fields marked [ObservableProperty] are turned by CommunityToolkit.Mvvm into
        /// public properties that raise change notifications, so the view binds to the generated
        /// property names, not to these fields.
        /// </summary>
        [ObservableProperty]
        ObservableCollection<CameraInfoItem> cameraList;

        [ObservableProperty]
        ObservableCollection<CameraLayoutSetting> cameraSettingList;

        [ObservableProperty]
        string statusMsg;
#endif

        [ObservableProperty]
        SymbolRegular hintMsgIcon;

#if false // duplicate piece: the copy built is in ContentAreaProjectorAutoAdjustViewModel.cs
        [ObservableProperty]
        Brush iconColor;

        [ObservableProperty]
        bool isHorizontalMode;

        [ObservableProperty]
        bool horModeEnabled;

        [ObservableProperty]
        bool verModeEnabled;

        [ObservableProperty]
        bool normalModeEnabled;

        [ObservableProperty]
        bool r360ModeEnabled;

        [ObservableProperty]
        bool oneByoneEnabled;

        /// <summary>
        /// Layout type is held as a plain integer, so its meaning is set by the handlers that read
        /// it.
        /// </summary>
        [ObservableProperty]
        int layoutType;

        [ObservableProperty]
        bool autoBtnEnable;

        [ObservableProperty]
        bool camUnitsEnabled;

        [ObservableProperty]
        bool radioBtnEnabled;

        [ObservableProperty]
        bool isColorModeChecked;

        [ObservableProperty]
        System.Collections.ObjectModel.ObservableCollection<PjLayout> detectionList;

        [ObservableProperty]
        ObservableCollection<AutoAdjustPageContentModel> cameraInfoOutPutResults;

        [ObservableProperty]
        bool detectionBtnEnable;

        [ObservableProperty]
        bool showDetectResult;

        [ObservableProperty]
        int tabSelectIndex;

        [ObservableProperty]
        ObservableCollection<ComDeviceItem> comDeviceList;

        [ObservableProperty]
        ComDeviceItem comDeviceSelectItem;

        [ObservableProperty]
        System.Collections.ObjectModel.ObservableCollection<AutoAdjustDetectionItem> autoAdjustDetectionList;

        /// <summary>
        /// Minimum and maximum of the camera unit count, kept as separate properties so the view
        /// can bind its input limits to them.
        /// </summary>
        [ObservableProperty]
        int cameraUnitsMin;

        [ObservableProperty]
        int cameraUnitsMax;

        [ObservableProperty]
        int cameraListSelectIndex;
#endif
        #endregion

        #region Command
#if false // duplicate piece: the copy built is in ContentAreaProjectorAutoAdjustViewModel.cs, ContentAreaProjectorAutoAdjustViewModel.Commands.cs
        /// <summary>
        /// The toolkit generates LoadedCommand from this method; it reacts only to a TextBox named
        /// "txtEditSettingName" and ignores every other sender.
        /// </summary>
        [RelayCommand]
        private void Loaded(object sender)
        {
            // Focus comes before SelectAll so the selected name is highlighted in the focused box
            // and typing replaces it at once.
            if (sender is TextBox && (sender as TextBox).Name == "txtEditSettingName")
            {
                (sender as TextBox).Focus();
                (sender as TextBox).SelectAll();
            }
        }

        [RelayCommand]
        private void LoadCameraList(object sender)
        {
            // Each command only forwards its argument to a handler attached elsewhere in the page;
            // with no handler attached the null-conditional call makes the command do nothing.
            ContentAreaLoadCameraListEvent?.Invoke(sender);
        }

        [RelayCommand]
        private void AutoPlacementAndLink()
        {
            ContentAreaAutoPlacementAndLinkEvent?.Invoke();
        }

        [RelayCommand]
        private void LinkedToDevice(object se)
        {
            ContentAreaLinkedToDeviceEvent?.Invoke(se);
        }

        /// <summary>
        /// The argument is passed through unchanged, so the handler decides how to read it.
        /// </summary>
        [RelayCommand]
        private void NavigateToCamera(object se)
        {
            //カメラ制御に飛ぶ。
            ContentAreaNavigateToCameraEvent?.Invoke(se);
        }

        [RelayCommand]
        private void StartAutoAdjust(object se)
        {
            ContentAreaStartAutoAdjustEvent?.Invoke(se);
        }

        [RelayCommand]
        private void OpenContentArea(object se)
        {
            //コンテンツエリアへの遷移
            ContentAreaOpenContentAreaEvent?.Invoke(se);
        }

        [RelayCommand]
        private void FilterChecked(object cb)
        {
            ContentAreaFilterCheckedEvent?.Invoke(cb);
        }

        [RelayCommand]
        private void FilterOption(object option)
        {
            ContentAreaFilterOptionEvent?.Invoke(option);
        }

        [RelayCommand]
        private void Zoom(object se)
        {
            ContentAreaZoomEvent?.Invoke(se);
        }

        /// <summary>
        /// The index arrives as object from the command parameter and is forwarded unconverted; the
        /// handler must cast it.
        /// </summary>
        [RelayCommand]
        private void AutoAdjustTabItemClick(object index)
        {
            ContentAreaAutoAdjustTABItemClickEvent?.Invoke(index);
        }
#endif
        #endregion
    }
}
