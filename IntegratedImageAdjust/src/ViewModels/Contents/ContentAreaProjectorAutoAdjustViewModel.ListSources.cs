using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Newtonsoft.Json;
using LorviZa.Model;
using LorviZa.ViewModels.Common;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Text.Unicode;
using System.Windows;
using Wpf.Ui.Common.Interfaces;

namespace LorviZa.ViewModels.Contents {
    /// <summary>
    /// Content程投影傻瓜调整页面ViewModel类
    /// </summary>
    public partial class ContentAreaProjectorAutoAdjustViewModel : BasePageViewModel, INavigationAware {

        /// <summary>
        /// IP地址下拉条数据源
        /// </summary>
        [ObservableProperty]
        [NotNull]
        private ObservableCollection<ComDeviceItem> comDeviceList = new ObservableCollection<ComDeviceItem>();

        /// <summary>
        /// IP地址下拉所选项
        /// </summary>
        [ObservableProperty]
        [NotNull]
        private ComDeviceItem comDeviceSelectItem = new ComDeviceItem();

        /// <summary>
        /// 自动调整-检测列表数据源
        /// </summary>
        [ObservableProperty]
        [NotNull]
        private ObservableCollection<AutoAdjustDetectionItem> autoAdjustDetectionList = new ObservableCollection<AutoAdjustDetectionItem>();

#if false // duplicate piece: the copy built is in ContentAreaProjectorAutoAdjustViewModel.cs
        /// <summary>
        /// TAB页面Index
        /// </summary>
        [ObservableProperty]
        private int tabSelectIndex;

        /// <summary>
        /// IP地址列表SelectIndex
        /// </summary>
        [ObservableProperty]
        private int cameraListSelectIndex;

        /// <summary>
        /// Geometric Correction-Automatic单选项
        /// </summary>
        [ObservableProperty]
        private bool isAutomaticChecked;

        /// <summary>
        /// Geometric Correction-Manual单选项
        /// </summary>
        [ObservableProperty]
        private bool isManualChecked;

        /// <summary>
        /// Geometric Correction-Last单选项
        /// </summary>
        [ObservableProperty]
        private bool isLastChecked;

        /// <summary>
        /// Geometric Correction-(Manual)按钮是否可用
        /// </summary>
        [ObservableProperty]
        private bool isManualEnabled;

        /// <summary>
        /// Geometric Correction-(Last)按钮是否可用
        /// </summary>
        [ObservableProperty]
        private bool isLastEnabled;

        /// <summary>
        /// Exposure开关量
        /// </summary>
        [ObservableProperty]
        private bool isExposureEnable;

        /// <summary>
        /// ExposureMin值
        /// </summary>
        [ObservableProperty]
        private int cameraUnitsMin;

        /// <summary>
        /// ExposureMax值
        /// </summary>
        [ObservableProperty]
        private int cameraUnitsMax;

        /// <summary>
        /// .NumProjection单选框
        /// </summary>
        [ObservableProperty]
        private bool isNumProjectionChecked;
#endif

        /// <summary>
        /// 堆片数据列表
        /// </summary>
        [ObservableProperty]
        [NotNull]
        private ObservableCollection<string> stacksList;

        /// <summary>
        /// 堆片选择的下标
        /// </summary>
        [ObservableProperty]
        [NotNull]
        private string selectStacks;

#if false // duplicate piece: the copy built is in ContentAreaProjectorAutoAdjustViewModel.cs, ContentAreaProjectorAutoAdjustViewModel.Commands.cs
        /// <summary>
        /// Monochrome开关量
        /// </summary>
        [ObservableProperty]
        private bool monochromeIsEnabled;

        /// <summary>
        /// 是否有授权
        /// </summary>
        [ObservableProperty]
        private bool isHasLicense;

        /// <summary>
        /// 是否被激活的
        /// </summary>
        [ObservableProperty]
        private bool isActivated;

        /// <summary>
        /// 自动调整坐标偏移量可见性
        /// </summary>
        [ObservableProperty]
        private bool autoZoomShiftVisible;

        /// <summary>
        ///auto adjust and lens control TabSelectIndex
        /// </summary>
        [ObservableProperty]
        private int autoLensCtrlTabSelectIndex;

        /// <summary>
        /// 页面加载时
        /// </summary>
        [RelayCommand]
        private void Loaded(object? sender) {

        }

        /// <summary>
        /// CheckBox选中操作
        /// </summary>
        [RelayCommand]
        private void FilterChecked(dynamic sender) {

        }

        /// <summary>
        /// 选择Option
        /// </summary>
        [RelayCommand]
        private void FilterOption(dynamic sender) {

        }

        /// <summary>
        /// 执行自动调整
        /// </summary>
        /// <returns>无</returns>
        [RelayCommand]
        private void StartAutoAdjust(dynamic? xxParamForAdd) {

        }

        /// <summary>
        /// Zoom移动
        /// </summary>
        [RelayCommand]
        private void Zoom(dynamic sender) {

        }

        /// <summary>
        /// 查找IP对应的相机列表
        /// </summary>
        [RelayCommand]
        public void LoadCameraList(dynamic sender) {

        }

        /// <summary>
        /// 连接IP
        /// </summary>
        /// <returns>无</returns>
        [RelayCommand]
        private void LinkedToDevice(dynamic sender) {

        }

        /// <summary>
        /// 跳转到指定Camera
        /// </summary>
        /// <returns>无</returns>
        [RelayCommand]
        private void NavigateToCamera(dynamic? parameter) {

        }

        /// <summary>
        /// AutoAdjust的tab单击
        /// </summary>
        [RelayCommand]
        private void AutoAdjustTabItemClick(dynamic? parameter) {

        }

        /// <summary>
        /// 选择AutoAdjust的tab
        /// </summary>
        [RelayCommand]
        private void AutoAdjustTabIteSelection(dynamic? parameter) {

        }

        /// <summary>
        /// Exposure关闭
        /// </summary>
        [RelayCommand]
        private void ExposureFailure(dynamic? parameter) {

        }

        /// <summary>
        /// .NumProjection勾选事件
        /// </summary>
        [RelayCommand]
        private void NumProjectionChecked(dynamic sender) {

        }
#endif
    }
}
