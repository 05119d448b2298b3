/*
 * Hosts the layout drawing canvas (Sketchpad) inside a scroll viewer and keeps the
 * rotated-rectangle contours it draws in step with layout data carried over the
 * WeakReferenceMessenger. The constructor builds the CenterFloatingWindowViewModel and sizes the
 * canvas from the DPI scale or the global screen size. It then registers handlers for each Sim
 * message token, and those handlers add, remove, redraw or bring contours to the front. Each
 * bring-to-front copies the contour's geometry and identity into the shared _layoutViewModel and
 * sends it on ContentsViewToModel. SetContentsModelToView later compares incoming updates against
 * that cached object, so it only acts after a matching bring-to-front has run. Zoom buttons,
 * scroll re-centring, shift-wheel panning and drag detection handle viewing, while
 * NavigateRequestPage tracks the shown device and sends auto-adjust start and end messages.
 */
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.ViewModels;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Contents;
using LorviZa.ViewModels.Messager;
using LorviZa.Services;
using LorviZa.IntegratedImageAdjust;
using LorviZa.Common;
using LorviZa.Model;
using LorviZa.Utilities;
using LorviZa.Views.Pages.FMP;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Collections.ObjectModel;
using System.Windows.Interop;
using Wpf.Ui.Controls;

namespace LorviZa.Views.Pages.Contents
{
    public partial class ContentsAreaRootPanel
    {
        private Dictionary<string, FrameworkElement> pageInstanceMapping = new Dictionary<string, FrameworkElement>();

        /// <summary>
        /// windowsのフォーカスをセットするサービス
        /// </summary>
        private IWindowsFocusService _windowsFocusService;

        /// <summary>
        /// MainWindow
        /// </summary>
        private readonly IIAMainWindow _mainWindow;

        /// <summary>
        /// CenterのWindowサイズを変更する際に使用する。
        /// </summary>
        private double dBeforHideWidth;

        /// <summary>
        /// ViewModel
        /// </summary>
        private CenterFloatingWindowViewModel _viewModel;

        /// <summary>
        /// ContentsAreaRootPanel表示制御用変数
        /// </summary>
        private bool isContentsDeviceRightPanel = false;
        /// <summary>
        /// カメラレイアウト位置移動用
        /// </summary>
        private PjLayoutViewModel _layoutViewModel = new PjLayoutViewModel();

        private System.Windows.Point mouseOffset;
        /// <summary>
        /// Position of the last preview left-button press, relative to this panel.
        /// Window_PreviewMouseMove compares the pointer against it to tell a drag from a click.
        /// </summary>
        private System.Windows.Point _pressedPosition = new System.Windows.Point();
        /// <summary>
        /// Set once the pointer moves away from _pressedPosition while the left button is held. The
        /// next left-button release clears it and marks that release handled, so handlers that
        /// ignore handled events do not see the release that ends a drag.
        /// </summary>
        private bool _isDragMoved;

