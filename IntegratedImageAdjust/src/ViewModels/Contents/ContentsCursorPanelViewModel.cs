/*
 * Keeps a grid of cross-shaped cursors in row-major order, where each cursor's ID is its row times
 * the column count plus its column. Positions are stored either in camera coordinates (CursorPos)
 * or in screen coordinates (ScreenCursorPos), chosen by Coordinate. While the view model is active
 * it listens on the messenger for DrawCursorMessage sent under the CursorChangeLayout token. Each
 * message updates the display flags and grid size, can restore the four corner cursors from
 * retsetCursorPoints, and then either builds a fresh evenly spaced grid or rebuilds the existing
 * one through CalPoints. CalPoints spreads every cursor between the four previous corners with
 * getSplitPoint, then carries old positions onto alternating rows or columns for insert and
 * delete. Scale, FlipX and FlipY together set ScaleX and ScaleY, and Scale changes are also pushed
 * to the ContentsCursorPanel service.
 */
namespace LorviZa.ViewModels.Contents
{
    using CommunityToolkit.Mvvm.ComponentModel;
    using CommunityToolkit.Mvvm.Messaging;
    using IIAController.Controller;
    using GarvoLio;
    using IIAService;
    using LorviZa.Controller;
    using LorviZa.IntegratedImageAdjust;
    using LorviZa.Model;
    using LorviZa.Utilities;
    using LorviZa.ViewModels.Common;
    using LorviZa.ViewModels.Messager;
    using LorviZa.Views.Pages.Contents;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls.Primitives;

    /// <summary>
    /// The contents cursor panel view model.
    /// </summary>
    public partial class ContentsCursorPanelViewModel : BasePageViewModel
    {
        /// <summary>
        /// Stays -1 until the first message arrives. After that, 0 makes every grid step read and
        /// write CursorPos, and any other value makes it use ScreenCursorPos.
        /// </summary>
        [ObservableProperty]
        private int _coordinate = -1;
        [ObservableProperty]
        private int _currentCamId;
        /// <summary>
        /// Replaced by each message; ShowImage is set to whether a file exists at this path.
        /// </summary>
        [ObservableProperty]
        private string _showImagePath = string.Empty;
        [ObservableProperty]
        private int _screenType;
        /// <summary>
        /// Column count of the grid. The cursor at row i, column j has index and ID i * HorGridNum
        /// + j, so with 3 columns the cursor at row 1, column 2 has ID 5.
        /// </summary>
        [ObservableProperty]
        private int _horGridNum = 2;
        /// <summary>
        /// Row count. The even spacing in doRefershCursorLayout and getSplitPoint divides by the
        /// count minus one, so both counts must be at least 2 for that divisor to be non-zero.
        /// </summary>
        [ObservableProperty]
        private int _verGridNum = 2;

        /// <summary>
        /// Rebuilt in row-major order, but corner lookups still sort by CursorID before indexing so
        /// positions match IDs.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<CrossCursorInfo> _cursorCollenction = new ObservableCollection<CrossCursorInfo>();
        /// <summary>
        /// True only when ShowImagePath names an existing file at the time of the last message.
        /// </summary>
        [ObservableProperty]
        private bool _showImage;
        [ObservableProperty]
        private bool _showCursor;
        [ObservableProperty]
        private bool _showGrid;

        /// <summary>
        /// The FlipX and Scale setters keep this equal to FlipX * Scale; ScaleY follows FlipY in
        /// the same way.
        /// </summary>
        [ObservableProperty]
        private double scaleX = ProjectManager.GetInstance().CameraUIInfo.Scale;
        [ObservableProperty]
        private double scaleY = ProjectManager.GetInstance().CameraUIInfo.Scale;

        /// <summary>
        /// Multiplier applied to Scale to give ScaleX; for example FlipX = -1 with Scale 0.5 gives
        /// ScaleX = -0.5.
        /// </summary>
        private double flipX = 1;
        private double flipY = 1;

        /// <summary>
        /// Seeded from the shared camera UI info, like ScaleX and ScaleY.
        /// </summary>
        private double scale = ProjectManager.GetInstance().CameraUIInfo.Scale;

        /// <summary>
        /// 保存初始的十字光标值
        /// </summary>
        public List<CrossCursorInfo> retsetCursorPoints = new List<CrossCursorInfo>();

