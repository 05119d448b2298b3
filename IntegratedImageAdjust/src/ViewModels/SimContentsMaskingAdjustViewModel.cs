using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using IIAController.Controller;
using GarvoLio.Data;
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.Service;
using LorviZa.Utilities;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Messager;
using LorviZa.Views.Pages.Contents;
using LorviZa.Views.Windows;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using static LorviZa.ViewModels.MaskingAdjustViewModel;
using LorviZa.SingletonModel;

namespace LorviZa.ViewModels
{
    /// <summary>
    /// コンテンツのマスキング調整ページのViewModel
    /// Sim環境専用
    /// </summary>
    public partial class SimContentsMaskingAdjustViewModel : BasePageViewModel
    {
        #region 変数宣言

        /// <summary>
        /// マスキング調整のコントローラー
        /// </summary>
        private SimAutoGeoEdgeblendingController _simAdjustController;

        /// <summary>
        /// 事前準備処理完了フラグ
        /// </summary>
        private bool _isPrepared;

        /// <summary>
        /// プロジェクトファイルを開く時、選択した調整履歴を記録する
        /// </summary>
        MaskAdjustData oldProjectSelectHistory;

        /// <summary>
        /// プロジェクトが出力コンテナ
        /// </summary>
        [ObservableProperty]
        private int outputIndex;

        /// <summary>
        /// 全域表示されるかどうか
        /// </summary>
        [ObservableProperty]
        private bool isAllEnable = true;

        /// <summary>
        /// プロジェクト枠表示されるかどうか
        /// </summary>
        [ObservableProperty]
        private bool isProjectingChecked;

        /// <summary>
        /// 線の太さ
        /// </summary>
        [ObservableProperty]
        private int lineWidth = 3;

        /// <summary>
        /// 各マスクの情報
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<MaskingAdjustViewModel.MaskModel> maskList = new ObservableCollection<MaskModel>();

        /// <summary>
        /// カメラID
        /// </summary>
        [ObservableProperty]
        private string _selectCameraID;

        /// <summary>
        /// カメラ名
        /// </summary>
        [ObservableProperty]
        private string _selectCameraName;

        /// <summary>
        /// キャプチャ画像の幅サイズ
        /// </summary>
        [ObservableProperty]
        private double _imageWidth;

        /// <summary>
        /// キャプチャ画像の高さサイズ
        /// </summary>
        [ObservableProperty]
        private double _imageHeight;

        /// <summary>
        /// 縁線太さ
        /// </summary>
        private double m_borderThickness = 2;

        /// <summary>
        /// 写像枠色
        /// </summary>
        private SolidColorBrush m_BorderColorBrush = new SolidColorBrush(Color.FromRgb(3, 165, 217));

        /// <summary>
        /// カメラリスト
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<CameraObject> _cameraList = new ObservableCollection<CameraObject>();

        /// <summary>
        /// マスクリストの件数
        /// </summary>
        [ObservableProperty]
        private int _maskListCount;

        /// <summary>
        /// 復元可能かどうか
        /// </summary>
        [ObservableProperty]
        private bool _restoreEnable;

        /// <summary>
        /// データ管理
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<ExecuteResult> _dataGridItemSource = new ObservableCollection<ExecuteResult>();

        /// <summary>
        /// 調整履歴詳細
        /// </summary>
        [ObservableProperty]
        private int _selectedHistoryIndex = -1;

        /// <summary>
        /// コンテンツの情報
        /// </summary>
        private ContentsOutlineSimObject contentArea;

        /// <summary>
        /// Not assigned anywhere in this class; SaveMaskHistory reads its m_Canvas children and
        /// logs and returns while this field is null.
        /// </summary>
        public SimContentsMaskingAdjustFloatingWindow maskingAdjustPanel;


        /// <summary>
        /// ページ表示情報初期化
        /// </summary>
        private bool blnFirstEnter;

        #endregion

        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public SimContentsMaskingAdjustViewModel()
        {
            // Both run at construction, before UpdateShowData has set contentArea, so the capture
            // branch in OnLoad finds contentArea null and only logs.
            InitializeData();
            // The bool returned by OnLoad is discarded here.
            OnLoad();
        }

        #endregion

        #region 初期化

        /// <summary>
        /// 初期化
        /// </summary>
        /// <returns></returns>
        private void InitializeData()
        {
            // Setting through the generated property replaces the initializer's collection and
            // raises a change notification for bindings.
            MaskList = new ObservableCollection<MaskingAdjustViewModel.MaskModel>();
        }
        #endregion

        #region ページに入る時の処理
        /// <summary>
        /// ページ加載時に遮蔽できる状態に初期化
        /// </summary>
        /// <returns></returns>
        public bool OnLoad()
        {
            // result starts as true and is not changed anywhere in the method, so callers receive
            // true.
            bool result = true;
            try
            {
                // Setting IsAllEnable raises OnPropertyChanged; unless IsInit is set, that calls
                // SetMaskEnable, which does nothing while contentArea is null.
                IsAllEnable = false;
                Thread.Sleep(50);
            }
            catch (Exception)
            {
                //なにもしない
            }

            // The work delegate captures the projected image; the second delegate only returns,
            // and the empty title, message and false flag are passed through unchanged.
            ProgressBarWindow.ShowDialog(null, () =>
            {
                // エラー発生しても処理を継続、ログ上でエラーを記録する
                if (contentArea != null)
                {
                    // Every output is switched to the "White" test pattern first so the camera
                    // capture below records lit projection areas.
                    _simAdjustController.AllFmpSetTestPattern(contentArea, "White");
                    // Pauses between issuing the pattern change and taking the capture.
                    Thread.Sleep(200);

                    // The capture lives in a per-content folder named after the content's ObjId
                    // under the project workspace; CreateDirectory does nothing if it already
                    // exists.
                    string dirPath = String.Format("{0}\\{1}", ProjectManager.GetInstance().GetWorkspace(), contentArea.ObjId);
                    System.IO.Directory.CreateDirectory(dirPath);
                    string capturePath = String.Format("{0}\\masking_capture.png", dirPath);
                    // The selected camera is looked up by SelectCameraID, which UpdateShowData
                    // sets to the first camera of the layout.
                    CameraObject camera = (CameraObject)IIAController.Controller.MasterDataManager.Default.GetObject(SelectCameraID);
                    var geoBlendService = new AutoGeoBlendService();
                    // The projector layout counts PjLayoutNumH and PjLayoutNumV are passed with
                    // fixed first values of 1, and the image is written to masking_capture.png.
                    geoBlendService.DoCameraCapture(contentArea.ObjId, camera, 1, contentArea.PjLayoutInfo.PjLayoutNumH, 1, contentArea.PjLayoutInfo.PjLayoutNumV, capturePath);
                }
                else
                {
                    // 発生しないがエラーが発生した場合の保険
                    try
                    {
                        // Throwing and catching immediately turns the null case into a logged
                        // exception with the debug location, without stopping the dialog.
                        throw new InvalidOperationException(DebugInfo.FormatMessage("contentArea is null"));
                    }
                    catch (InvalidOperationException ex)
                    {
                        LogUtils.Error(ex);
                    }
                }
            }, () =>
            {
                return;
            }, "", "", false);
            return result;
        }

