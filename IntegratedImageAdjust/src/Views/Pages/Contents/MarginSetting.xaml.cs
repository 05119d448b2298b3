/*
 * Code-behind for a page that edits four corner margins of a content outline object, each corner
 * as an X and a Y value. The constructor binds a MarginSettingViewModel as DataContext and
 * forwards its CloseRequest event to window closing. On load the page adds a cubic Bezier polygon
 * to zoomGrid, looks up the object by the view model's ObjectId, and defers filling the eight
 * corner fields to Loaded dispatcher priority. Two ShowMarginSettings overloads fill them: one
 * reads the Temp settings of a ContentsOutlineObject, the other the settings of a
 * ContentsOutlineSimObject. Both treat stored corner values as percentages and scale them to
 * pixels when the unit is pixel.
 */
using LorviZa.Model;
using LorviZa.Controls;
using LorviZa.Utilities;
using LorviZa.ViewModels.Contents;
using System.Windows;
using WPFUserControl = System.Windows.Controls.UserControl;
using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Ink;
using IIAController.Controller;
using GarvoLio.Data;

namespace LorviZa.Views.Pages.Contents
{
    /// <summary>
    /// Interaction logic for MarginSetting.xaml
    /// </summary>
    public partial class MarginSetting
    {
        /// <summary>
        /// Created with the page and shared by the XAML bindings, the load handler and both
        /// ShowMarginSettings overloads.
        /// </summary>
        MarginSettingViewModel _viewModel = new MarginSettingViewModel();
        public MarginSetting()
        {
            // Set before InitializeComponent so bindings created while the XAML is built resolve
            // against this view model from the start.
            DataContext = _viewModel;
            InitializeComponent();
            _viewModel.CloseRequest += viewModel_CloseRequest;
        }

        /// <summary>
        /// Passes this page to Utilities.CloseWindow when the view model asks to close.
        /// </summary>
        private void viewModel_CloseRequest(object sender, EventArgs e)
        {
            Utilities.Utilities.CloseWindow(this);
        }

