/*
 * Keeps the masking-adjust page's on-canvas handles and borders at a steady on-screen size
 * whatever the zoom, and manages page lifecycle hooks. ResetScale reads Scale and FlipAngle from
 * the view model by field name. It divides thumb sizes, line widths and border thicknesses by
 * Scale, and picks resize cursors for anchor points by flip angle. CreateViewModel picks the
 * view-model type from the device shown in the right floating window, and the scaling code reads
 * its fields from that m_ViewModel. Loaded subscribes to device-lock messages and Unloaded removes
 * the subscription; both the subscription and the initial call route to UpadataDivicesLock, which
 * shows or collapses LockGrid.
 */
using CommunityToolkit.Mvvm.Messaging;
using IIAController.Controller;
using LorviZa.Controls;
using LorviZa.Model;
using LorviZa.Utilities;
using LorviZa.ViewModels;
using LorviZa.ViewModels.Messager;
using LorviZa.ViewModels.Pages.Object.Device;
using LorviZa.ViewModels.Pages.Object.Device.FMP;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Point = System.Windows.Point;

namespace LorviZa.Views.Pages.Object.Device.FMP
{
    /// <summary>
    /// グリッドバー調整 (from FMP UC)
    /// </summary>
    public partial class Fmp3DSimMaskingAdjustPanel : Wpf.Ui.Controls.UiPage
    {
        /// <summary>
        /// Shrinks the thumb to 10/scale so it stays 10 units on screen, and shifts it by half the
        /// shrinkage to keep it centred in its original 10x10 slot. For example, at scale 2 the
        /// size is 5 and X and Y shift by (10-5)/2 = 2.5.
        /// </summary>
        private void ResetThumb(Thumb thumb)
        {
            // The cast assumes the Scale field exists and holds a boxed double.
            double scale = (double)Utilities.Utilities.GetFieldValueByName(m_ViewModel!, "Scale")!;
            var transform = new TranslateTransform();
            // The style is compared by reference with the ThumbDiamondStyle resource found from
            // this thumb.
            if (thumb.Style == thumb.FindResource("ThumbDiamondStyle") as Style)
            {
                // Diamond thumbs shift only in X, by √2 times the half-shrink; at scale 2 that is
                // about 3.54.
                transform.X = Math.Sqrt(2) * (10 - (10 / scale)) / 2;
            }
            else
            {
                transform.X = (10 - (10 / scale)) / 2;
                transform.Y = (10 - (10 / scale)) / 2;
            }
            thumb.BorderThickness = new Thickness(1 / scale);
            thumb.RenderTransform = transform;
            thumb.Height = 10 / scale;
            thumb.Width = 10 / scale;
        }