        /// <summary>
        /// Registers for image-size messages sent under ContentsMaskImageSizeChange; the payload
        /// must hold at least two values, width first and height second.
        /// </summary>
        protected override void OnActivated()
        {
            // 撮影画像サイズ
            WeakReferenceMessenger.Default.Register<double[], string>(this, MessageToken.ContentsMaskImageSizeChange, (o, m) =>
            {
                // Assigning these generated properties raises change notifications so bound views
                // pick up the new capture size.
                ImageWidth = m[0];
                ImageHeight = m[1];
            });
        }
        #endregion

        #region ページに戻った時の処理

        /// <summary>
        /// Called each time the page is shown for a content object; strObjId selects which
        /// ContentsOutlineSimObject is edited.
        /// </summary>
        public override void UpdateShowData(string strObjId)
        {
            base.UpdateShowData(strObjId);

            // The controller is created once and reused on later visits to the page.
            if (_simAdjustController == null)
                _simAdjustController = new SimAutoGeoEdgeblendingController();

            // The "as" cast leaves contentArea null both when the id is unknown and when the
            // object is a different type; both cases go to the error dialog below.
            contentArea = IIAController.Controller.MasterDataManager.Default.GetObject(strObjId) as ContentsOutlineSimObject;

            #region エラー処理を追加
            // A null content area is fatal for this page: the user chooses to continue or end, and
            // either way the method logs and returns without touching the camera list.
            try
            {
                if (null == contentArea)
                {
                    throw new InvalidOperationException(DebugInfo.FormatMessage("contentArea is null"));
                }
            }
            catch (InvalidOperationException ex)
            {
                // The dialog returns a nullable bool; the second button label is the end option.
                var dialogResult = UnexpectedErrorMessageWindow.ShowErrorDialogUnexpected(null, ErrorCode.C_UnexpectedFatalerrorErrorCode, LanguageUtils.GetLanguageText("GL_Continue"), LanguageUtils.GetLanguageText("GL_End"));
                if (dialogResult != null)
                {
                    // Only an explicit false ends the application; true or null falls through to
                    // logging and return.
                    if (dialogResult == false)
                    {
                        Application.Current.Shutdown();
                    }
                }
                LogUtils.Error(ex);
                return;
            }
            #endregion

            // The camera list is rebuilt from the content's camera layouts, skipping any id that
            // does not resolve to a CameraObject.
            CameraList.Clear();
            foreach (CamLayout item in contentArea.CamLayoutInfo.CamLayoutList)
            {
                CameraObject camera = IIAController.Controller.MasterDataManager.Default.GetObject(item.CameraID) as CameraObject;
                if (camera != null)
                {
                    CameraList.Add(camera);
                }
            }

            // The first camera found becomes the selection; if none resolve, SelectCameraID keeps
            // its previous value, and Apply and Restore return early while it is empty.
            if (CameraList.Count > 0)
            {
                SelectCameraID = CameraList[0].ObjId;
                SelectCameraName = CameraList[0].ObjName;
            }
            // Warns before preparation if any projector's geometry file is marked as
            // non-automatic.
            CheckManualGeometry(contentArea);

            #region プロジェクトファイルを開く時、選択した調整履歴を記録する
            // Requires at least one camera layout. The recorded entry is taken only when the
            // old-project flag is set and MaskSelectHistoryIndex is within MaskingHistory; for
            // example index 2 with a count of 3 qualifies, index 3 does not.
            if (contentArea.CamLayoutInfo.CamLayoutList[0].OpenOldProjectForMask && contentArea.CamLayoutInfo.CamLayoutList[0].MaskSelectHistoryIndex >= 0
                && contentArea.CamLayoutInfo.CamLayoutList[0].MaskingHistory.Count > contentArea.CamLayoutInfo.CamLayoutList[0].MaskSelectHistoryIndex)
            {
                // Kept until SetOriginalHistoryMaskList copies it into the first history entry.
                oldProjectSelectHistory = contentArea.CamLayoutInfo.CamLayoutList[0].MaskingHistory[contentArea.CamLayoutInfo.CamLayoutList[0].MaskSelectHistoryIndex].MaskAdjustData;
            }
            #endregion
            // Written by the work delegate and read by the completion delegate; it stays 0 when
            // preparation has already been done, so later visits go straight to the success
            // branch.
            int result = 0;
            // Preparation and the report of its result run inside the progress dialog so the long
            // controller call does not proceed silently.
            ProgressBarWindow.ShowDialog(null, () =>
            {
                // 初回一回のみ実行する
                if (!_isPrepared)
                {
                    // Read from the first camera layout during the one-time preparation only.
                    blnFirstEnter = contentArea.CamLayoutInfo.CamLayoutList[0].IsReDetectGridForMask;

                    // Background PNGs are written before the controller prepares, so they already
                    // exist when ExecuteMaskingOnsitePrepare runs.
                    CreateOrigPngFile();

                    // The flag comes from the global application config and is read at the moment
                    // of preparation.
                    if (GlobalSettingModeService.Instance.GlobalSettingModes.AppConfigDatas.IsNewGeoCorrectExecuteMode)
                    {
                        // The two calls differ only in the new geo-correct mode flag, which is taken from
                        // the application config.
                        result = _simAdjustController.ExecuteMaskingOnsitePrepare(SelectCameraID, true);
                    }
                    else
                    {
                        result = _simAdjustController.ExecuteMaskingOnsitePrepare(SelectCameraID, false);
                    }
                    // Set whatever code the controller returned, so a failed preparation is not
                    // attempted again on later visits within this ViewModel instance.
                    _isPrepared = true;
                }
            }, () =>
            {
                // 0 means success; any other code selects an error dialog.
                if (result == 0)
                {
                    // IsInit suppresses OnPropertyChanged handling, so turning IsAllEnable on here
                    // changes the UI state without calling SetMaskEnable on the devices.
                    IsInit = true;
                    IsAllEnable = true;
                    IsInit = false;
                    RefreshHistoryView();
                }
                else
                {
                    // Codes 2001, 2002 and 2004 map to the geo-info, point-csv and geo-correct
                    // error codes; any other non-zero value shows the generic not-completed
                    // message.
                    switch (result)
                    {
                        case 2001:
                            MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_ReadGeoInfoErrorCode, "", "");
                            break;
                        case 2002:
                            MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_ReadPointcsvErrorCode, "", "");
                            break;
                        case 2004:
                            MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_GeoCorrectErrorCode, "", "");
                            break;
                        default:
                            MessageBoxWindow.ShowDialog(null, MessageBoxWindow.IconType.Error, LanguageUtils.GetLanguageText("O_CA_M_NotComleted"), "", "", "");
                            break;
                    }
                }
            }, "", "",false);
        }

        /// <summary>
        /// Returns false without doing any work.
        /// </summary>
        public bool DownLoadDefaultImg()
        {
            return false;
        }

        public void SetMaskEnable()
        {
        }

        /// <summary>
        /// 最初の履歴のマスク情報元の履歴情報
        /// </summary>
        public void SetOriginalHistoryMaskList()
        {
            #region エラー処理を追加
            // Logs and returns while no content is loaded, leaving the history unchanged.
            try
            {
                if (null == contentArea)
                {
                    throw new InvalidOperationException(DebugInfo.FormatMessage("contentArea is null"));
                }
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
                return;
            }
            #endregion
            // Only acts while the old-project flag is set; it puts the entry recorded in
            // UpdateShowData into history slot 0 and clears the flag, so a second call does
            // nothing.
            if (contentArea.CamLayoutInfo.CamLayoutList[0].OpenOldProjectForMask)
            {
                // Requires MaskingHistory to have at least one entry; oldProjectSelectHistory is
                // null if UpdateShowData found the recorded index out of range.
                contentArea.CamLayoutInfo.CamLayoutList[0].MaskingHistory[0].MaskAdjustData = oldProjectSelectHistory;
                contentArea.CamLayoutInfo.CamLayoutList[0].OpenOldProjectForMask = false;
            }
        }

        /// <summary>
        /// テストパターン出力
        /// </summary>
        /// <param name="testPattern"></param>
        public void SetTestPattern(string testPattern)
        {
            #region エラー処理を追加
            // Logs and returns while no content is loaded, so no pattern is sent.
            try
            {
                if (null == contentArea)
                {
                    throw new InvalidOperationException(DebugInfo.FormatMessage("contentArea is null"));
                }
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
                return;
            }
            #endregion
            // The pattern name is passed straight to the controller, which applies it to the
            // content's outputs.
            _simAdjustController.AllFmpSetTestPattern(contentArea, testPattern);
        }
        #endregion

        #region ページから離れた時の処理
        /// <summary>
        /// マスク形状をアップロード
        /// </summary>
        /// <param name="m_Canvas"></param>
        /// <param name="flipX"></param>
        /// <param name="flipY"></param>
        public void UploadMask(SimContentsMaskingAdjustFloatingWindow m_Canvas, double flipX, double flipY)
        {
            // With a null canvas nothing is rendered and no file is written.
            if (m_Canvas != null)
            {
                CameraObject camera = (CameraObject)IIAController.Controller.MasterDataManager.Default.GetObject(SelectCameraID);
                //マスク画像を取得する
                using var bitmap = CanvasToBitmap(m_Canvas);
                // Locking in 32-bit ARGB gives ExportMaskPng a raw pointer to four bytes per
                // pixel; Scan0 is valid only until UnlockBits.
                System.Drawing.Imaging.BitmapData bitmapData = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height),
                        System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                // Stride is taken from the lock rather than computed, because a row can be padded
                // beyond width times four bytes.
                int imageWidth = bitmapData.Width;
                int imageHeight = bitmapData.Height;
                int stride = bitmapData.Stride;

                // A new OpenCV helper is created for each upload.
                OpencvUtilController opencvUtilController = new OpencvUtilController();
                // The mask is always written to masking_01.png in the folder named by ObjectId,
                // overwriting any earlier upload.
                string filePath = ProjectManager.GetInstance().GetWorkspace() + "\\" + ObjectId + "\\masking_01.png";
                // Besides the canvas pixels and flip values, the camera's configured image width
                // and height are passed so the exported mask can be produced at the camera's
                // resolution.
                opencvUtilController.ExportMaskPng(bitmapData.Scan0, imageWidth, imageHeight, stride, flipX, flipY, camera.SettingInfo.ImageWidth, camera.SettingInfo.ImageHeight, filePath);
                // Unlocked only after the export has read the pixels; the using declaration
                // disposes the bitmap when the method exits.
                bitmap.UnlockBits(bitmapData);
            }
        }

        /// <summary>
        /// キャンパスから画像に変更
        /// </summary>
        /// <param name="contentsMaskingAdjustPanel"></param>
        /// <returns></returns>
        private System.Drawing.Bitmap CanvasToBitmap(SimContentsMaskingAdjustFloatingWindow contentsMaskingAdjustPanel)
        {
            // 新しいCanvasを作成して、現在のCanvasの内容をコピー
            Canvas newCanvas = new Canvas
            {
                Width = contentsMaskingAdjustPanel.m_Canvas.Width,
                Height = contentsMaskingAdjustPanel.m_Canvas.Height,
                Background = contentsMaskingAdjustPanel.m_Canvas.Background,
            };
            // With no layout transform on the copy, each canvas unit becomes one pixel when
            // rendered at 96 DPI, whatever scaling the displayed canvas uses.
            newCanvas.LayoutTransform = null;
            // キャプチャしたいサイズを指定
            Size size = new Size(newCanvas.Width, newCanvas.Height);
            // 新しいCanvasのサイズを設定
            newCanvas.Measure(size);
            // Each child type is copied with its position and z-order; other child types are left
            // out of the rendered mask.
            foreach (var child in contentsMaskingAdjustPanel.m_Canvas.Children)
            {
                // Ellipses are copied whatever their visibility, but the copied Visibility means
                // hidden ones do not render.
                if (child is System.Windows.Shapes.Ellipse)
                {
                    System.Windows.Shapes.Ellipse ellipse = (System.Windows.Shapes.Ellipse)child;

                    double left = Canvas.GetLeft(ellipse);
                    double top = Canvas.GetTop(ellipse);
                    int zIndex = Panel.GetZIndex(ellipse);

                    System.Windows.Shapes.Ellipse newEllipse = new System.Windows.Shapes.Ellipse();
                    newEllipse.Width = ellipse.Width;
                    newEllipse.Height = ellipse.Height;
                    newEllipse.Fill = ellipse.Fill;
                    newEllipse.Visibility = ellipse.Visibility;
                    newCanvas.Children.Add(newEllipse);

                    Canvas.SetLeft(newEllipse, left);
                    Canvas.SetTop(newEllipse, top);
                    Panel.SetZIndex(newEllipse, zIndex);
                }
                else if (child is System.Windows.Controls.Image)
                {
                    // The default background image and hidden images are skipped, so only visible
                    // mask images reach the bitmap.
                    if (child != contentsMaskingAdjustPanel.m_DefaultImage && ((System.Windows.Controls.Image)child).Visibility == Visibility.Visible)
                    {
                        System.Windows.Controls.Image image = (System.Windows.Controls.Image)child;

                        double left = Canvas.GetLeft(image);
                        double top = Canvas.GetTop(image);
                        int zIndex = Panel.GetZIndex(image);

                        System.Windows.Controls.Image newImage = new System.Windows.Controls.Image();
                        newImage.Width = image.Width;
                        newImage.Height = image.Height;
                        newImage.Source = image.Source;
                        newImage.Stretch = Stretch.Fill;
                        newImage.Visibility = image.Visibility;
                        newCanvas.Children.Add(newImage);

                        Canvas.SetLeft(newImage, left);
                        Canvas.SetTop(newImage, top);
                        Panel.SetZIndex(newImage, zIndex);
                    }
                }
                else if (child is Controls.CubicBezierPolygon)
                {
                    // Bezier polygons without a Fill are skipped and so leave no area in the mask.
                    if (child is Controls.CubicBezierPolygon cubicBezierPolygon)
                    {
                        // Only filled curves contribute pixels; outline-only curves would add
                        // nothing to the mask.
                        if (cubicBezierPolygon.Fill != null)
                        {
                            double left = Canvas.GetLeft(cubicBezierPolygon);
                            double top = Canvas.GetTop(cubicBezierPolygon);
                            int zIndex = Panel.GetZIndex(cubicBezierPolygon);

                            Controls.CubicBezierPolygon newCubicBezierPolygon = new Controls.CubicBezierPolygon();
                            newCubicBezierPolygon.PointCollection = cubicBezierPolygon.PointCollection;
                            newCubicBezierPolygon.ContrlPointCollection = cubicBezierPolygon.ContrlPointCollection;
                            newCubicBezierPolygon.Fill = cubicBezierPolygon.Fill;
                            newCubicBezierPolygon.Stroke = cubicBezierPolygon.Stroke;
                            newCubicBezierPolygon.Visibility = cubicBezierPolygon.Visibility;
                            // Stroke is copied but its thickness is set to 0, so only the filled
                            // interior is drawn.
                            newCubicBezierPolygon.StrokeThickness = 0;
                            // Refresh(true) is called after the points and control points are set,
                            // before the copy is added to the canvas.
                            newCubicBezierPolygon.Refresh(true);

                            newCanvas.Children.Add(newCubicBezierPolygon);
                            Canvas.SetLeft(newCubicBezierPolygon, left);
                            Canvas.SetTop(newCubicBezierPolygon, top);
                            Panel.SetZIndex(newCubicBezierPolygon, zIndex);
                        }
                    }
                    else
                    {
                        #region エラー処理を追加
                        try
                        {
                            throw new InvalidOperationException(DebugInfo.FormatMessage("cubicBezierPolygon is null"));
                        }
                        catch (InvalidOperationException ex)
                        {
                            LogUtils.Error(ex);
                        }
                        #endregion
                    }
                }
                else if (child is System.Windows.Shapes.Polygon)
                {
                    // Plain polygons always get the frame brush as stroke, but the stroke is only
                    // visible when projection-frame display is on.
                    if (child is System.Windows.Shapes.Polygon polygon)
                    {
                        double left = Canvas.GetLeft(polygon);
                        double top = Canvas.GetTop(polygon);
                        int zIndex = Panel.GetZIndex(polygon);

                        System.Windows.Shapes.Polygon newPolygon = new System.Windows.Shapes.Polygon();
                        newPolygon.Points = polygon.Points;
                        newPolygon.Fill = polygon.Fill;
                        newPolygon.Stroke = m_BorderColorBrush;
                        // With projection frames shown the outline is drawn at m_borderThickness,
                        // 2 by default; otherwise it is zero width and only the fill remains.
                        if (IsProjectingChecked)
                        {
                            newPolygon.StrokeThickness = m_borderThickness;
                        }
                        else
                        {
                            newPolygon.StrokeThickness = 0;
                        }
                        newPolygon.Visibility = polygon.Visibility;
                        newCanvas.Children.Add(newPolygon);

                        Canvas.SetLeft(newPolygon, left);
                        Canvas.SetTop(newPolygon, top);
                        Panel.SetZIndex(newPolygon, zIndex);
                    }
                    else
                    {
                        #region エラー処理を追加
                        try
                        {
                            throw new InvalidOperationException(DebugInfo.FormatMessage("polygon is null"));
                        }
                        catch (InvalidOperationException ex)
                        {
                            LogUtils.Error(ex);
                        }
                        #endregion
                    }
                }
            }
            // 新しいCanvasをレンダリング
            Rect rect = new Rect(size);
            // Arrange after Measure positions the copied children so Render draws them at their
            // Canvas.Left and Canvas.Top values.
            newCanvas.Arrange(rect);

            // The pixel size truncates the canvas size; a width of 1920.6 gives a 1920-pixel
            // bitmap. The format is premultiplied BGRA at 96 DPI.
            RenderTargetBitmap renderTargetBitmap = new RenderTargetBitmap(
                (int)size.Width, (int)size.Height, 96, 96, PixelFormats.Pbgra32);

            // Rendering the detached copy draws only the copied children over the copied
            // background.
            renderTargetBitmap.Render(newCanvas);
            //取得した画像をBMP形式でストリームに保存する
            MemoryStream bitmapStream = new MemoryStream();
            // Encoding to BMP in memory converts the WPF bitmap into a form System.Drawing can
            // load.
            BmpBitmapEncoder bitmapEncoder = new BmpBitmapEncoder();
            bitmapEncoder.Frames.Add(BitmapFrame.Create(renderTargetBitmap));
            bitmapEncoder.Save(bitmapStream);

            // The memory stream is passed straight to the Bitmap constructor.
            return new System.Drawing.Bitmap(bitmapStream);
        }
        #endregion

        #region その他

        /// <summary>
        /// GetBytes
        /// </summary>
        /// <param name="strFile"></param>
        /// <returns></returns>
        byte[] GetBytesByImagePath(string strFile)
        {
            // Returns the whole file content; a missing file throws from the FileStream
            // constructor.
            byte[] bytes = null;
            using (FileStream fs = new FileStream(strFile, FileMode.Open, FileAccess.Read))
            {
                using (BinaryReader br = new BinaryReader(fs))
                {
                    // The stream length is cast to int, so the whole file is read in a single
                    // call.
                    bytes = br.ReadBytes((int)fs.Length);
                }
            }
            return bytes;
        }

        public void RefreshHistoryView()
        {
            // Reads the content again by ObjectId rather than from contentArea, so the grid
            // reflects the object currently stored in MasterDataManager.
            ContentsOutlineSimObject editModel = IIAController.Controller.MasterDataManager.Default.GetObject(ObjectId) as ContentsOutlineSimObject;
            if (editModel != null)
            {
                //XMLのHistoryに基づき、表示情報作る
                DataGridItemSource.Clear();
                // History comes only from the first camera layout.
                CamLayout currentCamLayout = editModel.CamLayoutInfo.CamLayoutList[0];
                foreach (var item in currentCamLayout.MaskingHistory)
                {
                    ExecuteResult executeResult = new ExecuteResult();

                    // The position decides the label: entry 0 is the original state, later entries
                    // are attempts.
                    int index = currentCamLayout.MaskingHistory.IndexOf(item);
                    // The original entry has no result, so "---" is shown instead of OK.
                    if (index == 0)
                    {
                        executeResult.Date = item.UpdateTime;
                        executeResult.Name = LanguageUtils.GetLanguageText("O_CA_GB_Adjust_Original");
                        executeResult.Result = "---";
                    }
                    else
                    {
                        // The word "Attempt" is removed from the stored name and the rest appended
                        // to the localized label; a name "Attempt3" yields "3".
                        string str = item.Name.Replace("Attempt", "");
                        executeResult.Date = item.UpdateTime;
                        executeResult.Name = LanguageUtils.GetLanguageText("O_CA_GB_Adjust_Attempt") + str;
                        executeResult.Result = LanguageUtils.GetLanguageText("GL_OK");
                    }
                    DataGridItemSource.Add(executeResult);
                }
            }
        }

        /// <summary>
        /// 手動幾何補正判定
        /// </summary>
        /// <param name="contentArea"></param>
        private void CheckManualGeometry(ContentsOutlineSimObject contentArea)
        {
            // Both flags are set together; flag breaks the outer loop once a manual geometry file
            // is found.
            bool disabledSVtoArc = false;
            bool flag = false;

            // k counts devices across all layouts, so numbering runs on between layouts: two
            // devices in the first layout and one in the second load projector_01, projector_02
            // and projector_03.
            int k = 0;
            for (int i = 0; i < contentArea.PjLayoutInfo.PjLayoutList.Count; i++)
            {
                for (int j = 0; j < contentArea.PjLayoutInfo.PjLayoutList[i].DevicseID.Count; j++)
                {
                    GeoObjFile geometricCorrectionParameter = null;
                    // The pre-increment makes the first file number 1; LoadFile returns its result
                    // through the out parameter, which stays null when nothing is produced.
                    GeoObjFileUtils.LoadFile(string.Format("{0}\\{1}\\projector_{2:D2}.obj", ProjectManager.GetInstance().GetWorkspace(), contentArea.ObjId, ++k), out geometricCorrectionParameter);

                    // An AutoFlag of 0 marks that projector's geometry as non-automatic; one such
                    // file is enough to stop the scan.
                    if (geometricCorrectionParameter != null && geometricCorrectionParameter.AutoFlag == 0)
                    {
                        disabledSVtoArc = true;
                        flag = true;
                        break;
                    }
                }

                // Leaves the outer loop after the inner break, so at most one warning is shown.
                if (flag)
                {
                    break;
                }
            }


            // The dialog is only informational; preparation continues afterwards.
            if (disabledSVtoArc)
            {
                MessageBoxWindow.ShowDialog(null, LanguageUtils.GetLanguageText("O_CA_M_RS"), LanguageUtils.GetLanguageText("O_CA_M_RS_Msg"), "", "");
            }
        }

        /// <summary>プロパティの変更時ハンドラー</summary>
        /// <param name="e">イベントデータ</param>
        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            // The base call raises the event for bindings before the side effects below.
            base.OnPropertyChanged(e);

            // While IsInit is true, the switch is skipped so internal updates do not trigger
            // device commands.
            if (!IsInit)
            {
                switch (e.PropertyName)
                {
                    // Each change of IsAllEnable pushes the masking mode to every output.
                    case "IsAllEnable":
                        SetMaskEnable(contentArea);
                        break;
                    // Choosing a history row enables restore; this handler never sets
                    // RestoreEnable back to false.
                    case "SelectedHistoryIndex":
                        if (SelectedHistoryIndex >= 0)
                        {
                            RestoreEnable = true;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// マスキング調整実行
        /// </summary>
        /// <param name="obj"></param>
        [RelayCommand]
        public void Apply(object obj)
        {
            // The work delegate overwrites result with the controller's return code.
            int result = 0;
            // Without a selected camera the command returns silently.
            if (string.IsNullOrEmpty(SelectCameraID))
            {
                return;
            }
            #region エラー処理を追加
            try
            {
                if (null == contentArea)
                {
                    throw new InvalidOperationException(DebugInfo.FormatMessage("contentArea is null"));
                }
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
                return;
            }
            #endregion

            // The adjustment and its report run inside the progress dialog with the localized
            // running title and message.
            ProgressBarWindow.ShowDialog(null, () =>
            {
                if (result == 0)
                {
                    // On success the controller is expected to have appended a new entry to
                    // MaskingHistory, which the next line refers to.
                    result = _simAdjustController.ExecuteMaskingOnsite(SelectCameraID);
                    // Sends the index of the newest history entry as a string, e.g. "3" when the
                    // history now holds four entries; it is sent right after the call, whatever
                    // code it returned.
                    WeakReferenceMessenger.Default.Send((contentArea.CamLayoutInfo.CamLayoutList[0].MaskingHistory.Count - 1).ToString(), MessageToken.ContentsSaveMaskHistory);
                }
            }, () =>
            {
                // The same IsInit guard as in preparation turns IsAllEnable on without calling
                // SetMaskEnable, then the history grid is rebuilt.
                if (result == 0)
                {
                    IsInit = true;
                    IsAllEnable = true;
                    IsInit = false;
                    RefreshHistoryView();
                    MessageBoxWindow.ShowDialog(null, MessageBoxWindow.IconType.Success, LanguageUtils.GetLanguageText("O_CA_M_Completed"), "", "", "");
                }
                else
                {
                    switch (result)
                    {
                        case 2001:
                            MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_ReadGeoInfoErrorCode, "", "");
                            break;
                        case 2002:
                            MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_ReadPointcsvErrorCode, "", "");
                            break;
                        case 2004:
                            MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_GeoCorrectErrorCode, "", "");
                            break;
                        default:
                            MessageBoxWindow.ShowDialog(null, MessageBoxWindow.IconType.Error, LanguageUtils.GetLanguageText("O_CA_M_NotComleted"), "", "", "");
                            break;
                    }
                }
            }, LanguageUtils.GetLanguageText("O_CA_M_Running"), LanguageUtils.GetLanguageText("O_CA_M_Running_Msg"), false);
            // Runs after the dialog whatever the result, making the newest history entry the
            // selected one; with an empty history this stores -1.
            contentArea.CamLayoutInfo.CamLayoutList[0].MaskSelectHistoryIndex = contentArea.CamLayoutInfo.CamLayoutList[0].MaskingHistory.Count - 1;
        }

        /// <summary>
        /// 前回の調整に復元（指定回時点へ復元）
        /// </summary>
        [RelayCommand]
        void Restore()
        {
            // Any non-zero code from the controller is reported as a failed restore.
            int result = -1; //処理実行結果
            if (string.IsNullOrEmpty(SelectCameraID) || SelectedHistoryIndex < 0)
                return;

            // Reloaded by ObjectId so the restore works on the current stored object, replacing
            // the field used by other members.
            contentArea = IIAController.Controller.MasterDataManager.Default.GetObject(ObjectId) as ContentsOutlineSimObject;
            #region エラー処理を追加
            try
            {
                if (null == contentArea)
                {
                    throw new InvalidOperationException(DebugInfo.FormatMessage("contentArea is null"));
                }
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
                return;
            }
            #endregion

            // 必要数無い場合は終了する
            if (contentArea.CamLayoutInfo.CamLayoutList[0].MaskingHistory.Count <= 0)
                return;

            // The controller receives the camera id and the selected history position.
            ProgressBarWindow.ShowDialog(null, () =>
            {
                // The result is only reported; the steps after the dialog run either way.
                result = _simAdjustController.ExecuteMaskingOnsiteRestore(SelectCameraID, SelectedHistoryIndex);
            }, () =>
            {
                if (result == 0)
                {
                    MessageBoxWindow.ShowDialog(null, MessageBoxWindow.IconType.Success, LanguageUtils.GetLanguageText("O_CA_M_Completed"), "", "", "");
                }
                else
                {
                    MessageBoxWindow.ShowDialog(null, MessageBoxWindow.IconType.Error, LanguageUtils.GetLanguageText("O_CA_M_Msg_RestoreFailed"), "", "", "");
                }
            }, LanguageUtils.GetLanguageText("O_CA_M_Running"), LanguageUtils.GetLanguageText("O_CA_M_Running_Msg"), false);
            // Records the chosen entry as selected so Apply and later visits see the same index.
            contentArea.CamLayoutInfo.CamLayoutList[0].MaskSelectHistoryIndex = SelectedHistoryIndex;
            // Refills the bound mask list from the chosen entry before other views are told about
            // it.
            InitMaskList(SelectedHistoryIndex);
            // Broadcasts the chosen index as a string under ContentsShowMaskHistory.
            WeakReferenceMessenger.Default.Send(SelectedHistoryIndex.ToString(), Messager.MessageToken.ContentsShowMaskHistory);
        }

        /// <summary>
        /// マスクの情報保存
        /// </summary>
        public void SaveMaskHistory(int historyIndex)
        {
            #region エラー処理を追加
            // Both contentArea and the floating panel are required; either being null logs and
            // returns without changing history.
            string destDirPath = null;
            try
            {
                if (null == contentArea)
                {
                    throw new InvalidOperationException(DebugInfo.FormatMessage("contentArea is null"));
                }
                // maskingAdjustPanel is not set in this class, so callers must assign it first.
                if (null == maskingAdjustPanel)
                {
                    throw new InvalidOperationException(DebugInfo.FormatMessage("maskingAdjustPanel is null"));
                }
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
                return;
            }
            #endregion
            // destDirPath is computed but only the history count check follows.
            destDirPath = String.Format("{0}\\{1}", ProjectManager.GetInstance().GetWorkspace(), contentArea.ObjId);
            // An empty history has no entry to update; historyIndex must otherwise be below the
            // history count.
            if (contentArea.CamLayoutInfo.CamLayoutList[0].MaskingHistory.Count == 0)
                return;

            // The entry is modified in place, so the stored history object changes directly.
            MaskAdjustData maskAdjustData = contentArea.CamLayoutInfo.CamLayoutList[0].MaskingHistory[historyIndex].MaskAdjustData;

            // Must run before the canvas walk: it rebuilds the entry's MaskList from the bound
            // MaskList, and the walk below fills in geometry on those rebuilt items by guid.
            UpdateMaskAdjustData(maskAdjustData);

            // Each child's Tag must hold the guid of its mask; children whose guid has no matching
            // entry are ignored.
            foreach (var child in maskingAdjustPanel.m_Canvas.Children)
            {
                if (child is System.Windows.Shapes.Ellipse)
                {
                    System.Windows.Shapes.Ellipse Ellipse = (System.Windows.Shapes.Ellipse)child;

                    double left = Canvas.GetLeft(Ellipse);
                    double top = Canvas.GetTop(Ellipse);
                    int zIndex = Panel.GetZIndex(Ellipse);

                    System.Windows.Shapes.Ellipse newEllipse = new System.Windows.Shapes.Ellipse();
                    newEllipse.Width = Ellipse.Width;
                    newEllipse.Height = Ellipse.Height;
                    newEllipse.Fill = Ellipse.Fill;
                    newEllipse.Visibility = Ellipse.Visibility;

                    // Ellipses store position, z-order and size; Tag must be non-null because
                    // ToString is called on it.
                    MaskDataModel existingMask = maskAdjustData.MaskList.Where(c => c.guid.Equals(Ellipse.Tag.ToString())).FirstOrDefault();
                    if (existingMask != null)
                    {
                        existingMask.left = left;
                        existingMask.top = top;
                        existingMask.zIndex = zIndex;
                        existingMask.width = Ellipse.Width;
                        existingMask.height = Ellipse.Height;
                    }
                }
                else if (child is System.Windows.Controls.Image)
                {
                    System.Windows.Controls.Image image = (System.Windows.Controls.Image)child;

                    // The background image is tagged "Default" and is not a mask, so it is
                    // skipped.
                    if (!"Default".Equals(image.Tag))
                    {
                        double left = Canvas.GetLeft(image);
                        double top = Canvas.GetTop(image);
                        int zIndex = Panel.GetZIndex(image);

                        // Images store the same fields as ellipses: position, z-order and size.
                        MaskDataModel existingMask = maskAdjustData.MaskList.Where(c => c.guid.Equals(image.Tag.ToString())).FirstOrDefault();

                        if (existingMask != null)
                        {
                            existingMask.left = left;
                            existingMask.top = top;
                            existingMask.zIndex = zIndex;
                            existingMask.width = image.Width;
                            existingMask.height = image.Height;
                        }
                    }
                }
                else if (child is Controls.CubicBezierPolygon)
                {
                    // Bezier polygons store position, z-order and both point sets instead of a
                    // size.
                    Controls.CubicBezierPolygon cubicBezierPolygon = (Controls.CubicBezierPolygon)child;
                    if (cubicBezierPolygon != null)
                    {
                        double left = Canvas.GetLeft(cubicBezierPolygon);
                        double top = Canvas.GetTop(cubicBezierPolygon);
                        int zIndex = Panel.GetZIndex(cubicBezierPolygon);

                        MaskDataModel existingMask = maskAdjustData.MaskList.Where(c => c.guid.Equals(cubicBezierPolygon.Tag.ToString())).FirstOrDefault();

                        if (existingMask != null)
                        {
                            // Points are truncated to int by the cast, so 12.7 becomes 12.
                            ObservableCollection<System.Drawing.Point> PointCollection = new ObservableCollection<System.Drawing.Point>();
                            foreach (var item in cubicBezierPolygon.PointCollection)
                            {
                                // Each curve point becomes a System.Drawing.Point; fractional
                                // positions are lost on save.
                                PointCollection.Add(new System.Drawing.Point((int)item.X, (int)item.Y));
                            }
                            ObservableCollection<System.Drawing.Point> ContrlPointCollection = new ObservableCollection<System.Drawing.Point>();
                            foreach (var item in cubicBezierPolygon.ContrlPointCollection)
                            {
                                ContrlPointCollection.Add(new System.Drawing.Point((int)item.X, (int)item.Y));
                            }
                            existingMask.left = left;
                            existingMask.top = top;
                            existingMask.zIndex = zIndex;
                            existingMask.PointCollection = PointCollection;
                            existingMask.ContrlPointCollection = ContrlPointCollection;
                        }
                    }
                    else
                    {
                        #region エラー処理を追加
                        try
                        {
                            throw new InvalidOperationException(DebugInfo.FormatMessage("cubicBezierPolygon is null"));
                        }
                        catch (InvalidOperationException ex)
                        {
                            LogUtils.Error(ex);
                        }
                        #endregion
                    }
                }
            }
        }

        /// <summary>
        /// マスクの情報を更新
        /// </summary>
        /// <param name="maskAdjustData"></param>
        private void UpdateMaskAdjustData(MaskAdjustData maskAdjustData)
        {
            // Clearing first means entries removed from the bound list disappear from the history
            // entry as well.
            maskAdjustData.MaskList.Clear();

            // Only the non-geometric fields are copied here; position, size and points are filled
            // later from the canvas.
            foreach (var item in MaskList)
            {
                MaskDataModel maskdata = new MaskDataModel
                {
                    zIndex = item.ZIndex,
                    countIndex = item.CountIndex,
                    filepath = item.Filepath,
                    guid = item.Guid,
                    isEnable = item.IsEnable,
                    isGradation = item.IsGradation,
                    gradationValue = item.GradationValue,
                    isInvert = item.IsInvert,
                    type = item.Type
                };
                maskAdjustData.MaskList.Add(maskdata);
            }
        }

        /// <summary>
        /// 各出力のマスキング有効／無効を設定
        /// </summary>
        /// <param name="contentArea"></param>
        private void SetMaskEnable(ContentsOutlineSimObject contentArea)
        {
            // With a null content area no device receives a command.
            if (contentArea != null)
            {
                for (var i = 0; i < contentArea.PjLayoutInfo.PjLayoutList.Count; i++)
                {
                    // Layouts without devices are skipped.
                    if (contentArea.PjLayoutInfo.PjLayoutList[i].DevicseID.Count <= 0)
                    {
                        continue;
                    }
                    // Only the first device of each layout receives the masking mode command.
                    var fmpId = contentArea.PjLayoutInfo.PjLayoutList[i].DevicseID[0];
                    if (!string.IsNullOrWhiteSpace(fmpId))
                    {
                        // The controller and output index for the device come from
                        // GetFmpControllerByOutput and GetFmpOutputIndex.
                        var fmpController = GetFmpControllerByOutput(fmpId);
                        int index = GetFmpOutputIndex(fmpId);
                        IIAPjCmdValueSet cmdValueUpp = default;
                        // The mode value is 1 when all masking is enabled and 0 when disabled.
                        cmdValueUpp.valueIdx = IsAllEnable ? 1 : 0; //All有効or無効
                        // The output index selects which output on that controller is switched.
                        fmpController.SetMaskingMode(index, cmdValueUpp.valueIdx);
                    }
                }
            }
        }
        #endregion

        #region private
        /// <summary>
        /// マスクリストに表示
        /// </summary>
        /// <param name="maskSelectHistoryIndex"></param>
        private void InitMaskList(int maskSelectHistoryIndex)
        {
            #region エラー処理を追加
            // Logs and returns without clearing the list when no content is loaded.
            try
            {
                if (null == contentArea)
                {
                    throw new InvalidOperationException(DebugInfo.FormatMessage("contentArea is null"));
                }
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
                return;
            }
            #endregion

            // Cleared before loading, so a failure below leaves the list empty or partly filled
            // rather than holding the previous entry's masks.
            MaskList.Clear();
            // An invalid index, a missing MaskAdjustData or any other exception ends the copy
            // without an error message.
            try
            {
                // Reads masks from the first camera layout's history entry at the given position.
                foreach (var item in contentArea.CamLayoutInfo.CamLayoutList[0].MaskingHistory[maskSelectHistoryIndex].MaskAdjustData.MaskList)
                {
                    MaskModel maskModel = new MaskModel
                    {
                        ZIndex = item.zIndex,
                        CountIndex = item.countIndex,
                        Filepath = item.filepath,
                        Guid = item.guid,
                        IsEnable = item.isEnable,
                        IsGradation = item.isGradation,
                        GradationValue = item.gradationValue,
                        IsInvert = item.isInvert,
                        Type = item.type
                    };
                    MaskList.Add(maskModel);
                }
            }
            catch
            {
                // Returns quietly on any failure; the finally block still runs.
                return;
            }
            finally
            {
                // Runs on success and failure alike, so the count always matches what was actually
                // added.
                MaskListCount = this.MaskList.Count;
            }
        }

        /// <summary>
        /// 背景用のpngファイルを作成
        /// </summary>
        private void CreateOrigPngFile()
        {
            #region エラー処理を追加
            try
            {
                if (null == contentArea)
                {
                    throw new InvalidOperationException(DebugInfo.FormatMessage("contentArea is null"));
                }
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
                return;
            }
            #endregion
            // Walks every device of every layout, creating a background PNG for FmpOutput devices
            // only.
            for (var i = 0; i < contentArea.PjLayoutInfo.PjLayoutList.Count; i++)
            {
                for (var k = 0; k < contentArea.PjLayoutInfo.PjLayoutList[i].DevicseID.Count; k++)
                {
                    // Devices that do not resolve to an FmpOutput are skipped without logging.
                    var fmpId = contentArea.PjLayoutInfo.PjLayoutList[i].DevicseID[k];
                    // The type check is done here before FMPCreatePngFile fetches the same object
                    // again.
                    if (IIAController.Controller.MasterDataManager.Default.GetObject(fmpId) is FmpOutput)
                    {
                        var fmpController = GetFmpControllerByOutput(fmpId);
                        int index = GetFmpOutputIndex(fmpId);

                        string filePath = String.Format("{0}\\{1}\\", ProjectManager.GetInstance().GetWorkspace(), contentArea.ObjId);

                        // The number comes from the layout position, not the device, so all
                        // devices in one layout share a name: layout 0 gives projector_mask01.png.
                        string filename = string.Format("projector_mask{0:D2}", i + 1) + ".png";

                        System.IO.Directory.CreateDirectory(filePath);
                        // An existing file is kept, so masks already written for this content are
                        // not replaced by a blank background; within one layout only the first
                        // device creates the file.
                        if (!System.IO.File.Exists(filePath + filename))
                        {
                            string OriFileName = string.Format("projector_{0:D2}", i + 1) + ".png";
                            // The device id, folder and file name are passed on; the image size
                            // comes from that device's resolution.
                            FMPCreatePngFile(contentArea.PjLayoutInfo.PjLayoutList[i].DevicseID[k], filePath, filename);
                        }
                    }
                }
            }
        }

        private void FMPCreatePngFile(string deviceId, string filePath, string filename)
        {
            // Looked up again by id; a non-FmpOutput id goes to the logging branch instead.
            var fmpOutput = IIAController.Controller.MasterDataManager.Default.GetObject(deviceId) as FmpOutput;

            // With no FmpOutput for the id, nothing is written and the case is only logged.
            if (fmpOutput != null)
            {

                // The PNG is sized to the device's configured resolution.
                int Width = fmpOutput.FmpInfo.ResolutionInfo.Width;
                int Height = fmpOutput.FmpInfo.ResolutionInfo.Height;


                // 空の32ビットRGBビットマップを作成する
                using (var bitmap = new System.Drawing.Bitmap(Width, Height, System.Drawing.Imaging.PixelFormat.Format32bppRgb))
                {
                    // ビットマップを白で塗りつぶす
                    using (var graphics = System.Drawing.Graphics.FromImage(bitmap))
                    {
                        // The whole bitmap is filled with white.
                        graphics.Clear(System.Drawing.Color.White);
                    }

                    String nPath = "";
                    System.IO.Directory.CreateDirectory(filePath);
                    // filePath is expected to end with a backslash, since the name is appended
                    // directly.
                    nPath = filePath + filename;

                    // ビットマップをPNG形式で保存する
                    bitmap.Save(nPath, System.Drawing.Imaging.ImageFormat.Png);


                }
            }
            else
            {
                #region エラー処理を追加
                try
                {
                    throw new InvalidOperationException(DebugInfo.FormatMessage("fmpOutput is null"));
                }
                catch (InvalidOperationException ex)
                {
                    LogUtils.Error(ex);
                }
                #endregion

            }
        }

        #endregion
    }
}
