/*
 * Edits a masking region as four corner points, each with an X and a Y margin, held in percent or
 * in pixels of an image size, and keeps them in step with a draggable on-screen polygon through a
 * MarginSettingZoom_PX model. Each margin setter caps its value, pushes the matching display
 * offset to the zoom model, and shrinks the opposite margin on the same axis so the pair stays
 * within MAX_NUM. The zoom model's change handler turns dragged offsets back into margins, and the
 * setters' equality checks end that round trip. Switching IsPercentage converts the eight stored
 * values in place, and changing the image size rescales pixel margins. AddCubicBezierPolygon must
 * run before any margin is set, because the setters and the handler read the first polygon's size.
 * Save writes percentages, unit, image size and auto masking into the shared helper, then raises
 * CloseRequest.
 */
#pragma warning restore 1591

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using LorviZa.Models;
using LorviZa.ViewModels.Common;
using LorviZa.Model;
using LorviZa.Controls;
using WF = System.Windows.Forms;

namespace LorviZa.ViewModels.Contents
{
    public partial class MarginSettingViewModel : BasePageViewModel
    {
        #region field
        /// <summary>
        /// current selected polygon
        /// </summary>
        private CubicBezierPolygon m_currentpolygon;

        /// <summary>
        /// Upper bound, in percent, for a single margin and for the sum of the two opposite margins
        /// on one axis, so the region never collapses to zero width or height. In pixel mode it
        /// becomes PixelWidth or PixelHeight * MAX_NUM / 100, e.g. 3840 * 99.9 / 100 = 3836.16.
        /// </summary>
        private const double MAX_NUM = 99.9;

        /// <summary>
        /// Border color brush
        /// </summary>
        private SolidColorBrush m_BorderColorBrush = Brushes.GreenYellow;

        /// <summary>
        ///  Fill color brush
        /// </summary>
        private SolidColorBrush m_FillColorBrush = new SolidColorBrush(Color.FromArgb(200, 200, 200, 200));
        #endregion field

        #region  property

        /// <summary>
        /// Init uses this as the default margin. In percent mode it is stored as it is, and in
        /// pixel mode it is applied as that share of the current image size. Nothing in this class
        /// assigns it.
        /// </summary>
        public double MARGIN_DEFAULT_VALUE { get;}

        /// <summary>
        /// cubic bezier polygon collection
        /// </summary>
        public ObservableCollection<CubicBezierPolygon> BezierPolygons { get; set; } =
            new ObservableCollection<CubicBezierPolygon>();

        /// <summary>
        /// Holds a single entry under key 0, and Init selects that key.
        /// </summary>
        public Dictionary<int, string> MarginTypeItemSource { get; set; } = new Dictionary<int, string>() {
            {0, "Custom" },
        };

        /// <summary>
        /// Generated bindable property. Init resets it to 0, the only key in MarginTypeItemSource.
        /// </summary>
        [ObservableProperty]
        private int _marginTypeItemSelectedValue;

        /// <summary>
        /// Generated bindable property. Its change notification reaches the OnPropertyChanged
        /// override, which switches the spin box settings and converts every stored margin. Each
        /// margin setter and the zoom handler also branch on it to pick percent or pixel math.
        /// </summary>
        [ObservableProperty]
        private bool _isPercentage;

        /// <summary>
        /// Read only by the eight percentage label getters, which return text when it is true.
        /// Nothing in this class sets it or ties it to IsPercentage.
        /// </summary>
        [ObservableProperty]
        private bool _isPixel;

        /// <summary>
        /// Spin box step. The OnPropertyChanged override sets it to 0.01 for percent and 1 for
        /// pixels. The initial value matches the percent settings.
        /// </summary>
        [ObservableProperty]
        private double _smallChange = 0.01;

        /// <summary>
        /// Spin box upper limit: 100 in percent mode and 99999 in pixel mode, set on each unit
        /// switch.
        /// </summary>
        [ObservableProperty]
        private double _maximum = 100;

        /// <summary>
        /// Decimal places shown by the spin box: 2 for percent and 0 for pixels.
        /// </summary>
        [ObservableProperty]
        private double _maxDecimalPlaces = 2;

        /// <summary>
        /// Written only by the IsPercentage switch and copied out unchanged by Save.
        /// </summary>
        [ObservableProperty]
        public int _unitType = 0;

        /// <summary>
        /// Backing field of the generated MarginSettingZoom_PX property. It holds eight on-screen
        /// offsets, in displayed polygon units, plus the PolygonId. The constructor assigns the
        /// field directly, so creating it raises no change notification.
        /// </summary>
        [ObservableProperty]
        private MarginSettingZoom_PX marginSettingZoom_PX;

        /// <summary>
        /// Key 0 means off and key 1 means on. The selected index, not a key, is what gets loaded
        /// and saved.
        /// </summary>
        public Dictionary<int, string> AutoMaskingItemSource { get; set; } = new Dictionary<int, string>()
        {
            {0,"Off" },
            {1,"On" }
        };

        /// <summary>
        /// Loaded from the helper in the constructor, reset to 0 by Init, and written back by Save.
        /// </summary>
        [ObservableProperty]
        private int _autoMaskingSelectIndex;


        /// <summary>
        /// Set once in the constructor from the helper's outline type.
        /// </summary>
        [ObservableProperty]
        private bool _isAutoMaskingVisible;


        /// <summary>
        /// Only reset by Init in this class. Save stores AutoMaskingSelectIndex instead.
        /// </summary>
        [ObservableProperty]
        private int _autoMaskingItemSelectedValue;

