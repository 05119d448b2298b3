/*
 * Keeps a grid of cross cursors for a projector contents panel and the display scale and mirroring
 * for it. Each cursor carries a camera-side CursorPos and a screen-side ScreenCursorPos, and the
 * Coordinate value decides which of the two an edit works on. While the view model is active, two
 * messenger tokens drive it. A layout message reads the contents object, may import cursors,
 * resizes or rebuilds the grid, and may snap the corners back to a stored snapshot. It then asks
 * the ProjectorContentsCursorPanel service to fill in the other coordinate set and raises
 * CursorLayoutChange. A draw message only raises that event. retsetCursorPoints holds the
 * snapshot, which is taken from the first completed layout.
 */
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.Utilities;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Messager;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using System.Collections.ObjectModel;
using LorviZa.IntegratedImageAdjust;
using LorviZa.Views.Pages.Contents;
using IIAController.Controller;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LorviZa.ViewModels.Contents
{
    public partial class ProjectorContentsCursorPanelViewModel : BasePageViewModel
    {

        #region field
        [ObservableProperty]
        private int _coordinate;
        [ObservableProperty]
        private int _currentCamId;
        [ObservableProperty]
        private string _showImagePath = string.Empty;
        [ObservableProperty]
        private int _screenType;
        [ObservableProperty]
        private int _horGridNum = 2;
        [ObservableProperty]
        private int _verGridNum = 2;
        /// <summary>
        /// Ordered by CursorID in row-major order (ID = row * HorGridNum + column), with PosX as
        /// the column and PosY as the row. Grid code finds corners by index in that order.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<CrossCursorInfo> _cursorCollenction = new();
        [ObservableProperty]
        private ObservableCollection<CrossCursorInfo> _stitchedImgCursorCollenction = new();
        [ObservableProperty]
        private bool _showImage;
        [ObservableProperty]
        private bool _showCursor;
        [ObservableProperty]
        private bool _showGrid;
        /// <summary>
        /// ScaleX and ScaleY are the values the view binds to; they are Scale multiplied by the
        /// matching flip factor, so a flip of -1 mirrors the image while keeping its size.
        /// </summary>
        [ObservableProperty]
        private double scaleX = ProjectManager.GetInstance().CameraUIInfo.Scale;
        [ObservableProperty]
        private double scaleY = ProjectManager.GetInstance().CameraUIInfo.Scale;
        /// <summary>
        /// Flip factor for X, normally 1 or -1; it is never bound directly and only feeds ScaleX.
        /// </summary>
        private double flipX = 1;
        /// <summary>
        /// X方向反転
        /// </summary>
        public double FlipX
        {
            get => flipX; set
            {
                // SetProperty runs first so that FlipX already returns the new value when ScaleX
                // is recomputed on the next line.
                SetProperty(ref flipX, value);
                ScaleX = FlipX * Scale;
            }
        }
        private double flipY = 1;
        /// <summary>
        /// Y方向反転
        /// </summary>
        public double FlipY
        {
            get => flipY; set
            {
                SetProperty(ref flipY, value);
                ScaleY = FlipY * Scale;
            }
        }
        /// <summary>
        /// Shared zoom factor, seeded from the same project setting as ScaleX and ScaleY so that
        /// all three agree before any setter runs.
        /// </summary>
        private double scale = ProjectManager.GetInstance().CameraUIInfo.Scale;
        /// <summary>
        /// 拡縮比
        /// </summary>
        public double Scale
        {
            get => scale; set
            {
                // A zero scale would collapse the view, so 0 is replaced by 0.03125 (1/32); for
                // example, setting Scale = 0 with FlipX = -1 gives ScaleX = -0.03125.
                if (value == 0)
                    value = 0.03125;
                SetProperty(ref scale, value);
                // Both axes are recomputed because Scale feeds each of them; the property-changed
                // hook then lets the panel refresh its scale.
                ScaleX = FlipX * Scale;
                ScaleY = FlipY * Scale;
            }
        }
        #endregion field
        /// <summary>
        /// Snapshot of the cursor grid used as the target for a reset request. It is filled once by
        /// RestoreResetCursor, when it is empty at the end of a layout pass. After that it stays
        /// fixed, so later edits do not move the reset target.
        /// </summary>
        public List<CrossCursorInfo> retsetCursorPoints = new List<CrossCursorInfo>();

        /// <summary>
        /// Raised at the end of every layout pass and for every draw message, so the view can
        /// redraw the cursors from CursorCollenction.
        /// </summary>
        public event EventHandler? CursorLayoutChange;
        protected virtual void OnCursorLayoutChange()
        {
            CursorLayoutChange?.Invoke(this, EventArgs.Empty);
        }

        public ProjectorContentsCursorPanelViewModel()
        {
        }

        protected override void OnActivated()
        {
            base.OnActivated();
            // The layout handler is keyed by the ProjectorCursorChangeLayout token, so only
            // messages sent with that token reach doRefershCursorLayout.
            WeakReferenceMessenger.Default.Register<DrawCursorMessage, string>(this, MessageToken.ProjectorCursorChangeLayout, (o, m) =>
            {
                doRefershCursorLayout(m);
            });
            // A string message on the ProjectorCursorDraw token only triggers a redraw; its text
            // is ignored.
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.ProjectorCursorDraw, (o, m) =>
            {
                doDrawPanelCursor(m);
            });
        }

        protected override void OnDeactivated()
        {
            base.OnDeactivated();
            // Both registrations are removed on deactivation, so an inactive view model receives
            // no cursor messages and does not change its collection in the background.
            WeakReferenceMessenger.Default.Unregister<DrawCursorMessage, string>(this, MessageToken.ProjectorCursorChangeLayout);
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.ProjectorCursorDraw);
        }

        protected override void OnPropertyChanged(System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            // Only Scale changes reach the panel's ResetScale. Flip changes go through ScaleX and
            // ScaleY, which have their own property names and do not trigger it.
            if (e.PropertyName == nameof(Scale))
            {
                var cursorPanel = App.GetService<ProjectorContentsCursorPanel>();
                if (cursorPanel != null)
                {
                    cursorPanel.ResetScale();
                }
            }
        }
        private void doRefershCursorLayout(DrawCursorMessage msg)
        {
            // Every layout pass depends on the contents object for this page's ObjectId. Without
            // it the message is dropped before any property is touched.
            ContentsOutlineObject? contentsAreaObj = MasterDataManager.Default.GetObject(ObjectId) as ContentsOutlineObject;
            if (contentsAreaObj == null)
                return;

            var cursorPanel = App.GetService<ProjectorContentsCursorPanel>();
            // The enum values are stored as ints. In this class, Coordinate 0 selects CursorPos
            // and any other value selects ScreenCursorPos.
            Coordinate = (int)msg.CoordinateType;
            ScreenType = (int)msg.ScreenType;
            ShowCursor = msg.ShowCursor;
            ShowGrid = msg.ShowGrid;

            int preHorGridNum;
            int preVerGridNum;
            // A non-zero IsFromAZS means the cursors are imported from the contents object's
            // CursorInfoList instead of being kept from the current collection; the flag is
            // cleared again near the end of this method.
            if (contentsAreaObj.IsFromAZS != 0)
            {
                HorGridNum = 2;
                VerGridNum = 2;
                CursorCollenction.Clear();
                foreach (CursorInfo info in contentsAreaObj.CursorInfoList)
                {
                    CrossCursorInfo crossCursorInfo = new CrossCursorInfo();
                    crossCursorInfo.CursorID = info.CursorID;
                    crossCursorInfo.CameraId = info.CameraId;
                    crossCursorInfo.CursorPos = new IIAPoint()
                    {
                        X = info.CursorPos.X,
                        Y = info.CursorPos.Y
                    };
                    // The grid position comes from the cursor ID and the camera layout width; for
                    // example, with CamLayoutNumH = 3, cursor ID 4 gives PosX 4 % 3 = 1 and PosY 4
                    // / 3 = 1.
                    crossCursorInfo.PosX = info.CursorID % contentsAreaObj.CamLayoutInfo.CamLayoutNumH;
                    crossCursorInfo.PosY = info.CursorID / contentsAreaObj.CamLayoutInfo.CamLayoutNumH;
                    CursorCollenction.Add(crossCursorInfo);
                }
                if (cursorPanel != null)
                {
                    // The imported cursors only carry camera positions, so the panel converts them
                    // to screen positions (camera id 0) before CalPoints reads ScreenCursorPos
                    // corners below.
                    cursorPanel.CalcScreenOrCameraCursor(ProjectorContentsCursorPanel.CoordinatePositionConverterType.CoordinatePositionConverterType_CameraToScreen, 0);
                }
            }
            // The previous grid size is taken after any import has forced it to 2x2. CalPoints and
            // the reset step use this size to find the four corners of the existing collection.
            preHorGridNum = HorGridNum;
            preVerGridNum = VerGridNum;

            HorGridNum = msg.CursorHorNum;
            VerGridNum = msg.CursorVerNum;
            // Spacing between neighbouring cursors across the requested range; for example, a
            // range width of 1.0 with HorGridNum = 5 gives 1.0 / 4 = 0.25.
            double horFrameWidth = msg.CursorRange.Width / (HorGridNum - 1);
            double verFrameWidth = msg.CursorRange.Height / (VerGridNum - 1);

            // A reset moves only the four corner cursors of the current grid back to the snapshot
            // positions; the rest of the grid is then redistributed from those corners by the
            // steps below.
            if (msg.ResetCursor)
            {
                // Sorting by CursorID lets the corners be found by index: 0, preHor-1,
                // preHor*(preVer-1) and preHor*preVer-1. With a 3x2 grid, for example, these are
                // 0, 2, 3 and 5.
                var cruToArr = CursorCollenction.OrderBy(o => o.CursorID).ToList();
                // By default the snapshot corners are taken at PosX/PosY 0 and 1, which fits a 2x2
                // snapshot.
                var pLeftTop = retsetCursorPoints.FirstOrDefault(o => o.PosX == 0 && o.PosY == 0);
                var pRightTop = retsetCursorPoints.FirstOrDefault(o => o.PosX == 1 && o.PosY == 0);
                var pLeftBottom = retsetCursorPoints.FirstOrDefault(o => o.PosX == 0 && o.PosY == 1);
                var pRightBottom = retsetCursorPoints.FirstOrDefault(o => o.PosX == 1 && o.PosY == 1);

                // With more than one camera in the layout, the far corners are looked up at the
                // projector layout counts instead.
                if (contentsAreaObj.CamLayoutInfo.CamLayoutList.Count() > 1)
                {
                    pLeftTop = retsetCursorPoints.FirstOrDefault(o => o.PosX == 0 && o.PosY == 0);
                    pRightTop = retsetCursorPoints.FirstOrDefault(o => o.PosX == contentsAreaObj.PjLayoutInfo.PjLayoutNumH && o.PosY == 0);
                    pLeftBottom = retsetCursorPoints.FirstOrDefault(o => o.PosX == 0 && o.PosY == contentsAreaObj.PjLayoutInfo.PjLayoutNumV);
                    pRightBottom = retsetCursorPoints.FirstOrDefault(o => o.PosX == contentsAreaObj.PjLayoutInfo.PjLayoutNumH && o.PosY == contentsAreaObj.PjLayoutInfo.PjLayoutNumV);
                }
                // A missing corner is only logged here. The code below checks all four again and
                // skips the copy when any of them is null.
                try
                {
                    DebugInfo.GetLocation(
            );
                    if (pLeftTop == null)

                        throw new InvalidOperationException(DebugInfo.FormatMessage($"pLeftTop is null"));
                    if (pRightTop == null)

                        throw new InvalidOperationException(DebugInfo.FormatMessage($"pRightTop is null"));
                    if (pLeftBottom == null)

                        throw new InvalidOperationException(DebugInfo.FormatMessage($"pLeftBottom is null"));
                    if (pRightBottom == null)

                        throw new InvalidOperationException(DebugInfo.FormatMessage($"pRightBottom is null"));
                }
                catch (InvalidOperationException ex)
                {
                    LogUtils.Error(ex);
                }

                // For a stitched image, the corners go to fixed normalised positions 0.2 and 0.8
                // instead of to the snapshot.
                if (Coordinate == 0)
                {
                    if (msg.IsStitchedImage)
                    {
                        cruToArr[0].CursorPos = new IIAPoint() { X = 0.2, Y = 0.2 };
                        cruToArr[preHorGridNum - 1].CursorPos = new IIAPoint() { X = 0.8, Y = 0.2 };
                        cruToArr[preHorGridNum * (preVerGridNum - 1)].CursorPos = new IIAPoint() { X = 0.2, Y = 0.8 };
                        cruToArr[preHorGridNum * preVerGridNum - 1].CursorPos = new IIAPoint() { X = 0.8, Y = 0.8 };
                    }
                    else
                    {
                        if (pLeftTop != null && pRightTop != null && pLeftBottom != null && pRightBottom != null)
                        {
                            // New IIAPoint objects are created so that later edits to the grid
                            // cannot change the snapshot through shared references.
                            cruToArr[0].CursorPos = new IIAPoint() { X = pLeftTop.CursorPos.X, Y = pLeftTop.CursorPos.Y };
                            cruToArr[preHorGridNum - 1].CursorPos = new IIAPoint() { X = pRightTop.CursorPos.X, Y = pRightTop.CursorPos.Y };
                            cruToArr[preHorGridNum * (preVerGridNum - 1)].CursorPos = new IIAPoint() { X = pLeftBottom.CursorPos.X, Y = pLeftBottom.CursorPos.Y };
                            cruToArr[preHorGridNum * preVerGridNum - 1].CursorPos = new IIAPoint() { X = pRightBottom.CursorPos.X, Y = pRightBottom.CursorPos.Y };
                        }
                    }
                }
                else if (pLeftTop != null && pRightTop != null && pLeftBottom != null && pRightBottom != null)
                {
                    // In screen coordinates, only the ScreenCursorPos of each corner is restored
                    // from the snapshot.
                    cruToArr[0].ScreenCursorPos = new IIAPoint() { X = pLeftTop.ScreenCursorPos.X, Y = pLeftTop.ScreenCursorPos.Y };
                    cruToArr[preHorGridNum - 1].ScreenCursorPos = new IIAPoint() { X = pRightTop.ScreenCursorPos.X, Y = pRightTop.ScreenCursorPos.Y };
                    cruToArr[preHorGridNum * (preVerGridNum - 1)].ScreenCursorPos = new IIAPoint() { X = pLeftBottom.ScreenCursorPos.X, Y = pLeftBottom.ScreenCursorPos.Y };
                    cruToArr[preHorGridNum * preVerGridNum - 1].ScreenCursorPos = new IIAPoint() { X = pRightBottom.ScreenCursorPos.X, Y = pRightBottom.ScreenCursorPos.Y };
                }

            }

            // This is the normal path when nothing was imported: an empty collection is generated,
            // and an existing one is resized through CalPoints.
            if (contentsAreaObj.IsFromAZS == 0)
            {
                if (Coordinate == 0)
                {
                    // An empty collection gets an evenly spaced grid over CursorRange; for
                    // example, X 0.1, width 0.8 and HorGridNum 3 give columns at 0.1, 0.5 and 0.9.
                    if (CursorCollenction.Count == 0)
                    {
                        CursorCollenction.Clear();
                        for (int j = 0; j < VerGridNum; j++)
                        {
                            for (int i = 0; i < HorGridNum; i++)
                            {
                                CrossCursorInfo crossCursorInfo = new CrossCursorInfo();
                                crossCursorInfo.CursorID = j * HorGridNum + i;
                                IIAPoint iiaPoint = new IIAPoint();
                                iiaPoint.X = msg.CursorRange.X + horFrameWidth * i;
                                iiaPoint.Y = msg.CursorRange.Y + verFrameWidth * j;
                                crossCursorInfo.CursorPos = iiaPoint;
                                crossCursorInfo.PosX = i;
                                crossCursorInfo.PosY = j;
                                CursorCollenction.Add(crossCursorInfo);
                            }
                        }
                    }
                    else if (!msg.Init)
                    {
                        // An existing grid is reshaped from the corners of the previous size into
                        // the new size, working on CursorPos. An Init message leaves the grid as
                        // it is.
                        CalPoints(preHorGridNum, preVerGridNum, true, msg.InsertType);
                    }
                }
                else
                {
                    // Mirrors the camera branch above, but writes ScreenCursorPos, so the
                    // generated cursors start without camera positions.
                    if (CursorCollenction.Count == 0)
                    {
                        CursorCollenction.Clear();
                        for (int j = 0; j < VerGridNum; j++)
                        {
                            for (int i = 0; i < HorGridNum; i++)
                            {
                                CrossCursorInfo crossCursorInfo = new CrossCursorInfo();
                                crossCursorInfo.CursorID = j * HorGridNum + i;
                                IIAPoint iiaPoint = new IIAPoint();
                                iiaPoint.X = msg.CursorRange.X + horFrameWidth * i;
                                iiaPoint.Y = msg.CursorRange.Y + verFrameWidth * j;
                                crossCursorInfo.ScreenCursorPos = iiaPoint;
                                crossCursorInfo.PosX = i;
                                crossCursorInfo.PosY = j;
                                CursorCollenction.Add(crossCursorInfo);
                            }
                        }
                    }
                    else if (!msg.Init)
                    {
                        CalPoints(preHorGridNum, preVerGridNum, false, msg.InsertType);
                    }
                }
            }
            else
            {
                // After an import, the 2x2 screen-space grid is spread to the requested size with
                // no insert or delete handling. The flag is then cleared so that the next message
                // keeps the current collection instead of importing again.
                CalPoints(preHorGridNum, preVerGridNum, false);
                contentsAreaObj.IsFromAZS = 0;
            }

            // カーソルの表示を更新
            if (cursorPanel != null)
            {
                ProjectorContentsCursorPanelViewModel? cursorPanelVM
                    = cursorPanel.DataContext as ProjectorContentsCursorPanelViewModel;
                if (cursorPanelVM != null)
                {
                    // A change in grid size makes the old selection indices meaningless, so the
                    // selection is cleared.
                    if (preHorGridNum != msg.CursorHorNum || preVerGridNum != msg.CursorVerNum)
                    {
                        cursorPanel.ClearSelectedCursors();
                    }
                    if (CursorCollenction.Count > 0)
                    {
                        // Only the first cursor is checked. A missing CursorPos means the grid was
                        // built in screen space and needs camera positions; a missing
                        // ScreenCursorPos means the reverse.
                        if (CursorCollenction.ElementAt(0).CursorPos == null)
                        {
                            cursorPanel.CalcScreenOrCameraCursor(
                            ProjectorContentsCursorPanel.CoordinatePositionConverterType.CoordinatePositionConverterType_ScreenToCamera,
                            cursorPanelVM.CurrentCamId);
                        }
                        else if (CursorCollenction.ElementAt(0).ScreenCursorPos == null)
                        {
                            // For a stitched image, camera-side positions are converted with the
                            // stitched-image conversion instead of the single-camera one.
                            if (msg.IsStitchedImage)
                            {
                                cursorPanel.CalcScreenOrCameraCursor(
                                ProjectorContentsCursorPanel.CoordinatePositionConverterType.CoordinatePositionConverterType_StitchedImgToScreen,
                                cursorPanelVM.CurrentCamId);
                            }
                            else
                            {
                                cursorPanel.CalcScreenOrCameraCursor(
                                ProjectorContentsCursorPanel.CoordinatePositionConverterType.CoordinatePositionConverterType_CameraToScreen,
                                cursorPanelVM.CurrentCamId);
                            }
                        }
                    }

                }
                else
                {
                    // The missing view model is logged by throwing and catching at once, so the
                    // error carries the location captured by DebugInfo.
                    try
                    {
                        DebugInfo.GetLocation(
                );
                        throw new InvalidOperationException(DebugInfo.FormatMessage($"cursorPanelVM is null"));
                    }
                    catch (InvalidOperationException ex)
                    {
                        LogUtils.Error(ex);
                    }
                }

            }
            else
            {
                try
                {
                    DebugInfo.GetLocation(
                );
                    throw new InvalidOperationException(DebugInfo.FormatMessage($"cursorPanel is null"));
                }
                catch (InvalidOperationException ex)
                {
                    LogUtils.Error(ex);
                }
            }
            // The first layout pass that finishes with an empty snapshot fixes the reset target
            // for every later reset.
            if (retsetCursorPoints.Count == 0)
            {
                RestoreResetCursor();
            }
            // Raised even when the panel or its view model is missing, so listeners always see the
            // collection as this pass left it.
            OnCursorLayoutChange();
        }

        /// <summary>
        /// Copies each cursor into new objects, so later edits to CursorCollenction do not change
        /// the snapshot. CursorPos may be absent and is copied only when present, but
        /// ScreenCursorPos is read for every cursor.
        /// </summary>
        private void RestoreResetCursor()
        {
            retsetCursorPoints.Clear();
            foreach (var item in CursorCollenction)
            {
                CrossCursorInfo cursor = new CrossCursorInfo();
                cursor.CursorID = item.CursorID;
                cursor.CameraId = item.CameraId;
                cursor.PosX = item.PosX;
                cursor.PosY = item.PosY;
                if (item.CursorPos != null)
                {
                    cursor.CursorPos = new IIAPoint()
                    {
                        X = item.CursorPos.X,
                        Y = item.CursorPos.Y
                    };
                }
                cursor.ScreenCursorPos = new IIAPoint()
                {
                    X = item.ScreenCursorPos.X,
                    Y = item.ScreenCursorPos.Y
                };
                retsetCursorPoints.Add(cursor);
            }
        }

        /// <summary>
        /// The message text is not used; the method exists only to raise the redraw event.
        /// </summary>
        private void doDrawPanelCursor(string msg)
        {
            OnCursorLayoutChange();
        }

        /// <summary>
        /// Rebuilds CursorCollenction at the current HorGridNum x VerGridNum from the four corners
        /// of the previous preHor x preVer grid. It interpolates rows between the left and right
        /// edges, then for INSERT and DELETE puts the surviving old positions back in place.
        /// isCamera picks which coordinate set the corners come from and are written to.
        /// </summary>
        private void CalPoints(int preHorGridNum, int preVerGridNum, bool isCamera, InsertType insertType = InsertType.NONE)
        {
            // Corner lookup depends on the collection being complete and row-major by CursorID for
            // the previous size; a collection shorter than preHor*preVer would index out of range
            // here.
            var cruToArr = CursorCollenction.OrderBy(o => o.CursorID).ToList();
            IIAPoint pLeftTop;
            IIAPoint pRightTop;
            IIAPoint pLeftBottom;
            IIAPoint pRightBottom;
            //カメラ座標系
            if (isCamera)
            {
                pLeftTop = cruToArr[0].CursorPos;
                pRightTop = cruToArr[preHorGridNum - 1].CursorPos;
                pLeftBottom = cruToArr[preHorGridNum * (preVerGridNum - 1)].CursorPos;
                pRightBottom = cruToArr[preHorGridNum * preVerGridNum - 1].CursorPos;
            }
            //揺れ補正用座標系
            else
            {
                pLeftTop = cruToArr[0].ScreenCursorPos;
                pRightTop = cruToArr[preHorGridNum - 1].ScreenCursorPos;
                pLeftBottom = cruToArr[preHorGridNum * (preVerGridNum - 1)].ScreenCursorPos;
                pRightBottom = cruToArr[preHorGridNum * preVerGridNum - 1].ScreenCursorPos;
            }
            // The old entries are kept in a separate collection because CursorCollenction is
            // cleared below, and INSERT and DELETE still need the old positions.
            ObservableCollection<CrossCursorInfo> preCursorCollection = new ObservableCollection<CrossCursorInfo>();
            foreach (var cur in CursorCollenction)
            {
                preCursorCollection.Add(cur);
            }
            // Clearing replaces every entry, so the new cursors carry only ID, PosX, PosY and one
            // coordinate set. CameraId and the other position are not carried over.
            CursorCollenction.Clear();

            // The left and right edges are each split into VerGridNum points, and each row is then
            // split between its own two edge points. For example, corners (0,0), (1,0), (0,1) and
            // (1,1) on a 3x3 grid give a middle row of (0,0.5), (0.5,0.5) and (1,0.5).
            List<IIAPoint> LeftPoints = getSplitPoint(VerGridNum, pLeftTop, pLeftBottom);
            List<IIAPoint> RightPoints = getSplitPoint(VerGridNum, pRightTop, pRightBottom);
            for (int i = 0; i < VerGridNum; i++)
            {
                List<IIAPoint> points = getSplitPoint(HorGridNum, LeftPoints[i], RightPoints[i]);
                for (int j = 0; j < HorGridNum; j++)
                {
                    CrossCursorInfo crossCursorInfo = new CrossCursorInfo();
                    crossCursorInfo.CursorID = i * HorGridNum + j;
                    //カメラ座標系
                    if (isCamera)
                        crossCursorInfo.CursorPos = points[j];
                    //揺れ補正用座標系
                    else
                        crossCursorInfo.ScreenCursorPos = points[j];
                    crossCursorInfo.PosX = j;
                    crossCursorInfo.PosY = i;
                    CursorCollenction.Add(crossCursorInfo);
                }
            }

            // Walks the old list in CursorID order while old positions are placed back into the
            // new grid.
            int index = 0;//preCrossoursorのindex
            // INSERT assumes the new grid interleaves one new line between old ones. Old positions
            // fill the even rows (or columns), and the odd ones become midpoints of their
            // neighbours.
            if (insertType == InsertType.INSERT)
            {
                var preCruToArr = preCursorCollection.OrderBy(info => info.CursorID).ToList();
                for (int i = 0; i < CursorCollenction.Count; i++)
                {
                    // Grids of 300 or more cursors keep the plain interpolated layout from above,
                    // and the method returns.
                    if (VerGridNum * HorGridNum >= 300)
                    {
                        return;
                    }
                    //列挿入
                    if (VerGridNum > preVerGridNum)
                    {
                        // When rows were added, only rows with even PosY get old positions. For
                        // example, going from 2 to 3 rows, old rows 0 and 1 land on new rows 0 and
                        // 2, and row 1 keeps its interpolated points.
                        if ((CursorCollenction[i].PosY + 1) % 2 != 0)
                        {
                            // Coordinate, not isCamera, picks the set here. The old point object
                            // is reused by reference, not copied.
                            if (Coordinate == 0)
                                CursorCollenction[i].CursorPos = preCruToArr[index].CursorPos;
                            else
                                CursorCollenction[i].ScreenCursorPos = preCruToArr[index].ScreenCursorPos;
                            index += 1;
                        }
                    }
                    //行挿入
                    else
                    {
                        // When columns were added, even PosX positions get old positions in order.
                        // For example, going from 2 to 3 columns with 2 rows, new indices 0, 2, 3
                        // and 5 take old cursors 0, 1, 2 and 3.
                        if ((CursorCollenction[i].PosX + 1) % 2 != 0)
                        {
                            if (Coordinate == 0)
                                CursorCollenction[i].CursorPos = preCruToArr[index].CursorPos;
                            else
                                CursorCollenction[i].ScreenCursorPos = preCruToArr[index].ScreenCursorPos;
                            index += 1;
                        }
                    }
                }
                // Second pass: each odd row or column is placed halfway between the neighbours
                // filled in the first pass.
                index = 0;
                for (int i = 0; i < CursorCollenction.Count; i++)
                {
                    double diffY = 0;
                    double diffX = 0;
                    //列挿入
                    if (VerGridNum > preVerGridNum)
                    {
                        // For an odd row, the midpoint is taken from the cursors one row above (i
                        // - HorGridNum) and one row below (i + HorGridNum).
                        if ((CursorCollenction[i].PosY + 1) % 2 == 0)
                        {
                            // An odd row that is the last row has no row below it. Reaching it
                            // ends the whole method, and the remaining cursors keep their values.
                            if (i == CursorCollenction.Count - 1 || i + HorGridNum == CursorCollenction.Count)
                            {
                                return;
                            }
                            if (Coordinate == 0)
                            {
                                diffY = CursorCollenction[i + HorGridNum].CursorPos.Y - CursorCollenction[i - HorGridNum].CursorPos.Y;
                                diffX = CursorCollenction[i + HorGridNum].CursorPos.X - CursorCollenction[i - HorGridNum].CursorPos.X;
                            }
                            else
                            {
                                diffY = CursorCollenction[i + HorGridNum].ScreenCursorPos.Y - CursorCollenction[i - HorGridNum].ScreenCursorPos.Y;
                                diffX = CursorCollenction[i + HorGridNum].ScreenCursorPos.X - CursorCollenction[i - HorGridNum].ScreenCursorPos.X;
                            }
                            // The midpoint is written only when the rows above and below differ in
                            // Y; if they differ only in X, the interpolated point stays.
                            if (diffY != 0)
                            {
                                if (Coordinate == 0)
                                {
                                    // The fields are changed in place on the new point objects
                                    // from the interpolation. For example, with an above Y of 0.2
                                    // and a below Y of 0.6, Y becomes 0.2 + 0.4 / 2 = 0.4.
                                    CursorCollenction[i].CursorPos.Y = diffY / 2 + CursorCollenction[i - HorGridNum].CursorPos.Y;
                                    CursorCollenction[i].CursorPos.X = diffX / 2 + CursorCollenction[i - HorGridNum].CursorPos.X;
                                }
                                else
                                {
                                    CursorCollenction[i].ScreenCursorPos.Y = diffY / 2 + CursorCollenction[i - HorGridNum].ScreenCursorPos.Y;
                                    CursorCollenction[i].ScreenCursorPos.X = diffX / 2 + CursorCollenction[i - HorGridNum].ScreenCursorPos.X;
                                }
                            }
                        }
                    }
                    //行挿入
                    else
                    {
                        // For an odd column, the neighbours are the cursors directly left (i - 1)
                        // and right (i + 1) in the same row.
                        if ((CursorCollenction[i].PosX + 1) % 2 == 0)
                        {
                            // Only the very last cursor has no right neighbour, and it also ends
                            // the method.
                            if (i == CursorCollenction.Count - 1)
                            {
                                return;
                            }
                            if (Coordinate == 0)
                            {
                                diffY = CursorCollenction[i + 1].CursorPos.Y - CursorCollenction[i - 1].CursorPos.Y;
                                diffX = CursorCollenction[i + 1].CursorPos.X - CursorCollenction[i - 1].CursorPos.X;
                            }
                            else
                            {
                                diffY = CursorCollenction[i + 1].ScreenCursorPos.Y - CursorCollenction[i - 1].ScreenCursorPos.Y;
                                diffX = CursorCollenction[i + 1].ScreenCursorPos.X - CursorCollenction[i - 1].ScreenCursorPos.X;
                            }
                            // Unlike the row case, a difference in either axis is enough to move
                            // this cursor to the midpoint.
                            if (diffY != 0 || diffX != 0)
                            {
                                if (Coordinate == 0)
                                {
                                    CursorCollenction[i].CursorPos.Y = diffY / 2 + CursorCollenction[i - 1].CursorPos.Y;
                                    CursorCollenction[i].CursorPos.X = diffX / 2 + CursorCollenction[i - 1].CursorPos.X;
                                }
                                else
                                {
                                    CursorCollenction[i].ScreenCursorPos.Y = diffY / 2 + CursorCollenction[i - 1].ScreenCursorPos.Y;
                                    CursorCollenction[i].ScreenCursorPos.X = diffX / 2 + CursorCollenction[i - 1].ScreenCursorPos.X;
                                }
                            }
                        }
                    }
                }
            }
            else if (insertType == InsertType.DELETE)
            {
                // DELETE keeps every other old line: old cursors with even PosY (rows removed) or
                // even PosX (columns removed) are copied in order into the new grid. For example,
                // with 3 columns reduced to 2, old columns 0 and 2 are kept.
                var preCruToArr = preCursorCollection.OrderBy(info => info.CursorID).ToList();
                for (int i = 0; i < preCruToArr.Count; i++)
                {
                    if (VerGridNum < preVerGridNum)
                    {
                        // Here the parity test is on the old grid's positions, and index walks the
                        // new collection. With 3 rows reduced to 2, old rows 0 and 2 fill new rows
                        // 0 and 1.
                        if ((preCruToArr[i].PosY + 1) % 2 != 0)
                        {
                            if (Coordinate == 0)
                                CursorCollenction[index].CursorPos = preCruToArr[i].CursorPos;
                            else
                                CursorCollenction[index].ScreenCursorPos = preCruToArr[i].ScreenCursorPos;
                            index += 1;
                        }
                    }
                    else
                    {
                        if ((preCruToArr[i].PosX + 1) % 2 != 0)
                        {
                            if (Coordinate == 0)
                                CursorCollenction[index].CursorPos = preCruToArr[i].CursorPos;
                            else
                                CursorCollenction[index].ScreenCursorPos = preCruToArr[i].ScreenCursorPos;
                            index += 1;
                        }
                    }
                }
            }

        }

        //2つの座標から均等に分割された座標のリストを作る
        private List<IIAPoint> getSplitPoint(int splitNum, IIAPoint p1, IIAPoint p2)
        {
            List<IIAPoint> ret = new List<IIAPoint>();
            // The step uses splitNum - 1 gaps, so both end points are included. For example, p1
            // (0,0), p2 (1,2) and splitNum 3 give (0,0), (0.5,1) and (1,2).
            double introvalX = (p2.X - p1.X) / (splitNum - 1);
            double introvalY = (p2.Y - p1.Y) / (splitNum - 1);
            for (int i = 0; i < splitNum; i++)
            {
                // A new IIAPoint is created for each entry, so the returned points share no
                // objects with p1 or p2.
                ret.Add(new IIAPoint() { X = p1.X + i * introvalX, Y = p1.Y + i * introvalY });
            }
            return ret;
        }
    }

}
