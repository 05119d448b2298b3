/*
 * Displays camera auto-focus areas over a zoomable, scrollable view and lets the user move and
 * resize them with the mouse. Each area's visibility comes from matching the projector of its
 * layout against the target area settings and the camera selected for that target. The zoom
 * buttons step the view model's Scale. When the slider value changes, the scroll offsets are
 * rescaled so the view keeps its relative position. The drag handlers share isDragging,
 * mouseDownPosition and oriRect: a press snapshots the area and captures the mouse, each move
 * applies the pointer delta to that snapshot, and release ends the drag.
 */
using LorviZa.Controls;
using LorviZa.Controller;
using LorviZa.IntegratedImageAdjust;
using LorviZa.Model;
using LorviZa.Utilities;
using LorviZa.ViewModels;
using LorviZa.ViewModels.Contents;
using LorviZa.Views.Windows;
using System.Linq;
using System.Collections.ObjectModel;
using Wpf.Ui.Controls;
using Wpf.Ui.Controls;
using Microsoft.AspNetCore.Mvc;
using System;
using LorviZa.Model;
using LorviZa.Views;
using System.Windows;
using System.Windows.Input;
using System.Windows.Shapes;

namespace LorviZa.Views.Pages.Contents
{
    /// <summary>
    /// AreaProjectorAutoFocusPanel.xaml 的交互逻辑
    /// </summary>
    public partial class ContentareaProjectorAutoFocusPanel : UiPage
    {
        /// <summary>
        /// Public and reassigned by SetObjectId, so any code that stored an earlier reference still
        /// holds the discarded view model and should read this field again after SetObjectId.
        /// </summary>
        public ContentareaProjectorAutoFocusPanelViewModel m_ViewModel;

        /// <summary>
        /// Shared by the rectangle and anchor handlers. It is true from a press until the matching
        /// release, and both move handlers do nothing while it is false.
        /// </summary>
        private bool isDragging = false;
        /// <summary>
        /// Pointer position at the press, in the parent Canvas coordinates. Every move computes its
        /// delta from this fixed point rather than from the previous move.
        /// </summary>
        private System.Windows.Point mouseDownPosition;
        /// <summary>
        /// Snapshot of the area taken at the press. A rectangle press sets only X and Y, because
        /// the rectangle move handler reads only those. An anchor press also sets Width and Height.
        /// </summary>
        private System.Windows.Rect oriRect = new System.Windows.Rect();

        /// <summary>
        /// The view model becomes the DataContext before InitializeComponent, so XAML bindings
        /// resolve against it from the start.
        /// </summary>
        public ContentareaProjectorAutoFocusPanel()
        {
            m_ViewModel = new ContentareaProjectorAutoFocusPanelViewModel();
            this.DataContext = m_ViewModel;
            InitializeComponent();

            
            // The initial scale comes from the project-wide camera UI settings as it is. Only the
            // zoom button handlers keep Scale within 0.1 to 1.0.
            m_ViewModel.Scale = ProjectManager.GetInstance().CameraUIInfo.Scale;
        }
        /// <summary>
        /// 設定物件ID
        /// </summary>
        public void SetObjectId()
        {
            // This replaces the view model and the DataContext, which discards existing area
            // state, and it reapplies the shared camera scale.
            m_ViewModel = new ContentareaProjectorAutoFocusPanelViewModel();
            this.DataContext = m_ViewModel;
            m_ViewModel.Scale = ProjectManager.GetInstance().CameraUIInfo.Scale;
        }