        /// <summary>
        /// Image width in pixels, used as the denominator of every horizontal pixel-to-percent
        /// conversion. The setter has no equality check, so even assigning the same width rescales
        /// the margins and raises all notifications.
        /// </summary>
        public double PixelWidth
        {
            get { return _pixelWidth; }
            set
            {
                // The old width has to be captured before the field is overwritten, because it is
                // the divisor of the rescaling ratio below.
                var oldValue = _pixelWidth;

                _pixelWidth = value;

                // The margins are rescaled in proportion to the new width so the same fraction of
                // the image stays masked, e.g. 384 of 3840 becomes 192 of 1920. This only runs in
                // pixel mode, since a stored percentage already keeps its fraction. The
                // ratio assumes oldValue is not zero.
                if (!IsPercentage)
                {
                    // Writing the fields directly skips the setters' capping, partner adjustment
                    // and zoom model update. The on-screen offsets therefore stay as they were,
                    // since the same fraction of the displayed polygon is still masked.
                    _horizontalLeftTopX = HorizontalLeftTopX * _pixelWidth / oldValue;
                    _horizontalRightTopX = HorizontalRightTopX * _pixelWidth / oldValue;
                    _horizontalRightBottomX = HorizontalRightBottomX * _pixelWidth / oldValue;
                    _horizontalLeftBottomX = HorizontalLeftBottomX * _pixelWidth / oldValue;
                }

                // Margins are notified first. The percentage labels follow because they divide by
                // the new width.
                RefreshControl();
                RefreshPercentage();
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Image height in pixels, the vertical counterpart of PixelWidth. It also rescales on
        /// every assignment because there is no equality check.
        /// </summary>
        public double PixelHeight
        {
            get { return _pixelHeight; }
            set
            {
                // Saved before the overwrite so that it can serve as the divisor of the rescaling
                // ratio.
                var oldValue = _pixelHeight;

                _pixelHeight = value;

                // The margins are rescaled in proportion to the new height, like the width setter.
                // The ratio assumes the previous height is not zero.
                if (!IsPercentage)
                {
                    // Like the width setter, this bypasses the vertical setters, so no capping or
                    // zoom model update runs here.
                    _verticalLeftTopY = VerticalLeftTopY * _pixelHeight / oldValue;
                    _verticalRightTopY = VerticalRightTopY * _pixelHeight / oldValue;
                    _verticalRightBottomY = VerticalRightBottomY * _pixelHeight / oldValue;
                    _verticalLeftBottomY = VerticalLeftBottomY * _pixelHeight / oldValue;
                }

                // Same notification order as PixelWidth: margin values first, then the labels that
                // depend on the height.
                RefreshControl();
                RefreshPercentage();
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Holds the value in whichever unit IsPercentage currently selects. Only this property's
        /// setter, the PixelWidth rescale and the unit switch write it.
        /// </summary>
        private double _horizontalLeftTopX;
        /// <summary>
        /// Paired with HorizontalRightTopX on the width axis. Raising either one can lower the
        /// other so that their sum stays within the cap.
        /// </summary>
        public double HorizontalLeftTopX
        {
            get { return _horizontalLeftTopX; }
            set
            {
                // The equality check stops the feedback loop. The setter pushes a value to
                // MarginSettingZoom_PX, whose PropertyChanged handler sets this property again,
                // and that second call must find the value unchanged and return.
                if (value != _horizontalLeftTopX)
                {
                    // Both branches cap, push the display offset and guard the pair sum. They
                    // differ only in whether the unit is percent or image pixels.
                    if (IsPercentage)
                    {
                        // In percent mode the value is clamped to MAX_NUM. The matching on-screen
                        // offset is the same fraction of the displayed polygon's ActualWidth, e.g.
                        // 10 % of 800 gives 80.
                        _horizontalLeftTopX = value > MAX_NUM ? MAX_NUM : value;

                        // BezierPolygons[0] must already exist, through AddCubicBezierPolygon,
                        // before any margin is set. Otherwise indexing the empty collection
                        // throws.
                        if (MarginSettingZoom_PX.HorizontalLeftTopX_Px != BezierPolygons[0].ActualWidth * _horizontalLeftTopX / 100)
                        {
                            // Assigning the model raises its PropertyChanged. The handler turns 80
                            // back into 80 * 100 / 800 = 10, which equals the stored value, so
                            // this setter returns at once.
                            MarginSettingZoom_PX.HorizontalLeftTopX_Px = BezierPolygons[0].ActualWidth * _horizontalLeftTopX / 100;
                        }
                        // Keeps left plus right at or below MAX_NUM. The opposite side is reduced
                        // through its setter, so its on-screen offset follows too.
                        if (_horizontalLeftTopX + _horizontalRightTopX > MAX_NUM)
                        {
                            // Example: left 70 and right 40 give a sum of 110, so right becomes
                            // 29.9. Inside that nested call the sum is exactly 99.9, not greater,
                            // so it does not reduce this side back.
                            HorizontalRightTopX = MAX_NUM - _horizontalLeftTopX;
                            // Raised here as well, so the binding refreshes even when the nested
                            // setter returned early because the value had not changed.
                            OnPropertyChanged(nameof(HorizontalRightTopX));
                        }
                    }
                    else
                    {
                        // In pixel mode the cap is MAX_NUM percent of the image width. The
                        // on-screen offset scales the image pixels down to the displayed polygon,
                        // e.g. 384 * 800 / 3840 = 80.
                        _horizontalLeftTopX = value > PixelWidth * MAX_NUM / 100 ? PixelWidth * MAX_NUM / 100 : value;

                        if (MarginSettingZoom_PX.HorizontalLeftTopX_Px != _horizontalLeftTopX)
                        {
                            // The handler converts the offset back with px / ActualWidth *
                            // PixelWidth, e.g. 80 / 800 * 3840 = 384, which matches the stored
                            // value, so the round trip stops in this setter.
                            MarginSettingZoom_PX.HorizontalLeftTopX_Px = _horizontalLeftTopX * BezierPolygons[0].ActualWidth / PixelWidth;
                        }
                        // Example with a width of 3840: the cap is 3836.16. Left 3000 and right
                        // 1000 give 4000, so right becomes 836.16.
                        if (_horizontalLeftTopX + _horizontalRightTopX > PixelWidth * MAX_NUM / 100)
                        {
                            HorizontalRightTopX = PixelWidth * MAX_NUM / 100 - _horizontalLeftTopX;
                            OnPropertyChanged(nameof(HorizontalRightTopX));
                        }

                        // The bracketed percent label derives from the pixel value, so it has to
                        // be refreshed whenever that value changes.
                        OnPropertyChanged(nameof(HorizontalLeftTopXPercentage));
                    }

                    // With no argument the caller's member name is used, so this notifies
                    // HorizontalLeftTopX. It is raised only when the value actually changed.
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Top margin measured along the left edge.
        /// </summary>
        private double _verticalLeftTopY;
        /// <summary>
        /// Paired with VerticalLeftBottomY on the height axis, so the top and bottom margins of the
        /// left edge share the MAX_NUM cap.
        /// </summary>
        public double VerticalLeftTopY
        {
            get { return _verticalLeftTopY; }
            set
            {
                if (_verticalLeftTopY != value)
                {
                    if (IsPercentage)
                    {
                        // Example: a value of 120 % is stored as 99.9.
                        _verticalLeftTopY = value > MAX_NUM ? MAX_NUM : value;

                        if (MarginSettingZoom_PX.VerticalLeftTopY_Px != BezierPolygons[0].ActualHeight * _verticalLeftTopY / 100)
                        {
                            // Vertical offsets scale with the displayed polygon's ActualHeight,
                            // e.g. 10 % of 600 gives 60.
                            MarginSettingZoom_PX.VerticalLeftTopY_Px = BezierPolygons[0].ActualHeight * _verticalLeftTopY / 100;
                        }
                        if (_verticalLeftTopY + _verticalLeftBottomY > MAX_NUM)
                        {
                            // Example: top 80 and bottom 30 give 110, so bottom becomes 19.9
                            // through its own setter, which pushes its new offset to the zoom
                            // model.
                            VerticalLeftBottomY = MAX_NUM - _verticalLeftTopY;
                            OnPropertyChanged(nameof(VerticalLeftBottomY));
                        }
                    }
                    else
                    {
                        _verticalLeftTopY = value > PixelHeight * MAX_NUM / 100 ? PixelHeight * MAX_NUM / 100 : value;

                        if (MarginSettingZoom_PX.VerticalLeftTopY_Px != _verticalLeftTopY)
                        {
                            // Image pixels scaled to the display, e.g. 384 * 600 / 3840 = 60 for a
                            // 600-unit-high polygon.
                            MarginSettingZoom_PX.VerticalLeftTopY_Px = _verticalLeftTopY * BezierPolygons[0].ActualHeight / PixelHeight;
                        }
                        if (_verticalLeftTopY + _verticalLeftBottomY > PixelHeight * MAX_NUM / 100)
                        {
                            // In pixel mode the cap is PixelHeight * MAX_NUM / 100, e.g. 3836.16
                            // for a height of 3840. The bottom margin is set to the remainder.
                            VerticalLeftBottomY = PixelHeight * MAX_NUM / 100 - _verticalLeftTopY;
                            OnPropertyChanged(nameof(VerticalLeftBottomY));
                        }

                        // Keeps the bracketed percent label in step with the new pixel value.
                        OnPropertyChanged(nameof(VerticalLeftTopYPercentage));
                    }

                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Right margin measured along the top edge.
        /// </summary>
        private double _horizontalRightTopX;
        /// <summary>
        /// Paired with HorizontalLeftTopX. The same capping and display update apply, and on
        /// overflow it is the left side that gets reduced.
        /// </summary>
        public double HorizontalRightTopX
        {
            get { return _horizontalRightTopX; }
            set
            {
                if (value != _horizontalRightTopX)
                {
                    if (IsPercentage)
                    {
                        _horizontalRightTopX = value > MAX_NUM ? MAX_NUM : value;

                        if (MarginSettingZoom_PX.HorizontalRightTopX_Px != BezierPolygons[0].ActualWidth * _horizontalRightTopX / 100)
                        {
                            // Pushes the percent value to the zoom model as an offset in displayed
                            // width units. The handler's reverse conversion finds the same value
                            // and stops.
                            MarginSettingZoom_PX.HorizontalRightTopX_Px = BezierPolygons[0].ActualWidth * _horizontalRightTopX / 100;
                        }
                        if (_horizontalRightTopX + _horizontalLeftTopX > MAX_NUM)
                        {
                            // Example: right 60 and left 50 give 110, so left becomes 39.9.
                            HorizontalLeftTopX = MAX_NUM - _horizontalRightTopX;
                            OnPropertyChanged(nameof(HorizontalLeftTopX));
                        }
                    }
                    else
                    {
                        _horizontalRightTopX = value > PixelWidth * MAX_NUM / 100 ? PixelWidth * MAX_NUM / 100 : value;

                        if (MarginSettingZoom_PX.HorizontalRightTopX_Px != _horizontalRightTopX)
                        {
                            // Display offset in polygon units, from image pixels scaled by
                            // ActualWidth / PixelWidth.
                            MarginSettingZoom_PX.HorizontalRightTopX_Px = _horizontalRightTopX * BezierPolygons[0].ActualWidth / PixelWidth;
                        }
                        if (_horizontalRightTopX + _horizontalLeftTopX > PixelWidth * MAX_NUM / 100)
                        {
                            // Keeps left plus right at or below MAX_NUM percent of the width,
                            // expressed in pixels.
                            HorizontalLeftTopX = PixelWidth * MAX_NUM / 100 - _horizontalRightTopX;
                            OnPropertyChanged(nameof(HorizontalLeftTopX));
                        }

                        OnPropertyChanged(nameof(HorizontalRightTopXPercentage));
                    }

                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Top margin measured along the right edge.
        /// </summary>
        private double _verticalRightTopY;
        /// <summary>
        /// Paired with VerticalRightBottomY, so the top and bottom margins of the right edge share
        /// the cap.
        /// </summary>
        public double VerticalRightTopY
        {
            get { return _verticalRightTopY; }
            set
            {
                if (value != _verticalRightTopY)
                {
                    if (IsPercentage)
                    {
                        _verticalRightTopY = value > MAX_NUM ? MAX_NUM : value;

                        if (MarginSettingZoom_PX.VerticalRightTopY_Px != BezierPolygons[0].ActualHeight * _verticalRightTopY / 100)
                        {
                            // Pushes the offset to the zoom model as a share of ActualHeight.
                            MarginSettingZoom_PX.VerticalRightTopY_Px = BezierPolygons[0].ActualHeight * _verticalRightTopY / 100;
                        }
                        if (_verticalRightTopY + _verticalRightBottomY > MAX_NUM)
                        {
                            // Reduces the bottom margin on the right edge when the two together
                            // would exceed 99.9 %.
                            VerticalRightBottomY = MAX_NUM - _verticalRightTopY;
                            OnPropertyChanged(nameof(VerticalRightBottomY));
                        }
                    }
                    else
                    {
                        _verticalRightTopY = value > PixelHeight * MAX_NUM / 100 ? PixelHeight * MAX_NUM / 100 : value;

                        if (MarginSettingZoom_PX.VerticalRightTopY_Px != _verticalRightTopY)
                        {
                            // Converts image pixels to display units using the polygon's
                            // ActualHeight and PixelHeight.
                            MarginSettingZoom_PX.VerticalRightTopY_Px = _verticalRightTopY * BezierPolygons[0].ActualHeight / PixelHeight;
                        }
                        if (_verticalRightTopY + _verticalRightBottomY > PixelHeight * MAX_NUM / 100)
                        {
                            // The bottom margin takes the remainder of the pixel cap. That nested
                            // call leaves the sum exactly at the cap, so it does not reduce this
                            // side again.
                            VerticalRightBottomY = PixelHeight * MAX_NUM / 100 - _verticalRightTopY;
                            OnPropertyChanged(nameof(VerticalRightBottomY));
                        }

                        OnPropertyChanged(nameof(VerticalRightTopYPercentage));
                    }

                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Left margin measured along the bottom edge.
        /// </summary>
        private double _horizontalLeftBottomX;
        /// <summary>
        /// Paired with HorizontalRightBottomX on the width axis.
        /// </summary>
        public double HorizontalLeftBottomX
        {
            get { return _horizontalLeftBottomX; }
            set
            {
                if (value != _horizontalLeftBottomX)
                {
                    if (IsPercentage)
                    {
                        _horizontalLeftBottomX = value > MAX_NUM ? MAX_NUM : value;

                        if (MarginSettingZoom_PX.HorizontalLeftBottomX_Px != BezierPolygons[0].ActualWidth * _horizontalLeftBottomX / 100)
                        {
                            // Pushes the percent value to the zoom model as a share of
                            // ActualWidth.
                            MarginSettingZoom_PX.HorizontalLeftBottomX_Px = BezierPolygons[0].ActualWidth * _horizontalLeftBottomX / 100;
                        }
                        if (_horizontalLeftBottomX + _horizontalRightBottomX > MAX_NUM)
                        {
                            // Example: left 50 and right 55 give 105, so right becomes 49.9.
                            HorizontalRightBottomX = MAX_NUM - _horizontalLeftBottomX;
                            OnPropertyChanged(nameof(HorizontalRightBottomX));
                        }
                    }
                    else
                    {
                        _horizontalLeftBottomX = value > PixelWidth * MAX_NUM / 100 ? PixelWidth * MAX_NUM / 100 : value;

                        if (MarginSettingZoom_PX.HorizontalLeftBottomX_Px != _horizontalLeftBottomX)
                        {
                            // Converts image pixels to display units. The handler later reverses
                            // the same formula.
                            MarginSettingZoom_PX.HorizontalLeftBottomX_Px = _horizontalLeftBottomX * BezierPolygons[0].ActualWidth / PixelWidth;
                        }
                        if (_horizontalLeftBottomX + _horizontalRightBottomX > PixelWidth * MAX_NUM / 100)
                        {
                            // The right-bottom margin takes whatever is left of the pixel cap.
                            HorizontalRightBottomX = PixelWidth * MAX_NUM / 100 - _horizontalLeftBottomX;
                            OnPropertyChanged(nameof(HorizontalRightBottomX));
                        }

                        OnPropertyChanged(nameof(HorizontalLeftBottomXPercentage));
                    }

                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Bottom margin measured along the left edge.
        /// </summary>
        private double _verticalLeftBottomY;
        /// <summary>
        /// Paired with VerticalLeftTopY. On overflow it is the top margin that gets reduced.
        /// </summary>
        public double VerticalLeftBottomY
        {
            get { return _verticalLeftBottomY; }
            set
            {
                if (value != _verticalLeftBottomY)
                {
                    if (IsPercentage)
                    {
                        _verticalLeftBottomY = value > MAX_NUM ? MAX_NUM : value;

                        if (MarginSettingZoom_PX.VerticalLeftBottomY_Px != BezierPolygons[0].ActualHeight * _verticalLeftBottomY / 100)
                        {
                            // Display offset as a share of the polygon's ActualHeight.
                            MarginSettingZoom_PX.VerticalLeftBottomY_Px = BezierPolygons[0].ActualHeight * _verticalLeftBottomY / 100;
                        }
                        if (_verticalLeftBottomY + _verticalLeftTopY > MAX_NUM)
                        {
                            // Keeps top plus bottom on the left edge within MAX_NUM.
                            VerticalLeftTopY = MAX_NUM - _verticalLeftBottomY;
                            OnPropertyChanged(nameof(VerticalLeftTopY));
                        }
                    }
                    else
                    {
                        _verticalLeftBottomY = value > PixelHeight * MAX_NUM / 100 ? PixelHeight * MAX_NUM / 100 : value;

                        if (MarginSettingZoom_PX.VerticalLeftBottomY_Px != _verticalLeftBottomY)
                        {
                            // Converts image pixels to display units using the height ratio.
                            MarginSettingZoom_PX.VerticalLeftBottomY_Px = _verticalLeftBottomY * BezierPolygons[0].ActualHeight / PixelHeight;
                        }
                        if (_verticalLeftBottomY + _verticalLeftTopY > PixelHeight * MAX_NUM / 100)
                        {
                            // The top margin is set to the remainder of the pixel cap.
                            VerticalLeftTopY = PixelHeight * MAX_NUM / 100 - _verticalLeftBottomY;
                            OnPropertyChanged(nameof(VerticalLeftTopY));
                        }

                        OnPropertyChanged(nameof(VerticalLeftBottomYPercentage));
                    }

                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Right margin measured along the bottom edge.
        /// </summary>
        private double _horizontalRightBottomX;
        /// <summary>
        /// Paired with HorizontalLeftBottomX on the width axis.
        /// </summary>
        public double HorizontalRightBottomX
        {
            get { return _horizontalRightBottomX; }
            set
            {
                if (value != _horizontalRightBottomX)
                {
                    if (IsPercentage)
                    {
                        _horizontalRightBottomX = value > MAX_NUM ? MAX_NUM : value;

                        if (MarginSettingZoom_PX.HorizontalRightBottomX_Px != BezierPolygons[0].ActualWidth * _horizontalRightBottomX / 100)
                        {
                            // Pushes the percent value to the zoom model as a share of
                            // ActualWidth.
                            MarginSettingZoom_PX.HorizontalRightBottomX_Px = BezierPolygons[0].ActualWidth * _horizontalRightBottomX / 100;
                        }
                        if (_horizontalRightBottomX + _horizontalLeftBottomX > MAX_NUM)
                        {
                            // Keeps left plus right on the bottom edge within 99.9 % by reducing
                            // the left side.
                            HorizontalLeftBottomX = MAX_NUM - _horizontalRightBottomX;
                            OnPropertyChanged(nameof(HorizontalLeftBottomX));
                        }
                    }
                    else
                    {
                        _horizontalRightBottomX = value > PixelWidth * MAX_NUM / 100 ? PixelWidth * MAX_NUM / 100 : value;

                        if (MarginSettingZoom_PX.HorizontalRightBottomX_Px != _horizontalRightBottomX)
                        {
                            // Converts image pixels to display units using the width ratio.
                            MarginSettingZoom_PX.HorizontalRightBottomX_Px = _horizontalRightBottomX * BezierPolygons[0].ActualWidth / PixelWidth;
                        }
                        if (_horizontalRightBottomX + _horizontalLeftBottomX > PixelWidth * MAX_NUM / 100)
                        {
                            // The left-bottom margin takes the remainder of the pixel cap.
                            HorizontalLeftBottomX = PixelWidth * MAX_NUM / 100 - _horizontalRightBottomX;
                            OnPropertyChanged(nameof(HorizontalLeftBottomX));
                        }

                        OnPropertyChanged(nameof(HorizontalRightBottomXPercentage));
                    }

                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Bottom margin measured along the right edge.
        /// </summary>
        private double _verticalRightBottomY;
        /// <summary>
        /// Paired with VerticalRightTopY on the height axis.
        /// </summary>
        public double VerticalRightBottomY
        {
            get { return _verticalRightBottomY; }
            set
            {
                if (value != _verticalRightBottomY)
                {
                    if (IsPercentage)
                    {
                        _verticalRightBottomY = value > MAX_NUM ? MAX_NUM : value;

                        if (MarginSettingZoom_PX.VerticalRightBottomY_Px != BezierPolygons[0].ActualHeight * _verticalRightBottomY / 100)
                        {
                            // Display offset as a share of the polygon's ActualHeight.
                            MarginSettingZoom_PX.VerticalRightBottomY_Px = BezierPolygons[0].ActualHeight * _verticalRightBottomY / 100;
                        }
                        if (_verticalRightBottomY + _verticalRightTopY > MAX_NUM)
                        {
                            // Example: bottom 70 and top 35 give 105, so top becomes 29.9.
                            VerticalRightTopY = MAX_NUM - _verticalRightBottomY;
                            OnPropertyChanged(nameof(VerticalRightTopY));
                        }
                    }
                    else
                    {
                        _verticalRightBottomY = value > PixelHeight * MAX_NUM / 100 ? PixelHeight * MAX_NUM / 100 : value;

                        if (MarginSettingZoom_PX.VerticalRightBottomY_Px != _verticalRightBottomY)
                        {
                            // Converts image pixels to display units using the height ratio.
                            MarginSettingZoom_PX.VerticalRightBottomY_Px = _verticalRightBottomY * BezierPolygons[0].ActualHeight / PixelHeight;
                        }
                        if (_verticalRightBottomY + _verticalRightTopY > PixelHeight * MAX_NUM / 100)
                        {
                            // The top margin takes the remainder of the pixel cap.
                            VerticalRightTopY = PixelHeight * MAX_NUM / 100 - _verticalRightBottomY;
                            OnPropertyChanged(nameof(VerticalRightTopY));
                        }

                        OnPropertyChanged(nameof(VerticalRightBottomYPercentage));
                    }

                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// All eight label getters share one pattern. Horizontal labels divide by the image width
        /// and vertical labels by the height. They read the fields directly and show two decimals
        /// inside brackets.
        /// </summary>
        public string HorizontalLeftTopXPercentage
        {
            get
            {
                if (IsPixel)
                {
                    // The label shows the pixel margin as a percent of the image width with two
                    // decimals, e.g. 384 / 3840 gives "[10.00%]". In percent mode it is an empty
                    // string, because the value is already a percent.
                    return $"[{(_horizontalLeftTopX / _pixelWidth * 100):F2}%]";
                }
                return string.Empty;
            }
        }
        /// <summary>
        /// Example: 960 of a 3840 height gives "[25.00%]".
        /// </summary>
        public string VerticalLeftTopYPercentage
        {
            get
            {
                if (IsPixel)
                {
                    return $"[{(_verticalLeftTopY / _pixelHeight * 100):F2}%]";
                }
                return string.Empty;
            }
        }
        /// <summary>
        /// Percent of the width for the right margin on the top edge.
        /// </summary>
        public string HorizontalRightTopXPercentage
        {
            get
            {
                if (IsPixel)
                {
                    return $"[{(_horizontalRightTopX / _pixelWidth * 100):F2}%]";
                }
                return string.Empty;
            }
        }
        /// <summary>
        /// Percent of the height for the top margin on the right edge.
        /// </summary>
        public string VerticalRightTopYPercentage
        {
            get
            {
                if (IsPixel)
                {
                    return $"[{(_verticalRightTopY / _pixelHeight * 100):F2}%]";
                }
                return string.Empty;
            }
        }
        /// <summary>
        /// Percent of the width for the left margin on the bottom edge.
        /// </summary>
        public string HorizontalLeftBottomXPercentage
        {
            get
            {
                if (IsPixel)
                {
                    return $"[{(_horizontalLeftBottomX / _pixelWidth * 100):F2}%]";
                }
                return string.Empty;
            }
        }
        /// <summary>
        /// Percent of the height for the bottom margin on the left edge.
        /// </summary>
        public string VerticalLeftBottomYPercentage
        {
            get
            {
                if (IsPixel)
                {
                    return $"[{(_verticalLeftBottomY / _pixelHeight * 100):F2}%]";
                }
                return string.Empty;
            }
        }
        /// <summary>
        /// Percent of the width for the right margin on the bottom edge.
        /// </summary>
        public string HorizontalRightBottomXPercentage
        {
            get
            {
                if (IsPixel)
                {
                    return $"[{(_horizontalRightBottomX / _pixelWidth * 100):F2}%]";
                }
                return string.Empty;
            }
        }
        /// <summary>
        /// Percent of the height for the bottom margin on the right edge.
        /// </summary>
        public string VerticalRightBottomYPercentage
        {
            get
            {
                if (IsPixel)
                {
                    return $"[{(_verticalRightBottomY / _pixelHeight * 100):F2}%]";
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Path of the chosen background image. OpenImage sets it and Init clears it to null.
        /// </summary>
        [ObservableProperty]
        private string _imagePath;
        #endregion  property

        #region Lifecycle Method

        /// <summary>
        /// The image size starts at 3840 x 3840, the same size Init restores. Both fields are
        /// divisors throughout the class.
        /// </summary>
        double _pixelWidth = 3840;
        double _pixelHeight = 3840;
        /// <summary>
        /// Holds the saved margin settings. The constructor reads the outline type and auto masking
        /// from it, and Save writes back into it.
        /// </summary>
        private SimAndOnsiteCommonHelp SimAndOnsiteCommon = new SimAndOnsiteCommonHelp();

        /// <summary>
        /// The handler is removed before it is added, so it is never attached twice to the zoom
        /// model.
        /// </summary>
        public MarginSettingViewModel() : base()
        {
            // Assigned through the field, so no change notification is raised during construction.
            marginSettingZoom_PX = new MarginSettingZoom_PX();
            marginSettingZoom_PX.PropertyChanged -= MarginSettingZoom_PX_PropertyChanged;
            marginSettingZoom_PX.PropertyChanged += MarginSettingZoom_PX_PropertyChanged;

            // The object id is handed to the helper before any of its values are read below.
            SimAndOnsiteCommon.SetObjectID(ObjectId);
            // Auto masking is hidden for SimContents and shown for every other outline type. The
            // saved auto-masking index is loaded back into the dialog.
            if (SimAndOnsiteCommon.GetContentsOutlineTypes() == ContentsOutlineTypes.SimContents)
            {
                IsAutoMaskingVisible = false;
            }
            else
            {
                IsAutoMaskingVisible = true;
            }
            // Restores the saved auto-masking choice so the dialog opens with it selected.
            AutoMaskingSelectIndex = SimAndOnsiteCommon.AutoMasking;
        }

        /// <summary>
        /// Turns a dragged on-screen offset, in displayed polygon units, back into the current
        /// unit. In percent mode this is px * 100 / ActualWidth, e.g. 80 * 100 / 800 = 10. In pixel
        /// mode it is px / ActualWidth * PixelWidth, e.g. 80 / 800 * 3840 = 384. Setting the
        /// property then sends the value back to the model, and the setter's equality check ends
        /// that loop.
        /// </summary>
        private void MarginSettingZoom_PX_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only events raised by a MarginSettingZoom_PX are handled. Any other sender is
            // ignored.
            var model = sender as MarginSettingZoom_PX;
            // Casting with "as" yields null for any other sender, which then falls through without
            // action.
            if (model != null)
            {
                // The unit decides the reverse formula. Each one mirrors the conversion the
                // matching setter used when it pushed the offset.
                if (IsPercentage)
                {
                    // The case labels must match the zoom model's property names exactly. A
                    // renamed property would silently fall to default.
                    switch (e.PropertyName)
                    {
                        case "HorizontalLeftTopX_Px":
                            // Assigning through the setter caps the value and may reduce the
                            // partner margin, so a drag past the cap is held back.
                            HorizontalLeftTopX = model.HorizontalLeftTopX_Px * 100 / BezierPolygons[0].ActualWidth;
                            break;
                        case "VerticalLeftTopY_Px":
                            VerticalLeftTopY = model.VerticalLeftTopY_Px * 100 / BezierPolygons[0].ActualHeight;
                            break;
                        case "HorizontalRightTopX_Px":
                            HorizontalRightTopX = model.HorizontalRightTopX_Px * 100 / BezierPolygons[0].ActualWidth;
                            break;
                        case "VerticalRightTopY_Px":
                            VerticalRightTopY = model.VerticalRightTopY_Px * 100 / BezierPolygons[0].ActualHeight;
                            break;
                        case "HorizontalLeftBottomX_Px":
                            HorizontalLeftBottomX = model.HorizontalLeftBottomX_Px * 100 / BezierPolygons[0].ActualWidth;
                            break;
                        case "VerticalLeftBottomY_Px":
                            VerticalLeftBottomY = model.VerticalLeftBottomY_Px * 100 / BezierPolygons[0].ActualHeight;
                            break;
                        case "HorizontalRightBottomX_Px":
                            HorizontalRightBottomX = model.HorizontalRightBottomX_Px * 100 / BezierPolygons[0].ActualWidth;
                            break;
                        case "VerticalRightBottomY_Px":
                            VerticalRightBottomY = model.VerticalRightBottomY_Px * 100 / BezierPolygons[0].ActualHeight;
                            break;
                        // Notifications such as PolygonId fall through here and change nothing.
                        default:
                            break;
                    }
                }
                else
                {
                    // Pixel branch: the offset is taken as a fraction of the displayed size, then
                    // multiplied by the image size.
                    switch (e.PropertyName)
                    {
                        case "HorizontalLeftTopX_Px":
                            // Example: dragging to 200 on an 800-unit-wide polygon with a 3840
                            // image gives 200 / 800 * 3840 = 960.
                            HorizontalLeftTopX = model.HorizontalLeftTopX_Px / BezierPolygons[0].ActualWidth * PixelWidth;
                            break;
                        case "VerticalLeftTopY_Px":
                            VerticalLeftTopY = model.VerticalLeftTopY_Px / BezierPolygons[0].ActualHeight * PixelHeight;
                            break;
                        case "HorizontalRightTopX_Px":
                            HorizontalRightTopX = model.HorizontalRightTopX_Px / BezierPolygons[0].ActualWidth * PixelWidth;
                            break;
                        case "VerticalRightTopY_Px":
                            VerticalRightTopY = model.VerticalRightTopY_Px / BezierPolygons[0].ActualHeight * PixelHeight;
                            break;
                        case "HorizontalLeftBottomX_Px":
                            HorizontalLeftBottomX = model.HorizontalLeftBottomX_Px / BezierPolygons[0].ActualWidth * PixelWidth;
                            break;
                        case "VerticalLeftBottomY_Px":
                            VerticalLeftBottomY = model.VerticalLeftBottomY_Px / BezierPolygons[0].ActualHeight * PixelHeight;
                            break;
                        case "HorizontalRightBottomX_Px":
                            HorizontalRightBottomX = model.HorizontalRightBottomX_Px / BezierPolygons[0].ActualWidth * PixelWidth;
                            break;
                        case "VerticalRightBottomY_Px":
                            VerticalRightBottomY = model.VerticalRightBottomY_Px / BezierPolygons[0].ActualHeight * PixelHeight;
                            break;
                        default:
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Restores the defaults: a 3840 x 3840 image, no image, auto masking off, and every margin
        /// set to MARGIN_DEFAULT_VALUE, in percent or as the same share of the image in pixels. The
        /// image size is set first so that the pixel defaults below use 3840.
        /// </summary>
        public void Init()
        {
            // Selects the only margin type key and switches auto masking back to off.
            MarginTypeItemSelectedValue = 0;
            AutoMaskingItemSelectedValue=0;

            AutoMaskingSelectIndex = 0;
            // In pixel mode these setters first rescale the current margins to 3840. The margins
            // are then overwritten below anyway.
            PixelWidth = 3840;
            PixelHeight = 3840;
            // Clears the image so that no picture is shown after a reset.
            ImagePath = null;
            // The defaults go through the margin setters, so the first polygon must already exist.
            // Each value is also capped, pushed to the zoom model and checked against its partner.
            if (IsPercentage)
            {
                // If the default exceeded 49.95, each second assignment of a pair would reduce the
                // first, e.g. 60 and 60 leave the first at 39.9.
                HorizontalLeftTopX = MARGIN_DEFAULT_VALUE;
                VerticalLeftTopY = MARGIN_DEFAULT_VALUE;
                HorizontalRightTopX = MARGIN_DEFAULT_VALUE;
                VerticalRightTopY = MARGIN_DEFAULT_VALUE;
                HorizontalLeftBottomX = MARGIN_DEFAULT_VALUE;
                VerticalLeftBottomY = MARGIN_DEFAULT_VALUE;
                HorizontalRightBottomX = MARGIN_DEFAULT_VALUE;
                VerticalRightBottomY = MARGIN_DEFAULT_VALUE;
            }
            else
            {
                // The default is stored as a share of the image, e.g. a default of 10 gives 3840 *
                // 10 / 100 = 384 px.
                HorizontalLeftTopX = _pixelWidth * MARGIN_DEFAULT_VALUE / 100;
                // Vertical defaults use the image height, e.g. 3840 * 10 / 100 = 384 for a default
                // of 10.
                VerticalLeftTopY = _pixelHeight * MARGIN_DEFAULT_VALUE / 100;
                HorizontalRightTopX = _pixelWidth * MARGIN_DEFAULT_VALUE / 100;
                VerticalRightTopY = _pixelHeight * MARGIN_DEFAULT_VALUE / 100;
                HorizontalLeftBottomX = _pixelWidth * MARGIN_DEFAULT_VALUE / 100;
                VerticalLeftBottomY = _pixelHeight * MARGIN_DEFAULT_VALUE / 100;
                HorizontalRightBottomX = _pixelWidth * MARGIN_DEFAULT_VALUE / 100;
                VerticalRightBottomY = _pixelHeight * MARGIN_DEFAULT_VALUE / 100;
            }
        }
        #endregion  Lifecycle Method

        #region user method
        /// <summary>
        /// Builds a rectangle that covers the whole zoom grid, with four corners and two control
        /// points on each edge placed on that edge's corners, so every edge starts out straight.
        /// The polygon's Tag becomes the zoom model's PolygonId, which ties the draggable shape to
        /// the margin values.
        /// </summary>
        public void AddCubicBezierPolygon(ZoomGrid zoomGrid)
        {
            // Corners run clockwise from the top-left of the zoom grid. Each edge's two control
            // points sit on that edge's own end points, giving straight edges at the grid's
            // current ActualWidth and ActualHeight.
            CubicBezierPolygon cubicBezierPolygon = new CubicBezierPolygon()
            {
                Stroke = m_BorderColorBrush,
                Fill = m_FillColorBrush,
                StrokeThickness = 0,
                PointCollection = new ObservableCollection<Point>()
                {
                    new Point(0, 0),
                    new Point(zoomGrid.ActualWidth, 0),
                    new Point(zoomGrid.ActualWidth, zoomGrid.ActualHeight),
                    new Point(0, zoomGrid.ActualHeight)
                },
                ContrlPointCollection = new ObservableCollection<Point> {
                                new Point(0, 0),
                                new Point(zoomGrid.ActualWidth, 0),
                                new Point(zoomGrid.ActualWidth, 0),
                                new Point(zoomGrid.ActualWidth, zoomGrid.ActualHeight),
                                new Point(zoomGrid.ActualWidth, zoomGrid.ActualHeight),
                                new Point(0, zoomGrid.ActualHeight),
                                new Point(0, zoomGrid.ActualHeight),
                                new Point(0, 0)
                            },
                Tag = Guid.NewGuid().ToString()
            };
            // PolygonId is set before the polygon is added, so it is already present when the
            // collection change becomes visible.
            MarginSettingZoom_PX.PolygonId = cubicBezierPolygon.Tag.ToString();
            // Every margin setter and the zoom handler read BezierPolygons[0], so only the first
            // polygon added drives the conversions.
            BezierPolygons.Add(cubicBezierPolygon);
        }

        /// <summary>
        /// Only a file that passes CheckSelectImageFile replaces ImagePath. A cancelled dialog or a
        /// rejected file leaves the current image in place, and any exception is swallowed.
        /// </summary>
        [RelayCommand]
        public void OpenImage()
        {
            // Any failure while opening the dialog or checking the file is caught by the empty
            // handler below.
            try
            {
                // The using block disposes the dialog once it closes.
                using (WF.OpenFileDialog fileDialog = new WF.OpenFileDialog() { Multiselect = false })
                {
                    // Lists lower and upper case forms of png, bmp, jpg and jpeg, so either
                    // spelling of the extension appears in the dialog.
                    fileDialog.Filter = "Image file (*.png;*.jpg;*.jpeg;*.bmp)|*.png;*.PNG;*.bmp;*.BMP;*.jpg;*.JPG; *.jpeg; *.JPEG";
                    // True only when the user confirms with OK. Cancel or closing the dialog
                    // leaves it false.
                    var drag = fileDialog.ShowDialog() == WF.DialogResult.OK;

                    // The && short-circuits, so CheckSelectImageFile runs only after a confirmed
                    // choice.
                    if (drag && Utilities.Utilities.CheckSelectImageFile(fileDialog.FileName))
                    {
                        ImagePath = fileDialog.FileName;
                    }
                }
            }
            catch
            {
            }
        }

        [RelayCommand]
        public void Restore()
        {
            
        }

        [RelayCommand]
        public void Reset()
        {
            // Reset has no logic of its own and restores every default through Init.
            Init();
        }

        /// <summary>
        /// Margins are always saved as percentages, in the order left-top, right-top, right-bottom,
        /// left-bottom, together with the unit, the image size and the auto-masking choice. Any
        /// earlier list is cleared first so the list never holds more than four points.
        /// </summary>
        [RelayCommand]
        public void Save()
        {
            // Removes the previously saved points so the four added below replace them rather than
            // append.
            if (SimAndOnsiteCommon.MarginSettings.Any())
            {
                SimAndOnsiteCommon.MarginSettings.Clear();
            }

            // Unit, image size and auto-masking index are copied before the points, whichever unit
            // is active.
            SimAndOnsiteCommon.UnitType = UnitType;
            SimAndOnsiteCommon.MarginSettingPixelWidth = PixelWidth;
            SimAndOnsiteCommon.MarginSettingPixelHeight = PixelHeight;
            SimAndOnsiteCommon.AutoMasking = AutoMaskingSelectIndex;
            // The branch matters only for conversion, because both branches store percentages in
            // the same corner order.
            if (IsPercentage)
            {
                // Percent-mode values are already in the saved unit.
                SimAndOnsiteCommon.MarginSettings.Add(new IIAPoint()
                {
                    X = HorizontalLeftTopX,
                    Y = VerticalLeftTopY
                });
                SimAndOnsiteCommon.MarginSettings.Add(new IIAPoint()
                {
                    X = HorizontalRightTopX,
                    Y = VerticalRightTopY
                });
                SimAndOnsiteCommon.MarginSettings.Add(new IIAPoint()
                {
                    X = HorizontalRightBottomX,
                    Y = VerticalRightBottomY
                });
                SimAndOnsiteCommon.MarginSettings.Add(new IIAPoint()
                {
                    X = HorizontalLeftBottomX,
                    Y = VerticalLeftBottomY
                });
            }
            else
            {
                // Pixel values are converted to percent of the image size and rounded to 2 places,
                // with midpoints rounded away from zero, e.g. 384 / 3840 * 100 = 10.00.
                // Percent-mode values are saved without rounding.
                SimAndOnsiteCommon.MarginSettings.Add(new IIAPoint()
                {
                    X = Math.Round(HorizontalLeftTopX / PixelWidth * 100,2,MidpointRounding.AwayFromZero),
                    Y = Math.Round(VerticalLeftTopY / PixelHeight * 100,2, MidpointRounding.AwayFromZero)
                });
                // Right-top point, converted from pixels by the same rounding rule.
                SimAndOnsiteCommon.MarginSettings.Add(new IIAPoint()
                {
                    X = Math.Round(HorizontalRightTopX / PixelWidth * 100, 2, MidpointRounding.AwayFromZero),
                    Y = Math.Round(VerticalRightTopY / PixelHeight * 100, 2, MidpointRounding.AwayFromZero)
                });
                // Right-bottom point, converted and rounded to 2 places.
                SimAndOnsiteCommon.MarginSettings.Add(new IIAPoint()
                {
                    X = Math.Round(HorizontalRightBottomX / PixelWidth * 100, 2, MidpointRounding.AwayFromZero),
                    Y = Math.Round(VerticalRightBottomY / PixelHeight * 100, 2, MidpointRounding.AwayFromZero)
                });
                // Left-bottom point, converted and rounded, which completes the four-point list.
                SimAndOnsiteCommon.MarginSettings.Add(new IIAPoint()
                {
                    X = Math.Round(HorizontalLeftBottomX / PixelWidth * 100, 2, MidpointRounding.AwayFromZero),
                    Y = Math.Round(VerticalLeftBottomY / PixelHeight * 100, 2, MidpointRounding.AwayFromZero)
                });
            }
            
            // The close request is raised only after all settings have been written.
            OnCloseRequest();
        }

        /// <summary>
        /// Closes without saving, so the helper keeps whatever it held before.
        /// </summary>
        [RelayCommand]
        public void Close()
        {
            // Raises the same close request as Save, but nothing is written first.
            OnCloseRequest();
        }

        /// <summary>
        /// Raised by Save and Close. Any subscriber handles closing the dialog.
        /// </summary>
        public event EventHandler CloseRequest;

        protected virtual void OnCloseRequest()
        {
            // With no subscribers the null-conditional call does nothing.
            CloseRequest?.Invoke(this, EventArgs.Empty);
        }
        #endregion user method

        /// <summary>
        /// Switching IsPercentage changes the spin box step, maximum and decimal places, and
        /// converts all eight stored values. UnitType is 0 for percent and 1 for pixels, and Save
        /// stores this value.
        /// </summary>
        protected override void OnPropertyChanged(System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Calling the base first delivers the notification to bindings before any unit
            // conversion runs.
            base.OnPropertyChanged(e);
            // Only an IsPercentage change triggers conversion. Every other property name passes
            // through after the base call.
            if (e.PropertyName == nameof(IsPercentage))
            {
                if (IsPercentage)
                {
                    // These generated setters raise notifications that re-enter this override.
                    // They are not IsPercentage, so they pass straight through.
                    UnitType = 0;
                    SmallChange = 0.01;
                    Maximum = 100;
                    MaxDecimalPlaces = 2;
                    // Converts the stored pixel values to percent. It uses the getters before the
                    // fields are overwritten, so every field is read in the old unit. For example
                    // 384 px of 3840 gives 10.
                    _horizontalLeftTopX = HorizontalLeftTopX / PixelWidth * 100;
                    _verticalLeftTopY = VerticalLeftTopY / PixelHeight * 100;
                    _horizontalRightTopX = HorizontalRightTopX / PixelWidth * 100;
                    _verticalRightTopY = VerticalRightTopY / PixelHeight * 100;
                    _horizontalRightBottomX = HorizontalRightBottomX / PixelWidth * 100;
                    _verticalRightBottomY = VerticalRightBottomY / PixelHeight * 100;
                    _horizontalLeftBottomX = HorizontalLeftBottomX / PixelWidth * 100;
                    _verticalLeftBottomY = VerticalLeftBottomY / PixelHeight * 100;
                    // Notifies all eight margins after the direct field writes so the spin boxes
                    // show percent values.
                    RefreshControl();
                }
                else
                {
                    // Pixel mode uses whole-pixel steps and a large upper limit.
                    UnitType = 1;
                    SmallChange = 1;
                    Maximum = 99999;
                    MaxDecimalPlaces = 0;
                    // Converts the stored percent values back to pixels of the current image size,
                    // e.g. 10 % of 3840 gives 384. The fields are written directly so the setters'
                    // clamping and shape updates do not run while the unit is switching.
                    _horizontalLeftTopX = HorizontalLeftTopX * PixelWidth / 100;
                    _verticalLeftTopY = VerticalLeftTopY * PixelHeight / 100;
                    _horizontalRightTopX = HorizontalRightTopX * PixelWidth / 100;
                    _verticalRightTopY = VerticalRightTopY * PixelHeight / 100;
                    _horizontalRightBottomX = HorizontalRightBottomX * PixelWidth / 100;
                    _verticalRightBottomY = VerticalRightBottomY * PixelHeight / 100;
                    _horizontalLeftBottomX = HorizontalLeftBottomX * PixelWidth / 100;
                    _verticalLeftBottomY = VerticalLeftBottomY * PixelHeight / 100;
                    // Notifies the margins in their new pixel unit, then refreshes the labels,
                    // which now show text when IsPixel is true.
                    RefreshControl();
                    RefreshPercentage();
                }
            }
        }

        /// <summary>
        /// Raises change notifications for all eight margins after their fields were written
        /// directly, which bypasses the setters.
        /// </summary>
        private void RefreshControl()
        {
            // Each notification also passes through the OnPropertyChanged override, but none of
            // these names is IsPercentage, so no conversion is triggered.
            OnPropertyChanged(nameof(HorizontalLeftTopX));
            OnPropertyChanged(nameof(VerticalLeftTopY));
            OnPropertyChanged(nameof(HorizontalRightTopX));
            OnPropertyChanged(nameof(VerticalRightTopY));
            OnPropertyChanged(nameof(HorizontalRightBottomX));
            OnPropertyChanged(nameof(VerticalRightBottomY));
            OnPropertyChanged(nameof(HorizontalLeftBottomX));
            OnPropertyChanged(nameof(VerticalLeftBottomY));
        }

        /// <summary>
        /// The percent labels depend on IsPixel and on the image size, so they are refreshed after
        /// a unit switch or a resize.
        /// </summary>
        private void RefreshPercentage()
        {
            // The label getters compute their text on demand, so notifying them is enough to
            // update what the view shows.
            OnPropertyChanged(nameof(HorizontalLeftTopXPercentage));
            OnPropertyChanged(nameof(VerticalLeftTopYPercentage));
            OnPropertyChanged(nameof(HorizontalRightTopXPercentage));
            OnPropertyChanged(nameof(VerticalRightTopYPercentage));
            OnPropertyChanged(nameof(HorizontalRightBottomXPercentage));
            OnPropertyChanged(nameof(VerticalRightBottomYPercentage));
            OnPropertyChanged(nameof(HorizontalLeftBottomXPercentage));
            OnPropertyChanged(nameof(VerticalLeftBottomYPercentage));
        }
    }
}
