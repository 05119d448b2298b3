/*
 * A base view model for property pages that keeps a page in step with the currently selected
 * object and writes per-output geometry (OBJ) and blank PNG files for content layouts. Setting
 * IsActive in the constructor activates the page, which subscribes it to messenger tokens for the
 * selected object, language changes and undo traffic; deactivation removes those subscriptions.
 * Transform undo works as a pair of calls: CreateTransformUndoHistory captures the old position,
 * rotation or scale before an edit, and AddTransformUndoHistory captures the new value and pushes
 * the record. The file helpers walk every device in every layout row, find its controller or
 * resolution through the master data, and share CommonGlobal.IsFMPDownload as a flag that reports
 * whether any file was written.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using log4net;
using LorviZa.Common;
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.Models;
using LorviZa.Service;
using LorviZa.Utilities;
using LorviZa.ViewModels.Messager;
using LorviZa.ViewModels.Pages.Object;
using LorviZa.ViewModels.Pages.Object.Device.Camera;
using LorviZa.ViewModels.Pages.Object.Device.FMP;
using LorviZa.ViewModels.Pages.Object.LedDisplay;
using LorviZa.ViewModels.Pages.Object.Light;
using LorviZa.ViewModels.Pages.Object.Stage;
using LorviZa.ViewModels.Pages.Object.Structure;
using LorviZa.ViewModels.Pages.Object.Structure.Cube;
using LorviZa.ViewModels.Pages.Object.Structure.Diagram;
using LorviZa.ViewModels.Pages.Object.Structure.Human;
using LorviZa.ViewModels.Pages.Object.Structure.Plane;
using LorviZa.ViewModels.Pages.Object.Structure.Pyramid;
using LorviZa.ViewModels.Pages.Object.Structure.Screen;
using LorviZa.IntegratedImageAdjust;
using LorviZa.ViewModels.MultiControl;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using IIAController.Controller;
using GarvoLio.Data;
using GarvoLio;

namespace LorviZa.ViewModels.Common
{
    public partial class BasePageViewModel : ObservableRecipient, IDataMonitoring
    {
        /// <summary>
        /// Pending undo record shared by the Create/Add pair: CreateTransformUndoHistory fills the
        /// old value before an edit, and AddTransformUndoHistory reads Operate from it, fills the
        /// new value and pushes it. It is null when the object could not be found.
        /// </summary>
        public TransformUndoHistory undoHistory;
        // 父页面更新文本
        public Action? UpdateLangText;
        /// <summary>
        /// Page types that are not subscribed to UndoHistory messages when activated and not
        /// unsubscribed when deactivated. The lookup uses the exact runtime type from GetType(), so
        /// a class derived from a listed type is not excluded. Such pages can still subscribe
        /// explicitly through SimRegisterUndoAction.
        /// </summary>
        public static readonly HashSet<Type> ExcludedTypes = new()
        {
            typeof(LightTransformPageViewModel),
            typeof(Camera3DTransformPageViewModel),
            typeof(Pages.Object.TransformPageViewModel),
            typeof(TransformExpandConePageViewModel),
            typeof(TransformExpandCubePageViewModel),
            typeof(TransformExpandCylinderPageViewModel),
            typeof(TransformExpandDiagramPageViewModel),
            typeof(TransformExpandHumanPageViewModel),
            typeof(TransformPageViewModel),
            typeof(TransformExpandPlanePageViewModel),
            typeof(TransformExpandPyramidPageViewModel),
            typeof(TransformExpandScreenPageViewModel),
            typeof(TransformExpandSpherePageViewModel),
            typeof(TransformExpandTorusPageViewModel),
            typeof(MediaProcTransformPageViewModel),
            typeof(ContentAreaProjectorTransformPageViewModel),
            typeof(ContentAreaFMPTransformPageViewModel),
            typeof(StagePropertyPageViewModel),
            typeof(LedDisplayTransformPageViewModel),
            typeof(MultiControlTransformPageViewModel) };

        /// <summary>
        /// 对象Id
        /// </summary>
        [ObservableProperty]
        private string _objectId = string.Empty;

        /// <summary>
        /// Overrides of UpdateShowData called from here run before the derived constructor body, so
        /// they must not depend on state that constructor sets; field initializers of the derived
        /// class have already run by then.
        /// </summary>
        public BasePageViewModel()
        {
            // Set before IsActive so that property changes raised during activation and the first
            // UpdateShowData pass while the page still counts as initializing.
            this.IsInit = true;
            // On an ObservableRecipient, setting IsActive to true calls OnActivated, so every
            // messenger registration below is in place once the constructor returns.
            IsActive = true;
            this.IsEdited = false;
            // 应用右attribute框的oject类型到其他页面
            RightFloatingWindowViewModel rightFloatViewModel = App.GetService<RightFloatingWindowViewModel>();
            // Stays empty when the service is unavailable or nothing is selected; in that case
            // UpdateShowData is not called and ObjectId keeps its empty default.
            string objId = string.Empty;
            if (rightFloatViewModel != null)
            {
                objId = rightFloatViewModel.ShowDeviceId;
                if (!string.IsNullOrEmpty(objId))
                {
                    // Syncs a newly created page with the object already shown in the right
                    // floating window, so it does not wait for the next
                    // RightFloatingWinCurrentPageUpdate message.
                    this.UpdateShowData(objId);
                }
            }
        }
        /// <summary>
        /// 刷新右上角显示数据
        /// </summary>
        [RelayCommand]
        public virtual void InitShowData(object obj)
        {
        }
        /// <summary>
        /// 是否初始化状态
        /// </summary>
        public bool IsInit { get; set; }
        /// <summary>
        /// 是否编辑操作
        /// </summary>
        public bool IsEdited { get; private set; }
        /// <summary>
        /// 当属性发生变化时
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (!this.IsInit)
            {
                var lstProperty = typeof(BasePageViewModel).GetProperties().ToList();
                PropertyInfo? proper = lstProperty.Find(p => p.Name == e.PropertyName);
            }

            base.OnPropertyChanged(e);
        }
        /// <summary>
        /// 当页面激活时
        /// </summary>
        protected override void OnActivated()
        {
            // The handlers receive the recipient as o instead of capturing this, so the
            // weak-reference messenger does not keep the page alive.
            base.OnActivated();
            // The message payload is an object id, and it goes through the same virtual
            // UpdateShowData path that the constructor uses.
            WeakReferenceMessenger.Default.Register<BasePageViewModel, string, string>(this
                , MessageToken.RightFloatingWinCurrentPageUpdate, (o, m) => {
                    o.UpdateShowData(m);
                });
            WeakReferenceMessenger.Default.Register<BasePageViewModel, string, string>(this
                , MessageToken.SettingUpdateLangText, (o, m) => {
                    o.NeedUpdateLangText();
                });
            // The messenger rejects a second registration of the same recipient and message type,
            // so the IsRegistered check covers pages that already subscribed through
            // SimRegisterUndoAction.
            if (!ExcludedTypes.Contains(GetType()))
            {
                if (!WeakReferenceMessenger.Default.IsRegistered<UndoHistory>(this))
                {
                    WeakReferenceMessenger.Default.Register<BasePageViewModel, UndoHistory>(this, (recipient, message) => 
                    {
                        recipient.OnUndoCallback(recipient, message);
                    });
                }
            }
            // Registered for every page type, excluded or not, so the OnChangeUndoHistory override
            // runs whenever the undo list changes.
            WeakReferenceMessenger.Default.Register<BasePageViewModel, string, string>(this
                , MessageToken.ChangeUndoHistory, (o, m) =>
                {
                    o.OnChangeUndoHistory();
                });
        }

        protected override void OnDeactivated()
        {
            // Each string-token registration made in OnActivated is removed here by the same
            // token.
            base.OnDeactivated();
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.RightFloatingWinCurrentPageUpdate);
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.SettingUpdateLangText);
            // Mirrors the activation rule: only non-excluded types are unsubscribed here, so an
            // excluded page that subscribed through SimRegisterUndoAction stays subscribed after
            // deactivation.
            if (!ExcludedTypes.Contains(GetType()))
            {
                WeakReferenceMessenger.Default.Unregister<UndoHistory>(this);
            }
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.ChangeUndoHistory);
        }

        /// <summary>
        /// 界面数据更新
        /// </summary>
        /// <param name="strObjId"></param>
        public virtual void UpdateShowData(string strObjId)
        {
            // Assigning the generated ObjectId property raises PropertyChanged. Derived overrides
            // that call this base method keep ObjectId, which the undo helpers use, in line with
            // the selection.
            this.ObjectId = strObjId;
        }
        /// <summary>
        /// 界面切换编辑判断
        /// </summary>
        /// <returns></returns>
        public virtual bool CheckCanbeClose()
        {
            // Answers true by default, so a page with no override never blocks a page switch.
            return true;
        }

        /// <summary>
        /// 通过输出设备Id获取Controller
        /// </summary>
        /// <param name="outputObjectId"></param>
        /// <returns></returns>
        public FmpController GetFmpControllerByOutput( string outputObjectId)
        {
            // Returns a newly constructed controller rather than null when the id is not an
            // FmpOutput or its parent is not an FmpObject, so callers can call it without a null
            // check.
            FmpController controller = new FmpController();
            FmpOutput? output = MasterDataManager.Default.GetObject(outputObjectId) as FmpOutput;
            if (output != null)
            {
                FmpObject? fmpObj = MasterDataManager.Default.GetObject(output.ParentId) as FmpObject;
                if (fmpObj != null)
                {
                    // Controllers are looked up by the parent FMP object's id, so every output of
                    // one FMP shares that FMP's controller.
                    controller = (FmpController)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.FmpController, fmpObj.ObjId);
                }
            }

            return controller;
        }

        /// <summary>
        /// 取得FMP输出实际输出ID
        /// </summary>
        /// <param name="outputObjectId"></param>
        /// <returns></returns>
        public int GetFmpOutputIndex(string outputObjectId )
        {
            // Returns -1 when the output or its parent cannot be resolved or the id is not in the
            // list.
            int nRet = -1;
            FmpOutput? output = MasterDataManager.Default.GetObject(outputObjectId) as FmpOutput;
            if (output != null)
            {
                FmpObject? fmpObj = MasterDataManager.Default.GetObject(output.ParentId) as FmpObject;
                if (fmpObj != null)
                {
                    // Scans the parent's first OutputNum slots for the first slot that matches.
                    // Example: FmpOutputs = [a, b, c], OutputNum = 3, id b gives 1. OutputNum must
                    // not be larger than FmpOutputs, or the indexer throws.
                    for (int i = 0; i < fmpObj.OutputNum; i++)
                    {
                        if (fmpObj.FmpOutputs[i] == outputObjectId)
                        {
                            nRet = i;
                            break;
                        }
                    }
                }
            }
            return nRet;

        }
        /// <summary>
        /// 通过投影机ID取得Controller
        /// </summary>
        public ProjectorController GetProjectorControllerById(string pObjectId)
        {
            ProjectorController controller = new ProjectorController();
            ProjectorObject? objProj = MasterDataManager.Default.GetObject(pObjectId) as ProjectorObject;
            if (objProj != null)
            {
                controller = (ProjectorController)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, objProj.ObjId);
            }
            return controller;
        }

        /// <summary>
        /// 下载全部Fmp Output的Obj
        /// </summary>
        /// <returns></returns>
        public int DownloadAllContentsObjFile(ContentsOutlineObject contentsOutlineObject)
        {
            // Every path returns 0; callers learn whether anything was written through
            // CommonGlobal.IsFMPDownload.
            int nRet = 0;            
            // The flag is reset first, so afterwards it is true only if this call wrote at least
            // one file.
            CommonGlobal.IsFMPDownload = false;
            for (int i = 0; i < contentsOutlineObject.PjLayoutInfo.PjLayoutList.Count; i++)
            {
                for (int j = 0; j < contentsOutlineObject.PjLayoutInfo.PjLayoutList[i].DevicseID.Count; j++)
                {
                    string deviceId = contentsOutlineObject.PjLayoutInfo.PjLayoutList[i].DevicseID[j];
                    // Only FMP outputs are handled; any other device id in a layout row is
                    // skipped.
                    if (MasterDataManager.Default.GetObject(deviceId) is FmpOutput)
                    {
                        FmpController fmpController = GetFmpControllerByOutput(deviceId);

                        // The zero-based slot found here selects which output's data the
                        // controller downloads.
                        int nOutputIndex = GetFmpOutputIndex(deviceId);

                        IIAFmpCgiContent? resultContent = new IIAFmpCgiContent();

                        // Only the first entry of FmpCgiDataList is written to disk. A null result
                        // or an empty list skips this output without an error.
                        resultContent = fmpController.DownloadData(nOutputIndex, 1);
                        if (resultContent != null && resultContent.FmpCgiDataList.Count() > 0)
                        {
                            byte[] byteData = new byte[resultContent.FmpCgiDataList[0].Data.Length];
                            string strFileName = "manual_Geo.obj";
                            // The folder path is joined to the file name by plain concatenation,
                            // so it must already end with a separator.
                            string strPath = ProjectManager.GetInstance().GetFmpspaceById(deviceId);
                            Directory.CreateDirectory(strPath);
                            strPath += strFileName;

                            // An existing manual_Geo.obj is left as it is, so a download never
                            // replaces geometry already in the output's folder.
                            if (!File.Exists(strPath))
                            {
                                // Create a stream containing your data
                                using (var stream = new MemoryStream(resultContent.FmpCgiDataList[0].Data))
                                {
                                    // Copy stream to file stream
                                    using (var fileStream = new FileStream(strPath, FileMode.OpenOrCreate, FileAccess.Write))
                                    {
                                        stream.Position = 0;
                                        stream.CopyTo(fileStream);
                                        CommonGlobal.IsFMPDownload = true;
                                    }
                                }

                            }
                        }

                    }
                }
            }
            return nRet;
        }

        /// <summary>
        /// 创建全部Fmp Output的Obj
        /// </summary>
        /// <returns></returns>
        public int DownloadAllContentsObjFile(ContentsOutlineSimObject contentsOutlineObject, bool blnManualMode = true)
        {
            // Unlike the overload above, nothing is downloaded here: each output gets a default
            // OBJ built from the shared vertex, UV and face tables. This overload also always
            // returns 0.
            int nRet = 0;
            CommonGlobal.IsFMPDownload = false;
            (double x, double y, double z)[] VertexValue = new (double x, double y, double z)[1];
            (double x, double y)[] UvValue = new (double x, double y)[1];
            (string, string, string, string)[] FValue = new (string, string, string, string)[1];
            // The tables are built once and reused for every output, so every file written in this
            // call has the same geometry and differs only in the projector size line.
            Utilities.Utilities.initVVT(out VertexValue, out UvValue);
            Utilities.Utilities.initF(out FValue);

            for (int i = 0; i < contentsOutlineObject.PjLayoutInfo.PjLayoutList.Count; i++)
            {
                for (int j = 0; j < contentsOutlineObject.PjLayoutInfo.PjLayoutList[i].DevicseID.Count; j++)
                {
                    string deviceId = contentsOutlineObject.PjLayoutInfo.PjLayoutList[i].DevicseID[j];
                    if (MasterDataManager.Default.GetObject(deviceId) is FmpOutput)
                    {
                        FmpController fmpController = GetFmpControllerByOutput(deviceId);

                        int nOutputIndex = GetFmpOutputIndex(deviceId);

                        {
                            string strFileName = string.Empty;
                            string strPath = string.Empty;
                            // Manual mode writes manual_Geo.obj into the output's own simulation
                            // folder. Otherwise files go to workspace\<ObjId>\ and are named by
                            // layout row, so for i = 0 the file is projector_01.obj.
                            if (blnManualMode)
                            {
                                strFileName = "manual_Geo.obj";

                                strPath = ProjectManager.GetInstance().GetSimFmpspaceById(deviceId);
                            }
                            else
                            {
                                strPath = ProjectManager.GetInstance().GetWorkspace() + @"\" + contentsOutlineObject.ObjId + @"\";

                                // The number depends only on the row i and not on j, so a second
                                // output in the same row finds the file already there and writes
                                // nothing, not even its PNG.
                                strFileName = @"projector_" + $"{i + 1:D2}" + ".obj";
                            }

                            Directory.CreateDirectory(strPath);
                            string strFilePath = strPath + strFileName;
                            // Existing files are kept. Both the OBJ and, outside manual mode, the
                            // PNG are created only when the OBJ is absent.
                            if (!File.Exists(strFilePath))
                            {
                                #region 創建obj檔
                                // The null-forgiving cast relies on the `is FmpOutput` check
                                // above; the output's resolution becomes the #projectorsize
                                // header.
                                int outputWidth = ((FmpOutput)MasterDataManager.Default.GetObject(deviceId)!).FmpInfo.ResolutionInfo.Width;
                                int outputHeight = ((FmpOutput)MasterDataManager.Default.GetObject(deviceId)!).FmpInfo.ResolutionInfo.Height;
                                try
                                {
                                    List<string> lstStrarray = new List<string>();
                                    // Header lines come before the v, vt and f records. Doubles
                                    // such as 1920.00 are concatenated through ToString, so they
                                    // appear as "1920" and "0", formatted with the current
                                    // culture.
                                    lstStrarray.Add("#auto " + 0 );
                                    lstStrarray.Add("#projectorsize " + outputWidth + " " + outputHeight);
                                    lstStrarray.Add("#projectorposition " + 0 + " " + 0);
                                    lstStrarray.Add("#projectorrotation " + 0);
                                    lstStrarray.Add("#contentsize " + 1920.00 + " " + 1080.00);
                                    lstStrarray.Add("#contentposition " + 0.00 + " " + 0.00);
                                    lstStrarray.Add("#contentrotation " + 0);
                                    lstStrarray.Add("#horizontalflip " + 0);
                                    lstStrarray.Add("#verticalflip " + 0);

                                    // Vertex and UV values are written with six decimals, for
                                    // example 0.5 becomes 0.500000. Each face line joins four
                                    // index strings taken from FValue as they stand.
                                    for (int index = 0; index < VertexValue.Length; index++)
                                    {
                                        lstStrarray.Add("v " + VertexValue[index].x.ToString("0.000000") + " " + VertexValue[index].y.ToString("0.000000") + " " + VertexValue[index].z.ToString("0.000000"));
                                    }
                                    for (int index = 0; index < UvValue.Length; index++)
                                    {
                                        lstStrarray.Add("vt " + UvValue[index].x.ToString("0.000000") + " " + UvValue[index].y.ToString("0.000000"));
                                    }

                                    for (int index = 0; index < FValue.Length; index++)
                                    {
                                        lstStrarray.Add("f " + FValue[index].Item1 + " " + FValue[index].Item2 + " " + FValue[index].Item3 + " " + FValue[index].Item4);
                                    }

                                    // WriteAllLines creates or overwrites the file. The flag is
                                    // set only after the write succeeds.
                                    File.WriteAllLines(strFilePath, lstStrarray);
                                    CommonGlobal.IsFMPDownload = true;
                                }
                                catch (Exception)
                                {

                                }
                                #endregion
                                // The PNG goes into the same folder, with the same number as the
                                // OBJ.
                                if (!blnManualMode)
                                {
                                    // 建立png文件
                                    string strNewFileName = @"projector_" + $"{i + 1:D2}" + ".png";
                                    FMPCreatePngFile(contentsOutlineObject.PjLayoutInfo.PjLayoutList[i].DevicseID[j], strPath, strNewFileName);
                                }
                            }
                        }

                    }
                }
            }
            return nRet;
        }

        /// <summary>
        /// Draws a white 32-bit image at the projector's resolution. If the id is not a
        /// ProjectorObject, the error is logged and the fallback size of 1920x1080 is used.
        /// </summary>
        private void CreatePngFile(string deviceId, string filePath, string filename)
        {
            ProjectorObject? projectorObj = MasterDataManager.Default.GetObject(deviceId) as ProjectorObject;
            int width = 1920;
            int height = 1080;

            try
            {
                if (projectorObj == null)
                {
                    // Thrown and caught within this method, only so that it goes through the log
                    // path; the image is still created at the fallback size.
                    throw new InvalidOperationException("BasePageViewModel.cs CreatePngFile projectorObj is null");
                }
                else
                {
                    // The resolution is truncated to int. Bitmap throws for a zero or negative
                    // width or height, so the projector info must hold positive values.
                    width = (int)projectorObj.ProjectorInfo.ResolutionWidth;
                    height = (int)projectorObj.ProjectorInfo.ResolutionHeight;
                }
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex, null);

            }

            using (Bitmap bmp = new Bitmap(width, height, PixelFormat.Format32bppRgb))
            {
                // Graphics 物件讓我們可以操作影像
                using (Graphics g = Graphics.FromImage(bmp))
                {
                    // 進行你的繪圖操作，例如清除背景
                    g.Clear(Color.White);
                }

                Directory.CreateDirectory(filePath);
                string strPath = filePath + filename;
                // Save overwrites an existing file, so the PNG is rewritten on every call that
                // reaches this point.
                bmp.Save(strPath, ImageFormat.Png);
            }
        }

        /// <summary>
        /// 画面測体图表創建
        /// </summary>
        /// <param name="deviceId"></param>
        /// <param name="filePath"></param>
        /// <param name="filename"></param>
        private void FMPCreatePngFile(string deviceId, string filePath, string filename)
        {
            // Same steps as CreatePngFile, but the size comes from an FMP output's resolution,
            // with the same 1920x1080 fallback when the id does not resolve to an FmpOutput.
            FmpOutput? fmpObj = MasterDataManager.Default.GetObject(deviceId) as FmpOutput;
            int width = 1920;
            int height = 1080;

            try
            {
                if (fmpObj == null)
                {
                    // Caught a few lines below and only logged; execution continues with the
                    // default size.
                    throw new InvalidOperationException("App.xaml.cs OnStartup version is null");
                }
                else
                {
                    width = fmpObj.FmpInfo.ResolutionInfo.Width;
                    height = fmpObj.FmpInfo.ResolutionInfo.Height;
                }
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex, null);

            }

            using (Bitmap bmp = new Bitmap(width, height, PixelFormat.Format32bppRgb))
            {
                // Graphics 物件讓我們可以操作影像
                using (Graphics g = Graphics.FromImage(bmp))
                {
                    // 佈滿全白的圖
                    g.Clear(System.Drawing.Color.White);
                }

                Directory.CreateDirectory(filePath);
                string strPath = filePath + filename;
                // The folder is created first, so the save does not depend on an earlier call
                // having made it.
                bmp.Save(strPath, ImageFormat.Png);
            }
        }
        /// <summary>
        /// 创建全部投影机的Obj
        /// </summary>
        /// <returns></returns>
        public int DownloadAllPjObjFile(ContentsOutlineSimObject contentsOutlineObject)
        {
            // Handles projector devices only and always returns 0. It does not touch
            // CommonGlobal.IsFMPDownload.
            int nRet = 0;
            (double x, double y, double z)[] VertexValue = new (double x, double y, double z)[1];
            (double x, double y)[] UvValue = new (double x, double y)[1];
            (string, string, string, string)[] FValue = new (string, string, string, string)[1];
            // The projector tables come from initPjVVT/initPjF, separate from the FMP tables, and
            // are shared by every default file in this call.
            Utilities.Utilities.initPjVVT(out VertexValue, out UvValue);
            Utilities.Utilities.initPjF(out FValue);
            for (int i = 0; i < contentsOutlineObject.PjLayoutInfo.PjLayoutList.Count; i++)
            {
                for (int j = 0; j < contentsOutlineObject.PjLayoutInfo.PjLayoutList[i].DevicseID.Count; j++)
                {
                    string deviceId = contentsOutlineObject.PjLayoutInfo.PjLayoutList[i].DevicseID[j];
                    if (MasterDataManager.Default.GetObject(deviceId) is ProjectorObject)
                    {
                        {
                            // A saved manual geometry file for the projector, if it exists, takes
                            // priority over the generated default.
                            string strSrcPath = ProjectManager.GetInstance().SaveFolder + @"\" + "SIM" + @"\" + @"Projector" + @"\" + deviceId  + @"\" + @"manual_Geo_0.obj";
                            string strPath = ProjectManager.GetInstance().GetWorkspace() + @"\" + contentsOutlineObject.ObjId + @"\";
                            // The number counts across rows: 1 + i * PjLayoutNumS + j. With
                            // PjLayoutNumS = 3, row i = 1 and column j = 2 give 6, so the file is
                            // projector_06.obj.
                            string strFileName = @"projector_" + $"{1 + i * contentsOutlineObject.PjLayoutInfo.PjLayoutNumS + j:D2}" + ".obj";

                            Directory.CreateDirectory(strPath);
                            string strFilePath = strPath + strFileName;

                            if (File.Exists(strSrcPath))
                            {
                                // The copy overwrites the target, so a saved manual file always
                                // replaces an earlier default or copy.
                                File.Copy(strSrcPath, strFilePath, true);
                            }
                            else
                            {
                                // With no source file and a target already present, the device is
                                // skipped, and its PNG is not regenerated either.
                                if (File.Exists(strFilePath)) continue;

                                #region 創建obj檔
                                try
                                {
                                    List<string> lstStrarray = new List<string>();
                                    lstStrarray.Add("#auto " + 0);
                                    // Unlike the FMP files, this header carries a #gridsize line,
                                    // and the projector size is fixed rather than read from the
                                    // device.
                                    lstStrarray.Add("#gridsize " + 121 + " " + 76);

                                    lstStrarray.Add("#projectorsize " + 1920.00 + " " + 1080.00);
                                    lstStrarray.Add("#projectorposition " + 0 + " " + 0);
                                    lstStrarray.Add("#projectorrotation " + 0);
                                    lstStrarray.Add("#contentsize " + 1920.00 + " " + 1080.00);
                                    lstStrarray.Add("#contentposition " + 0.00 + " " + 0.00);
                                    lstStrarray.Add("#contentrotation " + 0);
                                    lstStrarray.Add("#horizontalflip " + 0);
                                    lstStrarray.Add("#verticalflip " + 0);

                                    for (int index = 0; index < VertexValue.Length; index++)
                                    {
                                        lstStrarray.Add("v " + VertexValue[index].x.ToString("0.000000") + " " + VertexValue[index].y.ToString("0.000000") + " " + VertexValue[index].z.ToString("0.000000"));
                                    }
                                    for (int index = 0; index < UvValue.Length; index++)
                                    {
                                        lstStrarray.Add("vt " + UvValue[index].x.ToString("0.000000") + " " + UvValue[index].y.ToString("0.000000"));
                                    }

                                    for (int index = 0; index < FValue.Length; index++)
                                    {
                                        lstStrarray.Add("f " + FValue[index].Item1 + " " + FValue[index].Item2 + " " + FValue[index].Item3 + " "  + FValue[index].Item4);
                                    }

                                    // Any exception while building or writing the file is caught
                                    // here, so one failed device does not stop the loop, and the
                                    // PNG is still attempted.
                                    File.WriteAllLines(strFilePath,lstStrarray);
                                }
                                catch (Exception)
                                {

                                }
                                #endregion

                            }

                            // 建立png文件
                            string strNewFileName = @"projector_" + $"{1 + i * contentsOutlineObject.PjLayoutInfo.PjLayoutNumS + j:D2}" + ".png";
                            // Reached after a copy or a fresh write, so the PNG named after the
                            // OBJ is rewritten on each of those paths.
                            CreatePngFile(contentsOutlineObject.PjLayoutInfo.PjLayoutList[i].DevicseID[j], strPath, strNewFileName);

                        }

                    }
                }
            }
            return nRet;
        }


        /// <summary>
        /// 通知界面当前需要更新文本
        /// </summary>
        public virtual void NeedUpdateLangText()
        {
            // Runs on every SettingUpdateLangText message; when no handler is attached, nothing
            // happens.
            UpdateLangText?.Invoke();
        }
        /// <summary>
        /// 设置选中对象为空页面
        /// </summary>
        public void SetSelectedObjectsEmptyPage()
        {
            // Shows the empty page in the right panel, then sends an empty payload on
            // SetToolObjectState so that other listeners update the tool state for the cleared
            // selection.
            PageUtilities.RightPanelNavigatePage("EmptyPage", "", false);
            WeakReferenceMessenger.Default.Send("", MessageToken.SetToolObjectState);
        }
        /// <summary>
        /// undo回调处理
        /// </summary>
        /// <param name="message"></param>
        public virtual int OnUndoCallback(object recipient, UndoHistory message)
        {
            // Default handler for broadcast UndoHistory messages, used by non-excluded pages and
            // any page that called SimRegisterUndoAction; it does nothing and returns 0 unless
            // overridden.
            return 0;
        }
        /// <summary>
        /// 撤销历史记录发生变化时
        /// </summary>
        /// <returns></returns>
        public virtual int OnChangeUndoHistory()
        {
            // Called for every ChangeUndoHistory message on any active page; the default ignores
            // it.
            return 0;
        }
        /// <summary>
        /// 创建元素变形历史记录
        /// </summary>
        /// <param name="operate">操作类型</param>
        public virtual void CreateTransformUndoHistory(TransformOperate operate)
        {
            // While undo is locked, no new record is started and any previous pending record is
            // left unchanged.
            if (UndoUtils.IsLocked())
            {
                return;
            }
            // Must be called before the edit is applied, because it reads the object's current
            // value as the old state.
            this.undoHistory = new()
            {
                ObjId = this.ObjectId,
                OwnerUIParts = this,
                Operate = operate,
            };
            // The cast throws if the id resolves to an object that is not a GeneralObject. An
            // empty or unknown ObjectId clears the pending record instead.
            GeneralObject? obj = (GeneralObject?)MasterDataManager.Default.GetObject(this.ObjectId);
            if (obj is not null)
            {
                switch (operate)
                {
                    // For any other operation the record stays pending with no old value, and
                    // AddTransformUndoHistory later returns without pushing it.
                    default:
                        return;
                    case TransformOperate.Position:
                        // Each case copies X, Y and Z one by one into a new vector, so the record
                        // does not share the object's own instance.
                        this.undoHistory.OldTransformDate = new IIAVector3
                        {
                            X = obj.ConfigInfo.Center.X,
                            Y = obj.ConfigInfo.Center.Y,
                            Z = obj.ConfigInfo.Center.Z,
                        };
                        break;
                    case TransformOperate.Rotation:
                        this.undoHistory.OldTransformDate = new IIAVector3
                        {
                            X = obj.ConfigInfo.Rotation.X,
                            Y = obj.ConfigInfo.Rotation.Y,
                            Z = obj.ConfigInfo.Rotation.Z,
                        };
                        break;
                    case TransformOperate.Scale:
                        this.undoHistory.OldTransformDate = new IIAVector3
                        {
                            X = obj.ConfigInfo.Scaling.X,
                            Y = obj.ConfigInfo.Scaling.Y,
                            Z = obj.ConfigInfo.Scaling.Z,
                        };
                        break;
                }
            }
            else
            {
                this.undoHistory = null;
            }
        }
        /// <summary>
        /// 添加元素变形的撤销历史记录 绑定的数据发生变化时调用
        /// </summary>
        public virtual void AddTransformUndoHistory()
        {
            // Does nothing while undo is locked or when no record is pending, for example when
            // Create was never called or the object was not found.
            if (UndoUtils.IsLocked())
            {
                return;
            }
            if (undoHistory == null)
            {
                return;
            }
            GeneralObject? obj = (GeneralObject?)MasterDataManager.Default.GetObject(this.ObjectId);
            if (obj is not null)
            {
                // The operation stored by CreateTransformUndoHistory decides which property is
                // read now, so both calls must refer to the same ObjectId.
                switch (this.undoHistory.Operate)
                {
                    default:
                        return;
                    case TransformOperate.Position:
                        this.undoHistory.NewTransformDate = new IIAVector3
                        {
                            X = obj.ConfigInfo.Center.X,
                            Y = obj.ConfigInfo.Center.Y,
                            Z = obj.ConfigInfo.Center.Z,
                        };
                        // The record is pushed only after the new value is filled. The field keeps
                        // pointing at it until the next Create call.
                        UndoUtils.Add(this.undoHistory);
                        break;
                    case TransformOperate.Rotation:
                        this.undoHistory.NewTransformDate = new IIAVector3
                        {
                            X = obj.ConfigInfo.Rotation.X,
                            Y = obj.ConfigInfo.Rotation.Y,
                            Z = obj.ConfigInfo.Rotation.Z,
                        };
                        UndoUtils.Add(this.undoHistory);
                        break;
                    case TransformOperate.Scale:
                        this.undoHistory.NewTransformDate = new IIAVector3
                        {
                            X = obj.ConfigInfo.Scaling.X,
                            Y = obj.ConfigInfo.Scaling.Y,
                            Z = obj.ConfigInfo.Scaling.Z,
                        };
                        UndoUtils.Add(this.undoHistory);
                        break;
                }
            }
            else
            {
                // Clears the pending record when the object has vanished since Create was called,
                // so nothing half-filled is pushed.
                this.undoHistory = null;
            }
        }
        /// <summary>
        /// undo回调
        /// </summary>
        public void SimRegisterUndoAction()
        {
            // Subscribes to UndoHistory regardless of ExcludedTypes. The IsRegistered guard avoids
            // a duplicate registration when OnActivated already made one.
            if (!WeakReferenceMessenger.Default.IsRegistered<UndoHistory>(this))
            {
                WeakReferenceMessenger.Default.Register<BasePageViewModel, UndoHistory>(this, (recipient, message) =>
                {
                    recipient.OnUndoCallback(recipient, message);
                });
            }
        }
        /// <summary>
        /// Has no body, so a subscription made by SimRegisterUndoAction ends only when a
        /// deactivation unregisters it or the weak-reference messenger no longer holds the page.
        /// </summary>
        public void SimUnregisterUndoAction()
        {
        }
    }
}