        /// <summary>
        /// Hàm load dữ liệu khi pageload
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void page_Loaded(object sender, RoutedEventArgs e)
        {
            // The polygon is added before the corner values are set.
            _viewModel.AddCubicBezierPolygon(zoomGrid);
            BaseObject baseObj = MasterDataManager.Default.GetObject(_viewModel.ObjectId);
            // Loaded priority queues the fill behind pending data-binding and render work, so the
            // view model's values are set after the page has been laid out.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                // A null lookup result fails this test and reaches the else branch, where the cast
                // yields null and that overload shows defaults; any other non-matching type makes
                // the cast throw InvalidCastException.
                if (baseObj is ContentsOutlineObject)
                {
                    ShowMarginSettings((ContentsOutlineObject)baseObj);
                }
                else
                {
                    ShowMarginSettings((ContentsOutlineSimObject)baseObj);
                }
            }), System.Windows.Threading.DispatcherPriority.Loaded);
        }

        /// <summary>
        /// Fills the corner fields from the object's temporary margin settings and also sets the
        /// unit flags and input limits.
        /// </summary>
        private void ShowMarginSettings(ContentsOutlineObject content)
        {
            // Indexes 0 to 3 are read, so a non-empty list is expected to hold four points in
            // order left-top, right-top, right-bottom, left-bottom.
            if (content != null && content.TempMarginSettings.Any())
            {
                _viewModel.PixelWidth = content.TempMarginSettingPixelWidth;
                _viewModel.PixelHeight = content.TempMarginSettingPixelHeight;
                
                // The two flags are kept as opposites; any unit value other than Percent counts as
                // pixel.
                _viewModel.IsPercentage = content.TempUnitType == (int)ModelMarginUnitTypeEnum.Percent;
                _viewModel.IsPixel = !_viewModel.IsPercentage;

                // Percent input steps by 0.01 up to 100 with two decimals; pixel input steps by 1
                // up to 99999 with no decimals.
                if (_viewModel.IsPercentage)
                {
                    _viewModel.SmallChange = 0.01;
                    _viewModel.Maximum = 100;
                    _viewModel.MaxDecimalPlaces = 2;
                }
                else
                {
                    _viewModel.SmallChange = 1;
                    _viewModel.Maximum = 99999;
                    _viewModel.MaxDecimalPlaces = 0;
                }

                if (content.TempUnitType == (int)ModelMarginUnitTypeEnum.Percent)
                {
                    _viewModel.HorizontalLeftTopX = content.TempMarginSettings[0].X;
                    _viewModel.VerticalLeftTopY = content.TempMarginSettings[0].Y;
                    _viewModel.HorizontalRightTopX = content.TempMarginSettings[1].X;
                    _viewModel.VerticalRightTopY = content.TempMarginSettings[1].Y;
                    _viewModel.HorizontalRightBottomX = content.TempMarginSettings[2].X;
                    _viewModel.VerticalRightBottomY = content.TempMarginSettings[2].Y;
                    _viewModel.HorizontalLeftBottomX = content.TempMarginSettings[3].X;
                    _viewModel.VerticalLeftBottomY = content.TempMarginSettings[3].Y;
                }
                else
                {
                    // Stored values are percentages of the pixel size, e.g. X 10 with width 2000
                    // gives 10 * 2000 / 100 = 200 pixels.
                    _viewModel.HorizontalLeftTopX = (content.TempMarginSettings[0].X * content.TempMarginSettingPixelWidth) / 100d;
                    _viewModel.VerticalLeftTopY = (content.TempMarginSettings[0].Y * content.TempMarginSettingPixelHeight) / 100d;
                    _viewModel.HorizontalRightTopX = (content.TempMarginSettings[1].X * content.TempMarginSettingPixelWidth) / 100d;
                    _viewModel.VerticalRightTopY = (content.TempMarginSettings[1].Y * content.TempMarginSettingPixelHeight) / 100d;
                    _viewModel.HorizontalRightBottomX = (content.TempMarginSettings[2].X * content.TempMarginSettingPixelWidth) / 100d;
                    _viewModel.VerticalRightBottomY = (content.TempMarginSettings[2].Y * content.TempMarginSettingPixelHeight) / 100d;
                    _viewModel.HorizontalLeftBottomX = (content.TempMarginSettings[3].X * content.TempMarginSettingPixelWidth) / 100d;
                    _viewModel.VerticalLeftBottomY = (content.TempMarginSettings[3].Y * content.TempMarginSettingPixelHeight) / 100d;
                }
            }
            else // show default value
            {
                // With no stored settings the page falls back to percentage mode; SmallChange,
                // Maximum and MaxDecimalPlaces are not set here.
                _viewModel.IsPercentage = true;
                _viewModel.IsPixel = false;
                _viewModel.HorizontalLeftTopX = _viewModel.MARGIN_DEFAULT_VALUE;
                _viewModel.VerticalLeftTopY = _viewModel.MARGIN_DEFAULT_VALUE;
                _viewModel.HorizontalRightTopX = _viewModel.MARGIN_DEFAULT_VALUE;
                _viewModel.VerticalRightTopY = _viewModel.MARGIN_DEFAULT_VALUE;
                _viewModel.HorizontalLeftBottomX = _viewModel.MARGIN_DEFAULT_VALUE;
                _viewModel.VerticalLeftBottomY = _viewModel.MARGIN_DEFAULT_VALUE;
                _viewModel.HorizontalRightBottomX = _viewModel.MARGIN_DEFAULT_VALUE;
                _viewModel.VerticalRightBottomY = _viewModel.MARGIN_DEFAULT_VALUE;
            }
        }

        /// <summary>
        /// Fills the corner fields from the object's saved margin settings; it sets UnitType rather
        /// than the unit flags and input limits.
        /// </summary>
        private void ShowMarginSettings(ContentsOutlineSimObject content)
        {
            if (content != null && content.MarginSettings.Any())
            {
                _viewModel.PixelWidth = content.MarginSettingPixelWidth;
                _viewModel.PixelHeight = content.MarginSettingPixelHeight;
                // Set before the corner values are assigned.
                _viewModel.UnitType = content.UnitType;
                if (content.UnitType == (int)ModelMarginUnitTypeEnum.Percent)
                {
                    _viewModel.HorizontalLeftTopX = content.MarginSettings[0].X;
                    _viewModel.VerticalLeftTopY = content.MarginSettings[0].Y;
                    _viewModel.HorizontalRightTopX = content.MarginSettings[1].X;
                    _viewModel.VerticalRightTopY = content.MarginSettings[1].Y;
                    _viewModel.HorizontalRightBottomX = content.MarginSettings[2].X;
                    _viewModel.VerticalRightBottomY = content.MarginSettings[2].Y;
                    _viewModel.HorizontalLeftBottomX = content.MarginSettings[3].X;
                    _viewModel.VerticalLeftBottomY = content.MarginSettings[3].Y;
                }
                else
                {
                    // Same percent-to-pixel scaling, e.g. Y 25 with height 800 gives 25 * 800 /
                    // 100 = 200 pixels.
                    _viewModel.HorizontalLeftTopX = (content.MarginSettings[0].X * content.MarginSettingPixelWidth) / 100d;
                    _viewModel.VerticalLeftTopY = (content.MarginSettings[0].Y * content.MarginSettingPixelHeight) / 100d;
                    _viewModel.HorizontalRightTopX = (content.MarginSettings[1].X * content.MarginSettingPixelWidth) / 100d;
                    _viewModel.VerticalRightTopY = (content.MarginSettings[1].Y * content.MarginSettingPixelHeight) / 100d;
                    _viewModel.HorizontalRightBottomX = (content.MarginSettings[2].X * content.MarginSettingPixelWidth) / 100d;
                    _viewModel.VerticalRightBottomY = (content.MarginSettings[2].Y * content.MarginSettingPixelHeight) / 100d;
                    _viewModel.HorizontalLeftBottomX = (content.MarginSettings[3].X * content.MarginSettingPixelWidth) / 100d;
                    _viewModel.VerticalLeftBottomY = (content.MarginSettings[3].Y * content.MarginSettingPixelHeight) / 100d;
                }
            }
            else // show default value
            {
                // Unlike the other overload, the default branch leaves UnitType and the unit flags
                // unchanged and only resets the eight corner values.
                _viewModel.HorizontalLeftTopX = _viewModel.MARGIN_DEFAULT_VALUE;
                _viewModel.VerticalLeftTopY = _viewModel.MARGIN_DEFAULT_VALUE;
                _viewModel.HorizontalRightTopX = _viewModel.MARGIN_DEFAULT_VALUE;
                _viewModel.VerticalRightTopY = _viewModel.MARGIN_DEFAULT_VALUE;
                _viewModel.HorizontalLeftBottomX = _viewModel.MARGIN_DEFAULT_VALUE;
                _viewModel.VerticalLeftBottomY = _viewModel.MARGIN_DEFAULT_VALUE;
                _viewModel.HorizontalRightBottomX = _viewModel.MARGIN_DEFAULT_VALUE;
                _viewModel.VerticalRightBottomY = _viewModel.MARGIN_DEFAULT_VALUE;
            }
        }
    }
}