        public void ResetScale()
        {
            double scale = (double)Utilities.Utilities.GetFieldValueByName(m_ViewModel!, "Scale")!;
            // FlipAngle is unboxed as int. Only 0, 90, 180 and 270 change cursors below; any other
            // value leaves them as they are.
            int flipangle = (int)Utilities.Utilities.GetFieldValueByName(m_ViewModel!, "FlipAngle")!;

            // Only Thumb and Line children are rescaled; other canvas children keep their current
            // sizes.
            foreach (UIElement uielement in _canvas.Children)
            {
                if (uielement is Thumb)
                {
                    Thumb? thumb = uielement as Thumb;
                    if (thumb != null)
                    {
                        ResetThumb(thumb);
                    }
                }
                else if (uielement is Line)
                {
                    Line? line = uielement as Line;
                    if (line != null)
                    {
                        // Dividing by scale keeps lines at m_borderThickness on screen.
                        line!.StrokeThickness = m_borderThickness / scale;
                    }
                    else
                    {
                        DebugInfo.PrintErrorStackTrack("line is null");
                    }
                }
            }

            // At 90 or 270 degrees each cursor pair is swapped: W/E get SizeNS, N/S get SizeWE,
            // and the diagonal cursors trade places.
            foreach (AnchorPoint anchorPoint in m_anchorPoints)
            {
                if (flipangle == 0 || flipangle == 180)
                {
                    if (anchorPoint.AnchorPointType == AnchorPointType.W ||
                        anchorPoint.AnchorPointType == AnchorPointType.E)
                    {
                        anchorPoint.Cursor = Cursors.SizeWE;
                    }
                    else if (anchorPoint.AnchorPointType == AnchorPointType.N ||
                             anchorPoint.AnchorPointType == AnchorPointType.S)
                    {
                        anchorPoint.Cursor = Cursors.SizeNS;
                    }
                    else if (anchorPoint.AnchorPointType == AnchorPointType.NW ||
                             anchorPoint.AnchorPointType == AnchorPointType.SE)
                    {
                        anchorPoint.Cursor = Cursors.SizeNWSE;
                    }
                    else if (anchorPoint.AnchorPointType == AnchorPointType.NE ||
                             anchorPoint.AnchorPointType == AnchorPointType.SW)
                    {
                        anchorPoint.Cursor = Cursors.SizeNESW;
                    }
                }
                else if (flipangle == 90 || flipangle == 270)
                {
                    if (anchorPoint.AnchorPointType == AnchorPointType.W ||
                        anchorPoint.AnchorPointType == AnchorPointType.E)
                    {
                        anchorPoint.Cursor = Cursors.SizeNS;
                    }
                    else if (anchorPoint.AnchorPointType == AnchorPointType.N ||
                             anchorPoint.AnchorPointType == AnchorPointType.S)
                    {
                        anchorPoint.Cursor = Cursors.SizeWE;
                    }
                    else if (anchorPoint.AnchorPointType == AnchorPointType.NW ||
                             anchorPoint.AnchorPointType == AnchorPointType.SE)
                    {
                        anchorPoint.Cursor = Cursors.SizeNESW;
                    }
                    else if (anchorPoint.AnchorPointType == AnchorPointType.NE ||
                             anchorPoint.AnchorPointType == AnchorPointType.SW)
                    {
                        anchorPoint.Cursor = Cursors.SizeNWSE;
                    }
                }
            }
            // The bezier border uses a fixed 6 rather than m_borderThickness.
            m_currentBezierBorder.StrokeThickness = 6 / scale;

            m_currentBorder.StrokeThickness = m_borderThickness / scale;
            m_BlendBorder.StrokeThickness = m_borderThickness / scale;

            //part of sketchpad resolution
            _canvasBorder.BorderThickness = new Thickness(1 / scale);

            gridContainerBorder.BorderThickness = new Thickness(2 / scale);
            // The dash pattern is replaced only when one is already set, so a solid border stays
            // solid; its dash length becomes 2/scale.
            if (m_currentBorder.StrokeDashArray != null)
            {
                m_currentBorder.StrokeDashArray = new DoubleCollection { 2 / scale };
            }

            // When an image is selected, its Tag string is sent again on MaskSelectedChange, so
            // receivers of that message run again after the rescale.
            if (m_currentSeletedUIelement is Image)
            {
                var tag = m_currentSeletedUIelement.Tag.ToString();
                if (tag != null)
                {
                    WeakReferenceMessenger.Default.Send(tag, MessageToken.MaskSelectedChange);
                }
            }

            //Set FlipCenterX for P2P
            Utilities.Utilities.SetFieldValueByName(m_ViewModel!, "FlipCenterX", gridViewbox.Width * scale / 2);
            //Set FlipCenterY for P2P
            Utilities.Utilities.SetFieldValueByName(m_ViewModel!, "FlipCenterY", gridViewbox.Height * scale / 2);
        }
        //ShiftKey + mousewheel  -> horizontal scroll sketchpad
        private void Sketchpad_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // The offset change is Delta/5, so a 120-unit wheel notch moves 24 pixels. A positive
            // delta (wheel up) scrolls left.
            if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
            {
                double value = e.Delta / 5.0;
                value = mainsv.HorizontalOffset - value;
                mainsv.ScrollToHorizontalOffset(value);
                // Reapplies the current vertical offset so that only the horizontal offset moves.
                mainsv.ScrollToVerticalOffset(mainsv.VerticalOffset);
            }
        }

        /// <summary>
        /// ViewModel の作成
        /// グリッドバー調整 (from FMP)
        /// </summary>
        private void CreateViewModel()
        {
            // m_ViewModel is assigned only for a 3D ProjectorObject, a 3D FmpOutput or a non-3D
            // FmpOutput. A missing service, an empty id, an unknown device or any other type
            // leaves it unchanged.
            RightFloatingWindowViewModel? viewModel = IntegratedImageAdjust.App.GetService<RightFloatingWindowViewModel>();
            string id = string.Empty;
            if (viewModel != null)
            {
                id = viewModel.ShowDeviceId;
                if (!string.IsNullOrEmpty(id))
                {
                    var device = MasterDataManager.Default.GetObject(id);
                    if (device != null)
                    {
                        if (device.Is3DObject)
                        {
                            if (device is ProjectorObject)
                                m_ViewModel = new Projector3DSimMaskingAdjustPanelViewModel();
                            else if (device is FmpOutput)
                                m_ViewModel = new Fmp3DSimMaskingAdjustPanelViewModel();
                        }
                        else
                        {
                            if (device is FmpOutput)
                                m_ViewModel = new FmpMaskingAdjustPanelViewModel();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The handler is registered on every Loaded and removed on Unloaded. Registering the same
        /// recipient and token twice without the unregister would make the messenger throw.
        /// </summary>
        private void UiPage_Loaded(object sender, RoutedEventArgs e)
        {
            // SimulationStartで更新されるとデバイスのロック状態OSDが表示できないので
            // ViewModelではなくViewの方で表示を制御するように変更
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.UpdateDeviceLockSim, (o, m) =>
            {
                UpadataDivicesLock();
            });
            // Sets the lock overlay right away instead of waiting for the first message.
            UpadataDivicesLock();
        }

        private void UiPage_Unloaded(object sender, RoutedEventArgs e)
        {
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.UpdateDeviceLockSim);
        }

        public void UpadataDivicesLock()
        {
            // If _objectId matches no object, LockGrid keeps its current visibility.
            BaseObject? divice = MasterDataManager.Default.GetObject(_objectId);
            if (divice == null)
                return;
            // Collapsed rather than Hidden, so an unlocked device's overlay takes no layout space.
            LockGrid.Visibility = divice.Lock ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
