/*
 * Drives a WPF page that sets the gamma of blended overlap areas, either as one value for every
 * area or per area and per output. LoadJson runs the controller's overlap detection, reads one
 * OverlapCamCoord JSON file per camera into JsonData and builds the BlendingAreas rows from it,
 * restoring values from a loaded GammaObject if there is one. User edits only store a request and
 * raise a flag. The background loop started by OnLoadUploadTask takes one flag at a time, runs the
 * matching GammaContoller call on the dispatcher thread, copies a successful result into JsonData
 * and then sends the produced projector PNG files to the FMP outputs. CreateGammaObject turns the
 * current state and every JsonData list back into JSON text for saving.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using IIAController.Controller;
using log4net;
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.Models;
using LorviZa.Service;
using LorviZa.Utilities;
using LorviZa.ViewModels.Common;
using LorviZa.Views.Pages;
using LorviZa.Views.Windows;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;


namespace LorviZa.ViewModels
{
    /// <summary>
    /// 画面非表示調整のビューモデルクラス
    /// </summary>
    public partial class FMPAutoAdjustGammaSettingViewModel : BasePageViewModel
    {
        /// <summary>
        /// Callback that receives one camera's list of overlap areas; LoadJson and UpdateCameraArea
        /// call it with the list of the selected camera, and nothing is sent while it is unset.
        /// </summary>
        public System.Action<List<BlendingArea>> UpdateGammaArea;

        [ObservableProperty]
        private BitmapSource? _showImagePath;

        /// <summary>
        /// 推定推定値出力パラメータ
        /// </summary>
        [ObservableProperty]
        private int _model;


        /// <summary>
        /// ターゲット選択index
        /// </summary>
        [ObservableProperty]
        private int _targetValueIdx;

        /// <summary>
        /// While true, a change to ALLGammaValue is still rounded but does not queue an all-gamma
        /// run, so code can set the value without sending it to the devices.
        /// </summary>
        public bool GammaChanging
        {
            get { return _gammaChanging; }
            set { _gammaChanging = value; }
        }
        /// <summary>
        /// Content object that owns the camera and projector layouts; SetPath and every projector
        /// lookup depend on it, so it must be set before those run.
        /// </summary>
        ContentsOutlineObject? contents;

        /// <summary>
        /// ガンマ設定
        /// </summary>
        [ObservableProperty]
        public ObservableCollection<BlendingGammaSettingArea> _blendingAreas = new ObservableCollection<BlendingGammaSettingArea>();

        /// <summary>
        /// ALLガンマ
        /// </summary>
        [ObservableProperty]
        private double _aLLGammaValue = 2.2;

        /// <summary>
        /// ターゲット
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<KeyValuePair<string, string>> _targetList = new ObservableCollection<KeyValuePair<string, string>>();


        /// <summary>
        /// Workspace folder for this content (workspace + "\\" + content id); the controller, the
        /// JSON files and the projector PNG files all use it.
        /// </summary>
        private string folderPath;
        public Action CreateCanvasData;
        private BlendGammaCalculatorContoller GammaContoller = new BlendGammaCalculatorContoller();
        /// <summary>
        /// Saved gamma state. When it is null, CreateGammaObject returns a new default object
        /// instead of the current values; when IsLoad is true, LoadJson restores from it.
        /// </summary>
        public GammaObject GammaObject { get; set; } = null;

        /// <summary>
        /// json data
        /// </summary>
        private List<List<BlendingArea>> JsonData = new List<List<BlendingArea>>();

        /// <summary>
        /// Display size of the preview image, set to a tenth of the bitmap's pixel size when an
        /// image loads.
        /// </summary>
        [ObservableProperty]
        private double _imageWidth = 600;

        [ObservableProperty]
        private double _imageHight = 400;
        public FMPAutoAdjustGammaSettingViewModel()
        {
            if (contents == null)
            {
                // The content is fetched first because SetPath builds the folder path from
                // contents.ObjId.
                contents = (ContentsOutlineObject)MasterDataManager.Default.GetObject(ObjectId);
            }
            SetPath();
        }


        /// <summary>
        /// Starts the polling loop on a thread-pool thread; the awaited task ends only after
        /// _isStopUpload is set to true, so this method returns to its caller at the first await.
        /// </summary>
        public async void OnLoadUploadTask()
        {
            await UploadTaskCheckAsync();
        }

        private Task<string> UploadTaskCheckAsync()
        {
            return Task.Run(() =>
            {
                UploadDataProcess();

                return "";
            });
        }

        /// <summary>
        /// Keeps ALLGammaValue at two decimal places and queues an all-gamma run on every change,
        /// unless GammaChanging is set.
        /// </summary>
        protected override void OnPropertyChanged(System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.PropertyName == "ALLGammaValue")
            {
                // The decimal round trip rounds halves away from zero, e.g. 2.345 becomes 2.35.
                // Writing the rounded value back raises this method again, but that value already
                // has two places, so the generated setter sees no change and the recursion stops
                // after one extra pass.
                decimal roundedValue = (decimal)ALLGammaValue;
                roundedValue = Math.Round(roundedValue, 2, MidpointRounding.AwayFromZero);
                ALLGammaValue = (double)roundedValue;
                if (!GammaChanging)
                {
                    StartSetGammaALL();
                }
            }
        }

        /// <summary>
        /// Polling loop of the background task. Each pass handles at most one request: all-gamma
        /// first, then area, then at-area. A flag still set waits for the next pass, and a pass
        /// with no flags sleeps 100 ms.
        /// </summary>
        private void UploadDataProcess()
        {
            while (!_isStopUpload)
            {
                int execResult = -1;
                var isAllGamma = false;
                if (_uploadGammaAllFlag || _uploadGammaAreaFlag || _uploadGammaAtAreaFlag)
                {
                    try
                    {
                    // Dispatcher.Invoke is synchronous, so the controller call and the JsonData
                    // update run on the dispatcher thread while this thread waits; only the PNG
                    // upload below runs on the background thread.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        if (_uploadGammaAllFlag)
                        {
                            // While this is true, BlendGammaArea and BlendGammaAtArea store their
                            // values but raise no flag, so an area request made during an
                            // all-gamma run is not queued.
                            _isExecAllGamma = true;
                            _uploadGammaAllFlag = false;
                            execResult = SetGammaALL();
                            // Marks the pass as all-gamma even when the run fails, but the upload
                            // below still runs only on a result of 0.
                            isAllGamma = true;
                            if (execResult == 0)
                            {
                                UpdateGammaALL();
                            }
                            _isExecAllGamma = false;
                        }
                        else if (_uploadGammaAreaFlag)
                        {
                            _uploadGammaAreaFlag = false;
                            // Both area branches copy the same stored area id, output ids and
                            // gamma into JsonData; the values are read again here, so a later
                            // request may already have replaced them.
                            execResult = ProcessBlendGammaArea();
                            if (execResult == 0)
                            {
                                UpdateGammaValue(_currentAreaId, _currentOutputIds, _currentGamma);
                            }
                        }
                        else if (_uploadGammaAtAreaFlag)
                        {
                            _uploadGammaAtAreaFlag = false;
                            execResult = ProcessBlendGammaAtArea();
                            if (execResult == 0)
                            {
                                UpdateGammaValue(_currentAreaId, _currentOutputIds, _currentGamma);
                            }
                        }
                    });

                    // A non-zero result, including the -1 returned when the controller throws,
                    // skips the file upload, and JsonData keeps its old values.
                    if (execResult == 0)
                    {
                        if (isAllGamma)
                        {
                            UploadAllGammaImageFiles();
                        }
                        else
                        {
                            UploadGammaImageFiles();
                        }
                    }
                    }
                    catch (Exception)
                    {
                        // Zone requests are accepted again after an all-gamma run that threw.
                        _isExecAllGamma = false;
                    }

                    GC.Collect();
                }
                else
                {
                    // Polling interval; setting _isStopUpload can take up to this long to end the
                    // loop.
                    Thread.Sleep(100);
                }
            }

 

        }

        private bool _gammaChanging { get; set; } = false;
        /// <summary>
        /// Setting this to true ends the loop after the current pass and completes the task started
        /// by OnLoadUploadTask.
        /// </summary>
        public bool _isStopUpload = false;
        /// <summary>
        /// Request flags set by the UI-side methods and cleared by the loop just before it runs the
        /// request; setting one again while it is already set still gives one run.
        /// </summary>
        private bool _uploadGammaAllFlag { get; set; } = false;
        private bool _uploadGammaAreaFlag { get; set; } = false;
        private bool _uploadGammaAtAreaFlag { get; set; } = false;
        private bool _isExecAllGamma { get; set; } = false;

        /// <summary>
        /// Parameters of the latest area request, shared by BlendGammaArea, BlendGammaAtArea and
        /// the loop; -1 means no request yet.
        /// </summary>
        private int _currentAreaId { get; set; } = -1;
        private double _currentGamma { get; set; } = -1;


        /// <summary>
        /// Only raises the flag; the loop reads ALLGammaValue when it runs, so several quick
        /// changes give one run with the latest value.
        /// </summary>
        public void StartSetGammaALL()
        {
            _uploadGammaAllFlag = true;
        }


        /// <summary>
        /// Copies ALLGammaValue into every gamma entry of every camera's JSON data and into every
        /// device row, so the saved data and the display match the value the controller just
        /// applied.
        /// </summary>
        private void UpdateGammaALL()
        {

            for (var idx = 0; idx < JsonData.Count; idx++)
            {
                foreach (var area in JsonData[idx])
                {

                    if (area.gamma_value != null)
                    {
                        foreach (var gammaItem in area.gamma_value)
                        {
                            gammaItem.value = ALLGammaValue;
                        }
                    }

                }
            }

            foreach (var area in BlendingAreas)
            {
                area.BlendingAreaDevices.ForEach(device => device.BlendingGamma = ALLGammaValue);
            }


        }



        /// <summary>
        /// パス設定
        /// </summary>
        private void SetPath()
        {
            // CreateDirectory does nothing when the folder already exists, so running this again
            // is harmless.
            folderPath = ProjectManager.GetInstance().GetWorkspace();
            folderPath = folderPath + "\\" + contents.ObjId;
            if (!File.Exists(folderPath))
            {
                //ディレクトリ作成
                Directory.CreateDirectory(folderPath);
            }

            // The controller reads and writes its files in this folder, so the path must be set
            // before LoadJson or any gamma call.
            GammaContoller.FilePath = folderPath;


        }

        /// <summary>
        /// ターゲットリスト
        /// </summary>
        public void initTargetList()
        {
            ObservableCollection<KeyValuePair<string, string>> pairs = new ObservableCollection<KeyValuePair<string, string>>();
            // A single-camera layout and a multi-camera layout build the list in the same way: one
            // entry of camera id and name per layout slot that has a camera id. An empty layout
            // list gives an empty target list.
            if (contents.CamLayoutInfo.CamLayoutList.Count == 1)
            {
                contents.CamLayoutInfo.CamLayoutList.FindAll(o => !string.IsNullOrEmpty(o.CameraID)).ForEach(o =>
                {
                    var cam = (CameraObject)MasterDataManager.Default.GetObject(o.CameraID);
                    pairs.Add(new KeyValuePair<string, string>(cam.ObjId, cam.ObjName));
                });
            }
            else if (contents.CamLayoutInfo.CamLayoutList.Count > 1)
            {
                contents.CamLayoutInfo.CamLayoutList.FindAll(o => !string.IsNullOrEmpty(o.CameraID)).ForEach(o =>
                {
                    var cam = (CameraObject)MasterDataManager.Default.GetObject(o.CameraID);
                    pairs.Add(new KeyValuePair<string, string>(cam.ObjId, cam.ObjName));
                });
            }

            TargetList = pairs;
            // Index 0 is selected even when the list is empty.
            TargetValueIdx = 0;
        }

        /// <summary>
        /// Runs overlap detection under a progress dialog, then rebuilds JsonData and BlendingAreas
        /// from the per-camera JSON files; nothing changes when detection returns non-zero.
        /// </summary>
        public void LoadJson()
        {
            int intResult = -1;
            ProgressBarWindow.ShowDialog(null, () =>
            {
                intResult = GammaContoller.OverlapDetectorSettings();

            }, () =>
            {

                if (intResult == 0)
                {
                    if (GammaObject != null && GammaObject.IsLoad)
                    {
                        // The saved JSON files overwrite the ones detection just wrote, so the
                        // files read below hold the saved gamma values.
                        UpdateOverlapJsonGammaValue();

                        this.Model = this.GammaObject.Type;
                        if (this.GammaObject.Type == 0)
                        {
                            // Setting ALLGammaValue here goes through OnPropertyChanged, which
                            // queues an all-gamma run unless GammaChanging is true.
                            this.ALLGammaValue = this.GammaObject.AllGammaValue;
                        }
                        GammaContoller.LoadGammaValuesFromJson();
                    }


                    var uniqueAreaIds = new HashSet<int>();
                    JsonData.Clear();
                    BlendingAreas.Clear();

                    for (int i = 0; i < TargetList.Count; i++)
                    {
                        int serial = i + 1;
                        // File names follow the target index plus one with two digits, e.g. index
                        // 0 reads OverlapCamCoord_01.json. A missing file still adds an empty
                        // list, so JsonData stays in step with TargetList.
                        string jsonFilename = $"OverlapCamCoord_{serial:D2}.json";
                        if (folderPath != null)
                        {
                            string jsonFilePath = Path.Combine(folderPath, jsonFilename);
                            var blendingAreas = LoadBlendingAreas(jsonFilePath);
                            JsonData.Add(blendingAreas);


                        }

                    }

                    if (JsonData.Count != 0)
                    {
                        foreach (var areas in JsonData)
                        {
                            foreach (var area in areas)
                            {
                                InitGammaValueIfNull(area);
                                // An area seen by several cameras gets one row, built from the
                                // first camera in list order that has it.
                                if (!uniqueAreaIds.Contains(area.blending_area_id))
                                {
                                    BlendingGammaSettingArea blendArea = CreateBlendingGammaSettingAreaData(area);
                                    BlendingAreas.Add(blendArea);
                                    uniqueAreaIds.Add(area.blending_area_id);
                                }
                            }
                        }

                    }


                    // The selected camera's areas are sent to the view only when that camera
                    // has overlap data loaded.
                    if (TargetValueIdx < JsonData.Count)
                    {
                        UpdateGammaArea?.Invoke(JsonData[TargetValueIdx]);
                    }


                    // The saved camera index is applied after the view was updated, so the areas
                    // sent above belong to the index selected before the restore.
                    if (GammaObject != null && GammaObject.IsLoad)
                    {
                        TargetValueIdx = this.GammaObject.CameraIndex;
                    }




                }


            }, "", "", false, "", null);

        }

        /// <summary>
        /// ガンマ値が空の場合にデフォルト値を設定する
        /// </summary>
        /// <param name="area"></param>
        private void InitGammaValueIfNull(BlendingArea area)
        {
            // A missing gamma list is filled with one entry per FMP output, all at the current
            // ALLGammaValue. An area without output numbers gets an empty list.
            if (area.gamma_value == null)
            {
                area.gamma_value = new List<GammaValue>();
                if (area.FMP_output_number != null)
                {
                    for (int i = 0; i < area.FMP_output_number.Count; i++)
                    {
                        GammaValue value = new GammaValue { output_id = area.FMP_output_number[i], value = ALLGammaValue };
                        area.gamma_value.Add(value);
                    }
                }

            }
        }


        /// <summary>
        /// オーバーラップJSON参数エクスポート
        /// </summary>
        public void UpdateOverlapJsonGammaValue()
        {
            // Writes each saved JSON text back into the workspace folder under its stored name,
            // replacing any file already there; nothing is written without a loaded GammaObject or
            // a folder.
            if (GammaObject == null || !GammaObject.IsLoad)
            {
                return;
            }
            if (string.IsNullOrEmpty(folderPath))
            {
                return;
            }
            foreach (var jsonObj in GammaObject.JsonFileObjects)
            {
                string fileName = jsonObj.JsonFileName;
                string content = jsonObj.Value;

                File.WriteAllText(Path.Combine(folderPath, fileName), content);

            }

        }



        /// <summary>
        /// Mirrors a successful area gamma change into JsonData. Only entries whose output_id is in
        /// allOutputIds change, e.g. outputs {2} with entries for 1 and 2 changes only the entry
        /// for 2.
        /// </summary>
        public void UpdateGammaValue(int AreaId, List<int> allOutputIds, double Gamma)
        {
            if (JsonData == null || JsonData.Count == 0)
            {
                return;
            }

            // Collects the copies of this area from every camera.
            List<BlendingArea> filteredAreas = new List<BlendingArea>();

            foreach (var dataList in JsonData)
            {
                if (dataList != null)
                {
                    var result = dataList.Where(a => a.blending_area_id == AreaId).ToList();
                    filteredAreas.AddRange(result);
                }
            }

            BlendingArea data = new BlendingArea();
            // When exactly two cameras contain the area, the selected camera's copy is changed
            // if it has one; in every other case the first copy is changed, and an area id that
            // no camera has throws.
            if (filteredAreas.Count == 2)
            {
                data = (TargetValueIdx >= 0 && TargetValueIdx < JsonData.Count ? JsonData[TargetValueIdx]?.FirstOrDefault(a => a.blending_area_id == AreaId) : null) ?? filteredAreas[0];
            }
            else
            {
                data = filteredAreas[0];
            }

            if (data.gamma_value != null)
            {
                foreach (var gamma in data.gamma_value)
                {
                    if (allOutputIds.Exists(x => x == gamma.output_id))
                    {
                        gamma.value = Gamma;
                    }
                }
            }

        }


        /// <summary>
        /// id
        /// </summary>
        /// <param name="intID"></param>
        public BlendingGammaSettingArea GetBlendingGammaSettingAreaById(int intID)
        {
            // Returns null when no row has that id.
            return BlendingAreas.FirstOrDefault(area => area.Id == intID);
        }


        /// <summary>
        /// Refreshes the device rows from the selected camera's JSON data, then sends that camera's
        /// areas to the view; an index past the loaded cameras does nothing.
        /// </summary>
        public void UpdateCameraArea()

        {
            if (TargetValueIdx < JsonData.Count)
            {
                var areas = JsonData[TargetValueIdx];

                foreach (var areaVM in BlendingAreas)
                {
                    var targetArea = areas.FirstOrDefault(a => a.blending_area_id == areaVM.Id);
                    if (targetArea != null)
                    {
                        // Rows of areas that do not have exactly two outputs hold one device,
                        // which takes the first gamma entry.
                        if (!areaVM.IsQuantityTwo)
                        {
                            if (areaVM.BlendingAreaDevices.Count > 0)
                            {
                                if (targetArea.gamma_value?.Count > 0)
                                {
                                    var device = areaVM.BlendingAreaDevices[0];
                                    var gammaValue = targetArea.gamma_value[0];
                                    if (gammaValue != null)
                                    {
                                        device.BlendingGamma = gammaValue.value;
                                    }

                                }
                            }

                        }
                        else
                        {
                            // A two-output area is in sync only when every gamma entry has the
                            // same value; an empty or missing list counts as not in sync.
                            bool allEqual = false;
                            if (targetArea.gamma_value != null && targetArea.gamma_value.Count > 0)
                            {
                                double firstValue = targetArea.gamma_value.First().value;
                                allEqual = targetArea.gamma_value.All(g => g.value == firstValue);
                            }

                            areaVM.IsInSync = allEqual;

                            foreach (var device in areaVM.BlendingAreaDevices)
                            {
                                // Each device of a two-output area holds one output id; an empty
                                // list yields 0 here, which matches no entry, so that device keeps
                                // its value.
                                int targetOutputId = device.OutputIdList.FirstOrDefault();

                                if (targetArea.gamma_value != null)
                                {
                                    var targetGamma = targetArea.gamma_value
                                       .FirstOrDefault(g => g.output_id == targetOutputId);
                                    if (targetGamma != null)
                                    {
                                        device.BlendingGamma = targetGamma.value;
                                    }
                                }

                            }


                        }


                    }
                }


                UpdateGammaArea?.Invoke(areas);
            }

        }


        /// <summary>
        /// Builds one display row from an area. An area that does not have exactly two outputs gets
        /// one device row covering all of its outputs. An area with exactly two outputs gets one
        /// device row per output, each with its own gamma. An area without output numbers gets no
        /// device rows.
        /// </summary>
        private BlendingGammaSettingArea CreateBlendingGammaSettingAreaData(BlendingArea blendingArea)
        {
            BlendingGammaSettingArea blendingGammaSettingArea = new BlendingGammaSettingArea();
            blendingGammaSettingArea.Id = blendingArea.blending_area_id;
            blendingGammaSettingArea.BlendingAreaName = LanguageUtils.GetLanguageText("GL_Area") +
                                                    " " + blendingArea.blending_area_id.ToString();
            blendingGammaSettingArea.IsSelected = false;
            if (blendingArea.FMP_output_number != null)
            {
                if (blendingArea.FMP_output_number.Count != 2)
                {
                    blendingGammaSettingArea.IsQuantityTwo = false;
                    BlendingGammaItem blendingGammaItem = new BlendingGammaItem();
                    blendingGammaItem.AreaId = blendingArea.blending_area_id;
                    blendingGammaItem.BlendingAreaDeviceItems = GetFmpOutPutName(blendingArea.FMP_output_number);
                    if (blendingArea.gamma_value != null)
                    {
                        // LoadJson calls InitGammaValueIfNull before this, so the first entry
                        // holds the gamma that applies to all of this area's outputs.
                        var gammaValue = blendingArea.gamma_value[0];
                        if (gammaValue != null)
                        {
                            blendingGammaItem.BlendingGamma = gammaValue.value;
                        }
                    }
                    blendingGammaItem.OutputIdList = blendingArea.FMP_output_number;
                    blendingGammaSettingArea.BlendingAreaDevices.Add(blendingGammaItem);

                }
                else
                {

                    if (blendingArea.gamma_value != null)
                    {

                        for (int i = 0; i < blendingArea.FMP_output_number.Count; i++)
                        {
                            BlendingGammaItem blendingGammaItem = new BlendingGammaItem();
                            blendingGammaItem.AreaId = blendingArea.blending_area_id;

                            blendingGammaItem.OutputIdList = new List<int> { blendingArea.FMP_output_number[i] };
                            blendingGammaItem.BlendingAreaDeviceItems = GetFmpOutPutName(new List<int> { blendingArea.FMP_output_number[i] });

                            // Gamma entries are matched by output id, not by position in the list.
                            var matchedGamma = blendingArea.gamma_value.FirstOrDefault(g => g.output_id == blendingArea.FMP_output_number[i]);
                            if (matchedGamma != null)
                            {
                                blendingGammaItem.BlendingGamma = matchedGamma.value;
                            }

                            blendingGammaSettingArea.BlendingAreaDevices.Add(blendingGammaItem);
                        }
                        blendingGammaSettingArea.IsQuantityTwo = true;

                        bool allEqual = false;
                        if (blendingArea.gamma_value != null && blendingArea.gamma_value.Count > 0)
                        {
                            double firstValue = blendingArea.gamma_value.First().value;
                            allEqual = blendingArea.gamma_value.All(g => g.value == firstValue);
                        }

                        if (allEqual)
                        {
                            blendingGammaSettingArea.IsInSync = true;
                        }
                        else
                        {
                            blendingGammaSettingArea.IsInSync = false;
                        }
                    }


                    // The area counts as two-output even when it has no gamma list, in which case
                    // it has no device rows.
                    blendingGammaSettingArea.IsQuantityTwo = true;

                }



            }
            return blendingGammaSettingArea;
        }

        /// <summary>
        /// Output numbers are 1-based positions in the projector layout, e.g. output 3 names the
        /// projector at index 2. Numbers outside the layout are skipped, so the returned list can
        /// be shorter than the input.
        /// </summary>
        private List<string> GetFmpOutPutName(List<int> FMP_output_number)
        {
            var deviceNameList = new List<string>();
            for (int i = 0; i < FMP_output_number.Count; i++)
            {
                int projectorIndex = FMP_output_number[i] - 1;
                if (projectorIndex >= 0 && projectorIndex < contents.PjLayoutInfo.PjLayoutList.Count)
                {
                    // The first device id of the layout slot names the projector.
                    var deviceid = contents.PjLayoutInfo.PjLayoutList[projectorIndex].DevicseID[0];
                    deviceNameList.Add(this.getDeviceShowName(deviceid));
                }
            }
            return deviceNameList;
        }

        /// <summary>
        /// プロジェクト機器の名称を取得する
        /// </summary>
        /// <param name="deviceID"></param>
        /// <returns></returns>
        private string getDeviceShowName(string deviceID)
        {
            string deviceName = string.Empty;
            var deviceobj = MasterDataManager.Default.GetObject(deviceID);
            if (deviceobj != null)
            {
                // The name shown is "parent name - device name"; an unknown device id gives an
                // empty string.
                deviceName = MasterDataManager.Default.GetObject(deviceobj.ParentId).ObjName + " - " + deviceobj.ObjName;
            }
            return deviceName;
        }

        /// <summary>
        /// jsonファイルからBlendingAreaデータを読み込む
        /// </summary>
        /// <param name="jsonFilePath"></param>
        /// <returns></returns>
        private List<BlendingArea> LoadBlendingAreas(string jsonFilePath)
        {
            // A missing file, or JSON that deserializes to null, gives an empty list, so callers
            // never get null.
            List<BlendingArea> areas = new List<BlendingArea>();
            if (File.Exists(jsonFilePath))
            {
                string jsonString = File.ReadAllText(jsonFilePath);

                // Property names are matched without regard to case.
                var options = new JsonSerializerOptions
                {
                    PropertyNameCaseInsensitive = true
                };

                areas = System.Text.Json.JsonSerializer.Deserialize<List<BlendingArea>>(jsonString, options);
            }

            return areas ?? new List<BlendingArea>();
        }

        /// <summary>
        /// BlendingAreaコレクションをJSON文字列に変換する
        /// </summary>
        /// <param name="areas"></param>
        /// <returns></returns>
        public string BlendingAreasToJsonString(List<BlendingArea> areas)
        {
            // Indented output; CreateGammaObject stores this text for each camera.
            var options = new JsonSerializerOptions
            {
                WriteIndented = true
            };

            string jsonString = System.Text.Json.JsonSerializer.Serialize(areas, options);
            return jsonString;
        }

        /// <summary>
        /// ガンマ情報
        /// </summary>
        /// <returns></returns>
        public GammaObject CreateGammaObject()
        {
            // The new object is returned but not stored in GammaObject, so it carries none of the
            // current values.
            if (GammaObject == null)
            {
                return new GammaObject();
            }

            // Updates the existing GammaObject in place and returns the same instance.
            var obj = GammaObject;
            obj.Type = this.Model;
            obj.AllGammaValue = this.ALLGammaValue;
            obj.CameraIndex = this.TargetValueIdx;
            obj.IsLoad = true;
            obj.JsonFileObjects.Clear();
            for (int i = 0; i < JsonData.Count; i++)
            {
                int serial = i + 1;
                // Uses the same names LoadJson reads, so UpdateOverlapJsonGammaValue can write
                // these texts back to the files a later load reads.
                string jsonFilename = $"OverlapCamCoord_{serial:D2}.json";
                var blendingAreas = JsonData[i];
                string jsonString = BlendingAreasToJsonString(blendingAreas);

                JsonFileObject file = new JsonFileObject();
                file.JsonFileName = jsonFilename;
                file.Value = jsonString;
                obj.JsonFileObjects.Add(file);

            }
            return obj;
        }

        /// <summary>
        /// 表示画像ロード
        /// </summary>
        public void LoadShowImage()
        {

            // Loads the preview for the selected camera from testK\CamNNN\cursor_adjust.png, where
            // NNN is the index plus one with three digits, e.g. index 0 reads Cam001.
            var selecttedCamIndex = TargetValueIdx;

            //workspace path設定
            string folderPath = ProjectManager.GetInstance().GetWorkspace();
            folderPath = folderPath + "\\" + contents.ObjId;

            string folderImageMapPath = string.Format("{0}\\testK\\Cam{1}\\cursor_adjust.png", folderPath, (selecttedCamIndex + 1).ToString("000"));
            this.ShowImagePath = LoadImageFromStream(folderImageMapPath);
            if (this.ShowImagePath != null)
            {
                // Integer division, e.g. 1920 x 1080 pixels gives 192 x 108. LoadImageFromStream
                // has already set the same values.
                this.ImageWidth = this.ShowImagePath.PixelWidth / 10;
                this.ImageHight = this.ShowImagePath.PixelHeight / 10;
            }

        }

        /// <summary>
        /// 画像設計図表示
        /// </summary>
        /// <param name="imagePath"></param>
        /// <returns></returns>
        public BitmapSource? LoadImageFromStream(string imagePath)
        {
            // Any failure to open or decode the file returns null and leaves the image size as it
            // was.
            try
            {
                using (FileStream stream = new FileStream(imagePath, FileMode.Open, FileAccess.Read))
                {
                    BitmapImage bmp = new BitmapImage();
                    bmp.BeginInit();
                    // OnLoad reads the whole image before the stream is disposed, and Freeze lets
                    // the bitmap be used from threads other than the one that loaded it.
                    bmp.CacheOption = BitmapCacheOption.OnLoad;
                    bmp.StreamSource = stream;
                    bmp.EndInit();
                    bmp.Freeze();

                    // 取得した後に幅・高さを設定
                    this.ImageWidth = bmp.PixelWidth / 10;
                    this.ImageHight = bmp.PixelHeight / 10;

                    return bmp;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// 初期値：オーバーラップJSON参数エクスポート
        /// </summary>
        public int SetGammaALL()
        {
            // Runs with the current ALLGammaValue; the loop treats 0 as success.
            return GammaContoller.BlendGammAllSettings(ALLGammaValue);
        }

        /// <summary>
        /// Sends one PNG file to the FMP output behind FmpOutPutId as color-matching data; a
        /// missing file sends nothing.
        /// </summary>
        public void UploadData(string path, string FmpOutPutId)
        {

            //アップロード
            // デバイスに送る   GetFmpController
            var fmpController = this.GetFmpControllerByOutput(FmpOutPutId);
            var outputindex = this.GetFmpOutputIndex(FmpOutPutId);

            if (File.Exists(path))
            {
                // The whole file is sent as a single data item.
                byte[] bytes = GetBytesByImagePath(path);
                IIAFmpCgiContent requestContent = new IIAFmpCgiContent();
                IIAFmpCgiData whiteObj = new IIAFmpCgiData();
                whiteObj.DataType = FmpCgiDataTypes.ColorMatching;
                whiteObj.Data = bytes;
                requestContent.FmpCgiDataList.Add(whiteObj);
                fmpController.UploadData(outputindex, requestContent);
            }
        }

        private byte[] GetBytesByImagePath(string strFile)
        {
            byte[] bytes;
            using (FileStream files = new FileStream(strFile, FileMode.Open, FileAccess.Read))
            {
                using (var br = new BinaryReader(files))
                {
                    return bytes = br.ReadBytes((int)files.Length);
                }
            }

        }

        /// <summary>
        /// リフレッシュ
        /// </summary>
        public void RefreshGammaALL()
        {
            // Resets all areas to gamma 2.2 under a progress dialog and, on success, sends every
            // projector's PNG file. ALLGammaValue and JsonData are left unchanged.
            var intResult = -1;
            ProgressBarWindow.ShowDialog(null, () =>
            {
                intResult = GammaContoller.BlendGammAllSettings(2.2);
            }, () =>
            {
                if (intResult == 0)
                {
                    for (int i = 0; i < contents.PjLayoutInfo.PjLayoutList.Count; i++)
                    {
                        int serial = i + 1;
                        // Projector file names follow the layout index plus one, e.g. index 0 is
                        // projector_01.png.
                        string pngFileName = $"projector_{serial:D2}.png";
                        if (folderPath != null)
                        {
                            string pngFilePath = Path.Combine(folderPath, pngFileName);
                            if (File.Exists(pngFilePath))
                            {
                                var fmpOutputId = contents.PjLayoutInfo.PjLayoutList[i].DevicseID[0];
                                UploadData(pngFilePath, fmpOutputId);
                            }

                        }
                    }

                }
            }, "", "", false, "", null);

        }

        /// <summary>
        /// Only records the request for the loop to process; a newer call before the loop runs
        /// replaces these values, so only the latest request is applied.
        /// </summary>
        public void BlendGammaArea(int AreaID, double gamma, List<int> outputIndexList)
        {
            _currentAreaId = AreaID;
            _currentGamma = gamma;
            _currentOutputIds = outputIndexList;

            if (!_isExecAllGamma)
            {
                _uploadGammaAreaFlag = true;
            }
        }

        private List<int> _currentOutputIds { get; set; } = new List<int>();
        private int ProcessBlendGammaArea()
        {
            try
            {
                // Any exception becomes -1, so the loop skips the upload and leaves JsonData
                // unchanged.
                var intResult = GammaContoller.BlendGammaAreaSettings(_currentAreaId, _currentGamma);
                return intResult;
            }
            catch
            {
                return -1;
            }


        }

        //Gamma
        public void BlendGammaAtArea(int AreaID, double gamma, List<int> outputIndexList)
        {
            _currentAreaId = AreaID;
            _currentGamma = gamma;
            _currentOutputIds = outputIndexList;
            if (!_isExecAllGamma)
            {
                _uploadGammaAtAreaFlag = true;
            }

        }

        /// <summary>
        /// Applies the gamma to one output of an area; a request with zero or several output ids is
        /// not sent and returns -1.
        /// </summary>
        private int ProcessBlendGammaAtArea()
        {
            try
            {
                int intResult = -1;
                if (this._currentOutputIds.Count == 1)
                {
                    int outPutID = this._currentOutputIds[0];
                    intResult = GammaContoller.BlendGammaAtSettings(_currentAreaId, outPutID, _currentGamma);
                }
                return intResult;
            }
            catch
            {
                return -1;
            }


        }

        /// <summary>
        /// Sends the PNG file of each output in the latest request; output ids are 1-based, so id 3
        /// reads projector_03.png and uses layout index 2.
        /// </summary>
        private void UploadGammaImageFiles()
        {
            foreach (var outputId in _currentOutputIds)
            {
                int serial = outputId;
                string pngFileName = $"projector_{serial:D2}.png";

                if (folderPath != null)
                {
                    string pngFilePath = Path.Combine(folderPath, pngFileName);
                    if (File.Exists(pngFilePath))
                    {
                        // Output ids of 0 or below map to the first layout slot.
                        int index = Math.Max(0, outputId - 1);
                        if (index < contents.PjLayoutInfo.PjLayoutList.Count)
                        {
                            var fmpOutputId = contents.PjLayoutInfo.PjLayoutList[index].DevicseID[0];
                            UploadData(pngFilePath, fmpOutputId);
                        }
                    }
                }
            }
        }

        private void UploadAllGammaImageFiles()
        {
            // Sends the file of every projector in the layout, skipping any whose file does not
            // exist.
            for (int i = 0; i < contents.PjLayoutInfo.PjLayoutList.Count; i++)
            {
                int serial = i + 1;
                string pngFileName = $"projector_{serial:D2}.png";
                if (folderPath != null)
                {
                    string pngFilePath = Path.Combine(folderPath, pngFileName);
                    if (File.Exists(pngFilePath))
                    {
                        var fmpOutputId = contents.PjLayoutInfo.PjLayoutList[i].DevicseID[0];
                        UploadData(pngFilePath, fmpOutputId);
                    }
                }
            }
        }

        /// <summary>
        /// 初期値：オーバーラップJSON参数エクスポート
        /// </summary>
        /// <param name="contentId"></param>
        public void ExecuteAutoGeoCorrectOnsitePrepare(string contentId)
        {
            var contentOutline = MasterDataManager.Default.GetObject(contentId) as ContentsOutlineObject;

            if (contentOutline != null)
            {
                var camLayout = contentOutline.CamLayoutInfo.CamLayoutList[0];

                for (int k = 0; k < contentOutline.PjLayoutInfo.PjLayoutList.Count; k++)
                {
                    var outputId = contentOutline.PjLayoutInfo.PjLayoutList[k].DevicseID[0];
                    var fmpController = this.GetFmpControllerByOutput(outputId);
                    var outputindex = this.GetFmpOutputIndex(outputId);
                    //今回はガンマのみとなっている
                }
            }
        }

        /// <summary>
        /// Releases the controller instance; the field is set only once, so this view model creates
        /// no new controller afterwards.
        /// </summary>
        public void BlendGammaClose()
        {
            GammaContoller.BlendGammaReleaseInstance();
        }


    }
}
