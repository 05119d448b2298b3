/*
 * Keeps the cross-cursor grid and display settings for a floating window over simulated content,
 * driven by two messenger tokens. One message shows or hides the window and raises ShowChange. The
 * other, a DrawCursorMessage, copies its flags and grid size into bindable properties, then either
 * builds the cursor grid from scratch or re-lays out the existing one. A fresh grid is an even
 * lattice over the message's CursorRange or, outside coordinate mode 0, per-projector reference
 * points mapped into the content's projector tiling. Each fresh grid is also copied into
 * retsetCursorPoints, which a later reset reads to restore the four corners. Resizing goes through
 * CalPoints, which interpolates a new grid between the old corners and can carry old positions
 * over when rows or columns are inserted or deleted.
 */
using System.IO;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Messager;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using LorviZa.CommunicationMsg;
using IIAController.Controller;
using GarvoLio.Data;
using LorviZa.Utilities;
using LorviZa.ViewModels.Contents;
using System.Collections.Generic;
using System.Linq;

namespace LorviZa.ViewModels
{
    public partial class SimContentsCursorFloatingViewModel : BasePageViewModel
    {
        /// <summary>
        /// Content object this view model works against; set in the constructor from ObjectId and
        /// replaced whenever a non-zero coordinate mode builds a fresh grid.
        /// </summary>
        private ContentsOutlineSimObject contents = null;
        /// <summary>
        /// Raised by setVisibility with the new IsShowCenterStatus value.
        /// </summary>
        public event EventHandler<Visibility> ShowChange;
        [ObservableProperty]
        private Visibility _isShowCenterStatus = Visibility.Collapsed;
        [ObservableProperty]
        private ObservableCollection<CrossCursorInfo> _cursorCollenction = new ObservableCollection<CrossCursorInfo>();
        /// <summary>
        /// Optional callback run at the start of every layout refresh, before the grid is touched.
        /// </summary>
        public Action UpdateCursorSelect;
        [ObservableProperty]
        private int _screenType;
        /// <summary>
        /// 0 selects the CursorPos coordinates of each cursor and any other value selects
        /// ScreenCursorPos; it stays -1 until the first layout message arrives.
        /// </summary>
        [ObservableProperty]
        private int _coordinate = -1;
        [ObservableProperty]
        private string _showImagePath = string.Empty;
        [ObservableProperty]
        private bool _showImage;
        [ObservableProperty]
        private bool _showCursor;
        [ObservableProperty]
        private bool _showGrid;
        /// <summary>
        /// Column and row counts, replaced by each layout message; during a refresh the previous
        /// values are kept in locals because the existing collection is still laid out by them.
        /// </summary>
        [ObservableProperty]
        private int _horGridNum = 2;
        [ObservableProperty]
        private int _verGridNum = 2;
        /// <summary>
        /// Both axes start from, and are later kept equal to, the project-wide scale.
        /// </summary>
        [ObservableProperty]
        private double _scaleX = ProjectManager.GetInstance().ContentsUIInfo.Scale;
        [ObservableProperty]
        private double _scaleY = ProjectManager.GetInstance().ContentsUIInfo.Scale;
        /// <summary>
        /// Snapshot of each freshly built grid, filled alongside CursorCollenction with separate
        /// CrossCursorInfo and IIAPoint instances, so edits to live cursors leave it unchanged.
        /// This class only appends to it, so when several grids have been built, FirstOrDefault in
        /// the reset path returns the earliest matching entry.
        /// </summary>
        public List<CrossCursorInfo> retsetCursorPoints = new List<CrossCursorInfo>();
        /// <summary>
        /// Backing field for Scale, starting from the same project-wide value as ScaleX and ScaleY.
        /// </summary>
        private double _scale = ProjectManager.GetInstance().ContentsUIInfo.Scale;

        /// <summary>
        /// Sets IsActive so that OnActivated registers the messenger handlers, then resolves the
        /// content object for ObjectId.
        /// </summary>
        public SimContentsCursorFloatingViewModel()
        {
            IsActive = true;
            if (contents == null)
            {
                var obj = MasterDataManager.Default.GetObject(ObjectId);
                // A FmpOutput leaves contents null; any other object is cast, which also yields
                // null when it is not a ContentsOutlineSimObject.
                if (!(obj is FmpOutput))
                {
                    contents = MasterDataManager.Default.GetObject(ObjectId) as ContentsOutlineSimObject;
                }
            }
        }

