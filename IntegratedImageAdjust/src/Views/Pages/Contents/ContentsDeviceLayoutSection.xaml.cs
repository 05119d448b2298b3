/*
 * Runs the layout section page bound to its view model. On load it shows one lazily created
 * ContentsRootPanel inside the geometry page. Wheel input over the combo box is turned into page
 * scrolling. Checkbox clicks toggle a projector's selection under a unit-count rule.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using LorviZa.IntegratedImageAdjust;
using LorviZa.Models;
using LorviZa.Utilities;
using LorviZa.ViewModels.Contents;

#nullable disable

namespace LorviZa.Views.Pages.Contents
{
  public partial class ContentsDeviceLayoutSection : Wpf.Ui.Controls.UiPage, IDisposable, IStyleConnector
  {
    private ContentsDeviceLayoutSectionViewModel _viewModel = new ContentsDeviceLayoutSectionViewModel();
    /// <summary>
    /// Created once and shown again on each later load.
    /// </summary>
    private ContentsRootPanel contentsRootPanel;
    private bool isDropDownOpen = false;

    public ContentsDeviceLayoutSection()
    {
      this.DataContext = this._viewModel;
      this.InitializeComponent();
    }

    public void Dispose()
    {
      this._viewModel.IsActive = false;
      this.DataContext = null;
    }

    private void UiPage_Loaded(object sender, RoutedEventArgs e)
    {
      // If the geometry page service cannot be resolved, no panel is shown.
      GeomtryPage service = App.GetService<GeomtryPage>();
      if (service == null)
        return;
      if (this.contentsRootPanel == null)
        this.contentsRootPanel = new ContentsRootPanel();
      service.ShowPanel(this.contentsRootPanel);
    }

    private void ComboBox_DropDownOpened(object sender, EventArgs e) => this.isDropDownOpen = true;

    private void ComboBox_DropDownClosed(object sender, EventArgs e) => this.isDropDownOpen = false;

    private void cmbFMP_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
    {
      // The wheel pages the nearest ancestor ScrollViewer even while the dropdown is open; Delta
      // -120 gives PageDown, zero or positive gives PageUp.
      if (!this.isDropDownOpen)
        e.Handled = true;
      ScrollViewer scrollViewer = Utilities.Utilities.FindAncestor<ScrollViewer>((DependencyObject) sender);
      if (scrollViewer == null)
        return;
      if (e.Delta < 0)
        scrollViewer.PageDown();
      else
        scrollViewer.PageUp();
    }

    private void cmbFMP_PreviewKeyBoard(object sender, KeyboardEventArgs e)
    {
      if (this.isDropDownOpen)
        return;
      e.Handled = true;
    }

    private void CheckBox_PreviewMouseDown(object sender, MouseButtonEventArgs e)
    {
      ContentsAreaFmpForProjectorRegistrationModel dataContext = (sender as CheckBox).DataContext as ContentsAreaFmpForProjectorRegistrationModel;
      try
      {
        if (dataContext == null)
          throw new InvalidOperationException("ContentsDeviceLayoutSection.xaml.cs CheckBox_PreviewMouseDown dataContext is null");
        // An unchecked item can be checked only when FreeUnits differs from LinkedNum. A checked
        // item can be unchecked only when FreeUnits is at least LinkedNum. For example, FreeUnits
        // 2 and LinkedNum 2 leave an unchecked item unchecked.
        if (!this._viewModel.FreeUnits.Equals(this._viewModel.LinkedNum) && !dataContext.IsProjectorChecked || this._viewModel.FreeUnits >= this._viewModel.LinkedNum && dataContext.IsProjectorChecked)
        {
          dataContext.IsProjectorChecked = !dataContext.IsProjectorChecked;
          this._viewModel.ProjectorSelectItem = dataContext;
          this._viewModel.UpdateProjectorIdToPJList();
        }
        // Handling the event suppresses the CheckBox's own toggle. A null data context throws
        // before this line, so that click is logged and left unhandled.
        e.Handled = true;
      }
      catch (InvalidOperationException ex)
      {
        LogUtils.Error(ex);
      }
    }
  }
}
