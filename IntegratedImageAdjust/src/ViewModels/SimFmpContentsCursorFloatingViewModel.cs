/*
 * Keeps a grid of cross cursors for the floating cursor window, stored either in camera
 * coordinates (CursorPos, when Coordinate is 0) or in screen coordinates (ScreenCursorPos, for any
 * other value). Messages registered in OnActivated drive it: a layout message rebuilds or reshapes
 * the grid in doRefershCursorLayout, a draw message only raises CursorLayoutChange, and a show
 * message toggles the centre status visibility. Reshaping goes through CalPoints, which spreads
 * points evenly between the four corner cursors with getSplitPoint and then, for insert or delete,
 * carries the old positions over. RestoreResetCursor snapshots the grid into retsetCursorPoints,
 * and a later layout message with ResetCursor set copies the corner positions back from that
 * snapshot. Scale and the flip factors are combined into ScaleX and ScaleY.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using IIAController.Controller;
using GarvoLio.Data;
using LorviZa.Controller;
using LorviZa.IntegratedImageAdjust;
using LorviZa.Model;
using LorviZa.Utilities;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Contents;
using LorviZa.ViewModels.Messager;
using LorviZa.Views.Pages.Contents;
using LorviZa.Views.Windows;
using static LorviZa.Views.Pages.Contents.ContentsCursorPanel;
using Point = System.Windows.Point;

namespace LorviZa.ViewModels
{
    public partial class SimFmpContentsCursorFloatingViewModel : BasePageViewModel
    {

        /// <summary>
        /// Called without a null check near the start of each layout message, so it must be
        /// assigned before the first SimFmpCursorChangeLayout message arrives.
        /// </summary>
        public Action UpdateCursorSelect;
        /// <summary>
        /// Set only by setVisibility from the show message and passed on through ShowChange.
        /// </summary>
        [ObservableProperty]
        private Visibility _isShowCenterStatus = Visibility.Hidden;
        [ObservableProperty]
        private bool _isInitSizeAndPos = true;
        /// <summary>
        /// 0 selects camera coordinates (CursorPos), any other value selects screen coordinates
        /// (ScreenCursorPos); -1 until the first layout message sets it from CoordinateType.
        /// </summary>
        [ObservableProperty]
        private int _coordinate = -1;
        [ObservableProperty]
        private int _currentCamId;
        [ObservableProperty]
        private string _showImagePath = string.Empty;
        [ObservableProperty]
        private int _screenType;

        /// <summary>
        /// Number of cursor columns; together with VerGridNum it fixes the index rule CursorID =
        /// row * HorGridNum + column for grids built here.
        /// </summary>
        [ObservableProperty]
        private int _horGridNum = 2;
        /// <summary>
        /// Number of cursor rows; corner lookups and CalPoints rely on the collection holding
        /// HorGridNum * VerGridNum cursors.
        /// </summary>
        [ObservableProperty]
        private int _verGridNum = 2;
        /// <summary>
        /// Grids built in this class are added row by row, so list position and CursorID agree, and
        /// PosX/PosY hold the column and row.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<CrossCursorInfo> _cursorCollenction = new ObservableCollection<CrossCursorInfo>();

        /// <summary>
        /// True only when the path in the last layout message names an existing file.
        /// </summary>
        [ObservableProperty]
        private bool _showImage = false;
        [ObservableProperty]
        private bool _showCursor = false;
        [ObservableProperty]
        private bool _showGrid = false;

        /// <summary>
        /// Kept equal to FlipX * Scale by the FlipX and Scale setters.
        /// </summary>
        [ObservableProperty]
        private double scaleX = ProjectManager.GetInstance().CameraUIInfo.Scale;
        /// <summary>
        /// Kept equal to FlipY * Scale by the FlipY and Scale setters.
        /// </summary>
        [ObservableProperty]
        private double scaleY = ProjectManager.GetInstance().CameraUIInfo.Scale;

        /// <summary>
        /// Multiplied into ScaleX, so a negative value turns the sign of ScaleX.
        /// </summary>
        private double flipX = 1.0;
        private double flipY = 1.0;

        /// <summary>
        /// Starts from the project's camera UI scale, as do scaleX and scaleY.
        /// </summary>
        private double scale = ProjectManager.GetInstance().CameraUIInfo.Scale;

        /// <summary>
        /// Snapshot filled by RestoreResetCursor with copied points, so later edits to the live
        /// cursors do not change it; a reset layout message finds its corners by PosX/PosY.
        /// </summary>
        public List<CrossCursorInfo> retsetCursorPoints = new List<CrossCursorInfo>();
        public SimFmpContentsCursorFloatingViewModel(){ }

        /// <summary>
        /// Setting FlipX recomputes ScaleX, e.g. Scale 0.5 with FlipX -1 gives ScaleX -0.5.
        /// </summary>
        public double FlipX
        {
            get { return flipX; }
            set
            {
                SetProperty(ref flipX, value);
                ScaleX = FlipX * Scale;

            }
        }
        /// <summary>
        /// Setting FlipY recomputes ScaleY in the same way as FlipX does for ScaleX.
        /// </summary>
        public double FlipY
        {
            get { return flipY; }
            set
            {
                SetProperty(ref flipY, value);
                ScaleY = FlipY * Scale;

            }
        }

        /// <summary>
        /// Both axis scales are recomputed even when SetProperty sees no change; a real change
        /// raises PropertyChanged for Scale, which OnPropertyChanged turns into a ResetScale call
        /// on the window.
        /// </summary>
        public double Scale
        {
            get { return scale; }
            set
            {
                // Zero is replaced by 1/32 (0.03125), so the scale is never zero.
                if (value == 0) value = 1.0 / 32;
                SetProperty(ref scale, value);
                ScaleX = FlipX * Scale;
                ScaleY = FlipY * Scale;
            }
        }


        /// <summary>
        /// Raised at the end of every layout refresh and for every draw message so listeners can
        /// redraw the cursors.
        /// </summary>
        public event EventHandler CursorLayoutChange;
        protected virtual void OnCursorLayoutChange()
        {
            CursorLayoutChange?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// Messages are handled only after activation; each handler is keyed by a string token on
        /// the default WeakReferenceMessenger.
        /// </summary>
        protected override void OnActivated()
        {
            base.OnActivated();

            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.SimFmpContentsCursorFloatingWinShow, (o, m) => setVisibility(m));
            WeakReferenceMessenger.Default.Register<DrawCursorMessage, string>(this, MessageToken.SimFmpCursorChangeLayout, (o, m) => doRefershCursorLayout(m));
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.SimFmpContentsCursorDraw, (o, m) => doDrawPanelCursor(m));
        }

        /// <summary>
        /// Removes the layout and draw handlers registered in OnActivated.
        /// </summary>
        protected override void OnDeactivated()
        {
            base.OnDeactivated();

            WeakReferenceMessenger.Default.Unregister<DrawCursorMessage, string>(this, MessageToken.SimFmpCursorChangeLayout);
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.SimFmpContentsCursorDraw);
        }


        /// <summary>
        /// After Scale changes, the floating window from App.GetService is told to rescale; nothing
        /// happens when no window is returned.
        /// </summary>
        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.PropertyName == nameof(Scale))
            {
                var vw = App.GetService<SimFmpContentsCursorFloatingWindow>();
                if (vw != null)
                {
                    vw.ResetScale();
                }
            }
        }

        /// <summary>
        /// The message goes through bool.Parse, so it must read "True" or "False" (case ignored);
        /// any other text throws FormatException. ShowChange is raised on every message, changed or
        /// not.
        /// </summary>
        private void setVisibility(string message)
        {
            bool setVisible = bool.Parse(message);

            if (setVisible == true)
            {
                IsShowCenterStatus = Visibility.Visible;
            }
            else
            {
                IsShowCenterStatus = Visibility.Hidden;
            }

            OnShowChange(IsShowCenterStatus);
        }

        /// <summary>
        /// Applies a layout message: copies display settings, optionally restores the corners from
        /// the snapshot, builds or reshapes the grid, lets the window fill in the other coordinate
        /// set, and finally raises CursorLayoutChange.
        /// </summary>
        private void doRefershCursorLayout(DrawCursorMessage msg)
        {
            Coordinate = (int)msg.CoordinateType;
            ScreenType = (int)msg.ScreenType;
            ShowImagePath = msg.ShowImage;
            if (File.Exists(ShowImagePath))
                ShowImage = true;
            else
                ShowImage = false;
            ShowCursor = msg.ShowCursor;
            ShowGrid = msg.ShowGrid;
            // The old counts are kept because the existing collection is still laid out by them;
            // the corner indices below and CalPoints both need them.
            int preHorGridNum = HorGridNum;
            int preVerGridNum = VerGridNum;
            HorGridNum = msg.CursorHorNum;
            VerGridNum = msg.CursorVerNum;
            int i = 0, j = 0;
            // Spacing between columns and rows for a grid built from scratch, e.g. width 900 with
            // 4 columns gives 300, so X runs 0, 300, 600, 900 from CursorRange.X.
            double disHorlength = msg.CursorRange.Width / (HorGridNum - 1); //横距离
            double disVerlength = msg.CursorRange.Height / (VerGridNum - 1); //纵距离

            UpdateCursorSelect();

            // Reset copies the snapshot's four corner positions onto the corner cursors of the
            // current collection, which is still indexed by the previous counts.
            if (msg.ResetCursor == true)
            {
                //复位当前的全选中状态
                List<CrossCursorInfo> CursorSelectPoints = CursorCollenction.OrderBy(o => o.CursorID).ToList();

                // These default lookups match a 2x2 snapshot whose corners sit at PosX/PosY 0 and
                // 1.
                var pLeftTop = retsetCursorPoints.FirstOrDefault(o => o.PosX == 0 && o.PosY == 0);
                var pRightTop = retsetCursorPoints.FirstOrDefault(o => o.PosX == 1 && o.PosY == 0);
                var pLeftBottom = retsetCursorPoints.FirstOrDefault(o => o.PosX == 0 && o.PosY == 1);
                var pRightBottom = retsetCursorPoints.FirstOrDefault(o => o.PosX == 1 && o.PosY == 1);

                //获取实时列表的对象列表
                var data = MasterDataManager.Default.GetObject(this.ObjectId) as ContentsOutlineSimObject;
                if (data != null)
                {
                    // 拼接布置信息
                    var camLayout = data.CamLayoutInfo.CamLayoutList;
                    // With more than one camera layout entry, the corner positions come from the
                    // maxima in the layout file, e.g. max_horizontial 3 and max_vertical 2 make
                    // the bottom right corner PosX 3, PosY 2.
                    if (camLayout.Count() > 1)
                    {
                        // 用于更新pLeftTop、pRightTop、pLeftBottom、pRightBottom
                        var SimFmpContentsCursorFloatingWindow = App.GetService<SimFmpContentsCursorFloatingWindow>();
                        if (SimFmpContentsCursorFloatingWindow != null)
                        {
                            // The file read is <workspace>\<ObjectId>\pjLayout.json.
                            var layoutDir = ProjectManager.GetInstance().GetWorkspace();
                            layoutDir = layoutDir + "\\" + ObjectId;
                            string layoutFile = layoutDir + "\\" + "pjLayout.json";
                            PjLayoutJson pjLayoutJsonData = SimFmpContentsCursorFloatingWindow.analysePjLayoutJson(layoutFile);

                            pLeftTop = retsetCursorPoints.FirstOrDefault(o => o.PosX == 0 && o.PosY == 0);
                            pRightTop = retsetCursorPoints.FirstOrDefault(o => o.PosX == pjLayoutJsonData.max_horizontial && o.PosY == 0);
                            pLeftBottom = retsetCursorPoints.FirstOrDefault(o => o.PosX == 0 && o.PosY == pjLayoutJsonData.max_vertical);
                            pRightBottom = retsetCursorPoints.FirstOrDefault(o => o.PosX == pjLayoutJsonData.max_horizontial && o.PosY == pjLayoutJsonData.max_vertical);
                        }
                    }
                }
                // Only the first missing corner is logged through LogUtils.Error; processing goes
                // on, and the null check below then skips the corner copy.
                try
                {
                    if (pLeftTop == null)
                    {
                        DebugInfo.GetLocation();
                        throw new InvalidOperationException(DebugInfo.FormatMessage("pLeftTop is null"));
                    }
                    if (pRightTop == null)
                    {
                        DebugInfo.GetLocation();
                        throw new InvalidOperationException(DebugInfo.FormatMessage("pRightTop is null"));
                    }
                    if (pLeftBottom == null)
                    {
                        DebugInfo.GetLocation();
                        throw new InvalidOperationException(DebugInfo.FormatMessage("pLeftBottom is null"));
                    }
                    if (pRightBottom == null)
                    {
                        DebugInfo.GetLocation();
                        throw new InvalidOperationException(DebugInfo.FormatMessage("pRightBottom is null"));
                    }
                }
                catch (InvalidOperationException ex)
                {
                    LogUtils.Error(ex);
                }

                {
                    // 拼接布置场合取得四个交点，为下一步网格划分均分8个交点
                    if (Coordinate == 0)
                    {
                        // Corner indices use the previous counts, e.g. 3 columns and 4 rows give
                        // 0, 2, 9 and 11; new IIAPoint objects are made so the snapshot's points
                        // are not shared.
                        if (pLeftTop != null && pRightTop != null && pLeftBottom != null && pRightBottom != null)
                        {
                            CursorSelectPoints[0].CursorPos = new IIAPoint { X = pLeftTop.CursorPos.X, Y = pLeftTop.CursorPos.Y, };  //左上
                            CursorSelectPoints[preHorGridNum - 1].CursorPos = new IIAPoint { X = pRightTop.CursorPos.X, Y = pRightTop.CursorPos.Y, };  //右上
                            CursorSelectPoints[preHorGridNum * (preVerGridNum - 1)].CursorPos = new IIAPoint { X = pLeftBottom.CursorPos.X, Y = pLeftBottom.CursorPos.Y, };  //左下
                            CursorSelectPoints[preHorGridNum * preVerGridNum - 1].CursorPos = new IIAPoint { X = pRightBottom.CursorPos.X, Y = pRightBottom.CursorPos.Y, };  //右下
                        }

                    }
                    else
                    {
                        // Same corner copy as above, using screen positions.
                        if (pLeftTop != null && pRightTop != null && pLeftBottom != null && pRightBottom != null)
                        {
                            CursorSelectPoints[0].ScreenCursorPos = new IIAPoint { X = pLeftTop.ScreenCursorPos.X, Y = pLeftTop.ScreenCursorPos.Y, };  //左上
                            CursorSelectPoints[preHorGridNum - 1].ScreenCursorPos = new IIAPoint { X = pRightTop.ScreenCursorPos.X, Y = pRightTop.ScreenCursorPos.Y, };  //右上
                            CursorSelectPoints[preHorGridNum * (preVerGridNum - 1)].ScreenCursorPos = new IIAPoint { X = pLeftBottom.ScreenCursorPos.X, Y = pLeftBottom.ScreenCursorPos.Y, };  //左下
                            CursorSelectPoints[preHorGridNum * preVerGridNum - 1].ScreenCursorPos = new IIAPoint { X = pRightBottom.ScreenCursorPos.X, Y = pRightBottom.ScreenCursorPos.Y, };  //右下
                        }

                    }
                }
            }

            // An empty collection is filled with an even grid over CursorRange; a non-empty one is
            // reshaped by CalPoints unless msg.Init is true, in which case its positions stay as
            // they are.
            if (Coordinate == 0)
            {
                if (CursorCollenction.Count == 0)
                {
                    CursorCollenction.Clear();
                    for (i = 0; i < VerGridNum; i++)//i 纵
                    {

                        for (j = 0; j < HorGridNum; j++)//j 横坐标
                        {
                            CrossCursorInfo crossCursorInfo = new CrossCursorInfo();
                            // Row-major ID, e.g. with 3 columns the cursor in row 1, column 2 gets
                            // 5.
                            crossCursorInfo.CursorID = i * HorGridNum + j;
                            IIAPoint point = new IIAPoint();
                            point.X = msg.CursorRange.X + disHorlength * j;
                            point.Y = msg.CursorRange.Y + disVerlength * i;
                            crossCursorInfo.CursorPos = point;

                            //记录点的坐标.从左至右依次为0开始
                            crossCursorInfo.PosX = j;
                            crossCursorInfo.PosY = i;

                            CursorCollenction.Add(crossCursorInfo);
                        }
                    }
                }
                else
                {
                    if (msg.Init == false)
                    {
                        CalPoints(preHorGridNum, preVerGridNum, true, msg.InsertType);
                    }
                }
            }
            else
            {
                // Same construction as the camera branch, but the positions go into
                // ScreenCursorPos.
                if (CursorCollenction.Count == 0)
                {
                    CursorCollenction.Clear();
                    for (i = 0; i < VerGridNum; i++)//i 纵
                    {

                        for (j = 0; j < HorGridNum; j++)//j 横坐标
                        {
                            CrossCursorInfo tmp = new CrossCursorInfo();
                            tmp.CursorID = i * HorGridNum + j;
                            IIAPoint point = new IIAPoint();
                            point.X = msg.CursorRange.X + disHorlength * j;
                            point.Y = msg.CursorRange.Y + disVerlength * i;
                            tmp.ScreenCursorPos = point;


                            //记录点的坐标.从左至右依次为0开始
                            tmp.PosX = j;
                            tmp.PosY = i;

                            CursorCollenction.Add(tmp);
                        }
                    }
                }
                else
                {
                    if (msg.Init == false) //拉伸时 init_flag为false
                    {
                        CalPoints(preHorGridNum, preVerGridNum, false, msg.InsertType);
                    }
                }
            }

            // After the grid changes, the window drops its selection if the counts changed and
            // then fills in the missing coordinate set, judged from the first cursor only: no
            // camera position means screen to camera, no screen position means camera (or stitched
            // image, when msg.IsStitchedImage) to screen.
            SimFmpContentsCursorFloatingWindow vw = App.GetService<SimFmpContentsCursorFloatingWindow>();
            if (vw != null)
            {
                if (preHorGridNum != msg.CursorHorNum || preVerGridNum != msg.CursorVerNum)
                {
                    vw.ClearSelectedCursors();

                }

                if (CursorCollenction.Count > 0)
                {
                    if (CursorCollenction.ElementAt(0).CursorPos == null)
                    {
                        vw.CalcScreenOrCameraCursor(ContentsCursorPanel.CoordinatePositionConverterType.CoordinatePositionConverterType_ScreenToCamera, CurrentCamId);
                    }
                    else if (CursorCollenction.ElementAt(0).ScreenCursorPos == null)
                    {
                        if (msg.IsStitchedImage)
                        {
                            vw.CalcScreenOrCameraCursor(ContentsCursorPanel.CoordinatePositionConverterType.CoordinatePositionConverterType_StitchedImgToScreen, CurrentCamId);
                        }
                        else
                        {
                            vw.CalcScreenOrCameraCursor(ContentsCursorPanel.CoordinatePositionConverterType.CoordinatePositionConverterType_CameraToScreen, CurrentCamId);
                        }
                    }
                }
            }

            OnCursorLayoutChange();
        }

        /// <summary>
        /// Copies every cursor into retsetCursorPoints; CursorPos is copied only when present,
        /// while ScreenCursorPos is always read, so each cursor needs a screen position by then. An
        /// empty message is then sent on InitOriginalHistory.
        /// </summary>
        public void RestoreResetCursor()
        {
            retsetCursorPoints.Clear();
            foreach (var item in CursorCollenction)
            {
                CrossCursorInfo tmp = new CrossCursorInfo();
                tmp.CursorID = item.CursorID;
                tmp.CameraId = item.CameraId;
                tmp.PosX = item.PosX;
                tmp.PosY = item.PosY;
                if (item.CursorPos != null)
                    tmp.CursorPos = new IIAPoint { X = item.CursorPos.X, Y = item.CursorPos.Y };  // 只初始化了屏幕坐标透视变换
                tmp.ScreenCursorPos = new IIAPoint { X = item.ScreenCursorPos.X, Y = item.ScreenCursorPos.Y };
                retsetCursorPoints.Add(tmp);
            }
            //通知控制器更新历史记录
            WeakReferenceMessenger.Default.Send<string, string>("", MessageToken.InitOriginalHistory);
        }

        /// <summary>
        /// The message text is not used; the call only triggers a redraw through
        /// CursorLayoutChange.
        /// </summary>
        private void doDrawPanelCursor(string msg)
        {
            OnCursorLayoutChange();
        }

        /// <summary>
        /// Rebuilds the grid at HorGridNum x VerGridNum from the four corners of the old
        /// preHorGridNum x preVerGridNum grid: both side edges are split evenly, then each row
        /// between them. With InsertType.NONE the result stays evenly split; INSERT and DELETE then
        /// carry old positions over. The collection must hold the old grid with IDs 0 to n-1.
        /// </summary>
        public void CalPoints(int preHorGridNum, int preVerGridNum, bool isCamera, InsertType insertType = InsertType.NONE)
        {
            // Sorting by CursorID makes the list index equal to row * preHorGridNum + column,
            // which the corner indices below rely on.
            List<CrossCursorInfo> dataPoint = CursorCollenction.OrderBy(o => o.CursorID).ToList();

            IIAPoint pLeftTop, pRightTop, pLeftBottom, pRightBottom;

            if (isCamera)
            {
                pLeftTop = dataPoint[0].CursorPos;  //左上
                pRightTop = dataPoint[preHorGridNum - 1].CursorPos;  //右上
                pLeftBottom = dataPoint[preHorGridNum * (preVerGridNum - 1)].CursorPos;  //左下
                pRightBottom = dataPoint[preHorGridNum * preVerGridNum - 1].CursorPos;  //右下
            }
            else
            {
                pLeftTop = dataPoint[0].ScreenCursorPos;  //左上
                pRightTop = dataPoint[preHorGridNum - 1].ScreenCursorPos;  //右上
                pLeftBottom = dataPoint[preHorGridNum * (preVerGridNum - 1)].ScreenCursorPos;  //左下
                pRightBottom = dataPoint[preHorGridNum * preVerGridNum - 1].ScreenCursorPos;  //右下
            }


            //缓存原始节点数组
            ObservableCollection<CrossCursorInfo> oldData = new ObservableCollection<CrossCursorInfo>();
            foreach (var item in this.CursorCollenction)
            {
                oldData.Add(item);
            }
            CursorCollenction.Clear();


            // Left and right edges, e.g. left top (0,0) and left bottom (0,300) with 4 rows give
            // (0,0), (0,100), (0,200), (0,300).
            List<IIAPoint> divideVerPoint = getSplitPoint(VerGridNum, pLeftTop, pLeftBottom);
            List<IIAPoint> divideverPoint = getSplitPoint(VerGridNum, pRightTop, pRightBottom);

            for (int v = 0; v < VerGridNum; v++)
            {
                //divideHorPoint计算得到的i行j列的坐标
                List<IIAPoint> divideHorPoint = getSplitPoint(HorGridNum, divideVerPoint[v], divideverPoint[v]);

                //左上点编号为0
                for (int u = 0; u < HorGridNum; u++)
                {
                    CrossCursorInfo tmpInfo = new CrossCursorInfo();
                    tmpInfo.CursorID = v * HorGridNum + u;
                    if (isCamera)
                    {
                        tmpInfo.CursorPos = divideHorPoint[u];
                    }
                    else
                    {
                        tmpInfo.ScreenCursorPos = divideHorPoint[u];
                    }

                    tmpInfo.PosX = u;
                    tmpInfo.PosY = v;

                    CursorCollenction.Add(tmpInfo);
                }
            }

            int oldCount = 0; // oldData的下标
            // 新增中插入
            if (insertType == InsertType.INSERT)
            {
                List<CrossCursorInfo> oldSortPoint = oldData.OrderBy(info => info.CursorID).ToList();
                for (int i = 0; i < CursorCollenction.Count; i++)
                {
                    // With 300 or more cursors the method returns here, leaving the evenly split
                    // grid.
                    if (VerGridNum * HorGridNum >= 300)
                    {
                        return;
                    }
                    // A larger row count is treated as row insertion; anything else as column
                    // insertion.
                    if (VerGridNum > preVerGridNum) // 增加行
                    {
                        // (PosY + 1) odd means an even row; oldCount walks the old list in order,
                        // which lines up when the old grid fills exactly the even rows, and the
                        // old point objects are assigned directly rather than copied.
                        if ((CursorCollenction[i].PosY + 1) % 2 != 0) // 计算均匀分布后为奇数行
                        {
                            if (this.Coordinate == 0)
                            {
                                CursorCollenction[i].CursorPos = oldSortPoint[oldCount].CursorPos;
                            }
                            else
                            {
                                CursorCollenction[i].ScreenCursorPos = oldSortPoint[oldCount].ScreenCursorPos;
                            }
                            oldCount++;
                        }
                    }
                    else // 增加列
                    {
                        // Column case: old cursors go to the even columns, row by row, in old ID
                        // order.
                        if ((CursorCollenction[i].PosX + 1) % 2 != 0) // 计算均匀分布后为奇数
                        {
                            if (this.Coordinate == 0)
                            {
                                CursorCollenction[i].CursorPos = oldSortPoint[oldCount].CursorPos;
                            }
                            else
                            {
                                CursorCollenction[i].ScreenCursorPos = oldSortPoint[oldCount].ScreenCursorPos;
                            }
                            oldCount++;
                        }
                    }
                }

                // Second pass sets each odd row to the midpoint of the cursors one row above and
                // below, e.g. Y 100 above and Y 300 below give Y 200.
                oldCount = 0;
                for (int i = 0; i < CursorCollenction.Count; i++)
                {
                    double dy = 0;
                    double dx = 0;
                    if (VerGridNum > preVerGridNum) // 增加行
                    {
                        if ((CursorCollenction[i].PosY + 1) % 2 == 0) // 计算均匀分布后为偶数行
                        {
                            // The pass stops once it reaches the first cursor of the last row or
                            // the last cursor.
                            if (i == CursorCollenction.Count - 1 || i + HorGridNum == CursorCollenction.Count)
                            {
                                return;
                            }
                            if (this.Coordinate == 0)
                            {
                                dy = CursorCollenction[i + HorGridNum].CursorPos.Y - CursorCollenction[i - HorGridNum].CursorPos.Y;
                                dx = CursorCollenction[i + HorGridNum].CursorPos.X - CursorCollenction[i - HorGridNum].CursorPos.X;
                            }
                            else
                            {
                                dy = CursorCollenction[i + HorGridNum].ScreenCursorPos.Y - CursorCollenction[i - HorGridNum].ScreenCursorPos.Y;
                                dx = CursorCollenction[i + HorGridNum].ScreenCursorPos.X - CursorCollenction[i - HorGridNum].ScreenCursorPos.X;
                            }
                            // Only a vertical difference starts the midpoint here; when dy is 0
                            // the evenly split position is kept, whatever dx is.
                            if (dy != 0)
                            {
                                if (this.Coordinate == 0)
                                {
                                    CursorCollenction[i].CursorPos.Y = dy / 2 + CursorCollenction[i - HorGridNum].CursorPos.Y;
                                    CursorCollenction[i].CursorPos.X = dx / 2 + CursorCollenction[i - HorGridNum].CursorPos.X;
                                }
                                else
                                {
                                    CursorCollenction[i].ScreenCursorPos.Y = dy / 2 + CursorCollenction[i - HorGridNum].ScreenCursorPos.Y;
                                    CursorCollenction[i].ScreenCursorPos.X = dx / 2 + CursorCollenction[i - HorGridNum].ScreenCursorPos.X;
                                }
                            }
                        }
                    }
                    else // 增加列
                    {
                        // Odd columns take the midpoint of their left and right neighbours, e.g. X
                        // 0 and X 60 give X 30.
                        if ((CursorCollenction[i].PosX + 1) % 2 == 0) // 计算均匀分布后为偶数列
                        {
                            // The pass stops at the last cursor.
                            if (i == CursorCollenction.Count - 1)
                            {
                                return;
                            }
                            if (this.Coordinate == 0)
                            {
                                dy = CursorCollenction[i + 1].CursorPos.Y - CursorCollenction[i - 1].CursorPos.Y;
                                dx = CursorCollenction[i + 1].CursorPos.X - CursorCollenction[i - 1].CursorPos.X;
                            }
                            else
                            {
                                dy = CursorCollenction[i + 1].ScreenCursorPos.Y - CursorCollenction[i - 1].ScreenCursorPos.Y;
                                dx = CursorCollenction[i + 1].ScreenCursorPos.X - CursorCollenction[i - 1].ScreenCursorPos.X;
                            }

                            // When the neighbours differ in neither X nor Y, the evenly split
                            // position is kept.
                            if (dy != 0 || dx != 0)
                            {
                                if (this.Coordinate == 0)
                                {
                                    CursorCollenction[i].CursorPos.Y = dy / 2 + CursorCollenction[i - 1].CursorPos.Y;
                                    CursorCollenction[i].CursorPos.X = dx / 2 + CursorCollenction[i - 1].CursorPos.X;
                                }
                                else
                                {
                                    CursorCollenction[i].ScreenCursorPos.Y = dy / 2 + CursorCollenction[i - 1].ScreenCursorPos.Y;
                                    CursorCollenction[i].ScreenCursorPos.X = dx / 2 + CursorCollenction[i - 1].ScreenCursorPos.X;
                                }
                            }
                        }
                    }
                }
            }
            else if (insertType == InsertType.DELETE)
            {
                List<CrossCursorInfo> oldSortPoint = oldData.OrderBy(info => info.CursorID).ToList();
                //赋值原坐标
                for (int i = 0; i < oldSortPoint.Count; i++)
                {
                    // A smaller row count is treated as row removal; anything else as column
                    // removal.
                    if (VerGridNum < preVerGridNum) // 减行
                    {
                        if ((oldSortPoint[i].PosY + 1) % 2 != 0) // 计算均匀分布后为奇数行
                        {
                            if (this.Coordinate == 0)
                            {
                                CursorCollenction[oldCount].CursorPos = oldSortPoint[i].CursorPos;
                            }
                            else
                            {
                                CursorCollenction[oldCount].ScreenCursorPos = oldSortPoint[i].ScreenCursorPos;
                            }
                            oldCount++;
                        }
                    }
                    else // 减列
                    {
                        if ((oldSortPoint[i].PosX + 1) % 2 != 0) // 计算均匀分布后为奇数列
                        {
                            if (this.Coordinate == 0)
                            {
                                CursorCollenction[oldCount].CursorPos = oldSortPoint[i].CursorPos;
                            }
                            else
                            {
                                CursorCollenction[oldCount].ScreenCursorPos = oldSortPoint[i].ScreenCursorPos;
                            }
                            oldCount++;
                        }
                    }
                }
            }
        }


        // 区域的点均匀分布
        private List<IIAPoint> getSplitPoint(int splitNum, IIAPoint p1, IIAPoint p2)
        {
            List<IIAPoint> result = new List<IIAPoint>();

            double dis1 = (p2.X - p1.X) / (splitNum - 1);
            double dis2 = (p2.Y - p1.Y) / (splitNum - 1);
            for (int i = 0; i < splitNum; i++)
            {
                IIAPoint p = new IIAPoint();
                p.X = p1.X + i * dis1;
                p.Y = p1.Y + i * dis2;
                result.Add(p);
            }
            return result;
        }

        /// <summary>
        /// With the collection empty, the next layout message builds a fresh even grid from its
        /// CursorRange.
        /// </summary>
        public void CursorListClear()
        {
            CursorCollenction.Clear();
        }



        /// <summary>
        /// Raised by setVisibility with the visibility just set.
        /// </summary>
        public event EventHandler<Visibility> ShowChange;
        protected virtual void OnShowChange(Visibility visibility)
        {
            ShowChange?.Invoke(this, visibility);
        }
    }
}
