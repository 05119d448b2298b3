/*
 * Handles keyboard nudging, zoom steps, shift-wheel scrolling and show/hide bookkeeping for the
 * masking adjust window. Arrow keys move the selected canvas element or handle, Alt+arrow scrolls
 * the viewer, and the plus/minus keys change the view model's Scale by 0.01. Every change to Scale
 * is followed by ResetScale, which divides handle sizes and stroke widths by Scale so they keep
 * the same on-screen size at any zoom. KeyDown sets m_IskeyboradMove when it moves something, and
 * KeyUp reads it to decide whether to recompute the mask on a background task.
 */
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.Controls;
using LorviZa.IntegratedImageAdjust;
using LorviZa.Services;
using LorviZa.Utilities;
using LorviZa.ViewModels;
using LorviZa.ViewModels.Messager;
using System;
using System.Diagnostics.Contracts;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Shapes;

namespace LorviZa.Views.Windows
{
    /// <summary>
    /// SimContentsMaskingAdjustFloatingWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class SimContentsMaskingAdjustFloatingWindow : Window
    {
        #region Event Handler

        private void m_Canvas_KeyDown(object sender, KeyEventArgs e)
        {
            // With Alt held, WPF reports the key as Key.System and puts the real key in SystemKey,
            // so both are checked before the arrow keys are matched.
            if (e.KeyboardDevice.Modifiers.HasFlag(ModifierKeys.Alt))
            {
                Key altKey = e.Key == Key.System ? e.SystemKey : e.Key;
                if (altKey == System.Windows.Input.Key.Left)
                {
                    // Asks WPF to re-evaluate command CanExecute states, then scrolls the viewer
                    // by one line; clearing m_IskeyboradMove stops KeyUp from starting a mask
                    // update for a plain scroll.
                    CommandManager.InvalidateRequerySuggested();
                    mainsv.LineLeft();
                    m_IskeyboradMove = false;
                    e.Handled = true;
                    return;
                }
                else if (altKey == System.Windows.Input.Key.Right)
                {
                    CommandManager.InvalidateRequerySuggested();
                    mainsv.LineRight();
                    m_IskeyboradMove = false;
                    e.Handled = true;
                    return;
                }
                else if (altKey == System.Windows.Input.Key.Up)
                {
                    CommandManager.InvalidateRequerySuggested();
                    mainsv.LineUp();
                    m_IskeyboradMove = false;
                    e.Handled = true;
                    return;
                }
                else if (altKey == System.Windows.Input.Key.Down)
                {
                    CommandManager.InvalidateRequerySuggested();
                    mainsv.LineDown();
                    m_IskeyboradMove = false;
                    e.Handled = true;
                    return;
                }
            }

            // The plus keys route to gridZoomOut_Click (Scale up) and the minus keys to
            // gridZoomIn_Click (Scale down), so the keyboard and the buttons share the same
            // limits.
            if (e.KeyStates == Keyboard.GetKeyStates(Key.Add) || e.KeyStates == Keyboard.GetKeyStates(Key.OemPlus))
            {
                gridZoomOut_Click(new object(), new RoutedEventArgs());
                m_IskeyboradMove = false;
                e.Handled = true;
                return;
            }
            else if (e.KeyStates == Keyboard.GetKeyStates(Key.OemMinus) || e.KeyStates == Keyboard.GetKeyStates(Key.Subtract))
            {
                gridZoomIn_Click(new object(), new RoutedEventArgs());
                m_IskeyboradMove = false;
                e.Handled = true;
                return;
            }

            // Arrow nudging needs a selection; with none the event is left unhandled.
            if (m_currentSeletedUIelement == null)
            {
                return;
            }
            // The step is one unit per key press along a single axis; only the first matching
            // arrow sets a direction.
            double mag = 1;
            double xdir = 0;
            double ydir = 0;
            if (e.KeyStates == Keyboard.GetKeyStates(Key.Left))
            {
                xdir = -1;
            }
            else if (e.KeyStates == Keyboard.GetKeyStates(Key.Up))
            {
                ydir = -1;
            }
            else if (e.KeyStates == Keyboard.GetKeyStates(Key.Right))
            {
                xdir = 1;
            }
            else if (e.KeyStates == Keyboard.GetKeyStates(Key.Down))
            {
                ydir = 1;
            }
            if (xdir == 0 && ydir == 0)
            {
                return;
            }
            // 反転しているか
            if (m_ViewModel.FlipX == -1)
            {
                xdir = -xdir;
            }
            if (m_ViewModel.FlipY == -1)
            {
                ydir = -ydir;
            }
            // Marks this as a keyboard move so the matching KeyUp triggers UpdateMask.
            m_IskeyboradMove = true;
            if (m_currentSeletedUIelement is Thumb)
            {
                // Control makes a handle step 4 units instead of 1, but the two Bezier point
                // handles always step 1; non-handle elements ignore Control.
                if (e.KeyboardDevice.Modifiers.HasFlag(ModifierKeys.Control))
                {
                    mag = 4;
                }
                if (m_currentSeletedUIelement == m_BezierPoint1.Thumb || m_currentSeletedUIelement == m_BezierPoint2.Thumb)
                {
                    mag = 1;
                }

                if (m_currentSeletedUIelement is Thumb thumb)
                {
                    // Raising a synthetic DragDelta on the handle sends the nudge through the same
                    // handler as a mouse drag, e.g. Ctrl+Right gives a horizontal change of 4 and
                    // a vertical change of 0.
                    DragDeltaEventArgs argumnet = new DragDeltaEventArgs(xdir * mag, ydir * mag);

                    thumb.RaiseEvent(argumnet);
                }
                else
                {
                    try
                    {
                        Utilities.DebugInfo.GetLocation();
                        throw new InvalidOperationException(Utilities.DebugInfo.FormatMessage("thumb is null"));
                    }
                    catch (InvalidOperationException ex)
                    {
                        Utilities.LogUtils.Error(ex, null);
                    }
                }
            }
            else
            {
                // Elements that are not handles are moved directly by the same step.
                MoveElement(m_currentSeletedUIelement, xdir * mag, ydir * mag);
            }
            e.Handled = true;
        }

        private void m_Canvas_KeyUp(object sender, KeyEventArgs e)
        {
            // Only a release of an arrow key that followed a keyboard move starts a mask rebuild;
            // UpdateMask runs on a thread-pool task, not on the UI thread.
            if (m_IskeyboradMove)
            {
                if (e.KeyStates == Keyboard.GetKeyStates(Key.Left) ||
                         e.KeyStates == Keyboard.GetKeyStates(Key.Right) ||
                         e.KeyStates == Keyboard.GetKeyStates(Key.Up) ||
                         e.KeyStates == Keyboard.GetKeyStates(Key.Down))
                {
                    Task task = new Task(UpdateMask);
                    task.Start();
                }
            }
        }

        private void gridZoomIn_Click(object sender, RoutedEventArgs e)
        {
            // Lowers Scale by 0.01 down to a floor of 0.1; a value below 0.11, such as 0.105, is
            // set to 0.1.
            if (m_ViewModel.Scale >= 0.11)
            {
                m_ViewModel.Scale -= 0.01;
            }
            else
            {
                m_ViewModel.Scale = 0.1;
            }
            ResetScale();
        }

        private void gridZoomOut_Click(object sender, RoutedEventArgs e)
        {
            // Raises Scale by 0.01 up to a ceiling of 1; any value at or above 0.99 is set to
            // exactly 1.
            if (m_ViewModel.Scale >= 0.99)
            {
                m_ViewModel.Scale = 1;
            }
            else
            {
                m_ViewModel.Scale += 0.01;
            }
            ResetScale();
        }

        private void Slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            ResetScale();
        }