        public event EventHandler CursorLayoutChange;
        /// <summary>
        /// Scale value in effect before the latest change made through the Scale setter.
        /// </summary>
        public double LastScale { get; set; }
        /// <summary>
        /// Setting a different value records the old one in LastScale, raises change notification,
        /// copies the new value into ScaleX and ScaleY, and writes it back to ContentsUIInfo; an
        /// equal value does nothing. For example, going from 1.0 to 1.5 leaves LastScale at 1.0 and
        /// both axes at 1.5.
        /// </summary>
        public double Scale
        {
            get { return _scale; }
            set
            {
                if (_scale != value)
                {
                    LastScale = _scale;
                    SetProperty(ref _scale, value);
                    // SetProperty has already stored the new value, so Scale returns it here.
                    ScaleX = Scale;
                    ScaleY = Scale;
                    ProjectManager.GetInstance().ContentsUIInfo.Scale = _scale;
                }
            }
        }

        /// <summary>
        /// Both handlers are keyed by string tokens, so only messages sent with exactly these
        /// tokens reach this instance.
        /// </summary>
        protected override void OnActivated()
        {
            base.OnActivated();
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.SimContentsCursorFloatingWinShow,
                (o, m) =>
                {
                    setVisibility(m);
                });
            WeakReferenceMessenger.Default.Register<DrawCursorMessage, string>(this, MessageToken.SimProjectorCursorChangeLayout,
                (o, m) =>
                {
                    doRefershCursorLayout(m);
                });
        }

        /// <summary>
        /// The payload must be text that bool.Parse accepts, such as "True" or "false"; any other
        /// text makes it throw a FormatException. ShowChange fires even when the visibility did not
        /// change.
        /// </summary>
        private void setVisibility(string message)
        {
            if (bool.Parse(message))
            {
                IsShowCenterStatus = Visibility.Visible;
            }
            else
            {
                IsShowCenterStatus = Visibility.Collapsed;
            }
            OnShowChange(IsShowCenterStatus);
        }

        protected virtual void OnShowChange(Visibility visibility)
        {
            ShowChange?.Invoke(this, visibility);
        }

