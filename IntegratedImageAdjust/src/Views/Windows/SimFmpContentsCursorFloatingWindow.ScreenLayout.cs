/*
 * Builds and draws the window's two views: the screen layout and the cursor overlays.
 * ShowScreenLayout reads pjLayout.json from the object's workspace folder through
 * analysePjLayoutJson. It then sizes ScreenLayoutCanvas and fills ScreenLayoutGrid with one
 * ScreenLayoutControl per pj entry, storing the resulting placements in _pjLocationInfos.
 * drawGrid, drawCursor and drawLine paint onto Sketchpad, while drawScreenCursor paints onto
 * ScreenLayoutCanvas; all of them read _viewModel (Scale, visibility flags, CursorCollenction,
 * CurrentCamId). Both cursor painters rebuild the shared _curSelectedCursors list and trim
 * _curSelectedCursorIds, so whichever ran last decides which controls count as selected.
 * drawScreenCursor uses _pjLayoutJsonData, so ShowScreenLayout must run first. Vm_ShowChange
 * switches keyboard handling in the focus service when the window is shown or hidden.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.IO;
using System.Text.Json;
using GarvoLio.Data;
using LorviZa.Controls;
using LorviZa.Controller;
using LorviZa.ViewModels.Contents;
using LorviZa.ViewModels;
using IIAController.Controller;
using LorviZa.Views.Pages.Contents;
using System.Windows.Threading;
using System.Windows.Forms.VisualStyles;

namespace LorviZa.Views.Windows
{
    /// <summary>
    /// SimFmpContentsCursorFloatingWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class SimFmpContentsCursorFloatingWindow : Window
    {
        /// <summary>
        /// Show screen layout
        /// </summary>
        /// <returns>0 :success</returns>
        public int ShowScreenLayout()
        {

            int ret = 0;

                // The cast throws InvalidCastException if the object stored under _objectId is not
                // a ContentsOutlineSimObject.
                contents = (ContentsOutlineSimObject)IIAController.Controller.MasterDataManager.Default.GetObject(_objectId);
                string folderPath = ProjectManager.GetInstance().GetWorkspace();
                // The layout file is expected at <workspace>\<_objectId>\pjLayout.json.
                folderPath = folderPath + "\\" + _objectId;

                // File.OpenText inside analysePjLayoutJson throws if this file cannot be opened,
                // and nothing here catches it.
                _pjLayoutJsonData = analysePjLayoutJson(folderPath + "\\pjLayout.json");
                // The canvas is one default-sized cell per column and per row, plus a margin of
                // 200. For example, a default width of 400 with max_horizontial 3 gives 400 * 3 +
                // 200 = 1400.
                ScreenLayoutCanvas.Width = _pjDefaultWidth * _pjLayoutJsonData.max_horizontial + 200;
                ScreenLayoutCanvas.Height = _pjDefaultHeight * _pjLayoutJsonData.max_vertical + 200;

                // These cached sizes are kept apart from the canvas so later code can use them
                // after the canvas itself is resized.
                _screenLayoutWidth = ScreenLayoutCanvas.Width;
                _screenLayoutHeight = ScreenLayoutCanvas.Height;
                gridViewbox.Width = ScreenLayoutCanvas.Width;
                gridViewbox.Height = ScreenLayoutCanvas.Height;

                // The border is drawn 20 units smaller than the canvas in each direction.
                ScreenLayoutBorder.Width = ScreenLayoutCanvas.Width - 20;
                ScreenLayoutBorder.Height = ScreenLayoutCanvas.Height - 20;


                // Old definitions and children are cleared first, so calling this method again
                // rebuilds the grid instead of adding to it.
                ScreenLayoutGrid.ColumnDefinitions.Clear();
                ScreenLayoutGrid.RowDefinitions.Clear();

                // One grid row is made per max_vertical and one column per max_horizontial. A
                // count of 0 leaves the grid with no definitions.
                for (int i = 0; i < _pjLayoutJsonData.max_vertical; i++)
                {
                    RowDefinition row = new RowDefinition();
                    ScreenLayoutGrid.RowDefinitions.Add(row);
                }
                for (int i = 0; i < _pjLayoutJsonData.max_horizontial; i++)
                {
                    ColumnDefinition column = new ColumnDefinition();
                    ScreenLayoutGrid.ColumnDefinitions.Add(column);
                }
                List<PjLocation> locationInfos = new List<PjLocation>();

                ScreenLayoutGrid.Children.Clear();

                // This first instance is only a placeholder; each pj entry replaces it with its
                // own control before the border is set.
                ScreenLayoutControl screenLayoutControl = new ScreenLayoutControl();
                if (_pjLayoutJsonData.pjInfoList != null)
                {
                    // Entries are handled in ascending pj order, which is also the order of
                    // _pjLocationInfos.
                    foreach (var info in _pjLayoutJsonData.pjInfoList.OrderBy(o => o.pj).ToList())
                    {
                        // An entry whose n_vertical equals max_vertical fills exactly one cell at
                        // (vertical, horizontal), so its row span is 1.
                        if (info.n_vertical == _pjLayoutJsonData.max_vertical)
                        {
                            screenLayoutControl = new ScreenLayoutControl();
                            ScreenLayoutGrid.Children.Add(screenLayoutControl);
                            screenLayoutControl.SetSize(_pjDefaultWidth, _pjDefaultHeight);
                            Grid.SetRow(screenLayoutControl, info.vertical);
                            Grid.SetColumn(screenLayoutControl, info.horizontal);
                            locationInfos.Add(new PjLocation()
                            {
                                pj = info.pj,
                                rowIndex = info.vertical,
                                colIndex = info.horizontal,
                                rowSpan = 1
                            });
                            // The pixel placement is written back onto the pj entry in
                            // _pjLayoutJsonData, so later readers of the entry see it.
                            info.actualX = (int)(_pjDefaultWidth * info.horizontal);
                            info.actualY = (int)(_pjDefaultHeight * info.vertical);
                            info.actualHeight = (int)(_pjDefaultHeight);
                        }
                        else
                        {
                            // All entries in the same column are gathered, so getRowSpan can work
                            // out how far this entry stretches up and down.
                            List<PjInfoJson> lst = _pjLayoutJsonData.pjInfoList.Where(c => c.horizontal == info.horizontal).ToList();
                            if (lst != null)
                            {
                                int number_lower = 0;
                                int number_upper = 0;
                                // getRowSpan fills number_lower and number_upper. The control then
                                // spans number_lower + number_upper + 1 rows, starting
                                // number_lower rows above its own.
                                getRowSpan(lst, info.vertical, _pjLayoutJsonData.max_vertical, ref number_lower, ref number_upper);
                                screenLayoutControl = new ScreenLayoutControl();
                                ScreenLayoutGrid.Children.Add(screenLayoutControl);
                                screenLayoutControl.SetSize(_pjDefaultWidth, _pjDefaultHeight * (number_lower + number_upper + 1));
                                // For example, vertical 2 with number_lower 1 and number_upper 0
                                // starts at row 1, spans 2 rows and is twice the default height.
                                Grid.SetRow(screenLayoutControl, info.vertical - number_lower);
                                Grid.SetRowSpan(screenLayoutControl, number_lower + number_upper + 1);
                                Grid.SetColumn(screenLayoutControl, info.horizontal);
                                locationInfos.Add(new PjLocation()
                                {
                                    pj = info.pj,
                                    rowIndex = info.vertical - number_lower,
                                    colIndex = info.horizontal,
                                    rowSpan = number_lower + number_upper + 1,
                                });
                                info.actualX = (int)(_pjDefaultWidth * info.horizontal);
                                info.actualY = (int)(_pjDefaultHeight * (info.vertical - number_lower));
                                info.actualHeight = (int)(_pjDefaultHeight * (number_lower + number_upper + 1));

                            }
                        }
                        // The flags choose which edges of this entry's control get a colored
                        // border; all four stay false in a layout of a single row and a single
                        // column.
                        bool blnTopBorder = false;
                        bool blnLeftBorder = false;
                        bool blnRightBorder = false;
                        bool blnBottomBorder = false;
                        // When there is more than one row, any entry with vertical > 0 gets the
                        // left flag. Only the entry with vertical 0 gets the bottom flag. For
                        // example, with max_vertical 3, vertical 0 gives bottom, and vertical 1 or
                        // 2 gives left.
                        if (_pjLayoutJsonData.max_vertical != 1)
                        {
                            if (info.vertical > 0)
                            {
                                blnLeftBorder = true;
                            }
                            else if (info.vertical < _pjLayoutJsonData.max_vertical - 1)
                            {
                                blnBottomBorder = true;
                            }
                        }
                        // When there is more than one column, horizontal > 0 sets the top flag and
                        // horizontal 0 sets the right flag.
                        if (_pjLayoutJsonData.max_horizontial != 1)
                        {
                            if (info.horizontal > 0)
                            {
                                blnTopBorder = true;
                            }
                            else if (info.horizontal < _pjLayoutJsonData.max_horizontial - 1)
                            {
                                blnRightBorder = true;
                            }
                        }
                        // SetBorderColor takes the flags in the order left, top, bottom, right.
                        screenLayoutControl.SetBorderColor(blnLeftBorder, blnTopBorder, blnBottomBorder, blnRightBorder);
                    }
                }
                // The placements replace the previous list as a whole, rather than being added to
                // it.
                _pjLocationInfos = locationInfos;
                // The screen layout takes the place of Sketchpad; the two are not shown together.
                Sketchpad.Visibility = Visibility.Hidden;
                ScreenLayoutCanvas.Visibility = Visibility.Visible;
                // The scale comes from the project settings and is applied by ResetScale.
                _viewModel.Scale = ProjectManager.GetInstance().ScreenScale;
                ResetScale();

            // Nothing above changes ret, so the method returns 0 whenever it returns at all;
            // failures show up as exceptions.
            return ret;
        }

        /// <summary>
        /// Any value other than Visible, whether Hidden or Collapsed, takes the hide path. Each
        /// path undoes the other's focus-service changes.
        /// </summary>
        private void Vm_ShowChange(object sender, Visibility e)
        {
            var col = e;
            if (col == Visibility.Visible)
            {
                //show sub window
                this.Owner = _mainWindow;
                // The owner is set before size and position are updated, so the update can use the
                // main window.
                UpdateSubWinSizeAndPos();

                // The cast to the concrete WindowsFocusService yields null if the service is
                // missing or is some other implementation of the interface.
                var wfs = IntegratedImageAdjust.App.GetService<Services.IWindowsFocusService>() as Services.WindowsFocusService;
                if (wfs != null)
                {
                    wfs.AddWindowToExceptList(this);
                    // While this window is shown, it is on the focus service's exception list and
                    // keyboard handling is switched off; hiding it reverses both.
                    wfs.SetKeyboard(false);
                }
                else
                {
                    // The exception is thrown and caught at once, only to log the "wfs is null"
                    // message with location details; the caller never sees it.
                    try
                    {
                        Utilities.DebugInfo.GetLocation();
                        throw new InvalidOperationException(Utilities.DebugInfo.FormatMessage("wfs is null"));
                    }
                    catch (InvalidOperationException ex)
                    {
                        Utilities.LogUtils.Error(ex);
                    }
                }
            }
            else
            {
                // hide sub window
                var wfs = IntegratedImageAdjust.App.GetService<Services.IWindowsFocusService>() as Services.WindowsFocusService;
                if (wfs != null)
                {
                    wfs.RemoveWindowFromExceptList(this);
                    // Keyboard handling is switched back on only when the service exists;
                    // otherwise the failure is just logged.
                    wfs.SetKeyboard(true);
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
                        Utilities.LogUtils.Error(ex);
                    }
                }
            }
        }
         private void drawGrid()
        {
            // When ShowGrid is false, nothing is added to Sketchpad.
            if(_viewModel.ShowGrid == false)
            {
                return;
            }

            // The grid is based on Sketchpad's ActualWidth and ActualHeight, so before layout both
            // are 0 and every line collapses to the origin.
            double widthInterval = Sketchpad.ActualWidth / 10;
            double heightInterval = Sketchpad.ActualHeight / 10;
            // Eleven lines per axis mark the ten equal intervals, including both edges. For
            // example, an ActualWidth of 500 puts vertical lines at 0, 50, …, 500.
            for (int i = 0; i < 11; i++)
            {
                // StrokeThickness is 1 / Scale, so Scale 2 gives 0.5. A Scale of 0 would give an
                // infinite thickness.
                var line = new Line()
                {
                    X1 = i * widthInterval,
                    Y1 = 0,
                    X2 = i * widthInterval,
                    Y2 = Sketchpad.ActualHeight,
                    Stroke = Brushes.Green,
                    StrokeThickness = 1 / _viewModel.Scale
                };
                Sketchpad.Children.Add(line);
            }
            for (int i = 0; i < 11; i++)
            {
                var line = new Line()
                {
                    X1 = 0,
                    Y1 = i * heightInterval,
                    X2 = Sketchpad.ActualWidth,
                    Y2 = i * heightInterval,
                    Stroke = Brushes.Green,
                    StrokeThickness = 1 / _viewModel.Scale
                };
                Sketchpad.Children.Add(line);
            }
        }
        private void drawCursor()
        {
            if (_viewModel.ShowCursor == false)
            {
                return;
            }
            // Only the tracking lists are emptied here; old controls are not removed from
            // Sketchpad in this method.
            _cameraLayoutCursorList.Clear();
            _curSelectedCursors.Clear();
            List<int> newSelectedCursorId = new List<int>();
            // Selected ids are treated as indexes into CursorCollenction. Any id past the end is
            // replaced, once, by the last index. For example, with 4 cursors, {2, 5, 7} becomes
            // {2, 3}.
            if (_curSelectedCursorIds.Count != 0)
            {
                foreach (int id in _curSelectedCursorIds)
                {
                    if (id < _viewModel.CursorCollenction.Count)
                    {
                        newSelectedCursorId.Add(id);
                    }
                    else if (!newSelectedCursorId.Contains(_viewModel.CursorCollenction.Count - 1))
                    {
                        newSelectedCursorId.Add(_viewModel.CursorCollenction.Count - 1);
                    }
                }
                _curSelectedCursorIds = newSelectedCursorId;
            }
            foreach (CrossCursorInfo info in _viewModel.CursorCollenction)
            {
                // A CurrentCamId of -1 shows the cursors of every camera; any other value shows
                // only that camera's cursors.
                if (_viewModel.CurrentCamId == -1 || info.CameraId == _viewModel.CurrentCamId)
                {
                    // The control size is 17 / Scale, and the same value is used for the font and
                    // the placement offset.
                    CrossCursorUserControl cursorControl = createCrossCursor(17 / _viewModel.Scale, info);
                    if (_curSelectedCursorIds.Contains(cursorControl.CusorId))
                    {
                        // Selected cursors are drawn in red and added to _curSelectedCursors; the
                        // others keep the color set by createCrossCursor.
                        cursorControl.CursorColor = Brushes.Red;
                        cursorControl.FontSize = 17 / _viewModel.Scale;
                        cursorControl.Foreground = Brushes.Red;
                        _curSelectedCursors.Add(cursorControl);
                    }
                    cursorControl.MouseDown += Cursor_MouseDown;
                    cursorControl.MouseMove += Cursor_MouseMove;
                    cursorControl.MouseUp += Cursor_MouseUp;
                    // Each control is kept in _cameraLayoutCursorList, which is cleared and
                    // refilled every time this runs.
                    cursorControl.CursorIDBlackBK = true;
                    _cameraLayoutCursorList.Add(cursorControl);
                    Sketchpad.Children.Add(cursorControl);
                    // CursorPos is a fraction of Sketchpad's size, shifted up and left by 1.5
                    // times the control size. For example, with Width 1000, X 0.25 and Scale 1,
                    // the left edge is 250 − 25.5 = 224.5.
                    Canvas.SetLeft(cursorControl, Sketchpad.Width * info.CursorPos.X - (17 / _viewModel.Scale) * 3 / 2);
                    Canvas.SetTop(cursorControl, Sketchpad.Height * info.CursorPos.Y - (17 / _viewModel.Scale) * 3 / 2);
                }
            }
        }
        private void drawLine()
        {
            // The cursors are set out as a VerGridNum × HorGridNum matrix. CursorCollenction must
            // hold at least VerGridNum * HorGridNum cursors, or the indexing below throws.
            CrossCursorInfo[,] hvCursors = new CrossCursorInfo[_viewModel.VerGridNum, _viewModel.HorGridNum];
            for (int i = 0; i < _viewModel.VerGridNum; i++)
            {
                for (int j = 0; j < _viewModel.HorGridNum; j++)
                {
                    // Cursors sorted by CursorID fill the matrix row by row, at index HorGridNum *
                    // i + j. For example, with HorGridNum 3, cell [1, 2] takes the sixth cursor.
                    hvCursors[i, j] = _viewModel.CursorCollenction.OrderBy(o => o.CursorID).ToList()[_viewModel.HorGridNum * i + j];
                }
            }
            for (int i = 0; i < hvCursors.GetLength(0); i++)
            {
                for (int j = 0; j < hvCursors.GetLength(1); j++)
                {
                    // Every cell except the last in its row is joined to its right-hand neighbor.
                    if (j < hvCursors.GetLength(1) - 1)
                    {
                        // A link is drawn only when both ends belong to the current camera, or
                        // when CurrentCamId is -1.
                        if ((hvCursors[i, j].CameraId == _viewModel.CurrentCamId && hvCursors[i, j + 1].CameraId == _viewModel.CurrentCamId)
                            || _viewModel.CurrentCamId == -1)
                        {
                            var line = new Line();
                            line.X1 = hvCursors[i, j].CursorPos.X * Sketchpad.Width;
                            line.Y1 = hvCursors[i, j].CursorPos.Y * Sketchpad.Height;
                            line.X2 = hvCursors[i, j + 1].CursorPos.X * Sketchpad.Width;
                            line.Y2 = hvCursors[i, j + 1].CursorPos.Y * Sketchpad.Height;
                            line.Stroke = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF00C0C0"));
                            line.StrokeThickness = 2 / _viewModel.Scale;

                            // In WPF, StrokeDashArray values are multiples of the stroke
                            // thickness, so 1, 3 gives short dashes with gaps three times as long.
                            DoubleCollection dashedLineStyle = new DoubleCollection();
                            dashedLineStyle.Add(1);
                            dashedLineStyle.Add(3);
                            line.StrokeDashArray = dashedLineStyle;
                            // The name joins both CursorIDs, for example "line4to5", so a link can
                            // be found by its two ends.
                            line.Name = "line" + hvCursors[i, j].CursorID.ToString() + "to" + hvCursors[i, j + 1].CursorID.ToString();
                            Sketchpad.Children.Add(line);
                        }
                    }
                    // Every cell except those in the last row is also joined to the cell directly
                    // below it.
                    if (i < hvCursors.GetLength(0) - 1)
                    {
                        if ((hvCursors[i, j].CameraId == _viewModel.CurrentCamId && hvCursors[i + 1, j].CameraId == _viewModel.CurrentCamId)
                            || _viewModel.CurrentCamId == -1)
                        {
                            var line = new Line();
                            line.X1 = hvCursors[i, j].CursorPos.X * Sketchpad.Width;
                            line.Y1 = hvCursors[i, j].CursorPos.Y * Sketchpad.Height;
                            line.X2 = hvCursors[i + 1, j].CursorPos.X * Sketchpad.Width;
                            line.Y2 = hvCursors[i + 1, j].CursorPos.Y * Sketchpad.Height;
                            line.Stroke = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF00C0C0"));
                            line.StrokeThickness = 2 / _viewModel.Scale;
                            DoubleCollection dashedLineStyle = new DoubleCollection();
                            dashedLineStyle.Add(1);
                            dashedLineStyle.Add(3);
                            line.StrokeDashArray = dashedLineStyle;
                            line.Name = "line" + hvCursors[i, j].CursorID.ToString() + "to" + hvCursors[i + 1, j].CursorID.ToString();
                            Sketchpad.Children.Add(line);
                        }
                    }
                }
            }

        }

        public PjLayoutJson analysePjLayoutJson(string filePath)
        {
            // pjInfoList starts out empty rather than null, so the caller gets a list even when
            // the file has no pj objects.
            PjLayoutJson plLayoutInfo = new PjLayoutJson();
            plLayoutInfo.pjInfoList = new List<PjInfoJson>();
            StringBuilder buf = new StringBuilder();
            // File.OpenText throws if the file is missing or cannot be opened; it does not return
            // null.
            StreamReader? reader = File.OpenText(filePath);
            if (reader != null)
            {
                string? text;
                // Lines are joined without separators. JSON treats line breaks between tokens as
                // whitespace, so the parse result does not change.
                while ((text = reader.ReadLine()) != null)
                {
                    buf.Append(text);
                }
                reader.Dispose();
                reader = null;
                // Invalid JSON makes Deserialize throw a JsonException, which is passed on to the
                // caller.
                JsonElement event_jsonElement = JsonSerializer.Deserialize<JsonElement>(buf.ToString());

                foreach (JsonProperty info in event_jsonElement.EnumerateObject())
                {
                    var infoElement = info.Value;
                    // Top-level numbers are matched by key. Unknown numeric keys, strings, arrays,
                    // booleans and nulls are skipped.
                    if (infoElement.ValueKind == JsonValueKind.Number)
                    {
                        // The JSON key "max_horizontal" is stored in the field named
                        // max_horizontial.
                        if (info.Name == "max_horizontal")
                        {
                            infoElement = info.Value;
                            // TryGetInt32 sets the field to 0 when the number is not an Int32,
                            // such as 1.5 or a value past Int32 range.
                            infoElement.TryGetInt32(out plLayoutInfo.max_horizontial);
                        }
                        else if (info.Name == "max_vertical")
                        {
                            infoElement = info.Value;
                            infoElement.TryGetInt32(out plLayoutInfo.max_vertical);
                        }
                        else if (info.Name == "n_pj")
                        {
                            infoElement = info.Value;
                            infoElement.TryGetInt32(out plLayoutInfo.n_pj);
                        }
                    }
                    else
                    {
                        infoElement = info.Value;
                        // Any top-level object becomes one pj entry, whatever its key is. For
                        // example, {"max_vertical":2,"a":{"pj":1,"vertical":0}} yields one entry
                        // with pj 1.
                        if (infoElement.ValueKind == JsonValueKind.Object)
                        {
                            PjInfoJson pjInfo = new PjInfoJson();
                            infoElement = info.Value;
                            // The object is turned back into text and parsed again. This gives an
                            // element with the same properties to enumerate.
                            JsonElement json2 = JsonSerializer.Deserialize<JsonElement>(infoElement.ToString());
                            foreach (JsonProperty json3 in json2.EnumerateObject())
                            {
                                infoElement = json3.Value;
                                if (infoElement.ValueKind == JsonValueKind.Number)
                                {
                                    // Keys inside the object map directly onto PjInfoJson fields.
                                    // Missing or non-integer values leave 0, and other keys are
                                    // ignored.
                                    if (json3.Name == "flip")
                                    {
                                        infoElement = json3.Value;
                                        infoElement.TryGetInt32(out pjInfo.flip);
                                    }
                                    else if (json3.Name == "horizontal")
                                    {
                                        infoElement = json3.Value;
                                        infoElement.TryGetInt32(out pjInfo.horizontal);
                                    }
                                    else if (json3.Name == "n_horizontal")
                                    {
                                        infoElement = json3.Value;
                                        infoElement.TryGetInt32(out pjInfo.n_horizontal);
                                    }
                                    else if (json3.Name == "n_vertical")
                                    {
                                        infoElement = json3.Value;
                                        infoElement.TryGetInt32(out pjInfo.n_vertical);
                                    }
                                    else if (json3.Name == "pj")
                                    {
                                        infoElement = json3.Value;
                                        infoElement.TryGetInt32(out pjInfo.pj);
                                    }
                                    else if (json3.Name == "rotation")
                                    {
                                        infoElement = json3.Value;
                                        infoElement.TryGetInt32(out pjInfo.rotation);
                                    }
                                    else if (json3.Name == "vertical")
                                    {
                                        infoElement = json3.Value;
                                        infoElement.TryGetInt32(out pjInfo.vertical);
                                    }
                                }
                            }
                            // Entries are added in file order; ShowScreenLayout sorts them by pj
                            // later.
                            plLayoutInfo.pjInfoList.Add(pjInfo);
                        }
                    }
                }
            }
            return plLayoutInfo;
        }

        private List<CursorInfoJson> analyseCursorInfoJson(string filePath)
        {
            List<CursorInfoJson> curCursorInfo = new List<CursorInfoJson>();
            // A missing file gives an empty list rather than an exception.
            if (!File.Exists(filePath))
            {
                return curCursorInfo;
            }
            // The dictionary keeps one cursor per cursor_index, so duplicate indexes collapse into
            // one entry.
            Dictionary<int, CursorInfoJson> dictCursorInfo = new Dictionary<int, CursorInfoJson>();
            StringBuilder buf = new StringBuilder();
            StreamReader? reader = File.OpenText(filePath);
            if (reader != null)
            {
                string? text;
                while ((text = reader.ReadLine()) != null)
                {
                    buf.Append(text);
                }
                reader.Dispose();
                reader = null;
                JsonElement event_jsonElement = JsonSerializer.Deserialize<JsonElement>(buf.ToString());
                foreach (JsonProperty info in event_jsonElement.EnumerateObject())
                {
                    var infoElement = info.Value;
                    // Cursors are read from every top-level array, whatever its key is; all other
                    // top-level values are ignored.
                    if (infoElement.ValueKind == JsonValueKind.Array)
                    {
                        infoElement = info.Value;
                        foreach (var jsonElement in infoElement.EnumerateArray())
                        {
                            CursorInfoJson cursorInfo = new CursorInfoJson();
                            // An element that is not an object still produces a cursor with
                            // default fields, which is stored under cursor_index 0.
                            if (jsonElement.ValueKind == JsonValueKind.Object)
                            {
                                foreach (JsonProperty info2 in jsonElement.EnumerateObject())
                                {
                                    infoElement = info2.Value;
                                    if (infoElement.ValueKind == JsonValueKind.Number)
                                    {
                                        if (info2.Name == "cam")
                                        {
                                            // GetInt32 throws when the number is not an Int32,
                                            // unlike the TryGetInt32 calls in analysePjLayoutJson.
                                            cursorInfo.cam = info2.Value.GetInt32();
                                        }
                                        else if (info2.Name == "cursor_index")
                                        {
                                            cursorInfo.cursor_index = info2.Value.GetInt32();
                                        }
                                        else if (info2.Name == "pj")
                                        {
                                            cursorInfo.pj = info2.Value.GetInt32();
                                        }
                                    }
                                    else if (info2.Value.ValueKind == JsonValueKind.Array)
                                    {
                                        // Any array-valued property is read as the position: its
                                        // first two numbers become X and Y as floats. An array
                                        // with fewer than two items throws.
                                        cursorInfo.cursor.X = (float)info2.Value.EnumerateArray().ElementAt(0).GetDouble();
                                        cursorInfo.cursor.Y = (float)info2.Value.EnumerateArray().ElementAt(1).GetDouble();
                                    }
                                }
                            }
                            // On a duplicate index, the later entry wins only if its cam equals
                            // CurrentCamId. For example, index 3 seen with cam 0 and then cam 1
                            // keeps cam 1 when CurrentCamId is 1, and keeps cam 0 when it is 2.
                            if (dictCursorInfo.ContainsKey(cursorInfo.cursor_index))
                            {
                                if (cursorInfo.cam == _viewModel.CurrentCamId)
                                {
                                    dictCursorInfo[cursorInfo.cursor_index] = cursorInfo;
                                }
                            }
                            else
                            {
                                dictCursorInfo.Add(cursorInfo.cursor_index, cursorInfo);
                            }

                        }
                    }
                }
            }

            // The result holds one cursor per distinct cursor_index.
            foreach (KeyValuePair<int, CursorInfoJson> keyValue in dictCursorInfo)
            {
                curCursorInfo.Add(keyValue.Value);
            }
            return curCursorInfo;
        }

        private void drawScreenCursor(bool blnSendScreenCursorInfo = false)
        {
            // When ShowCursor is false, the cursors already on the canvas are left in place.
            if (_viewModel.ShowCursor == false)
            {
                return;
            }

            // The loop runs backwards, so RemoveAt does not shift the children still to be
            // checked. Only cross cursors are removed; the grid and border stay.
            for (int i = ScreenLayoutCanvas.Children.Count-1; i >= 0; i--)
            {
                if (ScreenLayoutCanvas.Children[i] is CrossCursorUserControl)
                {
                    ScreenLayoutCanvas.Children.RemoveAt(i);
                }
            }
            _screenLayoutCursorList.Clear();
            _curSelectedCursors.Clear(); 
            // The selection is trimmed the same way as in drawCursor. An id past the end of
            // CursorCollenction becomes the last index.
            List<int> newSelectedCursorId = new List<int>();
            if (_curSelectedCursorIds.Count != 0)
            {
                foreach (int id in _curSelectedCursorIds)
                {
                    if (id < _viewModel.CursorCollenction.Count)
                    {
                        newSelectedCursorId.Add(id);
                    }
                    else if (!newSelectedCursorId.Contains(_viewModel.CursorCollenction.Count - 1))
                    {
                        newSelectedCursorId.Add(_viewModel.CursorCollenction.Count - 1);
                    }
                }
                _curSelectedCursorIds = newSelectedCursorId;
            }
             // Unlike drawCursor, there is no camera filter here: every cursor in the collection
             // is drawn on the screen layout.
             foreach (CrossCursorInfo info in _viewModel.CursorCollenction)
            {
                    #region Draw Screen Layout
                    double r = 17 / _viewModel.Scale;
                    CrossCursorUserControl cursorControl = createCrossCursor(r, info);
                    if (_curSelectedCursorIds.Contains(cursorControl.CusorId))
                    {
                        // Selected cursors are drawn in white and unselected ones in gold. Both
                        // use a font size of 17 / Scale.
                        cursorControl.CursorColor = Brushes.White;
                        cursorControl.FontSize = 17 / _viewModel.Scale;
                        cursorControl.Foreground = Brushes.White;
                        _curSelectedCursors.Add(cursorControl);
                    }
                    else
                    {
                        cursorControl.CursorColor = Brushes.Gold;
                        cursorControl.FontSize = 17 / _viewModel.Scale;
                        cursorControl.Foreground = Brushes.Gold;
                    }
                    // These controls use the ScreenCursor_* mouse handlers, which are separate
                    // from the Sketchpad cursor handlers.
                    cursorControl.MouseDown += ScreenCursor_MouseDown;
                    cursorControl.MouseMove += ScreenCursor_MouseMove;
                    cursorControl.MouseUp += ScreenCursor_MouseUp;
                    ScreenLayoutCanvas.Children.Add(cursorControl);
                    _screenLayoutCursorList.Add(cursorControl);
                    // Before the grid has been laid out, its ActualWidth is 0. The canvas size is
                    // then rebuilt with the same formula that ShowScreenLayout gives the canvas,
                    // from _pjLayoutJsonData.
                    if (ScreenLayoutGrid.ActualWidth == 0)
                    {
                        double onoroki_width = _pjDefaultWidth * _pjLayoutJsonData.max_horizontial + 200;
                        double onoroki_height = _pjDefaultHeight * _pjLayoutJsonData.max_vertical + 200;
                        Canvas.SetLeft(cursorControl, onoroki_width * info.ScreenCursorPos.X - (17 / _viewModel.Scale) * 3 / 2);
                        Canvas.SetTop(cursorControl, onoroki_height * info.ScreenCursorPos.Y - (17 / _viewModel.Scale) * 3 / 2);
                    }
                    else
                    {
                        // ScreenCursorPos is a fraction of the canvas size, shifted by 1.5 times
                        // the control size, as on Sketchpad.
                        Canvas.SetLeft(cursorControl, ScreenLayoutCanvas.Width * info.ScreenCursorPos.X - (17 / _viewModel.Scale) * 3 / 2);
                        Canvas.SetTop(cursorControl, ScreenLayoutCanvas.Height * info.ScreenCursorPos.Y - (17 / _viewModel.Scale) * 3 / 2);
                    }
                    #endregion
            }
            // Only when asked does the method reload the contents object and pass its
            // ShowGuideType to ShowGuide.
            if (blnSendScreenCursorInfo)
            {
                ContentsOutlineSimObject contents = (ContentsOutlineSimObject)IIAController.Controller.MasterDataManager.Default.GetObject(_objectId);
                ShowGuide(contents.ShowGuideType);
            }
        }
    }
}