        private void ResetThumb(Thumb thumb)
        {
            TranslateTransform translateTransform = new TranslateTransform();
            // Handles are sized 10 / Scale so they show as 10 pixels at any zoom; at Scale 0.5
            // they become 20 units wide. The translate of (10 - 10 / Scale) / 2, here -5, shifts
            // them back by half the growth so their centre stays where a 10-unit handle's centre
            // would be. The diamond style shifts only X, by √2 times that amount (about -7.07
            // here).
            if (thumb.Style == thumb.FindResource("ThumbDiamondStyle") as Style)
            {
                translateTransform.X = Math.Sqrt(2) * (10 - 10 / m_ViewModel.Scale) / 2;
            }
            else
            {
                translateTransform.X = (10 - 10 / m_ViewModel.Scale) / 2;
                translateTransform.Y = (10 - 10 / m_ViewModel.Scale) / 2;
            }

            // The border width is also divided by Scale so it stays 1 pixel on screen.
            thumb.BorderThickness = new Thickness(1 / m_ViewModel.Scale);
            thumb.RenderTransform = translateTransform;
            thumb.Height = 10 / m_ViewModel.Scale;
            thumb.Width = 10 / m_ViewModel.Scale;
        }

        /**
         * @brief	拡大倍率を変更する
         */
        public void ResetScale()
        {
            // Walks every canvas child: handles are resized and repositioned, and lines get
            // m_borderThickness / Scale so their visible width does not change with zoom.
            foreach (var item in _canvas.Children)
            {
                if (item is Thumb)
                {
                    Thumb thumb = item as Thumb;
                    if (thumb is not null)
                    {
                        ResetThumb(thumb);
                    }
                    else
                    {
                        try
                        {
                            Utilities.DebugInfo.GetLocation();
                            throw new InvalidOperationException(Utilities.DebugInfo.FormatMessage("thumbpoint is null"));
                        }
                        catch (InvalidOperationException ex)
                        {
                            Utilities.LogUtils.Error(ex, null);
                        }
                    }
                }
                else if (item is Line)
                {
                    Line line = item as Line;
                    if (line is not null)
                    {
                        line.StrokeThickness = m_borderThickness / m_ViewModel.Scale;
                    }
                    else
                    {
                        try
                        {
                            Utilities.DebugInfo.GetLocation();
                            throw new InvalidOperationException(Utilities.DebugInfo.FormatMessage("line is null"));
                        }
                        catch (InvalidOperationException ex)
                        {
                            Utilities.LogUtils.Error(ex, null);
                        }
                    }
                }
            }
            // The fixed borders are rescaled the same way, and the Bezier border uses a base width
            // of 5.
            m_currentBezierBorder.StrokeThickness = 5 / m_ViewModel.Scale;
            m_currentBorder.StrokeThickness = m_borderThickness / m_ViewModel.Scale;
            m_BlendBorder.StrokeThickness = m_borderThickness / m_ViewModel.Scale;
            gridContainerBorder.BorderThickness = new Thickness(2 / m_ViewModel.Scale);
            // The dash pattern is rebuilt only when the border already has one, which keeps a
            // solid border solid while dashes stay 2 on-screen units long.
            if (m_currentBorder.StrokeDashArray != null)
                m_currentBorder.StrokeDashArray = new DoubleCollection { 2 / m_ViewModel.Scale };
            // When an image is selected, its Tag string is broadcast with the
            // ContentsMaskSelectedChange token so receivers can refresh for the new scale.
            if (m_currentSeletedUIelement is Image)
            {
                var s = m_currentSeletedUIelement.Tag.ToString();
                if (s != null)
                {
                    WeakReferenceMessenger.Default.Send(s, MessageToken.ContentsMaskSelectedChange);
                }
            }
        }