        /// <summary>
        /// Initializes a new instance of the <see cref="ContentsCursorPanelViewModel"/> class.
        /// </summary>
        public ContentsCursorPanelViewModel()
        {
        }

        public double FlipX
        {
            get => flipX;
            set
            {
                SetProperty(ref flipX, value, nameof(FlipX));
                // ScaleX is recomputed even when SetProperty found the value unchanged.
                ScaleX = FlipX * Scale;
            }
        }

        public double FlipY
        {
            get => flipY;
            set
            {
                SetProperty(ref flipY, value, nameof(FlipY));
                // Same rule as FlipX: ScaleY is always refreshed from the current flip and scale.
                ScaleY = FlipY * Scale;
            }
        }

        public double Scale
        {
            get => scale;
            set
            {
                // A zero scale is replaced by 0.03125, so Scale itself is never stored as zero;
                // negative values pass through unchanged.
                if (value == 0)
                {
                    value = 0.03125;
                }

                // SetProperty raises PropertyChanged only on a real change. That makes
                // OnPropertyChanged call the panel's ResetScale before ScaleX and ScaleY are
                // updated on the next lines.
                SetProperty(ref scale, value, nameof(Scale));
                ScaleX = FlipX * Scale;
                ScaleY = FlipY * Scale;
            }
        }

        /// <summary>
        /// The cursor layout change
        /// </summary>
        public event EventHandler CursorLayoutChange;