        /// <summary>
        /// Tells listeners that the cursor grid has been rebuilt or re-laid out.
        /// </summary>
        protected virtual void OnCursorLayoutChange()
        {
            CursorLayoutChange?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Applies a DrawCursorMessage. It copies the display flags and grid size, optionally
        /// restores the four grid corners from the reset snapshot, then builds a new grid when the
        /// collection is empty or re-lays out the existing one. CursorLayoutChange is raised only
        /// outside coordinate mode 0. For an empty collection it is raised only after the
        /// reference-point callback has run.
        /// </summary>
        private void doRefershCursorLayout(DrawCursorMessage msg)
        {
            Coordinate = (int)msg.CoordinateType;
            ScreenType = (int)msg.ScreenType;
            ShowImagePath = msg.ShowImage;
            // The image is shown only when the path names an existing file; an empty path counts
            // as missing.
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
            // The old dimensions are saved before the message overwrites them, because the corner
            // indices in the reset step and in CalPoints must describe the grid that still exists.
            var preHorGridNum = HorGridNum;
            var preVerGridNum = VerGridNum;
            HorGridNum = msg.CursorHorNum;
            VerGridNum = msg.CursorVerNum;
            // Spacing between adjacent columns and rows of an even lattice spanning CursorRange
            // with both ends included. For example, a width of 900 with 4 columns gives 300,
            // putting the columns at X, X+300, X+600 and X+900.
            var dwH = msg.CursorRange.Width / (HorGridNum - 1);
            var dwV = msg.CursorRange.Height / (VerGridNum - 1);

            if (UpdateCursorSelect != null)
            {
                UpdateCursorSelect();
            }

            // Reset copies the four corners of the snapshot into the four corners of the current
            // grid and leaves the inner cursors as they are, so the re-layout that follows can
            // interpolate from the restored corners.
            if (msg.ResetCursor)
            {
                // Sorted by CursorID so that list indices follow the row-major layout.
                var originalCursorPoints = CursorCollenction.OrderBy(o => o.CursorID).ToList();
                // By default the corners are looked up at grid positions 0 and 1, which are the
                // corners of a 2×2 grid.
                CrossCursorInfo pLeftTop = retsetCursorPoints.FirstOrDefault(o => o.PosX == 0 & o.PosY == 0);
                CrossCursorInfo pRightTop = retsetCursorPoints.FirstOrDefault(o => o.PosX == 1 & o.PosY == 0);
                CrossCursorInfo pLeftBottom = retsetCursorPoints.FirstOrDefault(o => o.PosX == 0 & o.PosY == 1);
                CrossCursorInfo pRightBottom = retsetCursorPoints.FirstOrDefault(o => o.PosX == 1 & o.PosY == 1);
                var contentsAreaObj = MasterDataManager.Default.GetObject(msg.ContentID) as ContentsOutlineSimObject;
                if (contentsAreaObj != null)
                {
                    // With more than one camera layout, the right and bottom corners are looked up
                    // at PjLayoutNumH and PjLayoutNumV instead of 1. If contentsAreaObj is null,
                    // the default lookups above are kept and nothing is logged.
                    if (contentsAreaObj.CamLayoutInfo.CamLayoutList.Count() > 1)
                    {
                        pLeftTop = retsetCursorPoints.FirstOrDefault(o => o.PosX == 0 & o.PosY == 0);
                        pRightTop = retsetCursorPoints.FirstOrDefault(o => o.PosX == contentsAreaObj.PjLayoutInfo.PjLayoutNumH & o.PosY == 0);
                        pLeftBottom = retsetCursorPoints.FirstOrDefault(o => o.PosX == 0 & o.PosY == contentsAreaObj.PjLayoutInfo.PjLayoutNumV);
                        pRightBottom = retsetCursorPoints.FirstOrDefault(o => o.PosX == contentsAreaObj.PjLayoutInfo.PjLayoutNumH & o.PosY == contentsAreaObj.PjLayoutInfo.PjLayoutNumV);
                    }
                    // These exceptions are thrown and caught only to log which corner was not
                    // found. Execution continues, and the corner copy below is then skipped.
                    try
                    {
                        DebugInfo.GetLocation();
                        if (pLeftTop == null)
                            throw new InvalidOperationException(DebugInfo.FormatMessage("pLeftTop is null"));
                        if (pRightTop == null)
                            throw new InvalidOperationException(DebugInfo.FormatMessage("pRightTop is null"));
                        if (pLeftBottom == null)
                            throw new InvalidOperationException(DebugInfo.FormatMessage("pLeftBottom is null"));
                        if (pRightBottom == null)
                            throw new InvalidOperationException(DebugInfo.FormatMessage("pRightBottom is null"));
                    }
                    catch (InvalidOperationException e)
                    {
                        LogUtils.Error(e);
                    }
                }

                // Each corner gets a new IIAPoint, so the live grid and the snapshot never share
                // positions. Corner indices use the old grid size: with 3 columns and 2 rows they
                // are 0, 2, 3 and 5.
                if (Coordinate == 0)
                {
                    if (pLeftTop != null && pRightTop != null && pLeftBottom != null && pRightBottom != null)
                    {
                        originalCursorPoints[0].CursorPos = new IIAPoint { X = pLeftTop.CursorPos.X, Y = pLeftTop.CursorPos.Y };
                        originalCursorPoints[preHorGridNum - 1].CursorPos = new IIAPoint { X = pRightTop.CursorPos.X, Y = pRightTop.CursorPos.Y };
                        originalCursorPoints[preHorGridNum * (preVerGridNum - 1)].CursorPos = new IIAPoint { X = pLeftBottom.CursorPos.X, Y = pLeftBottom.CursorPos.Y };
                        originalCursorPoints[preHorGridNum * preVerGridNum - 1].CursorPos = new IIAPoint { X = pRightBottom.CursorPos.X, Y = pRightBottom.CursorPos.Y };
                    }
                }
                else
                {
                    if (pLeftTop != null && pRightTop != null && pLeftBottom != null && pRightBottom != null)
                    {
                        originalCursorPoints[0].ScreenCursorPos = new IIAPoint { X = pLeftTop.ScreenCursorPos.X, Y = pLeftTop.ScreenCursorPos.Y };
                        originalCursorPoints[preHorGridNum - 1].ScreenCursorPos = new IIAPoint { X = pRightTop.ScreenCursorPos.X, Y = pRightTop.ScreenCursorPos.Y };
                        originalCursorPoints[preHorGridNum * (preVerGridNum - 1)].ScreenCursorPos = new IIAPoint { X = pLeftBottom.ScreenCursorPos.X, Y = pLeftBottom.ScreenCursorPos.Y };
                        originalCursorPoints[preHorGridNum * preVerGridNum - 1].ScreenCursorPos = new IIAPoint { X = pRightBottom.ScreenCursorPos.X, Y = pRightBottom.ScreenCursorPos.Y };
                    }
                }
            }
            // In coordinate mode 0 a grid is built only when none exists; an existing grid is left
            // unchanged and no layout event is raised.
            if (Coordinate == 0)
            {
                if (CursorCollenction.Count == 0)
                {
                    CursorCollenction.Clear();
                    for (int i = 0; i < VerGridNum; i++)
                    {
                        for (int j = 0; j < HorGridNum; j++)
                        {
                            CrossCursorInfo info = new CrossCursorInfo();
                            // Row-major ID: with 3 columns, row 1 column 2 gets ID 5. The lattice
                            // positions go into ScreenCursorPos even in this mode.
                            info.CursorID = i * HorGridNum + j;
                            info.ScreenCursorPos = new IIAPoint { X = msg.CursorRange.X + dwH * j, Y = msg.CursorRange.Y + dwV * i };
                            info.PosX = j;
                            info.PosY = i;
                            CursorCollenction.Add(info);

                            // An independent copy of the same cursor goes into the reset snapshot.
                            CrossCursorInfo tep = new CrossCursorInfo();
                            tep.CursorID = i * HorGridNum + j;
                            tep.ScreenCursorPos = new IIAPoint { X = msg.CursorRange.X + dwH * j, Y = msg.CursorRange.Y + dwV * i };
                            tep.PosX = j;
                            tep.PosY = i;
                            retsetCursorPoints.Add(tep);
                        }
                    }
                }
            }
            else
            {
                if (CursorCollenction.Count == 0)
                {
                    CursorCollenction.Clear();
                    UpdateObjectMsg updateObjectMsg = CommunicationMsgManager.Default.GetMessage<UpdateObjectMsg>();
                    // The content is looked up by the message's ContentID, replacing whatever the
                    // constructor found.
                    contents = MasterDataManager.Default.GetObject(msg.ContentID) as ContentsOutlineSimObject;

                    if (contents != null)
                    {
                        // Requests one reference point per grid cell for this content. The grid is
                        // built inside the callback, so CursorCollenction stays empty until the
                        // callback runs.
                        updateObjectMsg.ContentAreaReferencePointsNxNWpf(contents.ObjId, HorGridNum, VerGridNum, (results) =>
                        {
                            // Results are usable only when they form a two-element array holding a
                            // device-name array and a vector array of equal, nonzero length;
                            // otherwise the even lattice further down is used.
                            object[] validResults = null;
                            if (results != null && results is object[])
                            {
                                var objArray = results;
                                if (objArray.Length == 2 &&
                                    objArray[0] != null && objArray[0] is string[] &&
                                    objArray[1] != null && objArray[1] is IIAVector2[])
                                {
                                    var devices = (string[])objArray[0];
                                    var vector2s = (IIAVector2[])objArray[1];
                                    if (devices.Length > 0 && vector2s.Length == devices.Length)
                                    {
                                        validResults = objArray;
                                    }
                                }
                            }

                            if (validResults != null)
                            {
                                var devices = (string[])validResults[0];
                                var vector2s = (IIAVector2[])validResults[1];
                                // Reference points are clamped into the unit square before any
                                // flip, so a returned 1.2 becomes 1 and -0.1 becomes 0.
                                for (int i = 0; i < vector2s.Length; i++)
                                {
                                    vector2s[i].X = Math.Clamp(vector2s[i].X, 0, 1); ;
                                    vector2s[i].Y = Math.Clamp(vector2s[i].Y, 0, 1);
                                }

                                // Result i becomes cursor i, and its grid cell is derived from i
                                // in row-major order, so the results are taken to arrive in that
                                // order.
                                for (int i = 0; i < devices.Length; i++)
                                {
                                    CrossCursorInfo info = new CrossCursorInfo();
                                    info.CursorID = i;
                                    var dev = devices[i];
                                    var vector2 = vector2s[i];

                                    IIAPoint cursorPos = new IIAPoint();
                                    // Finds the first projector tile whose first device ID equals
                                    // this result's device; its list index k is used below as the
                                    // tile's row-major position. If no tile matches, cursorPos
                                    // keeps the newly constructed IIAPoint.
                                    for (int k = 0; k < contents.PjLayoutInfo.PjLayoutList.Count; k++)
                                    {
                                        if (contents.PjLayoutInfo.PjLayoutList[k].DevicseID[0] == dev)
                                        {
                                            var projector = MasterDataManager.Default.GetObject(dev) as ProjectorObject;
                                            if (projector != null)
                                            {
                                                // ProjectionMethod 1 mirrors both axes, 2 mirrors
                                                // only X and 3 mirrors only Y; other values, or an
                                                // object that is not a ProjectorObject, leave the
                                                // point unchanged.
                                                if (projector.AdjustInfo.ProjectionMethod == 1)
                                                {
                                                    vector2.X = 1 - vector2.X;
                                                    vector2.Y = 1 - vector2.Y;
                                                }
                                                else if (projector.AdjustInfo.ProjectionMethod == 2)
                                                {
                                                    vector2.X = 1 - vector2.X;
                                                }
                                                else if (projector.AdjustInfo.ProjectionMethod == 3)
                                                {
                                                    vector2.Y = 1 - vector2.Y;
                                                }
                                            }

                                            // The tile-local point is rotated or mirrored
                                            // according to the content orientation, then placed in
                                            // tile column k % PjLayoutNumH and row k /
                                            // PjLayoutNumH (integer division). Dividing by the
                                            // tile counts then normalises the position over the
                                            // whole content.
                                            if (contents.Sim_orientationModeSelectIndex == ContentsOutlineSimObject.Sim_Layout_RenderingModeListMode.LandScape)
                                            {
                                                // Example with a 2×2 tiling: tile k = 3 is column 1,
                                                // row 1, so local (0.5, 0.25) maps to ((0.5+1)/2,
                                                // (0.25+1)/2) = (0.75, 0.625).
                                                cursorPos.X = (vector2.X + k % contents.PjLayoutInfo.PjLayoutNumH) / (double)contents.PjLayoutInfo.PjLayoutNumH;
                                                cursorPos.Y = (vector2.Y + k / contents.PjLayoutInfo.PjLayoutNumH) / (double)contents.PjLayoutInfo.PjLayoutNumV;
                                            }
                                            else if (contents.Sim_orientationModeSelectIndex == ContentsOutlineSimObject.Sim_Layout_RenderingModeListMode.Portrait_Clockwise)
                                            {
                                                // Clockwise portrait swaps the axes: content X comes
                                                // from the tile's 1 - Y and content Y from its X.
                                                cursorPos.X = ((1 - vector2.Y) + k % contents.PjLayoutInfo.PjLayoutNumH) / (double)contents.PjLayoutInfo.PjLayoutNumH;
                                                cursorPos.Y = (vector2.X + k / contents.PjLayoutInfo.PjLayoutNumH) / (double)contents.PjLayoutInfo.PjLayoutNumV;
                                            }
                                            else if (contents.Sim_orientationModeSelectIndex == ContentsOutlineSimObject.Sim_Layout_RenderingModeListMode.Portrait_CounterClockwise)
                                            {
                                                // Counterclockwise portrait: content X comes from
                                                // the tile's Y and content Y from its 1 - X.
                                                cursorPos.X = (vector2.Y + k % contents.PjLayoutInfo.PjLayoutNumH) / (double)contents.PjLayoutInfo.PjLayoutNumH;
                                                cursorPos.Y = ((1 - vector2.X) + k / contents.PjLayoutInfo.PjLayoutNumH) / (double)contents.PjLayoutInfo.PjLayoutNumV;
                                            }
                                            else if (contents.Sim_orientationModeSelectIndex == ContentsOutlineSimObject.Sim_Layout_RenderingModeListMode.LandScape_Flipped)
                                            {
                                                // Flipped landscape mirrors both axes inside the
                                                // tile before the tile offset is added.
                                                cursorPos.X = ((1 - vector2.X) + k % contents.PjLayoutInfo.PjLayoutNumH) / (double)contents.PjLayoutInfo.PjLayoutNumH;
                                                cursorPos.Y = ((1 - vector2.Y) + k / contents.PjLayoutInfo.PjLayoutNumH) / (double)contents.PjLayoutInfo.PjLayoutNumV;
                                            }
                                            else
                                            {
                                                // Any other orientation uses the tile-local point as
                                                // is, without tile offset or scaling.
                                                cursorPos.X = vector2.X;
                                                cursorPos.Y = vector2.Y;
                                            }
                                            // Only the first matching tile is used.
                                            break;
                                        }
                                    }

                                    info.ScreenCursorPos = cursorPos;
                                    // Cell from index: with 3 columns, i = 7 gives PosX 1 and PosY
                                    // 2.
                                    info.PosX = i % HorGridNum;
                                    info.PosY = i / HorGridNum;
                                    CursorCollenction.Add(info);

                                    // The snapshot gets its own IIAPoint holding the same
                                    // coordinates.
                                    CrossCursorInfo tep = new CrossCursorInfo();
                                    tep.CursorID = i;
                                    IIAPoint tepInfo = new IIAPoint();
                                    tepInfo.X = cursorPos.X;
                                    tepInfo.Y = cursorPos.Y;
                                    tep.ScreenCursorPos = tepInfo;
                                    tep.PosX = i % HorGridNum;
                                    tep.PosY = i / HorGridNum;
                                    retsetCursorPoints.Add(tep);
                                }
                            }
                            else
                            {
                                // Fallback: the same even lattice over CursorRange as in
                                // coordinate mode 0, again mirrored into the snapshot.
                                for (int i = 0; i < VerGridNum; i++)
                                {
                                    for (int j = 0; j < HorGridNum; j++)
                                    {
                                        CrossCursorInfo info = new CrossCursorInfo();
                                        info.CursorID = i * HorGridNum + j;
                                        info.ScreenCursorPos = new IIAPoint { X = msg.CursorRange.X + dwH * j, Y = msg.CursorRange.Y + dwV * i };
                                        info.PosX = j;
                                        info.PosY = i;
                                        CursorCollenction.Add(info);

                                        CrossCursorInfo tep = new CrossCursorInfo();
                                        tep.CursorID = i * HorGridNum + j;
                                        tep.ScreenCursorPos = new IIAPoint { X = msg.CursorRange.X + dwH * j, Y = msg.CursorRange.Y + dwV * i };
                                        tep.PosX = j;
                                        tep.PosY = i;
                                        retsetCursorPoints.Add(tep);
                                    }
                                }
                            }
                            // Raised inside the callback, so listeners see the grid only after the
                            // reference points have been handled.
                            OnCursorLayoutChange();
                        });
                    }
                    else
                    {
                        // A missing content is only logged. The grid stays empty and no layout
                        // event is raised, so the next message tries to build the grid again.
                        try
                        {
                            DebugInfo.GetLocation();
                            throw new InvalidOperationException(DebugInfo.FormatMessage("contents is null"));
                        }
                        catch(InvalidOperationException e)
                        {
                            LogUtils.Error(e);
                        }
                    }
                }
                else
                {
                    // An existing grid is re-laid out from its corners unless the message is an
                    // initial one; the layout event is raised either way.
                    if (!msg.Init)
                    {
                        CalPoints(preHorGridNum, preVerGridNum, false, msg.InsertType);
                    }
                    OnCursorLayoutChange();
                }
            }
        }

        /// <summary>
        /// Rebuilds CursorCollenction as a HorGridNum × VerGridNum grid from the four corners of
        /// the old grid, whose size is preHorGridNum × preVerGridNum. isCamera chooses whether the
        /// corners are read from CursorPos or ScreenCursorPos, while Coordinate chooses which of
        /// the two the new cursors are written to. INSERT puts old positions back on every second
        /// row or column and sets the rows or columns between them to neighbour midpoints. DELETE
        /// keeps the old cursors from every second row or column, and NONE keeps only the
        /// interpolation.
        /// </summary>
        private void CalPoints(int preHorGridNum, int preVerGridNum, bool isCamera, InsertType insertType = InsertType.NONE)
        {
            IIAPoint p1, p2, p3, p4;
            // Corner indices in the old row-major layout: with 4 columns and 3 rows they are 0, 3,
            // 8 and 11.
            var cacheCollection = CursorCollenction.OrderBy(o => o.CursorID).ToList();

            if (isCamera)
            {
                p1 = cacheCollection[0].CursorPos;
                p2 = cacheCollection[preHorGridNum - 1].CursorPos;
                p3 = cacheCollection[preHorGridNum * (preVerGridNum - 1)].CursorPos;
                p4 = cacheCollection[preHorGridNum * preVerGridNum - 1].CursorPos;
            }
            else
            {
                p1 = cacheCollection[0].ScreenCursorPos;
                p2 = cacheCollection[preHorGridNum - 1].ScreenCursorPos;
                p3 = cacheCollection[preHorGridNum * (preVerGridNum - 1)].ScreenCursorPos;
                p4 = cacheCollection[preHorGridNum * preVerGridNum - 1].ScreenCursorPos;
            }

            // The old cursors are copied out first, because the collection is cleared before the
            // new grid is built.
            ObservableCollection<CrossCursorInfo> oldCursors = new ObservableCollection<CrossCursorInfo>();
            foreach (var item in CursorCollenction)
            {
                oldCursors.Add(item);
            }

            CursorCollenction.Clear();

            // The left and right edges are each divided into VerGridNum points, then each row is
            // divided evenly between its left and right point, so the grid fills the quadrilateral
            // spanned by the corners. For example, corners (0,0), (10,0), (0,10) and (10,10) in a
            // 3×3 grid give points 5 apart.
            var pL = getSplitPoint(VerGridNum, p1, p3);
            var pR = getSplitPoint(VerGridNum, p2, p4);
            for (int i = 0; i < VerGridNum; i++)
            {
                var pp = getSplitPoint(HorGridNum, pL[i], pR[i]);
                for (int j = 0; j < HorGridNum; j++)
                {
                    CrossCursorInfo info = new CrossCursorInfo();
                    info.CursorID = i * HorGridNum + j;
                    // The other position of each new cursor keeps whatever a new CrossCursorInfo
                    // starts with.
                    if (Coordinate == 0)
                    {
                        info.CursorPos = pp[j];
                    }
                    else
                    {
                        info.ScreenCursorPos = pp[j];
                    }
                    info.PosX = j;
                    info.PosY = i;
                    CursorCollenction.Add(info);
                }
            }
            // k walks the old cursors in ID order as their positions are placed.
            int k = 0;
            if (insertType == InsertType.INSERT)
            {
                var sortedOldCursors = oldCursors.OrderBy(info => info.CursorID).ToList();
                for (int m = 0; m < CursorCollenction.Count; m++)
                {
                    // At 300 or more cells the method returns right after the interpolation, so no
                    // old positions are carried over.
                    if (VerGridNum * HorGridNum >= 300)
                    {
                        return;
                    }
                    // When rows grew, cursors in even rows (PosY 0, 2, 4 …) take old positions in
                    // order; otherwise cursors in even columns do. This fits an old grid whose
                    // rows or columns land on every second new one: 2 rows growing to 3 put old
                    // rows 0 and 1 on new rows 0 and 2.
                    if (VerGridNum > preVerGridNum)
                    {
                        if ((CursorCollenction[m].PosY + 1) % 2 != 0)
                        {
                            if (Coordinate == 0)
                            {
                                CursorCollenction[m].CursorPos = sortedOldCursors[k].CursorPos;
                            }
                            else
                            {
                                CursorCollenction[m].ScreenCursorPos = sortedOldCursors[k].ScreenCursorPos;
                            }
                            k++;

                        }
                    }
                    else
                    {
                        if ((CursorCollenction[m].PosX + 1) % 2 != 0)
                        {
                            if (Coordinate == 0)
                            {
                                CursorCollenction[m].CursorPos = sortedOldCursors[k].CursorPos;
                            }
                            else
                            {
                                CursorCollenction[m].ScreenCursorPos = sortedOldCursors[k].ScreenCursorPos;
                            }
                            k++;
                        }
                    }
                }

                // The second pass fills the odd rows or columns that lie between the restored
                // ones.
                k = 0;
                for (int i = 0; i < CursorCollenction.Count; i++)
                {
                    double HorValue = 0;
                    double VerValue = 0;
                    if (VerGridNum > preVerGridNum)
                    {
                        // The odd rows or columns are then set to the midpoint of their two
                        // neighbours. For rows, a zero vertical difference leaves the interpolated
                        // value unchanged.
                        if ((CursorCollenction[i].PosY + 1) % 2 == 0)
                        {
                            // An odd row that is the last row has no row below it, so reaching it
                            // ends the whole method, not just this pass.
                            if (i == CursorCollenction.Count - 1 || i + HorGridNum == CursorCollenction.Count)
                            {
                                return;
                            }
                            if (Coordinate == 0)
                            {
                                // Midpoint of the cells one row above and one row below: (0, 0)
                                // and (4, 10) give (2, 5).
                                VerValue = CursorCollenction[i + HorGridNum].CursorPos.Y - CursorCollenction[i - HorGridNum].CursorPos.Y;
                                HorValue = CursorCollenction[i + HorGridNum].CursorPos.X - CursorCollenction[i - HorGridNum].CursorPos.X;
                            }
                            else
                            {
                                VerValue = CursorCollenction[i + HorGridNum].ScreenCursorPos.Y - CursorCollenction[i - HorGridNum].ScreenCursorPos.Y;
                                HorValue = CursorCollenction[i + HorGridNum].ScreenCursorPos.X - CursorCollenction[i - HorGridNum].ScreenCursorPos.X;
                            }
                            if (VerValue != 0)
                            {
                                if (Coordinate == 0)
                                {
                                    CursorCollenction[i].CursorPos.Y = VerValue / 2 + CursorCollenction[i - HorGridNum].CursorPos.Y;
                                    CursorCollenction[i].CursorPos.X = HorValue / 2 + CursorCollenction[i - HorGridNum].CursorPos.X;
                                }
                                else
                                {
                                    CursorCollenction[i].ScreenCursorPos.Y = VerValue / 2 + CursorCollenction[i - HorGridNum].ScreenCursorPos.Y;
                                    CursorCollenction[i].ScreenCursorPos.X = HorValue / 2 + CursorCollenction[i - HorGridNum].ScreenCursorPos.X;
                                }
                            }
                        }
                    }
                    else
                    {
                        // Columns case: an odd column takes the midpoint of its left and right
                        // neighbours unless both differences are zero.
                        if ((CursorCollenction[i].PosX + 1) % 2 == 0)
                        {
                            // Reaching the very last cell on an odd column ends the method.
                            if (i == CursorCollenction.Count - 1)
                            {
                                return;
                            }
                            if (Coordinate == 0)
                            {
                                VerValue = CursorCollenction[i + 1].CursorPos.Y - CursorCollenction[i - 1].CursorPos.Y;
                                HorValue = CursorCollenction[i + 1].CursorPos.X - CursorCollenction[i - 1].CursorPos.X;
                            }
                            else
                            {
                                VerValue = CursorCollenction[i + 1].ScreenCursorPos.Y - CursorCollenction[i - 1].ScreenCursorPos.Y;
                                HorValue = CursorCollenction[i + 1].ScreenCursorPos.X - CursorCollenction[i - 1].ScreenCursorPos.X;
                            }
                            if (VerValue != 0 || HorValue != 0)
                            {
                                if (Coordinate == 0)
                                {
                                    CursorCollenction[i].CursorPos.Y = VerValue / 2 + CursorCollenction[i - 1].CursorPos.Y;
                                    CursorCollenction[i].CursorPos.X = HorValue / 2 + CursorCollenction[i - 1].CursorPos.X;
                                }
                                else
                                {
                                    CursorCollenction[i].ScreenCursorPos.Y = VerValue / 2 + CursorCollenction[i - 1].ScreenCursorPos.Y;
                                    CursorCollenction[i].ScreenCursorPos.X = HorValue / 2 + CursorCollenction[i - 1].ScreenCursorPos.X;
                                }
                            }
                        }
                    }
                }
            }
            else if (insertType == InsertType.DELETE)
            {
                // Delete walks the old cursors in ID order and copies those in even rows (when
                // rows shrank) or in even columns (otherwise) into the new grid in order. For
                // example, 5 columns shrinking to 3 keep old columns 0, 2 and 4 as new columns 0,
                // 1 and 2.
                var sortedOldCursors = oldCursors.OrderBy(info => info.CursorID).ToList();
                for (int m = 0; m < sortedOldCursors.Count; m++)
                {
                    if (VerGridNum < preVerGridNum)
                    {
                        if ((sortedOldCursors[m].PosY + 1) % 2 != 0)
                        {
                            if (Coordinate == 0)
                            {
                                CursorCollenction[k].CursorPos = sortedOldCursors[m].CursorPos;
                            }
                            else
                            {
                                CursorCollenction[k].ScreenCursorPos = sortedOldCursors[m].ScreenCursorPos;
                            }
                            k++;
                        }
                    }
                    else
                    {
                        if ((sortedOldCursors[m].PosX + 1) % 2 != 0)
                        {
                            if (Coordinate == 0)
                            {
                                CursorCollenction[k].CursorPos = sortedOldCursors[m].CursorPos;
                            }
                            else
                            {
                                CursorCollenction[k].ScreenCursorPos = sortedOldCursors[m].ScreenCursorPos;
                            }
                            k++;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns splitNum evenly spaced points from p1 to p2 with both ends included: splitNum 3
        /// from (0, 0) to (10, 4) gives (0, 0), (5, 2) and (10, 4). splitNum must be at least 2 for
        /// the step to be defined.
        /// </summary>
        private List<IIAPoint> getSplitPoint(int splitNum, IIAPoint p1, IIAPoint p2)
        {
            List<IIAPoint> points = new List<IIAPoint>();
            var dx = (p2.X - p1.X) / (splitNum - 1);
            var dy = (p2.Y - p1.Y) / (splitNum - 1);
            for (int i = 0; i < splitNum; i++)
            {
                points.Add(new IIAPoint
                {
                    X = p1.X + i * dx,
                    Y = p1.Y + i * dy,
                });
            }
            return points;
        }
    }
}