        #endregion

        private void gridContainer_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Only Shift+wheel is handled here, as horizontal scrolling. Delta is an int, so Delta
            // / 5 uses integer division: one notch of +120 gives 24, and the offset drops by 24,
            // so wheel-up scrolls left.
            if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
            {
                double tmp = e.Delta / 5;
                tmp = mainsv.HorizontalOffset - tmp;
                mainsv.ScrollToHorizontalOffset(tmp);
                // The vertical offset is set back to its current value so the vertical position
                // stays the same during the horizontal scroll.
                mainsv.ScrollToVerticalOffset(mainsv.VerticalOffset);
            }
        }

        #region show or hide

        private void Vm_ShowChange(object sender, Visibility e)
        {
            // On show, the window gets the main window as its owner and has its size and position
            // updated before it is registered with the focus service.
            if (e == Visibility.Visible)
            {
                Owner = _mainWindow;
                UpdateSubWinSizeAndPos();

                //add the window in the exceptList to note
                var wfs = App.GetService<IWindowsFocusService>() as WindowsFocusService;
                if (wfs is not null)
                {
                    wfs.AddWindowToExceptList(this);
                }
                else
                {
                    try
                    {
                        Utilities.DebugInfo.GetLocation();
                        throw new InvalidOperationException(Utilities.DebugInfo.FormatMessage("wfs is null"));
                    }
                    catch (InvalidOperationException ex)
                    {
                        Utilities.LogUtils.Error(ex, null);
                    }
                }
            }
            else
            {
                //restore the window from the exceptList
                var wfs = App.GetService<IWindowsFocusService>() as WindowsFocusService;
                if (wfs is not null)
                {
                    wfs.RemoveWindowFromExceptList(this);
                }
                else
                {
                    try
                    {
                        Utilities.DebugInfo.GetLocation();
                        throw new InvalidOperationException(Utilities.DebugInfo.FormatMessage("wfs is null"));
                    }
                    catch (InvalidOperationException ex)
                    {
                        Utilities.LogUtils.Error(ex, null);
                    }
                }
            }
        }

        #endregion
    }

}
