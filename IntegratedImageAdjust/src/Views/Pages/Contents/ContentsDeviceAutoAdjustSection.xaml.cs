/*
 * Drives the automatic-adjust section of a page: the view model gets callbacks to set radio
 * buttons and refresh the detection grid, and is the page's DataContext. Exposure either hands
 * setup to the view model in automatic mode, or in manual mode triggers the selected camera and
 * navigates to a reused ImagesPage. Leaving for that page disables the right panel's layout and
 * adjust buttons, and UiPage_Loaded enables them again. Camera settings reload on each load except
 * the one flagged as a return from ImagesPage. An AutoAdjustDispose message on the weak messenger
 * disposes the page.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.Common;
using LorviZa.Controller;
using LorviZa.IntegratedImageAdjust;
using LorviZa.Model;
using LorviZa.Utilities;
using LorviZa.ViewModels.Contents;
using LorviZa.ViewModels.Messager;
using LorviZa.Views.Pages.Camera;
using LorviZa.Views.Windows;
using Wpf.Ui.Controls;
using static LorviZa.Controller.ProjectManager;
using IIAController.Controller;

#nullable disable

namespace LorviZa.Views.Pages.Contents
{
  public partial class ContentsDeviceAutoAdjustSection : UiPage, IDisposable, IStyleConnector
  {
    private ContentsDeviceAutoAdjustSectionViewModel _viewModel = new ContentsDeviceAutoAdjustSectionViewModel();
    private bool isExposure = false;
    /// <summary>
    /// When true at the next Loaded, the camera settings reload is skipped; Loaded resets it, so it
    /// covers one load only.
    /// </summary>
    private bool _isFromImagesPage = false;
    /// <summary>
    /// Tracks the camera combo box dropdown, so wheel and key previews are swallowed only while it
    /// is closed.
    /// </summary>
    private bool isDropDownOpen = false;
    /// <summary>
    /// Created on the first manual exposure and reused afterwards, so only its view model fields
    /// are refreshed per visit.
    /// </summary>
    private ImagesPage _manualCamSetupPage;

    public bool IsFromImagesPage
    {
      get => this._isFromImagesPage;
      set => this._isFromImagesPage = value;
    }

    public ContentsDeviceAutoAdjustSection()
    {
      // These callbacks let the view model set radio buttons and refresh the grid, which it cannot
      // reach itself.
      this._viewModel.UpdateLayoutType = new Action<int>(this.UpdateLayoutType);
      this._viewModel.UpdateHorVerMode = new Action<bool>(this.UpdateHorVerMode);
      this._viewModel.RefreshDataGrid = new Action(this.RefreshDetectionGrid);
      this._viewModel.UpdateColorModel = new Action<int>(this.UpdateColorModel);
      this.DataContext = this._viewModel;
      // blnInit is true only while InitializeComponent runs, so view model code reading it can
      // tell the construction phase apart.
      this._viewModel.blnInit = true;
      this.InitializeComponent();
      this._viewModel.blnInit = false;
      // The weak registration does not keep the page alive; the message handler simply calls
      // Dispose on it.
      WeakReferenceMessenger.Default.Register<ContentsDeviceAutoAdjustSection, string, string>(this, MessageToken.AutoAdjustDispose, (o, m) => o.Dispose());
    }

    private void UpdateHorVerMode(bool blnIsHorMode)
    {
      if (blnIsHorMode)
        this.rBtnHorMode.IsChecked = new bool?(true);
      else
        this.rBtnVerMode.IsChecked = new bool?(true);
    }

    private void UpdateColorModel(int type)
    {
      // Values 0, 1 and 2 match the SetColorMode values sent by the Checked handlers below; any
      // other value leaves the buttons unchanged.
      switch (type)
      {
        case 0:
          this.redColor.IsChecked = new bool?(true);
          break;
        case 1:
          this.redMonochrome.IsChecked = new bool?(true);
          break;
        case 2:
          this.redGraycode.IsChecked = new bool?(true);
          break;
      }
    }

    public void Dispose()
    {
      this._viewModel.IsActive = false;
      this._viewModel.IsLoad = false;
      this.DataContext = null;
    }

    private void ComboBox_DropDownOpened(object sender, EventArgs e) => this.isDropDownOpen = true;

    private void ComboBox_DropDownClosed(object sender, EventArgs e) => this.isDropDownOpen = false;

    private void cmbCamera_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
    {
      // While the dropdown is closed, marking the event handled stops the wheel from reaching the
      // combo box.
      if (this.isDropDownOpen)
        return;
      e.Handled = true;
    }

    private void cmbCamera_PreviewKeyBoard(object sender, KeyboardEventArgs e)
    {
      if (this.isDropDownOpen)
        return;
      e.Handled = true;
    }

    private void UpdateLayoutType(int layoutType)
    {
    }

    private void UiPage_Unloaded(object sender, RoutedEventArgs e) => this._viewModel.IsLoad = false;

    private void Exposure_Click(object sender, RoutedEventArgs e)
    {
      // Automatic mode stays on this page; the manual branch triggers the camera and navigates
      // away.
      if (this._viewModel.IsAutomaticChecked)
      {
        this._viewModel.AutoSetUpToCamera();
      }
      else
      {
        // With an empty camera ID no capture starts, but navigation still happens with that empty
        // ID.
        if (!string.IsNullOrEmpty(this._viewModel.ComDeviceSelectItem.CameraID))
        {
          CameraController controller = (CameraController) ProjectManager.GetInstance().GetController(ControllerType.CameraController, this._viewModel.ComDeviceSelectItem.CameraID);
          CameraObject mObject = MasterDataManager.Default.GetObject(this._viewModel.ComDeviceSelectItem.CameraID) as CameraObject;
          try
          {
            // A camera with no master-data object is logged and the method returns before
            // navigating or clearing IsLastEnabled.
            if (mObject == null)
              throw new InvalidOperationException(DebugInfo.FormatMessage("cameraInfo is null", Array.Empty<object>()));
          }
          catch (InvalidOperationException ex)
          {
            LogUtils.Error(ex);
            return;
          }
          // The GiGE device type starts a live stream; every other type captures a single frame.
          if (mObject.CameraInfo.DeviceType == CameraTypes.GiGE)
            controller.StartCameraLive();
          else
            controller.NikonCaptureOneFrame();
        }
        this.isExposure = true;
        if (this._manualCamSetupPage == null)
        {
          this._manualCamSetupPage = new ImagesPage();
          this._manualCamSetupPage.Type = 0;   // auto adjust, as ContentAreaProjectorAutoAdjustPage passes
          this._manualCamSetupPage.BackToPage = this;
        }
        // These are reassigned on every visit because the page instance is reused; ObjectId feeds
        // both ObjectId and ContentAreaID.
        this._manualCamSetupPage._vm.CameraID = this._viewModel.ComDeviceSelectItem.CameraID;
        this._manualCamSetupPage._vm.IsLiveMode = false;
        this._manualCamSetupPage._vm.ObjectId = this._viewModel.ObjectId;
        this._manualCamSetupPage._vm.ContentAreaID = this._viewModel.ObjectId;
        this._manualCamSetupPage._vm.UpdateShowData();
        // The panel's buttons stay disabled while on ImagesPage; UiPage_Loaded re-enables them on
        // return.
        RightFloatingWindow service = App.GetService<RightFloatingWindow>();
        if (service != null && service.WorkAreaRight.Content is ContentsDeviceRightPanel content)
        {
          content.ViewModel.AutoLayoutEnable = false;
          content.ViewModel.AutoAdjustEnable = false;
          content.ViewModel.ManualAdjustEnable = false;
        }
        // Saves the combo box's current index into the view model before the page is left.
        this._viewModel.SelectIndex = this.ComDevice.SelectedIndex;
        this.NavigationService.Navigate(this._manualCamSetupPage);
      }
      // Reached by both branches, but not after the early return for a missing camera object.
      this._viewModel.IsLastEnabled = false;
    }

    private void Detection_Click(object sender, RoutedEventArgs e)
    {
      if (!this._viewModel.CheckedPJShutterOrStandBy())
        return;
      // Camera ID "1" runs StartDetection; any other ID runs AutoAdjustToCamera with that ID.
      if (this._viewModel.ComDeviceSelectItem.CameraID.Equals("1"))
        this._viewModel.StartDetection();
      else
        this._viewModel.AutoAdjustToCamera(this._viewModel.ComDeviceSelectItem.CameraID);
      // After starting, the shared gamma object is reset: gamma 2.2, camera index 0, type 0 and an
      // empty file list. This is skipped when no gamma object exists.
      if (CommonGlobal.gammaObject == null)
        return;
      CommonGlobal.gammaObject.IsLoad = false;
      CommonGlobal.gammaObject.AllGammaValue = 2.2;
      CommonGlobal.gammaObject.CameraIndex = 0;
      CommonGlobal.gammaObject.Type = 0;
      CommonGlobal.gammaObject.JsonFileObjects.Clear();
    }

    private void UiPage_Loaded(object sender, RoutedEventArgs e)
    {
      this.isExposure = false;
      CommonGlobal.IsFromAutoAdjust = false;
      RightFloatingWindow service = App.GetService<RightFloatingWindow>();
      if (service != null && service.WorkAreaRight.Content is ContentsDeviceRightPanel content)
      {
        content.ViewModel.AutoLayoutEnable = true;
        content.ViewModel.AutoAdjustEnable = true;
        content.ViewModel.ManualAdjustEnable = true;
      }
      // Settings reload only on a fresh entry; the flag is then cleared so later loads reload
      // again.
      if (!this._isFromImagesPage)
        this._viewModel.GetCameraSettingFromPre();
      this._isFromImagesPage = false;
    }

    private void RefreshDetectionGrid()
    {
      this.AutoAdjustDetectionGrid.Items.Refresh();
    }

    private void DataGrid_Loaded(object sender, RoutedEventArgs e)
    {
      // Only the first tab lets the grid's load trigger the view model's loaded step.
      if (this._viewModel.TabSelectIndex != 0)
        return;
      this._viewModel.loaded();
    }

    private void DataGrid_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
      // Hit-tests the click point and walks up to the enclosing DataGridCell; clicks outside any
      // cell do nothing.
      HitTestResult hitTestResult = VisualTreeHelper.HitTest(this.AutoAdjustDetectionGrid, e.GetPosition(this.AutoAdjustDetectionGrid));
      if (hitTestResult == null)
        return;
      DataGridCell parent = hitTestResult.VisualHit.GetParent<DataGridCell>();
      if (parent == null)
        return;
      object dataContext = parent.DataContext;
      DataGridColumn column = this.AutoAdjustDetectionGrid.Columns[parent.Column.DisplayIndex];
      if (!(dataContext is AutoAdjustDetectionItem))
        return;
      AutoAdjustDetectionItem adjustDetectionItem = dataContext as AutoAdjustDetectionItem;
      if (adjustDetectionItem == null)
        return;
      // DisplayIndex is the on-screen position, so reordering columns changes which one reacts.
      // Column 2 shows the exposure error for a failed exposure, and column 1 shows the localized
      // reliability error text joined with CRLF.
      if (parent.Column.DisplayIndex == 2)
      {
        if (!adjustDetectionItem.ExposureStatus.Equals("O_CA_CLIST_ExposureAdjust_Failure"))
          return;
        MessageBoxWindow.ShowErrorDialog(null, ErrorCode.CAM_ExposureErrorCode);
      }
      else
      {
        if (parent.Column.DisplayIndex != 1 || !adjustDetectionItem.Detection.Equals("O_CA_CL_Reliability_Error"))
          return;
        MessageBoxWindow.ShowDialog(null, MessageBoxWindow.IconType.Error, LanguageUtils.GetLanguageText("EM_O_DetectionPointFailError_Title"), LanguageUtils.GetLanguageText("EM_O_DetectionPointFailError_Happen") + "\r\n" + LanguageUtils.GetLanguageText("EM_O_DetectionPointFailError_Approach"));
      }
    }

    private void ColorMode_Checked(object sender, RoutedEventArgs e)
    {
      // This handler acts only while IsLoad is true, which Unloaded clears.
      if (!this._viewModel.IsLoad)
        return;
      this._viewModel.SetColorMode(0);
    }

    private void Monochrome_Checked(object sender, RoutedEventArgs e)
    {
      this._viewModel.SetColorMode(1);
    }

    private void Graycode_Checked(object sender, RoutedEventArgs e) => this._viewModel.SetColorMode(2);

    private void DetectResultScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
    {
      // Chains scrolling outward: at the edge in the wheel's direction the event is handled and
      // re-raised on the nearest ancestor ScrollViewer. Example: offset 0 and Delta 120 forwards
      // it; mid-content scrolls the inner viewer normally.
      ScrollViewer scrollViewer = (ScrollViewer) sender;
      bool scrollingUp = e.Delta > 0;
      bool atTop = scrollViewer.VerticalOffset == 0.0;
      bool atBottom = scrollViewer.VerticalOffset >= scrollViewer.ScrollableHeight;
      if (scrollingUp && atTop || !scrollingUp && atBottom)
      {
        e.Handled = true;
        DependencyObject parent;
        // Walks the visual parents until a ScrollViewer or the root; the null-conditional skips
        // raising when none is found.
        for (parent = VisualTreeHelper.GetParent(scrollViewer); parent != null && !(parent is ScrollViewer); parent = VisualTreeHelper.GetParent(parent))
          ;
        (parent as ScrollViewer)?.RaiseEvent(new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
        {
          RoutedEvent = UIElement.MouseWheelEvent
        });
      }
    }
  }
}
