/*
 * Shows a dialog for one user data set and picks which grids are visible from a color model
 * number. The constructor builds the view model from the color model and selected index, then
 * fills in the project id and data name before binding it. On Loaded, the grids are switched for
 * model 1, 2 or 3, and the focus service enters menu mode. A CloseRequest from the view model
 * leaves menu mode and closes the window. The two buttons only set DialogResult, which ends the
 * modal ShowDialog call made by the caller.
 */
using System;
using LorviZa.ViewModels.ColorMatching;
using LorviZa.IntegratedImageAdjust;
using LorviZa.Services;
using System.Windows;
using System.Windows.Input;

namespace LorviZa.Views.Windows.ColorMatching
{
    public partial class LoadUserAdjustmentDataPopWindow : Window
    {
        private LoadUserAdjustmentDataPopWindowViewModel _viewModel;
        /// <summary>
        /// Kept so the Loaded handler can choose the grid layout after the XAML elements exist.
        /// </summary>
        private int ColorModel;

        public LoadUserAdjustmentDataPopWindow(int _colorModel, string _userDataName,string Pjid,int SelectIndex)
        {
            ColorModel = _colorModel;
            _viewModel = new LoadUserAdjustmentDataPopWindowViewModel(_colorModel, SelectIndex);
            _viewModel.PjObjId = Pjid;
            _viewModel.UserDataName = _userDataName;
            // Assigned before InitializeComponent, so the XAML bindings find the view model as
            // soon as they are created.
            this.DataContext = _viewModel;
            InitializeComponent();
            this.Loaded += AddVirtualFMPPopWindow_Loaded;
            _viewModel.CloseRequest += viewModel_CloseRequest;
        }
        private void AddVirtualFMPPopWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Any value other than 1, 2 or 3 leaves every grid at the visibility set in XAML.
            // WhiteDataGridVis is read once, at load time, so later changes to it do not show or
            // hide WhiteDataGrid.
            if (ColorModel==1)
            {
                ColorDataGrid.Visibility = Visibility.Visible;
                if (_viewModel.WhiteDataGridVis)
                {
                    WhiteDataGrid.Visibility = Visibility.Visible;
                }
                else WhiteDataGrid.Visibility = Visibility.Collapsed;
                Color7DataGrid.Visibility = Visibility.Collapsed;
                MeasuredDataGrid.Visibility = Visibility.Collapsed;
                TargetDatatxt.Visibility = Visibility.Collapsed;
            }
            else if (ColorModel == 2)
            {
                Color7DataGrid.Visibility = Visibility.Visible;
                WhiteDataGrid.Visibility = Visibility.Collapsed;
                ColorDataGrid.Visibility = Visibility.Collapsed;
                MeasuredDataGrid.Visibility = Visibility.Collapsed;
                TargetDatatxt.Visibility = Visibility.Collapsed;
            }
            else if (ColorModel == 3)
            {
               MeasuredDataGrid.Visibility = Visibility.Visible;
               TargetDatatxt.Visibility = Visibility.Visible;
                Color7DataGrid.Visibility = Visibility.Collapsed;
                WhiteDataGrid.Visibility = Visibility.Collapsed;
                ColorDataGrid.Visibility = Visibility.Collapsed;
            }
            (App.GetService<IWindowsFocusService>() as WindowsFocusService)?.SetIsMenu(true);
        }
        private void viewModel_CloseRequest(object sender, EventArgs e)
        {
            (App.GetService<IWindowsFocusService>() as WindowsFocusService)?.SetIsMenu(false);
            this.Close();
        }

        private void Border_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }

        /// <summary>
        /// Setting DialogResult on a window shown with ShowDialog closes it and returns true to the
        /// caller.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        private void CancelDialog_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

    }
}