        /// <summary>
        /// Catches CursorLayoutChange event.
        /// </summary>
        protected virtual void OnCursorLayoutChange()
        {
            // Raised at the end of every doRefershCursorLayout call, after CursorCollenction and
            // the grid counts have been updated.
            CursorLayoutChange?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Called when [activated].
        /// </summary>
        protected override void OnActivated()
        {
            base.OnActivated();

            // Only DrawCursorMessage instances sent with the CursorChangeLayout token reach
            // doRefershCursorLayout, and the weak messenger does not keep this view model alive.
            WeakReferenceMessenger.Default.Register<DrawCursorMessage, string>(this, MessageToken.CursorChangeLayout, (o, m) =>
            {
                this.doRefershCursorLayout(m);
            });
        }

        /// <summary>
        /// Called when [deactivated].
        /// </summary>
        protected override void OnDeactivated()
        {
            base.OnDeactivated();

            // Removing the token registration means messages sent while this page is deactivated
            // no longer change the cursor grid.
            WeakReferenceMessenger.Default.Unregister<DrawCursorMessage, string>(this, MessageToken.CursorChangeLayout);
        }

        /// <summary>
        /// Notifies when a property value has changed.
        /// </summary>
        /// <param name="e">Event data for the notification event.</param>
        protected override void OnPropertyChanged(System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            // Only Scale changes are forwarded to the panel; ScaleX, ScaleY and the flips are not.
            // The panel comes from the service container and is skipped when it is not available.
            if (e.PropertyName == nameof(Scale))
            {
                ContentsCursorPanel panel = App.GetService<ContentsCursorPanel>();
                if (panel != null)
                {
                    panel.ResetScale(this.Scale);
                }
            }
        }

        /// <summary>
        /// 转换背景图后刷新cursor页面
        /// </summary>
        /// <param name="msg">信息</param>
        private void doRefershCursorLayout(DrawCursorMessage msg)
        {
            // The message's coordinate type decides, for the whole method and for CalPoints,
            // whether CursorPos (0) or ScreenCursorPos (any other value) is used.
            Coordinate = (int)msg.CoordinateType;
            ScreenType = (int)msg.ScreenType;
            ShowImagePath = msg.ShowImage;
            if (File.Exists(ShowImagePath))
            {
                ShowImage = true;
            }
            else
            {
                ShowImage = false;
            }

            ShowCursor = msg.ShowCursor;
            ShowGrid = msg.ShowGrid;

            // The old grid size must be captured before the counts are overwritten. The corner
            // indexes below and CalPoints address the existing collection, which still has the old
            // shape.
            int preHorGridNum = this.HorGridNum;
            int preVerGridNum = this.VerGridNum;
            HorGridNum = msg.CursorHorNum;
            VerGridNum = msg.CursorVerNum;

            // Spacing for a freshly built grid; for example a range 1000 wide with 5 columns
            // places cursors every 250 units.
            double intervalX = msg.CursorRange.Width / (HorGridNum - 1);
            double intervalY = msg.CursorRange.Height / (VerGridNum - 1);
            // With ResetCursor, the four corners of the existing grid are overwritten with saved
            // positions first, so any later rebuild in CalPoints spreads the grid between those
            // restored corners.
            if (msg.ResetCursor)
            {
                // The list holds the same cursor objects as the collection, sorted by ID, so
                // writing through it changes the live cursors.
                List<CrossCursorInfo> initPoints = this.CursorCollenction.OrderBy(o => o.CursorID).ToList();

                // 取四个点:左上角，右上角，左下角，右下角
                CrossCursorInfo pLeftTop = this.retsetCursorPoints.FirstOrDefault(o => o.PosX == 0 && o.PosY == 0);
                // PosX/PosY values of 0 and 1 match the corners of a saved 2 by 2 grid; the lookup
                // below replaces them for a project with several camera layouts.
                CrossCursorInfo pRightTop = this.retsetCursorPoints.FirstOrDefault(o => o.PosX == 1 && o.PosY == 0);
                CrossCursorInfo pLeftBottom = this.retsetCursorPoints.FirstOrDefault(o => o.PosX == 0 && o.PosY == 1);
                CrossCursorInfo pRightBottom = this.retsetCursorPoints.FirstOrDefault(o => o.PosX == 1 && o.PosY == 1);

                // With more than one camera layout, the saved grid's far corners sit at the
                // maximum horizontal and vertical positions read from pjLayout.json in the
                // workspace folder named by ObjectId.
                ContentsOutlineObject contentsOutlineObject = MasterDataManager.Default.GetObject(ObjectId) as ContentsOutlineObject;
                if ((contentsOutlineObject != null) && (contentsOutlineObject.CamLayoutInfo.CamLayoutList.Count() > 1))
                {
                    ContentsCursorPanel panel = App.GetService<ContentsCursorPanel>();
                    if (panel != null)
                    {
                        string pjLayoutJsonUrl = ProjectManager.GetInstance().GetWorkspace();
                        pjLayoutJsonUrl = pjLayoutJsonUrl + "\\" + ObjectId;

                        // If the panel service is missing, the 2 by 2 corner lookups above stay in
                        // effect.
                        PjLayoutJson pjLayoutJsonData = panel.analysePjLayoutJson(pjLayoutJsonUrl + "\\" + "pjLayout.json");
                        pLeftTop = this.retsetCursorPoints.FirstOrDefault(o => o.PosX == 0 && o.PosY == 0);
                        pRightTop = this.retsetCursorPoints.FirstOrDefault(o => o.PosX == pjLayoutJsonData.max_horizontial && o.PosY == 0);
                        pLeftBottom = this.retsetCursorPoints.FirstOrDefault(o => o.PosX == 0 && o.PosY == pjLayoutJsonData.max_vertical);
                        pRightBottom = this.retsetCursorPoints.FirstOrDefault(o => o.PosX == pjLayoutJsonData.max_horizontial && o.PosY == pjLayoutJsonData.max_vertical);
                    }
                }

                try
                {
                    // All four saved corners are required. If any is missing, the exception below
                    // is caught and logged, the corners are left as they were, and the method
                    // carries on.
                    if (pLeftTop != null && pRightTop != null && pLeftBottom != null && pRightBottom != null)
                    {
                        if (Coordinate == 0)
                        {
                            // The old grid's corners are at indexes 0, preHorGridNum - 1,
                            // preHorGridNum * (preVerGridNum - 1) and preHorGridNum *
                            // preVerGridNum - 1; for 3 columns and 4 rows that is 0, 2, 9 and 11.
                            // New IIAPoint instances keep the live cursors from sharing point
                            // objects with retsetCursorPoints.
                            initPoints[0].CursorPos = new IIAPoint { X = pLeftTop.CursorPos.X, Y = pLeftTop.CursorPos.Y };
                            initPoints[preHorGridNum - 1].CursorPos = new IIAPoint { X = pRightTop.CursorPos.X, Y = pRightTop.CursorPos.Y };
                            initPoints[preHorGridNum * (preVerGridNum - 1)].CursorPos = new IIAPoint { X = pLeftBottom.CursorPos.X, Y = pLeftBottom.CursorPos.Y };
                            initPoints[(preHorGridNum * preVerGridNum) - 1].CursorPos = new IIAPoint { X = pRightBottom.CursorPos.X, Y = pRightBottom.CursorPos.Y };
                        }
                        else
                        {
                            // Same corner restore, applied to the screen-coordinate positions.
                            initPoints[0].ScreenCursorPos = new IIAPoint { X = pLeftTop.ScreenCursorPos.X, Y = pLeftTop.ScreenCursorPos.Y };
                            initPoints[preHorGridNum - 1].ScreenCursorPos = new IIAPoint { X = pRightTop.ScreenCursorPos.X, Y = pRightTop.ScreenCursorPos.Y };
                            initPoints[preHorGridNum * (preVerGridNum - 1)].ScreenCursorPos = new IIAPoint { X = pLeftBottom.ScreenCursorPos.X, Y = pLeftBottom.ScreenCursorPos.Y };
                            initPoints[(preHorGridNum * preVerGridNum) - 1].ScreenCursorPos = new IIAPoint { X = pRightBottom.ScreenCursorPos.X, Y = pRightBottom.ScreenCursorPos.Y };
                        }
                    }
                    else
                    {
                        throw new InvalidOperationException("ContentsCursorPanelViewModel.cs OnStartup pRightTopOrpLeftTopOrpLeftBottomOrpRightBottom is null");
                    }
                }
                catch (InvalidOperationException e)
                {
                    LogUtils.Error(e);
                }
            }

            if (Coordinate == 0)
            {
                // An empty collection gets a fresh grid starting at the range origin. For a range
                // at (0,0) of size 200 by 100 with 3 columns and 2 rows, cursor 4 (row 1, column
                // 1) lands at (100,100).
                if (this.CursorCollenction.Count == 0)
                {
                    CursorCollenction.Clear();
                    for (int i = 0; i < VerGridNum; i++)
                    {
                        for (int j = 0; j < HorGridNum; j++)
                        {
                            CrossCursorInfo crossCursorInfo = new CrossCursorInfo();
                            crossCursorInfo.CursorID = i * HorGridNum + j;
                            IIAPoint point = new IIAPoint();
                            point.X = msg.CursorRange.X + (intervalX * j);
                            point.Y = msg.CursorRange.Y + (intervalY * i);
                            // Only CursorPos is filled here; ScreenCursorPos keeps whatever a new
                            // CrossCursorInfo holds.
                            crossCursorInfo.CursorPos = point;
                            crossCursorInfo.PosX = j;
                            crossCursorInfo.PosY = i;
                            CursorCollenction.Add(crossCursorInfo);
                        }
                    }
                }
                else
                {
                    // An existing grid is left untouched when the message is an initialization.
                    // Otherwise it is rebuilt from its old corners to the new row and column
                    // counts.
                    if (!msg.Init)
                    {
                        this.CalPoints(preHorGridNum, preVerGridNum, true, msg.InsertType);
                    }
                }
            }
            else
            {
                // Same construction in screen coordinates, filling only ScreenCursorPos.
                if (this.CursorCollenction.Count == 0)
                {
                    CursorCollenction.Clear();
                    for (int i = 0; i < VerGridNum; i++)
                    {
                        for (int j = 0; j < HorGridNum; j++)
                        {
                            CrossCursorInfo crossCursorInfo = new CrossCursorInfo();
                            crossCursorInfo.CursorID = i * HorGridNum + j;
                            IIAPoint point = new IIAPoint();
                            point.X = msg.CursorRange.X + (intervalX * j);
                            point.Y = msg.CursorRange.Y + (intervalY * i);
                            crossCursorInfo.ScreenCursorPos = point;
                            crossCursorInfo.PosX = j;
                            crossCursorInfo.PosY = i;
                            CursorCollenction.Add(crossCursorInfo);
                        }
                    }
                }
                else
                {
                    if (!msg.Init)
                    {
                        this.CalPoints(preHorGridNum, preVerGridNum, false, msg.InsertType);
                    }
                }
            }

            var panelContentsCursorPanel = App.GetService<ContentsCursorPanel>();
            if (panelContentsCursorPanel != null)
            {
                if (preHorGridNum != msg.CursorHorNum || preVerGridNum != msg.CursorVerNum)
                {   // 当cursor个数发生变化，那么之前选择的cursor id已经毫无意义了，全部清除
                    panelContentsCursorPanel.ClearSelectedCursors();
                }
            }

            // Raised on every message, even when the grid itself did not change.
            this.OnCursorLayoutChange();
        }

        /// <summary>
        /// The calculate points
        /// </summary>
        /// <param name="preHorGridNum">num of hor </param>
        /// <param name="preVerGridNum">num of ver</param>
        /// <param name="isCamera">是否是相机坐标</param>
        /// <param name="insertType">insert type</param>
        private void CalPoints(int preHorGridNum, int preVerGridNum, bool isCamera, InsertType insertType = InsertType.NONE)
        {
            // Corners are read from the old grid in ID order, using the previous counts, before
            // the collection is cleared.
            List<CrossCursorInfo> initPoints = this.CursorCollenction.OrderBy(o => o.CursorID).ToList();
            IIAPoint pLeftTop;
            IIAPoint pRightTop;
            IIAPoint pLeftBottom;
            IIAPoint pRightBottom;

            if (isCamera)
            {
                // These are references to the old cursors' point objects. They stay valid after
                // Clear because tempCursorCollenction still holds those cursors.
                pLeftTop = initPoints[0].CursorPos;
                pRightTop = initPoints[preHorGridNum - 1].CursorPos;
                pLeftBottom = initPoints[preHorGridNum * (preVerGridNum - 1)].CursorPos;
                pRightBottom = initPoints[(preHorGridNum * preVerGridNum) - 1].CursorPos;
            }
            else
            {
                pLeftTop = initPoints[0].ScreenCursorPos;
                pRightTop = initPoints[preHorGridNum - 1].ScreenCursorPos;
                pLeftBottom = initPoints[preHorGridNum * (preVerGridNum - 1)].ScreenCursorPos;
                pRightBottom = initPoints[(preHorGridNum * preVerGridNum) - 1].ScreenCursorPos;
            }

            // The old cursors are kept here so the insert and delete passes can copy their
            // positions onto the rebuilt grid.
            ObservableCollection<CrossCursorInfo> tempCursorCollenction = new ObservableCollection<CrossCursorInfo>();
            foreach (var item in this.CursorCollenction)
            {
                tempCursorCollenction.Add(item);
            }

            this.CursorCollenction.Clear();

            // Both side edges are split into VerGridNum points, and each row is then split between
            // its left and right edge points. The new grid therefore fills the four-sided shape
            // spanned by the corners, even when it is not a rectangle.
            List<IIAPoint> vSplitPs1 = this.getSplitPoint(this.VerGridNum, pLeftTop, pLeftBottom);
            List<IIAPoint> vSplitPs2 = this.getSplitPoint(this.VerGridNum, pRightTop, pRightBottom);
            for (int i = 0; i < VerGridNum; i++)
            {
                List<IIAPoint> hSplitPs = this.getSplitPoint(this.HorGridNum, vSplitPs1[i], vSplitPs2[i]);
                for (int j = 0; j < HorGridNum; j++)
                {
                    CrossCursorInfo crossCursorInfo = new CrossCursorInfo();
                    crossCursorInfo.CursorID = i * HorGridNum + j;
                    // The slot is chosen by Coordinate, and callers pass isCamera as Coordinate ==
                    // 0, so it matches the corners read above.
                    if (Coordinate == 0)
                    {
                        crossCursorInfo.CursorPos = hSplitPs[j];
                    }
                    else
                    {
                        crossCursorInfo.ScreenCursorPos = hSplitPs[j];
                    }

                    crossCursorInfo.PosX = j;
                    crossCursorInfo.PosY = i;
                    CursorCollenction.Add(crossCursorInfo);
                }
            }

            // num steps through the old cursors in ID order during the copy pass.
            int num = 0;
            if (insertType == InsertType.INSERT)
            {
                List<CrossCursorInfo> sortedCursorCollenction = tempCursorCollenction.OrderBy(info => info.CursorID).ToList();
                for (int i = 0; i < CursorCollenction.Count; i++)
                {
                    // At 300 or more cursors the insert pass stops, leaving the plain interpolated
                    // grid.
                    if (VerGridNum * HorGridNum >= 300)
                    {
                        return;
                    }

                    // When rows grew, old rows are copied onto new rows 0, 2, 4 and so on;
                    // otherwise old columns are copied onto the even columns of each row. For 3
                    // old rows becoming 5, old rows 0, 1 and 2 fill new rows 0, 2 and 4, which is
                    // the case where the sequential num lines up one to one.
                    if (VerGridNum > preVerGridNum)
                    {
                        if ((CursorCollenction[i].PosY + 1) % 2 != 0)
                        {
                            if (Coordinate == 0)
                            {
                                // The old point object is assigned directly, so the new cursor and
                                // the old one share it.
                                CursorCollenction[i].CursorPos = sortedCursorCollenction[num].CursorPos;
                            }
                            else
                            {
                                CursorCollenction[i].ScreenCursorPos = sortedCursorCollenction[num].ScreenCursorPos;
                            }

                            num++;
                        }
                    }
                    else
                    {
                        if ((CursorCollenction[i].PosX + 1) % 2 != 0)
                        {
                            if (Coordinate == 0)
                            {
                                CursorCollenction[i].CursorPos = sortedCursorCollenction[num].CursorPos;
                            }
                            else
                            {
                                CursorCollenction[i].ScreenCursorPos = sortedCursorCollenction[num].ScreenCursorPos;
                            }

                            num++;
                        }
                    }
                }

                num = 0;
                // Second pass: each inserted cursor in an odd row or column moves to the midpoint
                // of its two neighbours, which now hold carried-over positions.
                for (int i = 0; i < CursorCollenction.Count; i++)
                {
                    double deltaY = 0;
                    double deltaX = 0;
                    if (VerGridNum > preVerGridNum)
                    {
                        if ((CursorCollenction[i].PosY + 1) % 2 == 0)
                        {
                            // Reaching the final cursor, or the first cursor of the last row, ends
                            // the method, since there is no row below to average with.
                            if (i == CursorCollenction.Count - 1 || i + HorGridNum == CursorCollenction.Count)
                            {
                                return;
                            }

                            if (Coordinate == 0)
                            {
                                // The neighbours are one full row above and below; a cursor
                                // between (0,0) and (0,100) gets a delta of (0,100) and moves to
                                // (0,50).
                                deltaY = CursorCollenction[i + HorGridNum].CursorPos.Y - CursorCollenction[i - HorGridNum].CursorPos.Y;
                                deltaX = CursorCollenction[i + HorGridNum].CursorPos.X - CursorCollenction[i - HorGridNum].CursorPos.X;
                            }
                            else
                            {
                                deltaY = CursorCollenction[i + HorGridNum].ScreenCursorPos.Y - CursorCollenction[i - HorGridNum].ScreenCursorPos.Y;
                                deltaX = CursorCollenction[i + HorGridNum].ScreenCursorPos.X - CursorCollenction[i - HorGridNum].ScreenCursorPos.X;
                            }

                            // When the rows above and below have the same Y, the interpolated
                            // position is kept, whatever deltaX is.
                            if (deltaY != 0)
                            {
                                if (Coordinate == 0)
                                {
                                    CursorCollenction[i].CursorPos.Y = (deltaY / 2) + CursorCollenction[i - HorGridNum].CursorPos.Y;
                                    CursorCollenction[i].CursorPos.X = (deltaX / 2) + CursorCollenction[i - HorGridNum].CursorPos.X;
                                }
                                else
                                {
                                    CursorCollenction[i].ScreenCursorPos.Y = (deltaY / 2) + CursorCollenction[i - HorGridNum].ScreenCursorPos.Y;
                                    CursorCollenction[i].ScreenCursorPos.X = (deltaX / 2) + CursorCollenction[i - HorGridNum].ScreenCursorPos.X;
                                }
                            }
                        }
                    }
                    else
                    {
                        // Column case: odd columns are the inserted ones and are averaged from
                        // their left and right neighbours.
                        if ((CursorCollenction[i].PosX + 1) % 2 == 0)
                        {
                            // The final cursor has no right-hand neighbour, so the method stops
                            // there.
                            if (i == CursorCollenction.Count - 1)
                            {
                                return;
                            }

                            if (Coordinate == 0)
                            {
                                // The neighbours are the cursors immediately before and after this
                                // one in row-major order.
                                deltaY = CursorCollenction[i + 1].CursorPos.Y - CursorCollenction[i - 1].CursorPos.Y;
                                deltaX = CursorCollenction[i + 1].CursorPos.X - CursorCollenction[i - 1].CursorPos.X;
                            }
                            else
                            {
                                deltaY = CursorCollenction[i + 1].ScreenCursorPos.Y - CursorCollenction[i - 1].ScreenCursorPos.Y;
                                deltaX = CursorCollenction[i + 1].ScreenCursorPos.X - CursorCollenction[i - 1].ScreenCursorPos.X;
                            }

                            // Here either delta being non-zero moves the cursor; only when both
                            // are zero does the interpolated position stay.
                            if (deltaY != 0 || deltaX != 0)
                            {
                                if (Coordinate == 0)
                                {
                                    CursorCollenction[i].CursorPos.Y = (deltaY / 2) + CursorCollenction[i - 1].CursorPos.Y;
                                    CursorCollenction[i].CursorPos.X = (deltaX / 2) + CursorCollenction[i - 1].CursorPos.X;
                                }
                                else
                                {
                                    CursorCollenction[i].ScreenCursorPos.Y = (deltaY / 2) + CursorCollenction[i - 1].ScreenCursorPos.Y;
                                    CursorCollenction[i].ScreenCursorPos.X = (deltaX / 2) + CursorCollenction[i - 1].ScreenCursorPos.X;
                                }
                            }
                        }
                    }
                }
            }
            else if (insertType == InsertType.DELETE)
            {
                // Delete keeps old cursors from even rows when rows shrank, otherwise from even
                // columns, and writes them in order into the rebuilt grid. With 5 rows becoming 3,
                // old rows 0, 2 and 4 become new rows 0, 1 and 2.
                List<CrossCursorInfo> sortedCursorCollenction = tempCursorCollenction.OrderBy(info => info.CursorID).ToList();
                for (int i = 0; i < sortedCursorCollenction.Count; i++)
                {
                    if (VerGridNum < preVerGridNum)
                    {
                        if ((sortedCursorCollenction[i].PosY + 1) % 2 != 0)
                        {
                            if (Coordinate == 0)
                            {
                                // As with insert, the old point object is assigned directly, not
                                // duplicated.
                                CursorCollenction[num].CursorPos = sortedCursorCollenction[i].CursorPos;
                            }
                            else
                            {
                                CursorCollenction[num].ScreenCursorPos = sortedCursorCollenction[i].ScreenCursorPos;
                            }

                            num++;
                        }
                    }
                    else
                    {
                        if ((sortedCursorCollenction[i].PosX + 1) % 2 != 0)
                        {
                            if (Coordinate == 0)
                            {
                                CursorCollenction[num].CursorPos = sortedCursorCollenction[i].CursorPos;
                            }
                            else
                            {
                                CursorCollenction[num].ScreenCursorPos = sortedCursorCollenction[i].ScreenCursorPos;
                            }

                            num++;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The get split point
        /// </summary>
        /// <param name="splitNum">splitNum</param>
        /// <param name="p1">p1</param>
        /// <param name="p2">p2</param>
        /// <returns>return a point List</returns>
        private List<IIAPoint> getSplitPoint(int splitNum, IIAPoint p1, IIAPoint p2)
        {
            // Returns splitNum points evenly spaced from p1 to p2, both ends included; splitNum 3
            // from (0,0) to (10,20) gives (0,0), (5,10) and (10,20).
            List<IIAPoint> retPoins = new List<IIAPoint>();
            // The step divides by splitNum - 1, so at least two points are needed for a non-zero
            // divisor.
            double vIntervalX = (p2.X - p1.X) / (splitNum - 1);
            double vIntervalY = (p2.Y - p1.Y) / (splitNum - 1);
            for (int i = 0; i < splitNum; i++)
            {
                IIAPoint point = new IIAPoint();
                point.X = p1.X + (i * vIntervalX);
                point.Y = p1.Y + (i * vIntervalY);
                retPoins.Add(point);
            }

            return retPoins;
        }
    }
}
