/*
 * Builds the detection-result view for a projector auto-adjust page and manages the camera
 * snapshot images behind it. The results come from checkpoint.json in the content area's workspace
 * folder. Its nodes are narrowed to one camera by their underscore-separated file names and
 * matched to projector blocks by a block number. Each match becomes a CameraInfoArea in a
 * per-camera AutoAdjustPageContentModel inside CameraInfoOutPutResults, and the matching
 * PjLayout's PjDeviceResultList is rewritten as well. UpdateShowData caches the content object in
 * contents, which the index-based methods rely on. CameraSelection writes Cam###\LoadImage.png,
 * and CameraLayoutShowImage sends that path to the floating window through WeakReferenceMessenger.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using IIAController;
using GarvoLio.Data;
using Newtonsoft.Json;
using LorviZa.Common;
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.ViewModels.Camera;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Contents;
using LorviZa.ViewModels.Messager;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Media;
using Wpf.Ui.Common.Interfaces;
using System.IO;
using IIAController.Controller;
using LorviZa.Extensions;
using LorviZa.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using CameraInfoArea = LorviZa.ViewModels.Camera.CameraInfoArea;

namespace LorviZa.ViewModels
{
    public partial class ContentAreaProjectorAutoAdjustViewModel : BasePageViewModel, INavigationAware
    {
        /// <summary>
        /// Marks a detection entry with the error text key and a fixed colour only when its
        /// CameraID resolves to a non-null master-data object. Entries whose lookup returns null
        /// keep their current text and colour.
        /// </summary>
        private void ErrorCameraLayoutState()
        {
            foreach (var item in AutoAdjustDetectionList)
            {
                CameraObject camera = (CameraObject)IIAController.Controller.MasterDataManager.Default.GetObject(item.CameraID);
                if (camera != null)
                {
                    item.Detection = "O_CA_CL_Reliability_Error";
                    // A new brush is parsed from the hex ARGB string for each marked entry.
                    item.DetectionTextColor = new SolidColorBrush((System.Windows.Media.Color)(System.Windows.Media.ColorConverter.ConvertFromString("#FFF64032")));
                }
            }
        }

        //重新讀取投影格線偵測截圖
        public void RefreshLoadImageCallback(int CameraIndex)
        {
            // The zero-based index is used to regenerate LoadImage.png. The message then carries
            // the one-based number, which is the numbering in the Cam### folder name (index 0
            // becomes "1" and Cam001). The message is sent whether or not CameraSelection
            // succeeded.
            CameraSelection(CameraIndex);
            //Camera畫面窗體
            WeakReferenceMessenger.Default.Send<string, string>((CameraIndex + 1).ToString(), MessageToken.SimCameraLayoutRefreshImage);
        }

        public override void UpdateShowData(string message)   
        {
            // blnInit stays set from here until the last line of this method.
            blnInit = true;
            // The base update runs only for a non-empty message. OnNavigatedTo passes ObjectId as
            // the message.
            if (!String.IsNullOrEmpty(message))
            {
                base.UpdateShowData(message);
            }

            LoadCameraList(null);

            // contents is looked up only while it is null, so later calls keep the object found
            // first. If the object is not a ContentsOutlineSimObject, contents stays null and the
            // rest of the method does nothing.
            if (contents == null)
            {
                var obj = IIAController.Controller.MasterDataManager.Default.GetObject(this.ObjectId);

                if (obj is GarvoLio.Data.ContentsOutlineSimObject)
                {
                    contents = obj as ContentsOutlineSimObject;
                }
            }

            if (contents != null)
            {
                // Contents that are not 3D skip the layout and message updates entirely.
                if (contents.Is3DObject)
                {
                    CameraUnits = contents.CamLayoutInfo.CamLayoutList.Count;

                    // An empty camera layout list is turned into a single 1×1 layout. CameraUnits
                    // is forced to 1 and initCameraLayout builds the layout before
                    // setCameraLayoutList reads it.
                    if (contents.CamLayoutInfo.CamLayoutList.Count == 0)
                    {
                        CameraUnits = 1;
                        contents.CamLayoutInfo.CamLayoutNumH = 1;
                        contents.CamLayoutInfo.CamLayoutNumV = 1;
                        initCameraLayout();
                    }

                    setCameraLayoutList();

                    updateMsg();
                }
            }
            blnInit = false;
        }

        public void OnNavigatedFrom()
        {
        }

        public void OnNavigatedTo()
        {
            // Coming back to the page reruns the full refresh with ObjectId as the message.
            // Leaving the page does nothing.
            UpdateShowData(ObjectId);
        }

        public override void NeedUpdateLangText()
        {
            // Base texts are refreshed first, then the messages, then the grid through the
            // RefreshDataGrid delegate.
            base.NeedUpdateLangText();
            updateMsg();
            RefreshDataGrid.Invoke();
        }

        /// <summary>
        /// Disables and empties every filter of every camera layout in the given content area.
        /// Unlike ClearDetectGrid, it keeps the filter entries in PjObjectFilterList.
        /// </summary>
        private void ClearFilterSetting(ContentsOutlineSimObject contentArea)
        {
            foreach (var camItem in contentArea.CamLayoutInfo.CamLayoutList)
            {
                camItem.PjObjectFilterList.ForEach(obj => obj.FilterEnable = false);
                camItem.PjObjectFilterList.ForEach(obj => obj.FilterList.Clear());
            }
        }

        /// <summary>
        /// Rebuilds the results of one camera layout of contents. It reads
        /// &lt;workspace&gt;\&lt;ObjId&gt;\checkpoint.json and does nothing if the file is missing
        /// or deserializes to null. Each projector id in the layout's PjObjIdList is located in
        /// PjLayoutList. Its result list is cleared, and then one node is looked up for each of its
        /// PjLayoutNumS blocks. One AutoAdjustPageContentModel is appended for the camera.
        /// </summary>
        private void ShowDetectGridResult(int cameraLayouindex)
        {
            var contentsOutlineObject = contents;
            var div = contentsOutlineObject.CamLayoutInfo.CamLayoutList[cameraLayouindex].PjObjIdList;
            if (div != null)
            {
                var workspacePath = ProjectManager.GetInstance().GetWorkspace();
                workspacePath = workspacePath + "\\" + contentsOutlineObject.ObjId;
                string jsonFilePath = workspacePath + "\\checkpoint.json";
                CheckPointResult jsonData = null;

                if (File.Exists(jsonFilePath))
                {
                    jsonData = JsonConvert.DeserializeObject<CheckPointResult>(
                        File.ReadAllText(jsonFilePath));
                }

                int Horizon = contentsOutlineObject.PjLayoutInfo.PjLayoutNumH;
                int Vertical = contentsOutlineObject.PjLayoutInfo.PjLayoutNumV;

                if (jsonData != null)
                {
                    var resultNodes = jsonData.result;
                    // Keeps only nodes whose second file-name part equals the one-based camera
                    // number. Layout index 0 gives "1", which keeps "x_1_5.csv".
                    var FilterResult = FilterByFileName(resultNodes, (cameraLayouindex + 1).ToString());
                    var camInfoNode = new AutoAdjustPageContentModel();
                    camInfoNode.CameraId = contentsOutlineObject.CamLayoutInfo.CamLayoutList[cameraLayouindex].CameraID;
                    for (int i = 0; i < div.Count; i++)
                    {
                        // The block number is built from the position in PjLayoutList, not the
                        // position in div. With PjLayoutNumS = 4, pjLayoutIndex = 2 and blockIndex
                        // = 1, the block number is 2*4+1 = 9.
                        int pjLayoutIndex = contentsOutlineObject.PjLayoutInfo.PjLayoutList.FindIndex(item => item.ObjId == div[i]);
                        int j = i % contentsOutlineObject.PjLayoutInfo.PjLayoutNumS;
                        // The list is cleared before any matching, so a projector with no matching
                        // node ends with an empty result list.
                        contentsOutlineObject.PjLayoutInfo.PjLayoutList[pjLayoutIndex].PjDeviceResultList.Clear();

                        for (int blockIndex = 0; blockIndex < contentsOutlineObject.PjLayoutInfo.PjLayoutNumS; blockIndex++)
                        {
                            // Get matching node
                            var node = GetResultNode(cameraLayouindex + 1,
                               pjLayoutIndex * contentsOutlineObject.PjLayoutInfo.PjLayoutNumS + blockIndex, FilterResult);

                            // A block with no node gets no area entry and no PjDeviceResult. A
                            // projector's result list can therefore be shorter than PjLayoutNumS.
                            if (node != null)
                            {
                                var itemResult = node;
                                var InfoActivity = new CameraInfoArea();
                                InfoActivity.ContentOutlineObjId = contentsOutlineObject.ObjId;
                                InfoActivity.AreaTitle = contentsOutlineObject.ObjName;
                                InfoActivity.CameraID = contentsOutlineObject.CamLayoutInfo.CamLayoutList[cameraLayouindex].CameraID;
                                // This is the first PjLayout whose ObjId equals the one at
                                // pjLayoutIndex.
                                PjLayout itemList = contentsOutlineObject.PjLayoutInfo.PjLayoutList.FirstOrDefault(
                                     item => item.ObjId.Equals(contentsOutlineObject.PjLayoutInfo.PjLayoutList[pjLayoutIndex].ObjId));
                                // The null check throws into the catch right below, which logs the
                                // exception and drops only this block. Only
                                // InvalidOperationException is caught here, so any other exception
                                // leaves the whole method.
                                try
                                {
                                    if (itemList == null)
                                    {
                                        throw new InvalidOperationException("ContentAreaProjectorAutoAdjustViewModel.cs ShowDetectGridResult obj is null");
                                    }

                                    InfoActivity.PjObjID = itemList.DevicseID[blockIndex];
                                    // With layout index 0 and block 9, the path is
                                    // <workspace>\<ObjId>\testK\Cam001\white_diff9.bmp.
                                    InfoActivity.ResultImagePath = workspacePath + "\\testK\\Cam00" + (cameraLayouindex + 1) + "\\"

                                     + String.Format("white_diff{0}.bmp", (pjLayoutIndex * contentsOutlineObject.PjLayoutInfo.PjLayoutNumS + blockIndex));
                                    InfoActivity.PlantNames = GetBaseObjectNameForResult(itemList.DevicseID[blockIndex]);
                                    // The ratio is cast to int, so a fractional value such as 87.9
                                    // becomes 87. That same cut value is what gets saved into
                                    // PjDeviceResult below.
                                    InfoActivity.Progress = (int)itemResult.effective_point_ratio;
                                    // The CSV named by the node is resolved inside the content
                                    // area's folder. Its valid points are then read by
                                    // ShowCheckPoint.
                                    InfoActivity.CvsFilePath = workspacePath + "\\" + itemResult.file_name;
                                    InfoActivity.CsvValidPoint = ShowCheckPoint(InfoActivity.CvsFilePath);
                                    InfoActivity.PjLayoutIndex = pjLayoutIndex * contentsOutlineObject.PjLayoutInfo.PjLayoutNumS + blockIndex;
                                    // The check state comes from the camera layout filter whose
                                    // PjObjId equals this block's device id. If there is no such
                                    // filter, the state is false.
                                    InfoActivity.IsActivateChecked = contentsOutlineObject.CamLayoutInfo.CamLayoutList[cameraLayouindex].PjObjectFilterList.FirstOrDefault(item => item.PjObjId.Equals(itemList.DevicseID[blockIndex]))?.FilterEnable ?? false;
                                    camInfoNode.CameraInfoAreas.Add(InfoActivity);


                                    // save to contentlist
                                    var outputItem = new PjDeviceResult
                                    {
                                        _effectivePointRatio = InfoActivity.Progress
                                    };
                                    // The result is stored on the shared projector layout entry,
                                    // so it stays on the contents object and not only in the view.
                                    contentsOutlineObject.PjLayoutInfo.PjLayoutList[pjLayoutIndex].PjDeviceResultList.Add(outputItem);
                                }
                                catch (InvalidOperationException ex)
                                {
                                    LogUtils.Error(ex);
                                }
                            }
                        }
                    }
                    var camera = (CameraObject)IIAController.Controller.MasterDataManager.Default.GetObject(contentsOutlineObject.CamLayoutInfo.CamLayoutList[cameraLayouindex].CameraID);
                    // The label is the camera's device name, a space, and the checkpoint date. A
                    // null camera lookup leaves the name part empty.
                    camInfoNode.Time = camera?.CameraInfo.DeviceName + " " + jsonData.date.ToString("yyyy/MM/dd HH:mm:ss");
                    // The camera entry is appended even when no block matched, in which case
                    // CameraInfoAreas is empty.
                    CameraInfoOutPutResults.Add(camInfoNode);

                }
            }
        }

        //撈全部 
        private void ShowDetectGridResult(string cameraID, int index = -1)
        {
            // Searches every content area returned by ContentAreaSimList(true) for the first
            // layout slot with this CameraID. It then builds the same per-block data as the index
            // overload for that area. The default index of -1 appends the entry, and any other
            // value inserts it at that position.
            ContentsOutlineSimObject contentsOutlineObject = null;
            List<string> div = null;
            var camindex = 0;

            var obj = IIAController.Controller.MasterDataManager.Default.ContentAreaSimList(true);
            foreach (var item in obj)
            {
                for (var i = 0; i < item.CamLayoutInfo.CamLayoutList.Count; i++)
                {
                    if (item.CamLayoutInfo.CamLayoutList[i].CameraID == cameraID)
                    {
                        contentsOutlineObject = item;
                        div = item.CamLayoutInfo.CamLayoutList[i].PjObjIdList;
                        camindex = i;
                        // This break leaves only the inner loop. The check below then stops the
                        // outer loop once a match is found.
                        break;
                    }
                }

                if (contentsOutlineObject != null)
                {
                    break;
                }
            }

            if (obj != null)
            {
                // If no content area uses the camera, nothing is built, but updateMsg still runs
                // at the end.
                if (div != null && contentsOutlineObject != null)
                {
                    var workspacePath = ProjectManager.GetInstance().GetWorkspace();
                    workspacePath = workspacePath + "\\" + contentsOutlineObject.ObjId;
                    string jsonFilePath = workspacePath + "\\checkpoint.json";
                    CheckPointResult jsonData = null;

                    if (File.Exists(jsonFilePath))
                    {
                        jsonData = JsonConvert.DeserializeObject<CheckPointResult>(
                            File.ReadAllText(jsonFilePath));
                    }

                    int Horizon = contentsOutlineObject.PjLayoutInfo.PjLayoutNumH;
                    int Vertical = contentsOutlineObject.PjLayoutInfo.PjLayoutNumV;

                    if (jsonData != null)
                    {
                        var resultNodes = jsonData.result;
                        // camindex + 1 is the camera's position inside the content area that was
                        // found, not a position across all areas.
                        var FilterResult = FilterByFileName(resultNodes, (camindex + 1).ToString());
                        var camInfoNode = new AutoAdjustPageContentModel();
                        camInfoNode.CameraId = contentsOutlineObject.CamLayoutInfo.CamLayoutList[camindex].CameraID;
                        for (int i = 0; i < div.Count; i++)
                        {
                            int pjLayoutIndex = contentsOutlineObject.PjLayoutInfo.PjLayoutList.FindIndex(item => item.ObjId == div[i]);
                            int j = i % contentsOutlineObject.PjLayoutInfo.PjLayoutNumS;
                            contentsOutlineObject.PjLayoutInfo.PjLayoutList[pjLayoutIndex].PjDeviceResultList.Clear();

                            // Block numbers follow the same formula as the index overload:
                            // pjLayoutIndex * PjLayoutNumS + blockIndex.
                            for (int blockIndex = 0; blockIndex < contentsOutlineObject.PjLayoutInfo.PjLayoutNumS; blockIndex++)
                            {
                                var node = GetResultNode(camindex + 1,
                                   pjLayoutIndex * contentsOutlineObject.PjLayoutInfo.PjLayoutNumS + blockIndex, FilterResult);

                                if (node != null)
                                {
                                    var itemResult = node;
                                    var InfoActivity = new CameraInfoArea();
                                    InfoActivity.ContentOutlineObjId = contentsOutlineObject.ObjId;
                                    InfoActivity.AreaTitle = contentsOutlineObject.ObjName;
                                    InfoActivity.CameraID = contentsOutlineObject.CamLayoutInfo.CamLayoutList[camindex].CameraID;
                                    PjLayout itemList = contentsOutlineObject.PjLayoutInfo.PjLayoutList.FirstOrDefault(
                                         item => item.ObjId.Equals(contentsOutlineObject.PjLayoutInfo.PjLayoutList[pjLayoutIndex].ObjId));
                                    try
                                    {
                                        if (itemList == null)
                                        {
                                            throw new InvalidOperationException("ContentAreaProjectorAutoAdjustViewModel.cs ShowDetectGridResult obj is null");
                                        }

                                        InfoActivity.PjObjID = itemList.DevicseID[blockIndex];
                                        InfoActivity.ResultImagePath = workspacePath + "\\testK\\Cam00" + (camindex + 1) + "\\"

                                         + String.Format("white_diff{0}.bmp", (pjLayoutIndex * contentsOutlineObject.PjLayoutInfo.PjLayoutNumS + blockIndex));
                                        InfoActivity.PlantNames = GetBaseObjectNameForResult(itemList.DevicseID[blockIndex]);
                                        InfoActivity.Progress = (int)itemResult.effective_point_ratio;
                                        InfoActivity.CvsFilePath = workspacePath + "\\" + itemResult.file_name;
                                        InfoActivity.CsvValidPoint = ShowCheckPoint(InfoActivity.CvsFilePath);
                                        InfoActivity.PjLayoutIndex = pjLayoutIndex * contentsOutlineObject.PjLayoutInfo.PjLayoutNumS + blockIndex;
                                        InfoActivity.IsActivateChecked = contentsOutlineObject.CamLayoutInfo.CamLayoutList[camindex].PjObjectFilterList.FirstOrDefault(item => item.PjObjId.Equals(itemList.DevicseID[blockIndex]))?.FilterEnable ?? false;
                                        camInfoNode.CameraInfoAreas.Add(InfoActivity);


                                        // save to contentlist
                                        var outputItem = new PjDeviceResult
                                        {
                                            _effectivePointRatio = InfoActivity.Progress
                                        };
                                        // As in the index overload, the cut ratio is saved on the
                                        // shared PjLayout entry.
                                        contentsOutlineObject.PjLayoutInfo.PjLayoutList[pjLayoutIndex].PjDeviceResultList.Add(outputItem);
                                    }
                                    catch (InvalidOperationException ex)
                                    {
                                        LogUtils.Error(ex);
                                    }
                                }
                            }
                        }
                        var camera = (CameraObject)IIAController.Controller.MasterDataManager.Default.GetObject(contentsOutlineObject.CamLayoutInfo.CamLayoutList[camindex].CameraID);
                        camInfoNode.Time = camera.CameraInfo.DeviceName + " " + jsonData.date.ToString("yyyy/MM/dd HH:mm:ss");
                        // Insert shifts later entries down by one. An index outside 0..Count makes
                        // ObservableCollection.Insert throw ArgumentOutOfRangeException.
                        if (index == -1)
                        {
                            CameraInfoOutPutResults.Add(camInfoNode);
                        }
                        else
                        {
                            CameraInfoOutPutResults.Insert(index, camInfoNode);
                        }
                    }
                }
            }
            // Runs on every call, including calls that added nothing.
            updateMsg();
        }

        /// <summary>
        /// The ObjName of the master-data object with this id becomes the PlantNames text of a
        /// result block.
        /// </summary>
        private string GetBaseObjectNameForResult(string outputId)
        {
            string connectionName = IIAController.Controller.MasterDataManager.Default.GetObject(outputId).ObjName; 
            return connectionName;
        }

        /// <summary>
        /// Reads the lines of the file after the GetTrimValue extension and splits each line on
        /// commas. A row is kept when its valid-point column equals the valid marker and both X and
        /// Y parse as doubles in the current culture. Rows whose numbers do not parse are skipped.
        /// A missing file gives an empty collection. Any exception, such as a row with too few
        /// columns, returns the points gathered so far.
        /// </summary>
        private ObservableCollection<System.Windows.Point> ShowCheckPoint(string path)
        {
            ObservableCollection<System.Windows.Point> CheckPointsData = new ObservableCollection<System.Windows.Point>();

            try
            {
                if (File.Exists(path))
                {
                    foreach (string line in File.ReadAllLines(path).GetTrimValue())
                    {
                        string[] lineData = line.Split(",");
                        if (lineData[CommonConst.READ_CSV_VALID_POINT_COLUMN].Equals(CommonConst.READ_CSV_IS_VALID_POINT))
                        {
                            if (double.TryParse(lineData[CommonConst.READ_CSV_VALID_POINT_X], out var x) && double.TryParse(lineData[CommonConst.READ_CSV_VALID_POINT_Y], out var y))
                            {
                                CheckPointsData.Add(new System.Windows.Point(x, y));
                            }
                        }
                    }
                }

                return CheckPointsData;
            }
            catch
            {
                return CheckPointsData;
            }
        }

        public List<CheckPointResult.ResultNode> FilterByFileName(List<CheckPointResult.ResultNode> result, string cameraNum)
        {
            // Keeps nodes whose second underscore-separated part equals cameraNum as an exact
            // string. With cameraNum "2", "res_2_7.csv" is kept and "res_12_7.csv" is dropped, and
            // a part "02" would not match either. Names that are empty or have no underscore are
            // dropped.
            return result.Where(r =>
            {
                bool isValidFileName = false;

                if (!string.IsNullOrEmpty(r.file_name))
                {
                    string[] nameParts = r.file_name.Split('_');
                    if (nameParts.Length >= 2)
                    {
                        isValidFileName = nameParts[1] == cameraNum;
                    }
                }

                return isValidFileName;
            }).ToList();
        }

        public CheckPointResult.ResultNode GetResultNode(int cameraNum, int pjNum,   List<CheckPointResult.ResultNode> FilterResult)
        {
            // Returns the first node with exactly three name parts and a last part ending in
            // ".csv" whose numbers match, or null if none does. For example, "res_1_9.csv" parses
            // to camera 1 and block 9 and matches (1, 9). int.Parse throws FormatException on a
            // non-numeric part, and that exception leaves this method. Nodes coming from
            // FilterByFileName already have a non-empty file_name.
            return FilterResult.FirstOrDefault(r =>
            {
                string[] fileNameParts = r.file_name.Split('_');

                if (fileNameParts.Length == 3 && fileNameParts[2].EndsWith(".csv"))
                {
                    // Parse camera number and plant number from file name
                    int currentCameraNumber = int.Parse(fileNameParts[1]);
                    int currentPlantNumber = int.Parse(fileNameParts[2].Replace(".csv", ""));

                    // Check if camera number and plant number match
                    return currentCameraNumber == cameraNum && currentPlantNumber == pjNum;
                }

                return false;
            });
        }

        public bool VisCameraLayoutWinShow()
        {
            // Reads the projector grid size from contents, which must already be set.
            var horizon = contents.PjLayoutInfo.PjLayoutNumH;
            var vertical = contents.PjLayoutInfo.PjLayoutNumV;

            // Returns false only when both sides are at least 5. A 5×4 grid gives true and a 5×5
            // grid gives false.
            if (horizon >= 5 && vertical >= 5)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Clears all results and rebuilds them, in layout order, for each camera layout flagged
        /// IsDetectGridDone. A layout that has filters enables CanDetection on the
        /// CameraSettingList entry with the same index, so that list is expected to follow the
        /// layout order when it is non-empty.
        /// </summary>
        private void LoadDetectGridResult()
        {
            CameraInfoOutPutResults.Clear();

            if (contents != null)
            {
                for (int cameraUnitIndex = 0; cameraUnitIndex < contents.CamLayoutInfo.CamLayoutList.Count; cameraUnitIndex++)
                {
                    if (contents.CamLayoutInfo.CamLayoutList[cameraUnitIndex].IsDetectGridDone)
                    {
                        ShowDetectGridResult(cameraUnitIndex);
                    }

                    if (contents.CamLayoutInfo.CamLayoutList[cameraUnitIndex].PjObjectFilterList.Count != 0)
                    {
                        if (CameraSettingList.Count > 0)
                        {
                            CameraSettingList[cameraUnitIndex].CanDetection = true;
                        }
                    }
                }
            }

            if (contents != null)
            {
                // Results are shown only when every layout is done. Any returns false for an empty
                // list, so zero layouts also shows results.
                if(contents.CamLayoutInfo.CamLayoutList.Any(obj => !obj.IsDetectGridDone))
                {
                    ShowDetectResult = false;
                    this.AdjustStatus = false;
                }
                else
                {
                    ShowDetectResult = true;
                    this.AdjustStatus = true;
                }
            }
        }

        /// <summary>
        /// Unlike ClearFilterSetting, this removes the filter entries entirely. It also resets each
        /// done flag, disables every CanDetection, hides the results and then clears the camera
        /// layout state. contents must already be set.
        /// </summary>
        private void ClearDetectGrid()
        {
            CameraInfoOutPutResults.Clear();
            contents.CamLayoutInfo.CamLayoutList.ToList().ForEach(item => item.PjObjectFilterList.Clear());
            contents.CamLayoutInfo.CamLayoutList.ToList().ForEach(item => item.IsDetectGridDone = false);

            if (CameraSettingList.Count > 0)
            {
                CameraSettingList.ToList().ForEach(item => item.CanDetection = false);
            }

            ShowDetectResult = false;
            ClearCameraLayoutState();
        }

        //按了列表有Camera影像顯示在投影佈局畫圖窗體
        public bool CameraSelection(int index)
        {
            // Returns false for a negative index or an empty CameraID without touching the disk.
            // Otherwise the result is whatever CreateCameraImage returns.
            bool result = false;

            if (index < 0)
            {
                return result;
            }
            CamLayout camLayout = contents.CamLayoutInfo.CamLayoutList[index];

            if (string.IsNullOrEmpty(camLayout.CameraID))
            {
                return result;
            }
            CameraObject cameraObject = IIAController.Controller.MasterDataManager.Default.GetObject(camLayout.CameraID) as CameraObject;

            // The camera number is one-based and zero-padded to three digits. Index 0 gives Cam001
            // and index 11 gives Cam012.
            string folderPath = ProjectManager.GetInstance().GetWorkspace()
                + "\\" + contents.ObjId
                + String.Format("\\testK\\Cam{0}", (index + 1).ToString("000"));

            // The folder is created before the camera null check, so it exists even when no image
            // is written.
            if (!Directory.Exists(folderPath))
            {
                Directory.CreateDirectory(folderPath);
            }

            folderPath += "\\LoadImage.png";

            if (cameraObject != null)
            {
                // The image is written to LoadImage.png in the camera folder, the same path that
                // CameraLayoutShowImage sends.
                result = LorviZa.Common.CommonGlobal.Sim_ImageReader.CreateCameraImage(cameraObject, folderPath);
            }
            return result;
        }

        //按投影佈局畫圖窗顯示大圖
        public void CameraLayoutShowImage(int index)
        {
            if (index < 0)
            {
                return;
            }

            List<object> objs = new List<object>();


            CamLayout camLayout = contents.CamLayoutInfo.CamLayoutList[index];

            if (string.IsNullOrEmpty(camLayout.CameraID))
            {
                objs.Add(string.Empty);
                WeakReferenceMessenger.Default.Send(objs, MessageToken.SimCameraLayoutFloatingWinShowImage);
                return;
            }

            CameraObject cameraObject = IIAController.Controller.MasterDataManager.Default.GetObject(camLayout.CameraID) as CameraObject;
            objs.Add(camLayout.CameraID);
            objs.Add(contents.ObjId);
            objs.Add(index + 1);

            if (cameraObject != null)
            {
                objs.Add(cameraObject.ObjName);
            }


            string folderPath = ProjectManager.GetInstance().GetWorkspace()
                + "\\" + contents.ObjId
                + String.Format("\\testK\\Cam{0}", (index + 1).ToString("000"));

            folderPath += "\\LoadImage.png";

            objs.Add(folderPath);

            // The path sent is the same LoadImage.png location that CameraSelection writes.
            WeakReferenceMessenger.Default.Send(objs, MessageToken.SimCameraLayoutFloatingWinShowImage);
        }

         /// <summary>
         /// Does nothing while IscameraAutoLinkSim is true. Otherwise it writes the selected
         /// camera's image and shows it when writing succeeds. When writing fails it sends the same
         /// single-empty-string payload used for a layout with no camera.
         /// </summary>
         public void CaptureCameraImage()
        {
            if (!IscameraAutoLinkSim)
            {
                if (CameraSelection(CameraListSelectIndex))
                {
                    CameraLayoutShowImage(CameraListSelectIndex);
                }
                else
                {
                    List<object> objs = new List<object>();
                    objs.Add(string.Empty);
                    WeakReferenceMessenger.Default.Send(objs, MessageToken.SimCameraLayoutFloatingWinShowImage);
                }
            }
        }
    }
}