        /// <summary>
        /// 刷新
        /// </summary>
        public void RefreshAutoFocusAreaVisibility(ObservableCollection<AutoFocusTargetAreaSetting> targetAreaList)
        {
            // An area keeps its current IsVisible value when its layout is not found or when no
            // target lists its projector. Only a matching target sets the value.
            foreach ( var exposureInfo in m_ViewModel.AutoAdjustCameraInfo)
            {
                foreach ( var afArea in exposureInfo.AutoFocusAreaList)
                {
                    // The null-conditional chain yields null when the contents, layout info or
                    // layout list is missing. That case skips the area.
                    var pjLayout = m_ViewModel._contents?.PjLayoutInfo?.PjLayoutList?.FirstOrDefault(item => item.ObjId == afArea.PjLayoutId);
                    if (pjLayout != null)
                    {
                        foreach (var target in targetAreaList)
                        {
                            // ProjectionArea is compared piece by piece as a comma-separated list.
                            // For example, "01,03" splits to "01" and "03". The comparison is
                            // exact, so a piece written with a space, such as " 03", does not
                            // match.
                            string[] substrings = target.ProjectionArea.Split(",");
                            // Only the first device ID of the layout is checked.
                            var proj = IIAController.Controller.MasterDataManager.Default.GetObject(pjLayout.DevicseID[ 0]) as ProjectorObject;
                            // The lookup does not depend on the target. A null result therefore
                            // skips every target in turn, and the area keeps its visibility.
                            if(proj == null)
                            {
                                continue;
                            }

                            // Format "00" pads the number to two digits: ObjNumId 3 becomes "03"
                            // and matches the "03" piece, while 12 stays "12".
                            if ( substrings.Contains(proj.ObjNumId.ToString("00")))
                            {
                                // CameraSelected indexes CameraList. The area shows only when the
                                // target's selected camera is the camera that owns this area, so
                                // the same projector's areas under other cameras are hidden.
                                if (target.CameraList[target.CameraSelected].CameraID == exposureInfo.CameraID )
                                {
                                    afArea.IsVisible = true;
                                }
                                else
                                {
                                    afArea.IsVisible = false;
                                }

                                // The first matching target decides the area's visibility, and
                                // later targets are ignored.
                                break;
                            }
                        }
                    }
                }

            }
        }

        private void gridZoomIn_Click(object sender, RoutedEventArgs e)
        {
            // Zoom-in lowers Scale by 0.01 per click and clamps it at 0.1. The 0.11 test keeps
            // floating-point drift from stepping below 0.1.
            if (m_ViewModel.Scale >= 0.11)
            {
                // For example, a Scale of 0.15 becomes 0.14 after one click.
                m_ViewModel.Scale = m_ViewModel.Scale - 0.01;
            }
            else
            {
                // Any value below 0.11, such as 0.105, snaps directly to 0.1 instead of stepping
                // to 0.095.
                m_ViewModel.Scale = 0.1;
            }
        }

        private void gridZoomOut_Click(object sender, RoutedEventArgs e)
        {
            // Zoom-out raises Scale by 0.01 and clamps it at 1.0, so Scale stays within 0.1 to
            // 1.0.
            if (m_ViewModel.Scale >= 0.99)
            {
                // For example, 0.995 snaps to 1.0 instead of stepping to 1.005.
                m_ViewModel.Scale = 1d;
            }
            else
            {
                m_ViewModel.Scale = m_ViewModel.Scale + 0.01;
            }
        }

        /// <summary>
        /// The slider's old and new values are used directly as the before and after scales.
        /// </summary>
        private void Slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            double beforeScale = e.OldValue;
            double afterScale = e.NewValue;