        // シミュレーター用
        VisualRotatedRectangleContourSim rotatedRectangleContour;
        /// <summary>
        /// Remembers that the last successful navigation went to ContentsAutoAdjustPanel, so
        /// MessageToken.AutoAdjustEnd is sent only when leaving that panel and not on every other
        /// navigation.
        /// </summary>
        private bool isAutoAdjustStart = false;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ContentsAreaRootPanel()
        {
            // Named XAML elements such as Sketchpad, PanelScrollViewer and ZoomPanel are assigned
            // here, so every line below that touches them must stay after this call.
            InitializeComponent();
            // The navigation window registered in the service container is cast to IIAMainWindow.
            // If it does not implement that interface, the cast throws InvalidCastException and
            // the panel cannot be built.
            IIAMainWindow mainWindow = (IIAMainWindow)App.GetService<Wpf.Ui.Mvvm.Contracts.INavigationWindow>();
            // サービス取得
            this._mainWindow = mainWindow;
            this._viewModel = new CenterFloatingWindowViewModel();
            // The view model is created per panel and becomes the DataContext, so XAML bindings on
            // this panel resolve against this instance and not a shared one.
            DataContext = this._viewModel;
            this._viewModel.ShowChange += Vm_ShowChange;
            this._viewModel.PositionChange += Vm_PositionChange;

            // The horizontal DPI scale chooses between the two sizing branches below.
            DpiScale dpiInfo = VisualTreeHelper.GetDpi(this);
            this._viewModel.drawingCanvas = Sketchpad;
            // Both scroll offsets start at the top-left corner of the canvas.
            PanelScrollViewer.ScrollToVerticalOffset(0);
            PanelScrollViewer.ScrollToHorizontalOffset(0);

            // At a scale other than 1, the canvas size is taken from the main window's root frame.
            // At exactly 1 it is derived from the global screen size with fixed subtractions: a
            // 1920 by 1080 screen gives a panel width of 1920 - 455 - 575 - 6 = 884,
            // CurrentScreenH = 1080 - 668 = 412 and CurrentScreenW = 1920 - 1076 = 844.
            if (dpiInfo.DpiScaleX != 1)
            {
                this._viewModel.CurrentScreenH = _mainWindow.RootFrame.ActualHeight;
                this._viewModel.CurrentScreenW = _mainWindow.RootFrame.ActualWidth;
                // The bottom margin grows with the DPI scale, e.g. 20 * 1.25 = 25 at a 125%
                // setting, while the scale-1 branch uses a fixed -40.
                this.ZoomPanel.Margin = new Thickness(-120, 0, 0, 20 * dpiInfo.DpiScaleX);
            }
            else
            {
                this.Width = CommonGlobal.currentScreenW - 455 - 575 - 6;
                this._viewModel.CurrentScreenH = CommonGlobal.currentScreenH - 668;
                this._viewModel.CurrentScreenW = CommonGlobal.currentScreenW - 1076;
                this.ZoomPanel.Margin = new Thickness(-120, 0, 0, -40);
            }

            // These view model events let it ask the panel to draw a list of layouts or to remove
            // one.
            this._viewModel.initPjLayoutViewRequest += this.viewModel_InitPjLayoutViewRequest;
            this._viewModel.delPjLayoutViewRequest += this.viewModel_DelPjLayoutViewRequest;
            this._viewModel.PositionChange += Vm_PositionChange;

            // カメラレイアウトの移動情報を受け取る
            WeakReferenceMessenger.Default.Register<PjLayoutViewModel, string>(this, MessageToken.ContentsModelToViewSim, (o, m) =>
            {
                // The handlers below are keyed by string tokens on WeakReferenceMessenger, which
                // holds this panel only weakly. This one routes a layout update from the model
                // side to SetContentsModelToView, which rebuilds the matching contour.
                this.SetContentsModelToView(m);
            });

            WeakReferenceMessenger.Default.Register<LorviZa.Utilities.VisualShape, string>(this, MessageToken.TopVisualShapeSim, (o, m) =>
            {
                // A shape object sent here is added to the canvas again, redrawn and reported back
                // through TopVisualShape.
                this.TopVisualShape(m);
            });

            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.TopVisualShapeBaseContentsSim, (o, m) =>
            {
                // The message body is an object id for a base content contour.
                this.TopVisualShapeBaseContents(m);
            });

            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.TopVisualShapePjLayoutSim, (o, m) =>
            {
                // The message body is a layout id. Every other projector layout is re-added first
                // and this one last.
                this.TopVisualShapePjLayout(m);
            });

            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.UnregisterAllRootPanelSim, (o, m) =>
            {
                // Removes every registration of this panel, this one included, so after this
                // message none of these handlers run again.
                WeakReferenceMessenger.Default.UnregisterAll(this);
            });

            // カメラレイアウト非表示
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.DeleteBaseContentSim, (o, m) =>
            {
                // The body is a layout id, and only the first contour with that Id is deleted.
                DeleteBaseContent(m);
            });
            
            // カメラレイアウト非表示
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.DeleteAllPjLayoutSim, (o, m) =>
            {
                // DeleteAllPjLayout deletes every contour currently on the canvas.
                DeleteAllPjLayout(m);
            });

            // 初期化（電源OFF時の無効化）
            WeakReferenceMessenger.Default.Register<List<PjLayout>, string>(this, MessageToken.DeleteAllContourSim, (o, m) =>
            {
                // Removes each layout's contour by ObjId. An empty list leaves the canvas
                // unchanged, and a null list throws in the foreach.
                foreach (PjLayout l in m)
                {
                    Sketchpad.RemoveContour(l.ObjId);
                }
            });
        }

        /// <summary>
        /// 中央コントロールFloatingWindow.Loadedイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RightFloatingWindow_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// 中央コントロールFloatingWindow.Leftプロパティ変更イベント
        /// このイベントはサイズプロパティ変更イベントの直後に実施される
        /// ここでは直前で更新されたサイズ情報を、Mainwindow.Rootwindowサイズ情報を基に再計算する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Vm_PositionChange(object sender, EventArgs e)
        {
            // Recalculates the sub window placement whenever the view model reports a position
            // change.
            UpdateSubWinSizeAndPos();
        }

        /// <summary>
        /// 中央コントロールFloatingWindow.Visibilityプロパティ変更イベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Vm_ShowChange(object sender, Visibility e)
        {
            // Only becoming visible triggers a recalculation; Hidden and Collapsed are ignored.
            if (Visibility.Visible == e)
            {
                UpdateSubWinSizeAndPos();
            }
        }

        /// <summary>
        /// サブウインドウ座標更新
        /// </summary>
        public void UpdateSubWinSizeAndPos()
        {
            //レイアウト更新
            this._mainWindow.UpdateLayout();

            // The canvas size falls back to the global screen size only while it is unset, so
            // the DPI-based size and increments added by Window_SizeChanged are kept.
            if (this._viewModel.CurrentScreenH == 0 && this._viewModel.CurrentScreenW == 0)
            {
                this._viewModel.CurrentScreenH = CommonGlobal.currentScreenH - 668;
                this._viewModel.CurrentScreenW = CommonGlobal.currentScreenW - 1076;
            }

            // ActualHeight and ActualWidth are read after the forced UpdateLayout above, so they
            // reflect a completed layout pass. exHeight holds the frame's width and is added to
            // the X position below.
            double exWidth = this._mainWindow.RootFrame.ActualHeight;
            double exHeight = this._mainWindow.RootFrame.ActualWidth;

            DpiScale dpiInfo = VisualTreeHelper.GetDpi(this);

            // PointToScreen gives device pixels and throws InvalidOperationException if the frame
            // is not connected to a presentation source. X is converted by dividing by DpiScaleX,
            // e.g. 600 px at scale 1.5 becomes 400, before exHeight is added.
            System.Windows.Point rootWindowPos = this._mainWindow.RootFrame.PointToScreen(new System.Windows.Point(0, 0));

            System.Windows.Point location = new System.Windows.Point(rootWindowPos.X / dpiInfo.DpiScaleX + exHeight, rootWindowPos.Y);
        }

        /// <summary>
        /// PJレイアウトViewModel List初期化通知受信
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="pjLayoutViewModelList"></param>
        public void viewModel_InitPjLayoutViewRequest(object sender, ObservableCollection<PjLayoutViewModel> pjLayoutViewModelList)
        {
            // A null list is ignored.
            if (pjLayoutViewModelList == null)
            {
                return;
            }

            // An empty list, or one whose first entry is null, draws nothing.
            if (pjLayoutViewModelList.FirstOrDefault() != null)
            {
                // Each layout becomes an unselected ROI contour. The identity fields are mapped
                // one way here (PjLayoutName to StepId, PjLayoutID to Id, description to
                // AppearanceSettingName, ContentsType to ScaleTransformType) and read back the
                // same way by the TopVisualShape methods, so both sides must change together.
                for (int i = 0; i < pjLayoutViewModelList.Count; i++)
                {
                    //Visualshape生成
                    VisualRotatedRectangleContourSim rotatedRectangleContour = new VisualRotatedRectangleContourSim(
                        pjLayoutViewModelList[i].CenterPoint,
                        pjLayoutViewModelList[i].Width,
                        pjLayoutViewModelList[i].Height,
                        pjLayoutViewModelList[i].RotateAngle);

                    rotatedRectangleContour.CType = ContourUtil.ContoursType.Roi;
                    rotatedRectangleContour.IsSelected = false;
                    rotatedRectangleContour.State = ContourUtil.ShapeState.None;
                    rotatedRectangleContour.SelectType = ContourUtil.RoiShapeSelectType.None;
                    rotatedRectangleContour.SetOperation(ContourUtil.Operations.Selected);

                    rotatedRectangleContour.ObjectId = pjLayoutViewModelList[i].ObjectId;
                    rotatedRectangleContour.StepId = pjLayoutViewModelList[i].PjLayoutName;
                    rotatedRectangleContour.Id = pjLayoutViewModelList[i].PjLayoutID;
                    rotatedRectangleContour.AppearanceSettingName = pjLayoutViewModelList[i].PjlayoutDescription;
                    rotatedRectangleContour.ScaleTransformType = pjLayoutViewModelList[i].ContentsType;
                    rotatedRectangleContour.imagePath = pjLayoutViewModelList[i].ImagePath;

                    // The contour is added to the canvas before Draw is called with the layout's
                    // ContentsType.
                    Sketchpad.AddContour(rotatedRectangleContour);
                    rotatedRectangleContour.Draw(pjLayoutViewModelList[i].ContentsType);
                }
            }
        }
        /// <summary>
        /// カメラレイアウトViewModel 削除通知受信
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="pjLayoutViewModel"></param>
        public void viewModel_DelPjLayoutViewRequest(object sender, PjLayoutViewModel pjLayoutViewModel)
        {
            //Visualshape生成
            VisualRotatedRectangleContourSim contourSim = new VisualRotatedRectangleContourSim(
                pjLayoutViewModel.CenterPoint,
                pjLayoutViewModel.Width,
                pjLayoutViewModel.Height,
                pjLayoutViewModel.RotateAngle)
            {
                CType = ContourUtil.ContoursType.Roi,
                IsSelected = true,
                State = ContourUtil.ShapeState.None,
                SelectType = ContourUtil.RoiShapeSelectType.None,
            };

            contourSim.SetOperation(ContourUtil.Operations.Selected);

            contourSim.ObjectId = pjLayoutViewModel.ObjectId;
            contourSim.StepId = pjLayoutViewModel.PjLayoutName;
            contourSim.Id = pjLayoutViewModel.PjLayoutID;
            contourSim.AppearanceSettingName = pjLayoutViewModel.PjlayoutDescription;

            // The shape handed to RemoveContour is a new object built from the view model's
            // geometry and identity fields, not the instance drawn earlier. A null view model
            // throws NullReferenceException while that object is built.
            VisualShape visualShape = contourSim.ToShape();

            Sketchpad.RemoveContour(visualShape);
        }

        /// <summary>
        /// 描画したContourを最前面に表示する
        /// </summary>
        /// <param name="visualShape"></param>
        public void TopVisualShape(LorviZa.Utilities.VisualShape visualShape)
        {
            // The shape is added before the cast below, so a shape that is not a
            // VisualRotatedRectangleContourSim is already on the canvas when the cast throws
            // InvalidCastException.
            Sketchpad.AddContour(visualShape);

            VisualRotatedRectangleContourSim rotatedRectangleContour = (VisualRotatedRectangleContourSim)visualShape;
            visualShape.Draw(rotatedRectangleContour.ScaleTransformType);

            //カメラレイアウトパラメータ変更を通知する
            this._layoutViewModel.ObjectId = rotatedRectangleContour.ObjectId;
            // These assignments reverse the mapping used when drawing: Id goes back to PjLayoutID,
            // StepId to PjLayoutName and AppearanceSettingName to the description.
            this._layoutViewModel.PjLayoutID = rotatedRectangleContour.Id;
            this._layoutViewModel.PjLayoutName = rotatedRectangleContour.StepId.ToString();
            this._layoutViewModel.PjlayoutDescription = rotatedRectangleContour.AppearanceSettingName;

            this._layoutViewModel.ContentsType = rotatedRectangleContour.ScaleTransformType;
            this._layoutViewModel.Width = rotatedRectangleContour.Width;
            this._layoutViewModel.Height = rotatedRectangleContour.Height;
            // Point1 supplies Left and Top, and Point3 supplies Right and Bottom.
            this._layoutViewModel.Left = rotatedRectangleContour.Point1.X;
            this._layoutViewModel.Top = rotatedRectangleContour.Point1.Y;
            this._layoutViewModel.Right = rotatedRectangleContour.Point3.X;
            this._layoutViewModel.Bottom = rotatedRectangleContour.Point3.Y;
            this._layoutViewModel.CenterPoint = rotatedRectangleContour.Center;
            this._layoutViewModel.RotateAngle = rotatedRectangleContour.Angle;

            // The same cached _layoutViewModel object is filled and sent on every bring-to-front,
            // so receivers get one shared instance whose values change with later calls.
            // SetContentsModelToView also reads this cache.
            WeakReferenceMessenger.Default.Send(this._layoutViewModel, MessageToken.ContentsViewToModel);
        }

        /// <summary>
        /// TopVisualShapeBaseContents
        /// </summary>
        /// <param name="objectId"></param>
        private void TopVisualShapeBaseContents(string objectId)
        {
            // When AddBaseContentsContour returns null, the cache is left as it was and nothing is
            // sent.
            VisualShape contour = Sketchpad.AddBaseContentsContour(objectId);
            if (contour != null)
            {
                // The cast throws InvalidCastException if the returned contour is not a
                // VisualRotatedRectangleContourSim. This path calls no Draw itself; it only
                // refreshes the cache from the returned contour and sends it.
                VisualRotatedRectangleContourSim rotatedRectangleContour = (VisualRotatedRectangleContourSim)contour;
                //カメラレイアウトパラメータ変更を通知する
                this._layoutViewModel.ObjectId = rotatedRectangleContour.ObjectId;
                this._layoutViewModel.PjLayoutID = rotatedRectangleContour.Id;
                this._layoutViewModel.PjLayoutName = rotatedRectangleContour.StepId.ToString();
                this._layoutViewModel.PjlayoutDescription = rotatedRectangleContour.AppearanceSettingName;

                this._layoutViewModel.Width = rotatedRectangleContour.Width;
                this._layoutViewModel.Height = rotatedRectangleContour.Height;
                this._layoutViewModel.Left = rotatedRectangleContour.Point1.X;
                this._layoutViewModel.Top = rotatedRectangleContour.Point1.Y;
                this._layoutViewModel.Right = rotatedRectangleContour.Point3.X;
                this._layoutViewModel.Bottom = rotatedRectangleContour.Point3.Y;
                this._layoutViewModel.CenterPoint = rotatedRectangleContour.Center;
                this._layoutViewModel.RotateAngle = rotatedRectangleContour.Angle;
                this._layoutViewModel.ContentsType = rotatedRectangleContour.ScaleTransformType;

                WeakReferenceMessenger.Default.Send(this._layoutViewModel, MessageToken.ContentsViewToModel);
            }
        }

        /// <summary>
        /// TopVisualShapePjLayout
        /// </summary>
        /// <param name="PjLayoutId"></param>
        private void TopVisualShapePjLayout(string PjLayoutId)
        {
            // Contours with a non-empty StepId are treated as projector layouts here, and base
            // contents, which have no StepId, are left alone.
            List<VisualShape> visualShapes = Sketchpad
                .GetAllContour()
                .FindAll(x => !string.IsNullOrEmpty(x.StepId));

            foreach (var vs in visualShapes)
            {
                // Every layout except the requested one is passed to AddPjLayoutContour first, so
                // the requested id is processed last of all.
                if (!vs.Id.Equals(PjLayoutId))
                {
                    Sketchpad.AddPjLayoutContour(vs.Id);
                }
            }

            // If no contour matches the id, contour is null and no update message is sent.
            VisualShape contour = Sketchpad.AddPjLayoutContour(PjLayoutId);
            if (contour != null)
            {
                VisualRotatedRectangleContourSim rotatedRectangleContour = (VisualRotatedRectangleContourSim)contour;
                //カメラレイアウトパラメータ変更を通知する
                this._layoutViewModel.ObjectId = rotatedRectangleContour.ObjectId;
                this._layoutViewModel.PjLayoutID = rotatedRectangleContour.Id;
                this._layoutViewModel.PjLayoutName = rotatedRectangleContour.StepId.ToString();
                this._layoutViewModel.PjlayoutDescription = rotatedRectangleContour.AppearanceSettingName;

                this._layoutViewModel.Width = rotatedRectangleContour.Width;
                this._layoutViewModel.Height = rotatedRectangleContour.Height;
                this._layoutViewModel.Left = rotatedRectangleContour.Point1.X;
                this._layoutViewModel.Top = rotatedRectangleContour.Point1.Y;
                this._layoutViewModel.Right = rotatedRectangleContour.Point3.X;
                this._layoutViewModel.Bottom = rotatedRectangleContour.Point3.Y;
                this._layoutViewModel.CenterPoint = rotatedRectangleContour.Center;
                this._layoutViewModel.RotateAngle = rotatedRectangleContour.Angle;

                WeakReferenceMessenger.Default.Send(this._layoutViewModel, MessageToken.ContentsViewToModel);
            }
        }

        /// <summary>
        /// 背景コンテンツ削除
        /// </summary>
        /// <param name="pjLayoutId"></param>
        private void DeleteBaseContent(string pjLayoutId)
        {
            // Only the first contour whose Id equals pjLayoutId is deleted; when none matches,
            // nothing happens.
            VisualShape contour = Sketchpad.GetAllContour().FirstOrDefault(x => x.Id.Equals(pjLayoutId));

            if (contour != null)
            {
                Sketchpad.DeleteContour(contour);
            }
        }

        /// <summary>
        /// PJレイアウト削除
        /// </summary>
        /// <param name="pjLayoutId"></param>
        private void DeleteAllPjLayout(string pjLayoutId)
        {
            // Every contour returned by GetAllContour is deleted, base contents included. A null
            // list is skipped.
            List<VisualShape> lstShape = Sketchpad.GetAllContour();

            if (lstShape != null)
            {
                // Walking from the last index down keeps the indices still to visit valid, in case
                // each deletion shrinks this same list.
                for (int i = lstShape.Count() - 1; i >= 0; i--)
                {
                    Sketchpad.DeleteContour(lstShape[i]);
                }
            }
        }

        /// <summary>
        /// 線分の中点を求める関数
        /// </summary>
        /// <param name="left"></param>
        /// <param name="top"></param>
        /// <param name="length"></param>
        /// <param name="angleInDegrees"></param>
        /// <returns></returns>
        public System.Windows.Point CalculateCenter(double left, double top, double length, double angleInDegrees)
        {
            // Degrees are converted to radians, the far end of a segment of the given length is
            // found, and its midpoint with the start is returned. The Y term is subtracted, so
            // positive angles point up on screen: from (0, 0) with length 10, 0° gives (5, 0) and
            // 90° gives about (0, -5).
            double anglerad = angleInDegrees * (Math.PI / 180);
            double x2 = left + length * Math.Cos(anglerad);
            double y2 = top - length * Math.Sin(anglerad);
            double middleSideX = (left + x2) / 2;
            double middleSideY = (top + y2) / 2;
            System.Windows.Point middlePoint = new System.Windows.Point(middleSideX, middleSideY);
            return middlePoint;
        }

        /// <summary>
        /// 四角形の中心を求める関数
        /// </summary>
        /// <param name="_center"></param>
        /// <param name="_width"></param>
        /// <param name="_height"></param>
        /// <param name="_angle"></param>
        /// <returns></returns>
        public System.Windows.Point getCenterPoint(System.Windows.Point _center, double _width, double _height, double _angle)
        {
            // 線の太さ
            double len = ContourUtil.Thickness / ContourUtil.THICKNESS;
            //回転前座標
            System.Windows.Point _p1 = new System.Windows.Point(_center.X - _width / 2, _center.Y - _height / 2);
            // _p1 and _p2 are the unrotated top-left and bottom-right corners.
            System.Windows.Point _p2 = new System.Windows.Point(_center.X + _width / 2, _center.Y + _height / 2);

            ContourUtil.GetNewPoint(_angle, _center, _p1);
            ContourUtil.GetNewPoint(_angle, _center, _p2);

            // Midpoint of the two opposite corners. For centre (100, 50), width 40 and height 20,
            // the corners are (80, 40) and (120, 60) and the midpoint is (100, 50).
            System.Windows.Point midpoint = new System.Windows.Point((_p1.X + _p2.X) / 2, (_p1.Y + _p2.Y) / 2);

            return midpoint;
        }

        /// <summary>
        /// PJレイアウトをViewに設定する
        /// </summary>
        /// <param name="pjLayoutViewModel"></param>
        private void SetContentsModelToView(PjLayoutViewModel pjLayoutViewModel)
        {
            if (this._layoutViewModel != null)
            {
                // IsBaseContents picks the branch: base contents are matched against the cached
                // _layoutViewModel by id, and projector layouts go through the name check below.
                if (pjLayoutViewModel.IsBaseContents)
                {
                    // The base branch acts only when the last bring-to-front cached a contour with
                    // an empty name and the same PjLayoutID as this update, i.e. the update is for
                    // the base content currently in front.
                    if (string.IsNullOrEmpty(_layoutViewModel.PjLayoutName) && _layoutViewModel.PjLayoutID.Equals(pjLayoutViewModel.PjLayoutID))
                    {
                        // The as-cast yields null both when no contour has this id and when it is
                        // another shape type; either way the update is dropped.
                        VisualRotatedRectangleContourSim contour = Sketchpad.GetContourByID(pjLayoutViewModel.PjLayoutID) as VisualRotatedRectangleContourSim;

                        if (contour == null)
                        {
                            return;
                        }

                        // The incoming view model takes its identity from the drawn contour before
                        // it is stored in PjLayouts below.
                        pjLayoutViewModel.PjLayoutID = contour.Id;
                        pjLayoutViewModel.PjLayoutName = contour.StepId;
                        pjLayoutViewModel.PjlayoutDescription = contour.AppearanceSettingName;

                        // The old contour is removed before a replacement with the same id is
                        // added, so the canvas never holds both.
                        Sketchpad.RemoveContour(contour);

                        //選択状態で初期値で作成
                        this.rotatedRectangleContour = new VisualRotatedRectangleContourSim(pjLayoutViewModel.CenterPoint, pjLayoutViewModel.Width, pjLayoutViewModel.Height, pjLayoutViewModel.RotateAngle)
                        {
                            CType = ContourUtil.ContoursType.Roi,
                            IsSelected = true,
                            State = ContourUtil.ShapeState.None,
                            SelectType = ContourUtil.RoiShapeSelectType.None
                        };

                        this.rotatedRectangleContour.SetOperation(ContourUtil.Operations.Selected);

                        // Identity comes from the cache, which the check above ties to this id.
                        // Geometry, angle, image and content type come from the update.
                        this.rotatedRectangleContour.ObjectId = _layoutViewModel.ObjectId;
                        this.rotatedRectangleContour.StepId = _layoutViewModel.PjLayoutName;
                        this.rotatedRectangleContour.AppearanceSettingName = _layoutViewModel.PjlayoutDescription;
                        this.rotatedRectangleContour.Id = _layoutViewModel.PjLayoutID;
                        this.rotatedRectangleContour.RoiColor = Color.FromRgb(0, 190, 251);// 投写範囲色
                        this.rotatedRectangleContour.RotateAngle = pjLayoutViewModel.RotateAngle;
                        this.rotatedRectangleContour.imagePath = pjLayoutViewModel.ImagePath;
                        this.rotatedRectangleContour.ScaleTransformType = pjLayoutViewModel.ContentsType;

                        VisualShape visualShape = this.rotatedRectangleContour.ToShape();

                        // Add precedes Draw, as in the other drawing paths.
                        Sketchpad.AddContour(this.rotatedRectangleContour);
                        this.rotatedRectangleContour.Draw(this.rotatedRectangleContour.ScaleTransformType);

                        //カメラレイアウトパラメータ変更を通知する
                        WeakReferenceMessenger.Default.Send<VisualShape, string>(this.rotatedRectangleContour, MessageToken.TopVisualShape);

                        // 管理コレクションをクリア後、受信した情報を優先コレクションに追加
                        PjLayoutViewModel oldPjLayout = this._viewModel.PjLayouts.FirstOrDefault(x => x.PjLayoutID == pjLayoutViewModel.PjLayoutID);
                        // Any existing entry with the same id is replaced, so the update ends up
                        // at the end of PjLayouts.
                        if (oldPjLayout != null)
                        {
                            _viewModel.PjLayouts.Remove(oldPjLayout);
                        }
                        _viewModel.PjLayouts.Add(pjLayoutViewModel);

                        // UI更新後にVTに送信
                        if (pjLayoutViewModel.IsUpload)
                        {
                            // The upload runs only when the update asks for it, after the canvas
                            // and PjLayouts have already been updated.
                            ContourUtil.UploadVTSim(this.rotatedRectangleContour);
                        }
                    }
                }
                else
                {
                    // For a projector layout, the target is located through the incoming layout's
                    // id. Nothing happens while the cache has no name.
                    if (!string.IsNullOrEmpty(_layoutViewModel.PjLayoutName))
                    {
                        // A missing id, or a contour of another type, drops the update.
                        VisualRotatedRectangleContourSim contour = Sketchpad.GetContourByID(pjLayoutViewModel.PjLayoutID) as VisualRotatedRectangleContourSim;

                        if (contour == null)
                        {
                            return;
                        }

                        pjLayoutViewModel.PjLayoutID = contour.Id;
                        pjLayoutViewModel.PjLayoutName = contour.StepId;
                        pjLayoutViewModel.PjlayoutDescription = contour.AppearanceSettingName;

                        Sketchpad.RemoveContour(contour);

                        //選択状態で初期値で作成
                        this.rotatedRectangleContour = new VisualRotatedRectangleContourSim(pjLayoutViewModel.CenterPoint, pjLayoutViewModel.Width, pjLayoutViewModel.Height, pjLayoutViewModel.RotateAngle)
                        {
                            CType = ContourUtil.ContoursType.Roi,
                            IsSelected = true,
                            State = ContourUtil.ShapeState.None,
                            SelectType = ContourUtil.RoiShapeSelectType.None
                        };

                        this.rotatedRectangleContour.SetOperation(ContourUtil.Operations.Selected);

                        // The update's identity was just overwritten from the old contour. The
                        // rebuilt contour therefore keeps the old ObjectId, Id, name and
                        // description while taking its geometry and angle from the update.
                        this.rotatedRectangleContour.ObjectId = contour.ObjectId;
                        this.rotatedRectangleContour.StepId = pjLayoutViewModel.PjLayoutName;
                        this.rotatedRectangleContour.AppearanceSettingName = pjLayoutViewModel.PjlayoutDescription;
                        this.rotatedRectangleContour.Id = pjLayoutViewModel.PjLayoutID;
                        this.rotatedRectangleContour.RoiColor = Color.FromRgb(0, 190, 251);// 投写範囲色
                        this.rotatedRectangleContour.RotateAngle = pjLayoutViewModel.RotateAngle;

                        VisualShape visualShape = this.rotatedRectangleContour.ToShape();

                        Sketchpad.AddContour(this.rotatedRectangleContour);
                        this.rotatedRectangleContour.Draw(this.rotatedRectangleContour.ScaleTransformType);

                        //カメラレイアウトパラメータ変更を通知する
                        WeakReferenceMessenger.Default.Send<VisualShape, string>(this.rotatedRectangleContour, MessageToken.TopVisualShape);

                        // 管理コレクションをクリア後、受信した情報を優先コレクションに追加
                        PjLayoutViewModel oldPjLayout = this._viewModel.PjLayouts.FirstOrDefault(x => x.PjLayoutID == pjLayoutViewModel.PjLayoutID);
                        // This is the same replacement as in the base branch: an older entry with
                        // this id is removed and the update is appended.
                        if (oldPjLayout != null)
                        {
                            _viewModel.PjLayouts.Remove(oldPjLayout);
                        }
                        _viewModel.PjLayouts.Add(pjLayoutViewModel);

                        // UI更新後にVTに送信
                        if (pjLayoutViewModel.IsUpload)
                        {
                            // The upload happens only when IsUpload is set.
                            ContourUtil.UploadVTSim(this.rotatedRectangleContour);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// 拡大ボタン押下イベント処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void gridZoomIn_Click(object sender, RoutedEventArgs e)
        {
            // Button steps are 0.01 and the result is clamped to the range 0.03 to 10.0. This
            // button raises Scale, so at 10.0 a further click leaves it at 10.0.
            this._viewModel.Scale = Math.Max(0.03, Math.Min(10.0, this._viewModel.Scale + 0.01));
        }

        /// <summary>
        /// 縮小ボタン押下イベント処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void gridZoomOut_Click(object sender, RoutedEventArgs e)
        {
            // This button lowers Scale by 0.01 under the same clamp. At 0.03 it stays at 0.03.
            this._viewModel.Scale = Math.Max(0.03, Math.Min(10.0, this._viewModel.Scale - 0.01));
        }

        /// <summary>
        /// スクロール位置変更処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PanelScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // IsScrollChanged is cleared at the end, so the offset adjustment runs once per
            // flagged scale change and ordinary scrolling passes through untouched.
            if (this._viewModel.IsScrollChanged)
            {
                double oldScale = this._viewModel.LastScale;
                double newScale = this._viewModel.Scale;

                double viewWidth = this.PanelScrollViewer.ActualWidth;
                double viewHeight = this.PanelScrollViewer.ActualHeight;

                // wAdd equals half the viewport times (newScale / oldScale - 1). With an 800-wide
                // viewport zooming from 1.0 to 1.01, it is (400 - 396.04) * 1.01 ≈ 4.
                double wAdd = ((viewWidth / 2.0 / oldScale) - (viewWidth / 2.0 / newScale)) * newScale;
                double hAdd = ((viewHeight / 2.0 / oldScale) - (viewHeight / 2.0 / newScale)) * newScale;


                // Despite the name, these are the new scroll offsets. Scaling the old offset and
                // adding wAdd keeps the content point at the viewport centre in place: an offset
                // of 200 at scale 1.0 shows content 600 at the centre, and 200 * 1.01 + 4 = 206
                // puts content 606, the same point at 1.01, there.
                double newCenterX = (this.PanelScrollViewer.ContentHorizontalOffset * newScale / oldScale) + wAdd;
                double newCenterY = (this.PanelScrollViewer.ContentVerticalOffset * newScale / oldScale) + hAdd;
                // When the previous scale rounds to 0.031 at three decimals, the view snaps back
                // to the top-left corner instead of being re-centred.
                if (Math.Round(oldScale, 3) == 0.031)
                {
                    this.PanelScrollViewer.ScrollToHorizontalOffset(0);
                    this.PanelScrollViewer.ScrollToVerticalOffset(0);

                }
                else
                {
                    this.PanelScrollViewer.ScrollToHorizontalOffset(newCenterX);
                    this.PanelScrollViewer.ScrollToVerticalOffset(newCenterY);
                }
                this._viewModel.IsScrollChanged = false;
            }
        }

        /// <summary>
        /// マウスホイールイベント処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Sketchpad_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Panning happens only while either Shift key is held. Without Shift this handler does
            // nothing, and the event is not marked handled.
            if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
            {
                // e.Delta is an int, so the division truncates. One 120 notch moves 24 units, and
                // a positive delta lowers the horizontal offset, scrolling left.
                double movedValue = e.Delta / 5;
                movedValue = this.PanelScrollViewer.HorizontalOffset - movedValue;
                this.PanelScrollViewer.ScrollToHorizontalOffset(movedValue);
                // The vertical offset is re-applied unchanged.
                this.PanelScrollViewer.ScrollToVerticalOffset(this.PanelScrollViewer.VerticalOffset);
            }
        }

        private void UiPage_Loaded(object sender, RoutedEventArgs e)
        {


        }

        /// <summary>
        /// 指定したオブジェクトidのページへ遷移する
        /// </summary>
        /// <param name="objectType"></param>
        /// <param name="objectId"></param>
        public bool NavigateRequestPage(string objectType, string objectId, bool replaceObj = true)
        {
            bool ret = true;
            bool canBeClose = true;
            BasePage currentPage = null;
            BasePageViewModel currentViewModel = null;

            // 重複起動の防止
            if (replaceObj && objectId == this._viewModel.ShowDeviceId)
            {
                // A repeat request for the device already shown returns true without any messages
                // or page changes. Passing replaceObj as false forces the request through.
                return ret;
            }

            // pageの状態確認
            if (currentPage != null)
            {
                // Either the page or its view model can veto the switch, and the view model is
                // asked only when the page allowed it.
                canBeClose = currentPage.CheckCanbeClose();
            }

            if (canBeClose && currentViewModel != null)
            {
                canBeClose = currentViewModel.CheckCanbeClose();
            }

            if (!canBeClose)
            {
                // A vetoed switch returns false and leaves the shown device and the auto-adjust
                // state unchanged.
                ret = false;
            }
            else
            {
                if (!PageDictionary.PageTypeMapping.ContainsKey(objectType))
                {
                    // An objectType with no entry in PageTypeMapping is rejected before any state
                    // changes.
                    return false;
                }

                //構造物・解析位置指定画面にて画面遷移した際にオートアジャストパネルの場合は、
                //メッセージの送信を行う

                if (PageDictionary.PageTypeMapping[objectType] == typeof(ContentsAutoAdjustPanel))
                {
                    // AutoAdjustStart is sent on every navigation to the auto adjust panel, even
                    // when that panel is already showing another device.
                    this.isAutoAdjustStart = true;
                    WeakReferenceMessenger.Default.Send(
                        String.Empty,
                        MessageToken.AutoAdjustStart);
                }
                else
                {
                    // AutoAdjustEnd goes out only when leaving the auto adjust panel, and the flag
                    // is cleared either way.
                    if (this.isAutoAdjustStart)
                    {
                        WeakReferenceMessenger.Default.Send(
                        String.Empty,
                        MessageToken.AutoAdjustEnd);
                    }
                    this.isAutoAdjustStart = false;
                }

                if (PageDictionary.PageTypeMapping[objectType] == typeof(ContentsDeviceRightPanel)
                    || PageDictionary.PageTypeMapping[objectType] == typeof(FMPRootPanel)
                    || PageDictionary.PageTypeMapping[objectType] == typeof(ContentsAutoAdjustPanel)
                     || PageDictionary.PageTypeMapping[objectType] == typeof(CameraSettings))
                {
                    // These four panel types set the flag, and any other type clears it.
                    this.isContentsDeviceRightPanel = true;
                }
                else
                {
                    this.isContentsDeviceRightPanel = false;
                }

                // Placement is recalculated before ShowDeviceId changes.
                this.UpdateSubWinSizeAndPos();

                // Recorded so the duplicate check at the top can recognise the next request for
                // this device.
                this._viewModel.ShowDeviceId = objectId;

                // 画面が変わる場合は中央ページをクリアする
                if (currentPage == null
                    || currentPage.GetType() != PageDictionary.PageTypeMapping[objectType])
                {
                    // With no current page, or one of a different type, the centre page is
                    // emptied. Otherwise the existing page and view model are told to refresh for
                    // the new id.
                    this.EmptyCenterPage();
                }
                else
                {
                    // 画面が変わらない場合はUpdateShowDataを呼ぶ
                    currentPage.UpdateShowData();

                    // ViewModelも同様に処理を行う
                    if (currentViewModel != null)
                    {
                        currentViewModel.UpdateShowData(objectId);
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// カメラ設定が表示されている場合、Contentをクリア
        /// </summary>
        private void EmptyCenterPage()
        {
            // The centre frame belongs to the GeomtryPage from the service container; if that
            // service yields null, nothing is cleared.
            GeomtryPage geomtryPage = App.GetService<GeomtryPage>();
            if (geomtryPage != null)
            {
                var Content = geomtryPage.mainFrame.Content;
                // A camera page has its live view stopped before the frame is emptied.
                if (Content is CameraSettingsGraph)
                {
                    try
                    {
                        CameraSettingsGraph? cameraPage = Content as CameraSettingsGraph;
                        if (cameraPage is null)
                        {
                            throw new InvalidOperationException("ContentsAreaRootPanel.xaml.cs EmptyCenterPage cameraPage is null");
                        }
                        cameraPage.StopLive();
                    }
                    catch (InvalidOperationException ex)
                    {
                        // The exception is logged and swallowed, so the frame below is still
                        // cleared. This also covers an InvalidOperationException thrown by
                        // StopLive.
                        LogUtils.Error(ex);
                    }
                }
                // Only non-null content is replaced, so repeated calls on an empty frame do
                // nothing.
                if (Content != null) geomtryPage.mainFrame.Content = null;
            }
        }

        private void m_Canvas_KeyDown(object sender, KeyEventArgs e)
        {

        }

        private void Window_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Only the press position is recorded here; the move handler is left to set the drag
            // flag.
            this._pressedPosition = e.GetPosition(this);
        }

        private void Window_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            // Any movement from the press point with the left button still down counts as a drag,
            // even a single unit.
            if (Mouse.LeftButton == MouseButtonState.Pressed
               && _pressedPosition != e.GetPosition(this))
            {
                this._isDragMoved = true;
            }
        }

        private void Window_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // After a drag, the release is marked handled and the flag is reset; a plain click
            // passes through unchanged.
            if (this._isDragMoved)
            {
                this._isDragMoved = false;
                e.Handled = true;
            }

        }

        private void Window_MouseMove(object sender, MouseEventArgs e)
        {
        }

        /// <summary>
        /// 中央コントロールWindow SizeChangedイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            //幅高変化分を加算
            double exWidth = e.NewSize.Width - e.PreviousSize.Width;
            // The size change is applied as a difference, so CurrentScreenW and CurrentScreenH
            // keep any offset from their initial values: growing from 900 to 1000 wide adds 100.
            // On the first layout PreviousSize is zero, so the whole new size is added.
            double exHeight = e.NewSize.Height - e.PreviousSize.Height;

            this._viewModel.CurrentScreenW += exWidth;
            this._viewModel.CurrentScreenH += exHeight;
        }
    }
}
