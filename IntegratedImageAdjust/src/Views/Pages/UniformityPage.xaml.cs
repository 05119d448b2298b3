/*
 * Backs a uniformity adjustment page bound to a UniformityAdjustViewModel that it creates with the
 * page. On load, it reads the shown device id from the RightFloatingWindowViewModel service. When
 * that id is not empty, it points the UniformityAdjustGridPanel service at it and shows that panel
 * through the GeomtryPage service. Slider drags set ColorChanging for their whole length and
 * commit the color once at the end. Reload shows an info dialog, clears a projector's uniformity
 * history, refreshes the view model and points the grid panel at the object again.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using LorviZa.ViewModels;
using LorviZa.Views.Windows;
using LorviZa.Model;
using System.Linq;
using LorviZa.Controls;
using LorviZa.IntegratedImageAdjust;
using LorviZa.Utilities;

namespace LorviZa.Views.Pages
{
    public partial class UniformityPage : Page
    {
        /// <summary>
        /// Holds the last id given to SetObjectId; it stays empty until then.
        /// </summary>
        private string _objectId = "";
        private UniformityAdjustViewModel _viewModel = new UniformityAdjustViewModel();

        public UniformityPage()
        {
            DataContext = _viewModel;
            InitializeComponent();
        }

        public void SetObjectId(string objectId)
        {
            _objectId = objectId;
            // GetService may give null, and that case is logged instead of shown.
            var adjustGridPanel = App.GetService<UniformityAdjustGridPanel>();
            if (adjustGridPanel != null)
            {
                adjustGridPanel.SetObjectId(_objectId);
                // The panel is shown only if GeomtryPage is also available; otherwise it gets the
                // id but is not shown.
                var geomtryPage = App.GetService<GeomtryPage>();
                if (geomtryPage != null)
                    geomtryPage.ShowPanel(adjustGridPanel);
            }
            else
            {
                // The exception is thrown and caught on the spot only to log it. Callers never see
                // an error.
                try
                {
                    DebugInfo.GetLocation();
                    throw new InvalidOperationException(DebugInfo.FormatMessage("adjustGridPanel is null"));
                }
                catch (InvalidOperationException ex)
                {
                    LogUtils.Error(ex);
                }
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Nothing happens if the service is missing or no device is shown.
            RightFloatingWindowViewModel viewModel = App.GetService<RightFloatingWindowViewModel>();

            string objectId = string.Empty;
            if (viewModel != null)
            {
                objectId = viewModel.ShowDeviceId;
                if (!string.IsNullOrEmpty(objectId))
                    SetObjectId(objectId);
            }
        }

        private void SliderColor_DragStarted(object sender, System.Windows.Controls.Primitives.DragStartedEventArgs e)
        {
            // The flag stays true from drag start until DragCompleted clears it.
            _viewModel.ColorChanging = true;
        }

        private void SliderColor_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            // The color is committed first and the flag cleared afterwards, so the commit runs
            // while ColorChanging is still true.
            _viewModel.SetColorToSelectedCustom();
            _viewModel.ColorChanging = false;
        }

        private void ButtonReload_Click(object sender, RoutedEventArgs e)
        {
            // The dialog's result is ignored, so the reload goes ahead however the dialog is
            // closed.
            MessageBoxWindow.ShowDialog(
                null,
                MessageBoxWindow.IconType.Info,
                LanguageUtils.GetLanguageText("NM_O_PJ_Unif_Reload_Title"),
                LanguageUtils.GetLanguageText("NM_O_PJ_Unif_Reload_Content"),
                "",
                ""
                );

            RightFloatingWindowViewModel winSettingViewModel = App.GetService<RightFloatingWindowViewModel>();
            string objectId = string.Empty;

            if (winSettingViewModel != null)
            {
                objectId = winSettingViewModel.ShowDeviceId;
                if (!string.IsNullOrEmpty(objectId))
                {
                    // Only a ProjectorObject has its history cleared; other objects go straight to
                    // the refresh.
                    if (IIAController.Controller.MasterDataManager.Default.GetObject(objectId) is ProjectorObject po)
                    {
                        // Entries are set to null in place and the list keeps its length; for
                        // example, 3 entries become 3 nulls.
                        for (int i = 0; i < po.AdjustInfo.UniHistoryList.Count(); i++)
                        {
                            po.AdjustInfo.UniHistoryList[i] = null;
                        }
                    }
                    // The refresh runs after the clearing and runs for any object type.
                    _viewModel.UpdateShowData(objectId);

                    var adjustGridPanel = App.GetService<UniformityAdjustGridPanel>();
                    if (adjustGridPanel != null)
                    {
                        // Unlike SetObjectId, this does not update _objectId or show the panel in
                        // GeomtryPage again.
                        adjustGridPanel.SetObjectId(objectId);
                    }
                }
            }
        }
    }
}