            // A zero scale would divide by zero in AdjustViewScrollPosition, so both scales must
            // be positive.
            if (beforeScale > 0 && afterScale > 0)
            {
                AdjustViewScrollPosition(beforeScale, afterScale);
            }
        }
        /// <summary>
        /// Only the content inside gridViewbox's margins is scaled. The margins count as fixed
        /// size, so they are removed from the extent before the ratio is applied and added back
        /// afterwards.
        /// </summary>
        private void AdjustViewScrollPosition(double beforeScale, double afterScale)
        {
            // Equal scales would leave the offsets unchanged, so skipping avoids a needless
            // scroll.
            if (beforeScale == afterScale)
            {
                return;
            }

            // Worked example for the horizontal case: ExtentWidth 1200, margins 200 in total,
            // ViewportWidth 500, scale 0.5 changing to 1.0. The old maximum offset is 700. The new
            // maximum is 1000*2+200-500=1700. An offset of 350 therefore becomes 350*1700/700=850,
            // which is still halfway across.
            var horizontalOffset = 0.0;
            var verticalOffset = 0.0;

            // センサー部分は拡大縮小しないためスケール値を考慮して計算する
            var originSensorWidth = gridViewbox.Margin.Left + gridViewbox.Margin.Right;
            // The vertical offset follows the same steps as the horizontal one, using the heights
            // and the top and bottom margins.
            var originSensorHeigth = gridViewbox.Margin.Top + gridViewbox.Margin.Bottom;

            // ①ホリゾンタルバーの表示領域を除いた最大オフセット値(ViewportWidth分縮小されている)
            var maxOffsetHorizontalOfReduced = mainsv.ExtentWidth - mainsv.ViewportWidth;
            // ②拡大縮小した表示コンテンツ部分の最大オフセット値
            var maxOffsetHorizontalAfterScale = ((mainsv.ExtentWidth - originSensorWidth) * afterScale / beforeScale) + originSensorWidth - mainsv.ViewportWidth;
            // 次の２つが0より大きい場合は、水平方向スクロールバーの移動に対応する
            if (maxOffsetHorizontalOfReduced > 0 && maxOffsetHorizontalAfterScale > 0)
            {
                // ①と②の比較で、横方向スクロール比率に基づいてオフセット値を修正する
                horizontalOffset = mainsv.HorizontalOffset * maxOffsetHorizontalAfterScale / maxOffsetHorizontalOfReduced;
            }
            // スクロールバーを移動していない時で②だけ0より大きい場合は、0.5を採用する(センサーを中央になるように)
            else if (maxOffsetHorizontalAfterScale > 0)
            {
                // When there was no scroll range before the change, this centres the content in
                // the new range.
                horizontalOffset = maxOffsetHorizontalAfterScale * 0.5;
            }

            // ①バーティカルバーの表示領域を除いた最大オフセット値(ViewportHeight分縮小されている)
            var maxOffsetVerticalOfReduced = mainsv.ExtentHeight - mainsv.ViewportHeight;
            // ②拡大縮小した表示コンテンツ部分の最大オフセット値
            var maxOffsetVerticalAfterScale = ((mainsv.ExtentHeight - originSensorHeigth) * afterScale / beforeScale) + originSensorHeigth - mainsv.ViewportHeight;
            // 次の２つが0より大きい場合は、垂直方向スクロールバーの移動に対応する
            if (maxOffsetVerticalOfReduced > 0 && maxOffsetVerticalAfterScale > 0)
            {
                // ①と②の比較で、垂直方向スクロール比率に基づいてオフセット値を修正する
                verticalOffset = mainsv.VerticalOffset * maxOffsetVerticalAfterScale / maxOffsetVerticalOfReduced;
            }
            // スクロールバーを移動していない時で②だけ0より大きい場合は、0.5を採用する(センサーを中央になるように)
            else if (maxOffsetVerticalAfterScale > 0)
            {
                verticalOffset = maxOffsetVerticalAfterScale * 0.5;
            }

            // If neither range is positive, the offset stays 0 and the view scrolls back to the
            // origin.
            mainsv.ScrollToHorizontalOffset(horizontalOffset);
            mainsv.ScrollToVerticalOffset(verticalOffset);
        }

        /// <summary>
        /// A rectangle press starts a move, so only the position needs a snapshot. The size does
        /// not change during the drag.
        /// </summary>
        private void mainRectangle_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The flag is set and the mouse is captured even when the sender is not a Rectangle.
            // In that case the move handler still finds no rectangle and does nothing.
            isDragging = true;
            if (sender is System.Windows.Shapes.Rectangle rectangleItem)
            {
                // The position is taken relative to the parent Canvas rather than the rectangle
                // itself, because the rectangle moves while it is being dragged.
                mouseDownPosition = e.GetPosition((UIElement)rectangleItem.Parent);
                // 获取 Canvas 的数据上下文
                if (((System.Windows.Controls.Canvas)rectangleItem.Parent).DataContext is AutoFocusArea afItem)
                {
                    // Store the original positions
                    oriRect.X = afItem.RectangleLeft;
                    oriRect.Y = afItem.RectangleTop;
                }
            }
            ((System.Windows.UIElement)sender).CaptureMouse();
        }

        /// <summary>
        /// Each move sets the position to snapshot plus delta. For example, with RectangleLeft 100
        /// at the press, a press at x 40 and the pointer now at 55, the new left is 115.
        /// </summary>
        private void mainRectangle_MouseMove(object sender, MouseEventArgs e)
        {
                if (isDragging)
                {
                    if (sender is System.Windows.Shapes.Rectangle rectangleItem)
                    {
                        Point currentPosition = e.GetPosition((UIElement)rectangleItem.Parent);
                        // 获取 Canvas 的数据上下文
                        if (((System.Windows.Controls.Canvas)rectangleItem.Parent).DataContext is AutoFocusArea afItem)
                        {
                            // Calculate the offset
                            afItem.RectangleLeft = oriRect.X + currentPosition.X - mouseDownPosition.X;
                            afItem.RectangleTop = oriRect.Y + currentPosition.Y - mouseDownPosition.Y;

                            // This is called after both coordinates are set, so the anchors are
                            // placed from the final position of this move.
                            afItem.RefreshAnchorPosition();
                        }

                    }
                }
        }
        /// <summary>
        /// Mouse capture from the press sends moves and this release to the rectangle even when the
        /// pointer leaves it, so the drag always ends here.
        /// </summary>
        private void mainRectangle_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            isDragging = false;
            ((System.Windows.UIElement)sender).ReleaseMouseCapture();
        }

        /// <summary>
        /// An anchor press starts a resize, so the snapshot includes the width and height as well
        /// as the position.
        /// </summary>
        private void Anchor_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            isDragging = true;
            if (sender is Ellipse anchorItem)
            {
                // The start point and rectangle are taken in the parent Canvas coordinates so that
                // later moves can be applied as deltas against a fixed snapshot.
                mouseDownPosition = e.GetPosition((UIElement)anchorItem.Parent);
                // 获取 Canvas 的数据上下文
                if (((System.Windows.Controls.Canvas)anchorItem.Parent).DataContext is AutoFocusArea afItem)
                {
                    // Store the original positions
                    oriRect.X = afItem.RectangleLeft;
                    oriRect.Y = afItem.RectangleTop;
                    oriRect.Width = afItem.RectangleWidth;
                    oriRect.Height = afItem.RectangleHeight;
                }
            }
            ((System.Windows.UIElement)sender).CaptureMouse();
        }

        /// <summary>
        /// The anchor's Name chooses which edges follow the pointer. The opposite edges stay where
        /// the snapshot put them, and a name that matches no branch changes nothing except
        /// refreshing the anchors.
        /// </summary>
        private void Anchor_MouseMove(object sender, MouseEventArgs e)
        {
                if (isDragging)
                {
                    if (sender is Ellipse anchorItem)
                    {
                        Point currentPosition = e.GetPosition((UIElement)anchorItem.Parent);
                        // 获取 Canvas 的数据上下文
                        if (((System.Windows.Controls.Canvas)anchorItem.Parent).DataContext is AutoFocusArea afItem)
                        {
                            // Calculate the offset
                            if (anchorItem.Name == "topLeftAnchor")
                            {
                                // Moving the top-left corner shifts left and top by the delta and
                                // shrinks the size by the same delta, so the right and bottom
                                // edges stay fixed. For example, X 100, Width 80 and dx 20 give
                                // left 120 and width 60, and the right edge stays at 180.
                                afItem.RectangleLeft = oriRect.X + currentPosition.X - mouseDownPosition.X;
                                afItem.RectangleTop = oriRect.Y + currentPosition.Y - mouseDownPosition.Y;
                                afItem.RectangleWidth = oriRect.Width - (currentPosition.X - mouseDownPosition.X);
                                afItem.RectangleHeight = oriRect.Height - (currentPosition.Y - mouseDownPosition.Y);
                                // 验证目标对象的最小值
                                if (afItem.RectangleWidth < m_ViewModel.MinAreaWidth)
                                {
                                    afItem.RectangleWidth = m_ViewModel.MinAreaWidth;
                                    // The left edge is recomputed from the fixed right edge. With
                                    // X 100, Width 80 and a minimum of 30, left becomes 150, so
                                    // the right edge stays at 180.
                                    afItem.RectangleLeft = oriRect.X + oriRect.Width - m_ViewModel.MinAreaWidth;
                                }
                                if (afItem.RectangleHeight < m_ViewModel.MinAreaHeight)
                                {
                                    afItem.RectangleHeight = m_ViewModel.MinAreaHeight;
                                    afItem.RectangleTop = oriRect.Y + oriRect.Height - m_ViewModel.MinAreaHeight;
                                }
                            }
                            else if (anchorItem.Name == "topRightAnchor")
                            {
                                // Moving the top-right corner moves the top and grows the width,
                                // while the left edge and the bottom edge stay fixed.
                                afItem.RectangleTop = oriRect.Y + currentPosition.Y - mouseDownPosition.Y;
                                afItem.RectangleWidth = oriRect.Width + currentPosition.X - mouseDownPosition.X;
                                afItem.RectangleHeight = oriRect.Height - (currentPosition.Y - mouseDownPosition.Y);
                                // 验证目标对象的最小值
                                if (afItem.RectangleWidth < m_ViewModel.MinAreaWidth)
                                {
                                    // The left edge never moves for this anchor, so clamping the
                                    // width alone keeps the left edge in place.
                                    afItem.RectangleWidth = m_ViewModel.MinAreaWidth;
                                }
                                if (afItem.RectangleHeight < m_ViewModel.MinAreaHeight)
                                {
                                    afItem.RectangleHeight = m_ViewModel.MinAreaHeight;
                                    afItem.RectangleTop = oriRect.Y + oriRect.Height - m_ViewModel.MinAreaHeight;
                                }
                            }
                            else if (anchorItem.Name == "bottomLeftAnchor")
                            {
                                // Moving the bottom-left corner mirrors the top-right case: left
                                // and width change with dx, height grows with dy, and the top edge
                                // stays fixed.
                                afItem.RectangleLeft = oriRect.X + currentPosition.X - mouseDownPosition.X;
                                afItem.RectangleWidth = oriRect.Width - (currentPosition.X - mouseDownPosition.X);
                                afItem.RectangleHeight = oriRect.Height + (currentPosition.Y - mouseDownPosition.Y);
                                // 验证目标对象的最小值
                                if (afItem.RectangleWidth < m_ViewModel.MinAreaWidth)
                                {
                                    afItem.RectangleWidth = m_ViewModel.MinAreaWidth;
                                    // As in the top-left case, the left edge is placed so that the
                                    // right edge stays at oriRect.X + oriRect.Width.
                                    afItem.RectangleLeft = oriRect.X + oriRect.Width - m_ViewModel.MinAreaWidth;
                                }
                                if (afItem.RectangleHeight < m_ViewModel.MinAreaHeight)
                                {
                                    afItem.RectangleHeight = m_ViewModel.MinAreaHeight;
                                }
                            }
                            else if (anchorItem.Name == "bottomRightAnchor")
                            {
                                // Moving the bottom-right corner changes only the size, so the
                                // left and top edges stay fixed. The minimum checks below
                                // therefore need no position correction.
                                afItem.RectangleWidth = oriRect.Width + currentPosition.X - mouseDownPosition.X;
                                afItem.RectangleHeight = oriRect.Height + currentPosition.Y - mouseDownPosition.Y;
                                // 验证目标对象的最小值
                                if (afItem.RectangleWidth < m_ViewModel.MinAreaWidth)
                                {
                                    afItem.RectangleWidth = m_ViewModel.MinAreaWidth;
                                }
                                if (afItem.RectangleHeight < m_ViewModel.MinAreaHeight)
                                {
                                    afItem.RectangleHeight = m_ViewModel.MinAreaHeight;
                                }
                            }

                            // Anchor positions derive from the rectangle, so they must be
                            // refreshed after every size or position change.
                            afItem.RefreshAnchorPosition();
                        }
                    }
                }
        }

        /// <summary>
        /// Ends any drag, whether it was a move or a resize, and releases the capture taken at the
        /// press.
        /// </summary>
        private void Anchor_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            isDragging = false;
            ((System.Windows.UIElement)sender).ReleaseMouseCapture();
        }
    }
}
