/*
 * Drives the projector automatic adjustment panel, mainly the black level correction flow, by
 * forwarding each step to one AutoGeoEdgeblendingController that the constructor creates and every
 * method shares. The constructor decides which adjustment kinds the panel offers, using the
 * content's projector layout, camera layout and projector models. Most steps fetch the content
 * object from MasterDataManager by ObjectId on every call. Exit and history saving use the
 * contents field, which is cached on first load. The export methods read each projector's black
 * level buffer into numbered .prj files for both the linked and the outside area, toggling the
 * device link state and then restoring it; ReadProjectorResultByIndex loads a saved attempt back
 * using the same numbering. ExitAutoAdjust navigates away, then turns off test patterns and grids
 * and restores the output settings saved before the run.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using IIAController.Controller;
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.Service;
using LorviZa.Utilities;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Messager;
using LorviZa.Views.Windows;
using Wpf.Ui.Common.Interfaces;
using LorviZa.SingletonModel;

namespace LorviZa.ViewModels.Contents
{
  /// <summary>
  /// 投影机自动调整
  /// </summary>
  public partial class ProjectorContentsAutoAdjustPanelViewModel : BasePageViewModel, INavigationAware
  {
    /// <summary>
    /// Reads the flag from a fresh lookup on each call, so it follows the stored layout rather than
    /// the cached contents field.
    /// </summary>
    public bool GetIsMixResolution()
    {
      return ((ContentsOutlineObject)MasterDataManager.Default.GetObject(ObjectId)).PjLayoutInfo.IsMixResolution ;
    }
    #region 变量
    /// <summary>
    /// 自动控制类
    /// </summary>
    private AutoGeoEdgeblendingController _autoController;
    /// <summary>
    /// Bound as the panel's device title; UpadataDivicesName and UpdateShowData fill it from the
    /// content's ObjName.
    /// </summary>
    [ObservableProperty]
    private string _devicesName = string.Empty;
    [ObservableProperty]
    private bool _autoGeoBlendingEnable = true;
    [ObservableProperty]
    private bool _autoMaskingEnable = true;
    [ObservableProperty]
    private bool _canExitAutoAdjust = true;
    /// <summary>
    /// Starts false. The constructor sets it true only when two or more layout cells carry an
    /// object name, and every later check can only turn it back off.
    /// </summary>
    [ObservableProperty]
    private bool _bkLevelIsEnabled;
    /// <summary>
    /// Starts true; the constructor clears it for a 1x1 layout.
    /// </summary>
    [ObservableProperty]
    private bool _colorMatchingEnable = true;
    /// <summary>
    /// Content object cached by getContents and read by ExitAutoAdjust, UpdateShowData and
    /// SaveHistory. It stays null if the lookup returned null, and getContents then tries again on
    /// its next call.
    /// </summary>
    private ContentsOutlineObject contents;
    [ObservableProperty]
    private int _showContentsIndex;
    #endregion

    #region 构造函数
    public ProjectorContentsAutoAdjustPanelViewModel()
    {

      // Filling the cached field comes first; the checks below use their own local lookup of the
      // same ObjectId.
      getContents();

      // One controller instance serves every later call in this class, including the cancel,
      // restore and history calls.
      _autoController = new AutoGeoEdgeblendingController();

      ContentsOutlineObject content = (ContentsOutlineObject)MasterDataManager.Default.GetObject(ObjectId);
      // Black level correction needs at least two layout cells that have an object name.
      var layout = content.PjLayoutInfo.PjLayoutList.Where(x => !string.IsNullOrEmpty(x.ObjName)).Count();
      if (layout >= 2)
      {
        // The backing field is written directly, so no property-changed notification is raised
        // here; the later checks go through the generated property setter instead.
        _bkLevelIsEnabled = true;
      }
      // Colour matching is pointless with a single 1x1 projector layout.
      if (content.PjLayoutInfo.PjLayoutNumV == 1 && content.PjLayoutInfo.PjLayoutNumH == 1)
      {
        _colorMatchingEnable = false;
      }

      // From here on each check can only clear flags, so their order does not change the outcome,
      // and any one of them is enough to disable black level.
      if (content.PjLayoutInfo.IsMixResolution == true)
      {
        this.AutoGeoBlendingEnable = false;
        this.BkLevelIsEnabled=false;
      }

      if (content.PjLayoutInfo.IsContainsBlackLevelSupported==true)
      {
        this.BkLevelIsEnabled = false;
      }

      // A free-shape content with more than one camera disables black level.
      if (content.FreeShapeSaveIn != 0 && content.CamLayoutInfo.CamLayoutList.Count > 1)
      {
        this.BkLevelIsEnabled = false;
      }

      // Black level is disabled when the layout mixes FlexBlackLevelMode 1 and mode 2 projectors.
      // Other mode values count as neither.
      bool isRmfModel = false;
      bool isNotRmfModel = false;
      foreach (var layoutItem in content.PjLayoutInfo.PjLayoutList)
      {
        foreach (var itemId in layoutItem.DevicseID)
        {
          // Unlike the export methods below, this loop does not drop empty device IDs before
          // looking up the controller.
          var controller = GetProjectorControllerById(itemId);
          if (controller.iiaPjDevice.RmiaModelInfo.FlexBlackLevelMode == 1)
          {
            isRmfModel = true;
          }
          else if (controller.iiaPjDevice.RmiaModelInfo.FlexBlackLevelMode == 2)
          {
            isNotRmfModel = true;
          }
        }
      }
      // Example: one projector in mode 1 and another in mode 2 set both flags, so black level is
      // disabled; two projectors in mode 1 set only isRmfModel and leave the earlier decision in
      // place.
      if (isRmfModel && isNotRmfModel)
      {
        this.BkLevelIsEnabled = false;
      }

      // Goes through the DevicesName property, so bound views are notified.
      UpadataDivicesName();
    }
    #endregion

    /// <summary>
    /// 执行自动黑边校正处理
    /// </summary>
    /// <returns></returns>
    public int doAutoAdjustBlack(ContentsMaskingAdjustViewModel.ContentsMaskingAdjustPanelViewModel previewVM, bool isRerun, int mode, bool initState, CalculationAreaType targetArea, CalculationModeType calculationMode)
    {
      // Returns the controller's result code unchanged; ObjectId and the rerun, mode, initial
      // state, target area and calculation mode arguments pass straight through.
      int result = 0;
      // 执行校正
      if (GlobalSettingModeService.Instance.GlobalSettingModes.AppConfigDatas.IsNewGeoCorrectExecuteMode)
      {
        // The two calls differ only in the last argument, which carries the global
        // IsNewGeoCorrectExecuteMode flag. The lambda puts each bitmap path the controller hands
        // to it into previewVM.ImagePath, so the masking preview follows the run.
        result = _autoController.ExecuteAutoBlackCorrectOnsite(bmpPath => { previewVM.ImagePath = bmpPath; }, ObjectId, isRerun, mode, initState, targetArea, calculationMode, true);
      }
      else
      {
        result = _autoController.ExecuteAutoBlackCorrectOnsite(bmpPath => { previewVM.ImagePath = bmpPath; }, ObjectId, isRerun, mode, initState, targetArea, calculationMode, false);
      }

      return result;
    }

    /// <summary>
    /// 流程中断处理
    /// </summary>
    /// <returns></returns>
    public int cancelAutoAdjustBlack()
    {
      // cancelAutoAdjustBlack and cancelAutoAdjustBlackPrj make the same single controller call
      // and both return its result.
      int result = 0;
      result = _autoController.CancelAutoBlackCorrectOnsite();
      return result;
    }


    /// <summary>
    /// 处理终端
    /// </summary>
    /// <returns></returns>
    public int cancelAutoAdjustBlackPrj()
    {
      // Identical to cancelAutoAdjustBlack.
      int result = 0;

      result = _autoController.CancelAutoBlackCorrectOnsite();
      return result;
    }

    /// <summary>
    /// 将所有Fmp接续配置的输入源设定为黑边校正用的黑测试图案。
    /// </summary>
    /// <returns></returns>
    public int AllFmpSetBlackTestPattern()
    {
      // The black pattern uses the controller's dedicated AllFmpSetBlackTestPattern, while white
      // goes through the generic AllFmpSetTestPattern with a pattern name.
      ContentsOutlineObject contentArea = (ContentsOutlineObject)MasterDataManager.Default.GetObject(ObjectId);
      int result = _autoController.AllFmpSetBlackTestPattern(contentArea);
      return result;
    }

    /// <summary>
    ///  白平衡调整用白测试图案
    /// </summary>
    /// <returns></returns>
    public int AllFmpSetWhiteTestPattern()
    {
      ContentsOutlineObject contentArea = (ContentsOutlineObject)MasterDataManager.Default.GetObject(ObjectId);
      // Equivalent to calling AllFmpSetTestPattern("White") on this class.
      int result = _autoController.AllFmpSetTestPattern(contentArea, "White");
      return result;
    }

    /// <summary>
    /// 获取测试图输出之前的设定内容（过扫描处理类型，输入设定继承），并进行备份
    /// </summary>
    /// <returns></returns>
    public int GetAllFmpSettings(Dictionary<string, Dictionary<string, IIAPjCmdValueSet>> oldSetting)
    {
      // The caller supplies oldSetting to receive the backup. Pass the same dictionary to
      // RestoreAllFmpOutputSetting later, and call this before any test pattern output changes the
      // settings it captures.
      ContentsOutlineObject contentArea = (ContentsOutlineObject)MasterDataManager.Default.GetObject(ObjectId);
      int result = _autoController.GetAllOutputSetting(contentArea, oldSetting);
      return result;
    }

    /// <summary>
    /// 还原测试图输出之前的设定内容（过扫描处理类型，输入设定继承）
    /// </summary>
    /// <returns></returns>
    public int RestoreAllFmpOutputSetting(Dictionary<string, Dictionary<string, IIAPjCmdValueSet>> oldSetting, RestoreSettingType restoreType)
    {
      ContentsOutlineObject contentArea = (ContentsOutlineObject)MasterDataManager.Default.GetObject(ObjectId);
      // The last argument to the controller is fixed at true here; restoreType is the only caller
      // choice besides the saved dictionary.
      int result = _autoController.RestoreAllOutputSetting(contentArea, oldSetting, restoreType, true);
      return result;
    }

    /// <summary>
    /// 所有Fmp接续配置的输出关闭
    /// </summary>
    /// <returns></returns>
    public int SetAllFmpOutputSettingOff()
    {
      ContentsOutlineObject contentArea = (ContentsOutlineObject)MasterDataManager.Default.GetObject(ObjectId);
      // No saved-settings dictionary is passed, only the fixed flags true and false.
      int result = _autoController.SetAllOutputSettingOff(contentArea, null, true, false);
      return result;
    }

    /// <summary>
    /// 设定为“GEO ON”的状态
    /// </summary>
    /// <returns></returns>
    public int SetAllFmpOutputSettingGeoOn()
    {
      ContentsOutlineObject contentArea = (ContentsOutlineObject)MasterDataManager.Default.GetObject(ObjectId);
      int result = _autoController.SetAllFmpOutputSettingGeoOn(contentArea);
      return result;
    }

    /// <summary>
    /// 切换色彩或黑边
    /// </summary>
    /// <param name="colorOrBlack"> true:切换色彩，false：切换黑边</param>
    /// <returns></returns>
    public int SwitchExposureSetting(bool colorOrBlack)
    {
      // Unlike its neighbours, this passes ObjectId rather than the looked-up content object.
      return _autoController.SwitchExposureSetting(ObjectId, colorOrBlack);
    }

    public int SetAllFmpBlackLevelOnOff(bool enable)
    {
      // SetAllFmpBlackLevelOnOff and SetBlackCorrectionEnable both take an on/off flag, but they
      // call different controller methods.
      ContentsOutlineObject contentArea = (ContentsOutlineObject)MasterDataManager.Default.GetObject(ObjectId);
      int result = _autoController.SetAllFmpBlackLevelOnOff(contentArea, enable);
      return result;
    }

    public int SetBlackCorrectionEnable(bool enable)
    {
      ContentsOutlineObject contentArea = (ContentsOutlineObject)MasterDataManager.Default.GetObject(ObjectId);
      int result = _autoController.AllFmpEnableBlackCorrect(contentArea, enable);
      return result;
    }

    public string GetWorkFolder()
    {
      ContentsOutlineObject contentArea = (ContentsOutlineObject)MasterDataManager.Default.GetObject(ObjectId);
      // The work folder is the workspace path followed by the content object ID.
      string workFolder = ProjectManager.GetInstance().GetWorkspace() + "\\" + contentArea.ObjId;
      // Example: a workspace path W and content ID X give "W\X", with no trailing separator.
      return workFolder;
    }

    /// <summary>
    /// 回复Fmp测试图案
    /// </summary>
    /// <returns></returns>
    public int RecoveryFmpTestPtn()
    {
      // The controller call's own result is not passed on; this method returns 0 whatever happens.
      int result = 0;
      _autoController.RecoveryFmpTestPattern(ObjectId);
      return result;
    }

    /// <summary>
    /// 回复Fmp的GEO模式
    /// </summary>
    /// <returns></returns>
    public int RecoveryFmpGeoMode()
    {
      // Returns 0 whatever the controller call does.
      int result = 0;
      _autoController.RecoveryFmpGeoMode(ObjectId);
      return result;
    }

    /// <summary>
    /// 回复Fmp的BlackLevel信息
    /// </summary>
    /// <returns></returns>
    public int RecoveryFmpBlackLevel()
    {
      // Returns 0 whatever the controller call does.
      int result = 0;
      _autoController.RecoveryFmpBlackLevel(ObjectId);
      return result;
    }

    /// <summary>
    /// 回复Fmp的黑边图片
    /// </summary>
    /// <param name="history"></param>
    /// <returns></returns>
    public int RecoveryFmpBlackPng(int history)
    {
      // history is passed through with ObjectId, and 0 is returned whatever the controller call
      // does.
      int result = 0;
      _autoController.RecoveryFmpBlackPng(ObjectId, history);
      return result;
    }


    /// <summary>
    /// 设置FMP测试图案
    /// </summary>
    /// <param name="testPtnName"></param>
    /// <returns></returns>
    public int AllFmpSetTestPattern(string testPtnName)
    {
      // testPtnName goes to the controller unchanged; AllFmpSetWhiteTestPattern uses the same path
      // with "White".
      ContentsOutlineObject contentArea = (ContentsOutlineObject)MasterDataManager.Default.GetObject(ObjectId);
      int result = _autoController.AllFmpSetTestPattern(contentArea, testPtnName);
      return result;
    }

    protected override void OnPropertyChanged(System.ComponentModel.PropertyChangedEventArgs e)
    {
      // Adds nothing beyond the base implementation.
      base.OnPropertyChanged(e);
    }

    /// <summary>
    /// The RelayCommand attribute generates ExitAutoAdjustCommand for binding from this method.
    /// </summary>
    [RelayCommand]
    public void ExitAutoAdjust(object obj)
    {
      // 退出时清除保存提示信息
      WeakReferenceMessenger.Default.Send("", MessageToken.AutoAdjustGeoSaveWarning);
      // The right panel switches back to the projector outline page before cleanup starts, so the
      // user has left the panel while the device commands are still running.
      PageUtilities.RightPanelNavigatePage("ContentsOutlineProjector", ObjectId, false);

      // The cleanup runs inside the progress dialog after the page navigation is sent, and the
      // short sleep lets the navigation message go out first.
      ProgressBarWindow.ShowDialog(null, () =>
      {
        // 异步的等待
        System.Threading.Thread.Sleep(100);

        var outlinePrj = new NavigateNewPageRequestMessage();
        outlinePrj.ObjectId = ObjectId;
        outlinePrj.PageIndex = 3; // the content area page, as ContentsSimAutoAdjustPanelViewModel sends on exit
        // After this message the cleanup turns off test patterns, then grids, then restores
        // whatever ProjectManager holds in BeforeAutoAdjustProjectorSettings; these steps run only
        // when the cached contents is set.
        WeakReferenceMessenger.Default.Send(outlinePrj);

        // 执行终止处理
        if (contents != null)
        {
          // 完成、中断处理执行时，需要释放状态为false。
          contents.FreeShapeKeepGeo = false;

          // 全部Prj关闭输出功能
          // 各台的FMP关闭输出，各台的Prj测试图案关闭
          _autoController.SetAllPJTestPatternOff(contents);
          // 全部Prj关闭Grid显示
          _autoController.SetAllPJOutputGridOff(contents);
          // 全部Prj还原自动校正前的设定值
          _autoController.RestoreAllOutputSetting(contents, ProjectManager.GetInstance().BeforeAutoAdjustProjectorSettings);
        } else
        {
          // When contents was never loaded, only the error is logged and no device is touched.
          DebugInfo.ErrorFormat(() => string.Format("contents is null"));
        }
      });

    }

    /// <summary>
    /// 更新界面数据
    /// </summary>
    /// <param name="message"></param>
    public override void UpdateShowData(string message)
    {
      // IsInit stays true through the base refresh and the name update, and it is cleared at the
      // end.
      IsInit = true;
      base.UpdateShowData(message);
      // getContents only loads once; the cached contents is kept even if ObjectId changes later.
      getContents();
      // ObjName is read from the cached contents without a null check, so the content must have
      // been found.
      DevicesName = contents.ObjName;
      IsInit = false;
    }

    /// <summary>
    /// Loads only while contents is null: a null lookup is retried on the next call, and a found
    /// object is kept from then on.
    /// </summary>
    private void getContents()
    {
      if (contents == null)
      {
        contents = (ContentsOutlineObject)MasterDataManager.Default.GetObject(ObjectId);
      }
    }
    #region AutoAdustHistory

    /// <summary>
    /// 下载Fmp的默认图片（黑边图）
    /// </summary>
    /// <returns></returns>
    public int DownloadAllFmpDefaultImg(string dirPath)
    {
      // Returns 0 in every case; a failed or empty download only means that row gets no file.
      int result = 0;

      ContentsOutlineObject contentArea = (ContentsOutlineObject)MasterDataManager.Default.GetObject(ObjectId);
      for (int i = 0; i < contentArea.PjLayoutInfo.PjLayoutList.Count; i++)
      {
        // Only the first device of each layout row is treated as the FMP output. Rows whose first
        // device is not an FmpOutput are skipped, and rows with no data write no file.
        string fmpId = contentArea.PjLayoutInfo.PjLayoutList[i].DevicseID[0];
        // The is test rejects a first ID that resolves to anything other than an FmpOutput,
        // including a null lookup result.
        if (MasterDataManager.Default.GetObject(fmpId) is FmpOutput)
        {
          var con = GetFmpControllerByOutput(fmpId);
          var index = GetFmpOutputIndex(fmpId);
          // The new instance is replaced at once by the download result.
          var fmpCgiContent = new IIAFmpCgiContent();
          // Requests the BlackLevelPng data type for this output index from the FMP controller
          // that owns the output.
          fmpCgiContent = con.DownloadData(index, (int)FmpCgiDataTypes.BlackLevelPng);
          if (fmpCgiContent != null && fmpCgiContent.FmpCgiDataList.Count() > 0)
          {
            // The PNG is numbered by layout row, 1-based with two digits, for example row 0 gives
            // projector_black_01.png.
            string fileName = "projector_black_" + ((i + 1).ToString("00")) + ".png";
            string strPath = dirPath + "\\";
            // Directory.CreateDirectory does nothing when the folder already exists, so calling it
            // for every file adds no extra step.
            Directory.CreateDirectory(strPath);
            strPath = strPath + fileName;
            // An existing file is deleted first because FileMode.OpenOrCreate would otherwise
            // leave trailing bytes from a longer old file.
            if (File.Exists(strPath))
            {
              File.Delete(strPath);
            }

            // create a file and then save it
            using (MemoryStream memoryStream = new MemoryStream(fmpCgiContent.FmpCgiDataList[0].Data))
            {
              // Only the first entry of FmpCgiDataList is written to the file.
              using (FileStream fileStream = new FileStream(strPath, FileMode.OpenOrCreate, FileAccess.Write))
              {
                memoryStream.Position = 0;
                // CopyTo copies from the current position to the end, so with the position at 0
                // the whole PNG is written.
                memoryStream.CopyTo(fileStream);
              }
            }
          }
        }
      }

      return result;
    }

    /// <summary>
    /// 读取投影机默认黑边数据
    /// </summary>
    /// <returns></returns>
    public int ReadAllProjectorDefaultPrj(string dirPath)
    {
      // Returns 0 in every case. IDs that are not projectors, or whose ReadDataByPjDevice gives
      // null, write no files but still use up their number, so the numbering can have gaps.
      int result = 0;

      ContentsOutlineObject contentArea = (ContentsOutlineObject)MasterDataManager.Default.GetObject(ObjectId);
      for (int i = 0; i < contentArea.PjLayoutInfo.PjLayoutList.Count; i++)
      {
        // iPjNum adds the counts of all earlier rows, so numbering is continuous across rows.
        int iPjNum = 0;
        // Empty IDs are dropped before counting, so both j and the earlier-row totals count only
        // non-empty IDs.
        List<string> pjIdList = contentArea.PjLayoutInfo.PjLayoutList[i].DevicseID.Where(x => !string.IsNullOrEmpty(x)).ToList();
        for (int k = 0; k < i; k++)
        {
          List<string> prePjIdList = contentArea.PjLayoutInfo.PjLayoutList[k].DevicseID.Where(x => !string.IsNullOrEmpty(x)).ToList();
          iPjNum = iPjNum + prePjIdList.Count;
        }
        for (int j = 0; j < pjIdList.Count; j++)
        {
          string pjObjId = pjIdList[j];
          if (MasterDataManager.Default.GetObject(pjObjId) is ProjectorObject)
          {
            var pjCon = GetProjectorControllerById(pjObjId);
            // The returned info carries the IRmiaGeoBlackLevelInfo handle that is passed to
            // ReadDataBufferByPjDevice; a null result skips this projector.
            var strBLInfo = pjCon.ReadDataByPjDevice();
            if (strBLInfo != null)
            {
              // The device black-level blob is read into a fixed 50000-byte buffer; bufferSize
              // returns the length actually filled and only that many bytes are written to the
              // file.
              uint blackPrjLen = 50000;
              byte[] tmpBuffer = new byte[blackPrjLen];
              uint bufferSize = 0;
              pjCon.ReadDataBufferByPjDevice(strBLInfo.IRmiaGeoBlackLevelInfo, ref tmpBuffer, blackPrjLen, ref bufferSize);
              int bufferLength = (int)bufferSize;
              string fileName = "";
              // Captures the projector's current black-level area link state so the pass below can
              // write one file per area and then put the projector back the way it was.
              bool bBlackLevelArea = true;
              pjCon.GetBlackLevelGeoLink(ref bBlackLevelArea);
              // The first file is named after the area that is active now:
              // "projector_black_NN.prj" when linked, "projector_black_outside_NN.prj" otherwise.
              // The second read below writes the other name, so both files exist after one pass.
              if (bBlackLevelArea)
              {
                // NN is the running projector number across layout rows, 1-based and padded to two
                // digits. For example, with 2 projectors in row 0, the first projector of row 1
                // gets iPjNum 2 + j 0 + 1 = 03.
                fileName = "projector_black_" + ((iPjNum + j + 1).ToString("00")) + ".prj";
              }
              else
              {
                fileName = "projector_black_outside_" + ((iPjNum + j + 1).ToString("00")) + ".prj";
              }

              string strPath = dirPath + "\\";
              Directory.CreateDirectory(strPath);
              strPath = strPath + fileName;
              if (File.Exists(strPath))
              {
                File.Delete(strPath);
              }

              // create a file and then save it
              using (MemoryStream memoryStream = new MemoryStream(tmpBuffer, 0, bufferLength))
              {
                using (FileStream fileStream = new FileStream(strPath, FileMode.OpenOrCreate, FileAccess.Write))
                {
                  memoryStream.Position = 0;
                  memoryStream.CopyTo(fileStream);
                }
              }

              // 切换黑边区域状态
              pjCon.SetBlackLevelGeoLink(!bBlackLevelArea);
              // Trace of the switch and restore: with bBlackLevelArea true, the link is switched
              // off and area 0 is sent here, and the restore below switches the link on and sends
              // area 1. With false, this step sends link on and area 1, and the restore sends link
              // off and area 0.
              var blData = new PjEdgeBlendingAdjustData();
              // The projector's current manual edge-blend and black-level settings are read and
              // converted, so only the area value differs from what the device already holds when
              // code 21101 is sent.
              var pjBL = pjCon.EdgeBlendingController.GetProjectorRmiaGeoEBBLMaunalInfoCmd();
              blData = this.RmiaGeoEBBLMaunalTag_To_PjBlackLevelData(pjBL);
              blData.EbSetting.BlackLevelArea = bBlackLevelArea == false ? 1 : 0;
              pjCon.EdgeBlendingController.Objectid = pjObjId;
              pjCon.EdgeBlendingController.SendProjectorRmiaEBBLAllManualInfoCmd(blData, 21101, false);

              // A fresh buffer and a zeroed size keep bytes from the first read out of the second
              // file.
              tmpBuffer = new byte[blackPrjLen];
              bufferSize = 0;
              // The device is read again so the second buffer reflects the switched area.
              strBLInfo = pjCon.ReadDataByPjDevice();
              // The second file is written with the length returned by the second read.
              pjCon.ReadDataBufferByPjDevice(strBLInfo.IRmiaGeoBlackLevelInfo, ref tmpBuffer, blackPrjLen, ref bufferSize);
              bufferLength = (int)bufferSize;
              if (!bBlackLevelArea)
              {
                fileName = "projector_black_" + ((iPjNum + j + 1).ToString("00")) + ".prj";
              }
              else
              {
                fileName = "projector_black_outside_" + ((iPjNum + j + 1).ToString("00")) + ".prj";
              }

              strPath = dirPath + "\\";
              Directory.CreateDirectory(strPath);
              strPath = strPath + fileName;
              if (File.Exists(strPath))
              {
                File.Delete(strPath);
              }

              // create a file and then save it
              using (MemoryStream memoryStream = new MemoryStream(tmpBuffer, 0, bufferLength))
              {
                using (FileStream fileStream = new FileStream(strPath, FileMode.OpenOrCreate, FileAccess.Write))
                {
                  memoryStream.Position = 0;
                  memoryStream.CopyTo(fileStream);
                }
              }

              // Restores the original link state and area value so the projector ends in the state
              // it had before the export.
              pjCon.SetBlackLevelGeoLink(bBlackLevelArea);
              blData.EbSetting.BlackLevelArea = bBlackLevelArea == true ? 1 : 0;
              pjCon.EdgeBlendingController.Objectid = pjObjId;
              pjCon.EdgeBlendingController.SendProjectorRmiaEBBLAllManualInfoCmd(blData, 21101, false);
              strBLInfo = pjCon.ReadDataByPjDevice();
            }
          }
        }

      }

      return result;
    }

    /// <summary>
    /// 读取历史结果输出
    /// </summary>
    /// <param name="dirPath"></param>
    /// <param name="iIABlackLevelResultList"></param>
    /// <returns></returns>
    public int ReadProjectorResultList(string dirPath, List<IIABlackLevelResult> iIABlackLevelResultList = null)
    {
      int result = 0;
      // With no result list there is nothing to save and 0 is returned.
      if (iIABlackLevelResultList == null)
      {
        return result;
      }
      // 黑边结果保存
      for (var i = 0; i < iIABlackLevelResultList.Count(); i++)
      {
        // Each result's projector is looked up again by ObjId. A result whose object is not a
        // projector, or whose device read gives null, writes no files but still uses up its
        // number.
        BaseObject pjObject = MasterDataManager.Default.GetObject(iIABlackLevelResultList[i].PjObject.ObjId);
        if (pjObject is ProjectorObject)
        {
          var pjCon = GetProjectorControllerById(pjObject.ObjId);
          var strBLInfo = pjCon.ReadDataByPjDevice();
          if (strBLInfo != null)
          {
            uint blackPrjLen = 50000;
            byte[] tmpBuffer = new byte[blackPrjLen];
            uint bufferSize = 0;
            pjCon.ReadDataBufferByPjDevice(strBLInfo.IRmiaGeoBlackLevelInfo, ref tmpBuffer, blackPrjLen, ref bufferSize);
            int bufferLength = (int)bufferSize;
            string fileName = "";
            // Here the area is taken as linked without asking the device, so the first file is
            // always "projector_black_NN.prj" and the second always
            // "projector_black_outside_NN.prj". NN is the 1-based position in the result list.
            bool bBlackLevelArea = true;
            if (bBlackLevelArea)
            {
              fileName = "projector_black_" + ((i + 1).ToString("00")) + ".prj";
            }
            else
            {
              fileName = "projector_black_outside_" + ((i + 1).ToString("00")) + ".prj";
            }

            string strPath = dirPath + "\\";
            Directory.CreateDirectory(strPath);
            strPath = strPath + fileName;
            if (File.Exists(strPath))
            {
              File.Delete(strPath);
            }

            // create a file and then save it
            using (MemoryStream memoryStream = new MemoryStream(tmpBuffer, 0, bufferLength))
            {
              using (FileStream fileStream = new FileStream(strPath, FileMode.OpenOrCreate, FileAccess.Write))
              {
                memoryStream.Position = 0;
                memoryStream.CopyTo(fileStream);
              }
            }

            // 切换黑边区域状态
            pjCon.SetBlackLevelGeoLink(!bBlackLevelArea);
            // This follows the same switch, second read and restore sequence as
            // ReadAllProjectorDefaultPrj, with bBlackLevelArea fixed at true: the link is turned
            // off and area 0 sent for the second read, then the link is turned on and area 1 sent
            // afterwards.
            var blData = new PjEdgeBlendingAdjustData();
            var pjBL = pjCon.EdgeBlendingController.GetProjectorRmiaGeoEBBLMaunalInfoCmd();
            blData = this.RmiaGeoEBBLMaunalTag_To_PjBlackLevelData(pjBL);
            blData.EbSetting.BlackLevelArea = bBlackLevelArea == false ? 1 : 0;
            pjCon.EdgeBlendingController.Objectid = pjObject.ObjId;
            pjCon.EdgeBlendingController.SendProjectorRmiaEBBLAllManualInfoCmd(blData, 21101, false);

            tmpBuffer = new byte[blackPrjLen];
            bufferSize = 0;
            strBLInfo = pjCon.ReadDataByPjDevice();
            pjCon.ReadDataBufferByPjDevice(strBLInfo.IRmiaGeoBlackLevelInfo, ref tmpBuffer, blackPrjLen, ref bufferSize);
            bufferLength = (int)bufferSize;
            // Because bBlackLevelArea is always true, this second file is always the outside one.
            if (!bBlackLevelArea)
            {
              fileName = "projector_black_" + ((i + 1).ToString("00")) + ".prj";
            }
            else
            {
              fileName = "projector_black_outside_" + ((i + 1).ToString("00")) + ".prj";
            }
            strPath = dirPath + "\\";
            Directory.CreateDirectory(strPath);
            strPath = strPath + fileName;
            if (File.Exists(strPath))
            {
              File.Delete(strPath);
            }

            // create a file and then save it
            using (MemoryStream memoryStream = new MemoryStream(tmpBuffer, 0, bufferLength))
            {
              using (FileStream fileStream = new FileStream(strPath, FileMode.OpenOrCreate, FileAccess.Write))
              {
                memoryStream.Position = 0;
                memoryStream.CopyTo(fileStream);
              }
            }

            // The device ends linked with area 1 whatever state it had before this method ran.
            pjCon.SetBlackLevelGeoLink(bBlackLevelArea);
            blData.EbSetting.BlackLevelArea = bBlackLevelArea == true ? 1 : 0;
            pjCon.EdgeBlendingController.Objectid = pjObject.ObjId;
            pjCon.EdgeBlendingController.SendProjectorRmiaEBBLAllManualInfoCmd(blData, 21101, false);
            strBLInfo = pjCon.ReadDataByPjDevice();
          }
        }
      }
      // Returns 0 whether or not any file was written.
      return result;
    }

    /// <summary>
    /// 保存当前Project的设定
    /// </summary>
    /// <param name="dirPath"></param>
    /// <param name="contents"></param>
    /// <returns></returns>
    public int StoreProjectorSetting2History(string dirPath, ContentsOutlineObject contents)
    {
      // The contents parameter hides the cached field. Files are numbered from a flat list of all
      // non-empty IDs in layout order, the same order ReadProjectorResultByIndex rebuilds when it
      // loads the plain files back.
      int result = 0;
      List<string> pjIdList = [];
      foreach (var item in contents.PjLayoutInfo.PjLayoutList)
      {
        foreach (var pjObjId in item.DevicseID.Where(x => !string.IsNullOrEmpty(x)))
        {
          pjIdList.Add(pjObjId);
        }
      }
      // 保存当前黑边区域设置
      for (int i = 0; i < pjIdList.Count(); i++)
      {
        // Non-projector IDs and null device reads skip their files but keep their number.
        BaseObject pjObject = MasterDataManager.Default.GetObject(pjIdList[i]);
        if (pjObject is ProjectorObject)
        {
          var pjCon = GetProjectorControllerById(pjObject.ObjId);
          var strBLInfo = pjCon.ReadDataByPjDevice();
          if (strBLInfo != null)
          {
            uint blackPrjLen = 50000;
            byte[] tmpBuffer = new byte[blackPrjLen];
            uint bufferSize = 0;
            pjCon.ReadDataBufferByPjDevice(strBLInfo.IRmiaGeoBlackLevelInfo, ref tmpBuffer, blackPrjLen, ref bufferSize);
            int bufferLength = (int)bufferSize;
            string fileName = "";
            // As in ReadProjectorResultList, the area is assumed linked, so the first file is the
            // plain .prj and the second is the outside .prj. NN counts every non-empty device ID in
            // layout order.
            bool bBlackLevelArea = true;
            if (bBlackLevelArea)
            {
              fileName = "projector_black_" + ((i + 1).ToString("00")) + ".prj";
            }

            string strPath = dirPath + "\\";
            Directory.CreateDirectory(strPath);
            strPath = strPath + fileName;
            if (File.Exists(strPath))
            {
              File.Delete(strPath);
            }

            // create a file and then save it
            using (MemoryStream memoryStream = new MemoryStream(tmpBuffer, 0, bufferLength))
            {
              using (FileStream fileStream = new FileStream(strPath, FileMode.OpenOrCreate, FileAccess.Write))
              {
                memoryStream.Position = 0;
                memoryStream.CopyTo(fileStream);
              }
            }

            // 切换黑边区域状态
            pjCon.SetBlackLevelGeoLink(!bBlackLevelArea);
            // With bBlackLevelArea fixed at true, the link is turned off and area 0 sent here;
            // after the second file the link is turned on and area 1 sent.
            var blData = new PjEdgeBlendingAdjustData();
            var pjBL = pjCon.EdgeBlendingController.GetProjectorRmiaGeoEBBLMaunalInfoCmd();
            blData = this.RmiaGeoEBBLMaunalTag_To_PjBlackLevelData(pjBL);

            blData.EbSetting.BlackLevelArea = bBlackLevelArea == false ? 1 : 0;
            pjCon.EdgeBlendingController.SendProjectorRmiaEBBLAllManualInfoCmd(blData, 21101, false);

            tmpBuffer = new byte[blackPrjLen];
            bufferSize = 0;
            // The second read goes into newBLInfo, so the first read, strBLInfo, is still
            // available as the source for the fields copied below.
            var newBLInfo = pjCon.ReadDataByPjDevice();
            // 保证保存参数和历史记录值一致
            var ebSetting = newBLInfo.EBSettingTag;
            // BlackLevelArea, the four edge-blend side colours, both brightness colours and the
            // four black-level side colours are taken from the first read. Only the remaining
            // fields of the outside file come from the switched state.
            ebSetting.BlackLevelArea = strBLInfo.EBSettingTag.BlackLevelArea;
            newBLInfo.EBSettingTag = ebSetting;
            // Each tag is copied into a local, patched, and assigned back; this is what makes the
            // change reach newBLInfo when the tag is a value type.
            var ebLocation = newBLInfo.EBLocationTag;
            ebLocation.LEFT.COLOR = strBLInfo.EBLocationTag.LEFT.COLOR;
            ebLocation.RIGHT.COLOR = strBLInfo.EBLocationTag.RIGHT.COLOR;
            ebLocation.UPPER.COLOR = strBLInfo.EBLocationTag.UPPER.COLOR;
            ebLocation.LOWER.COLOR = strBLInfo.EBLocationTag.LOWER.COLOR;
            newBLInfo.EBLocationTag = ebLocation;
            var ebBrightInside = newBLInfo.EBBrightInsideTag;
            ebBrightInside.COLOR = strBLInfo.EBBrightInsideTag.COLOR;
            newBLInfo.EBBrightInsideTag = ebBrightInside;
            var ebBrightOutside = newBLInfo.EBBrightOutsideTag;
            ebBrightOutside.COLOR = strBLInfo.EBBrightOutsideTag.COLOR;
            newBLInfo.EBBrightOutsideTag = ebBrightOutside;
            var blLocation = newBLInfo.BLLocationTag;
            blLocation.LEFT.COLOR = strBLInfo.BLLocationTag.LEFT.COLOR;
            blLocation.RIGHT.COLOR = strBLInfo.BLLocationTag.RIGHT.COLOR;
            blLocation.UPPER.COLOR = strBLInfo.BLLocationTag.UPPER.COLOR;
            blLocation.LOWER.COLOR = strBLInfo.BLLocationTag.LOWER.COLOR;
            newBLInfo.BLLocationTag = blLocation;
            // The buffer is read from newBLInfo's IRmiaGeoBlackLevelInfo after the patching above.
            pjCon.ReadDataBufferByPjDevice(newBLInfo.IRmiaGeoBlackLevelInfo, ref tmpBuffer, blackPrjLen, ref bufferSize);
            bufferLength = (int)bufferSize;
            // The second file here is always the outside one, numbered with the same i as the
            // plain file.
            fileName = "projector_black_outside_" + ((i + 1).ToString("00")) + ".prj";

            strPath = dirPath + "\\";
            Directory.CreateDirectory(strPath);
            strPath = strPath + fileName;
            if (File.Exists(strPath))
            {
              File.Delete(strPath);
            }

            // create a file and then save it
            using (MemoryStream memoryStream = new MemoryStream(tmpBuffer, 0, bufferLength))
            {
              using (FileStream fileStream = new FileStream(strPath, FileMode.OpenOrCreate, FileAccess.Write))
              {
                memoryStream.Position = 0;
                memoryStream.CopyTo(fileStream);
              }
            }

            // The device ends linked with area 1.
            pjCon.SetBlackLevelGeoLink(bBlackLevelArea);
            blData.EbSetting.BlackLevelArea = bBlackLevelArea == true ? 1 : 0;
            pjCon.EdgeBlendingController.SendProjectorRmiaEBBLAllManualInfoCmd(blData, 21101, false);
            strBLInfo = pjCon.ReadDataByPjDevice();
          }
        }
      }

      // Returns 0 whether or not any projector was saved.
      return result;
    }

    /// <summary>
    /// 把UNIT数据转为PjBlackLevelData
    /// </summary>
    /// <param name="blackLevelData"></param>
    /// <returns></returns>
    private PjEdgeBlendingAdjustData BlackLevelData_To_PjBlackLevelData(IIABlackLevelData blackLevelData)
    {
      // Converts a parsed device buffer into the adjust-data shape that
      // SendProjectorRmiaEBBLAllManualInfoCmd takes; in this class only ReadProjectorResultByIndex
      // uses it.
      PjEdgeBlendingAdjustData pjEBData = new PjEdgeBlendingAdjustData();

      // The four edge-blend locations are created here. EbSetting, EbBrightInside and
      // EbBrightOutside are written without being created, so a new PjEdgeBlendingAdjustData must
      // already provide them.
      pjEBData.EbLocationL = new EdgeBlendingLocation();
      pjEBData.EbLocationT = new EdgeBlendingLocation();
      pjEBData.EbLocationR = new EdgeBlendingLocation();
      pjEBData.EbLocationB = new EdgeBlendingLocation();

      // EbSetting
      pjEBData.EbSetting.ControlMode = blackLevelData.EBSettingTag.ControlMode;
      // Any non-zero Marker maps to true and 0 maps to false; each ENABLE below follows the same
      // rule.
      pjEBData.EbSetting.Marker = blackLevelData.EBSettingTag.Marker == 0 ? false : true;
      pjEBData.EbSetting.BlackLevelArea = blackLevelData.EBSettingTag.BlackLevelArea;

      // EbLocationL
      pjEBData.EbLocationL.Enable = blackLevelData.EBLocationTag.LEFT.ENABLE == 0 ? false : true;
      pjEBData.EbLocationL.Start = blackLevelData.EBLocationTag.LEFT.START;
      // End receives WIDTH as read. For example, START 10 and WIDTH 20 give Start 10 and End 20,
      // not 30.
      pjEBData.EbLocationL.End = blackLevelData.EBLocationTag.LEFT.WIDTH;
      pjEBData.EbLocationL.OutsideArea = blackLevelData.EBLocationTag.LEFT.OUTSIDEAREA;
      pjEBData.EbLocationL.KeystoneArea = blackLevelData.EBLocationTag.LEFT.KEYSTONEAREA;
      pjEBData.EbLocationL.InterLocked = blackLevelData.EBLocationTag.LEFT.INTERLOCKED;
      // Side colours are stored through COLOR.ToString(), while the two brightness colours below
      // are first packed with RgbToLong.
      pjEBData.EbLocationL.Color = blackLevelData.EBLocationTag.LEFT.COLOR.ToString();

      // EbLocationT
      pjEBData.EbLocationT.Enable = blackLevelData.EBLocationTag.UPPER.ENABLE == 0 ? false : true;
      pjEBData.EbLocationT.Start = blackLevelData.EBLocationTag.UPPER.START;
      pjEBData.EbLocationT.End = blackLevelData.EBLocationTag.UPPER.WIDTH;
      pjEBData.EbLocationT.OutsideArea = blackLevelData.EBLocationTag.UPPER.OUTSIDEAREA;
      pjEBData.EbLocationT.KeystoneArea = blackLevelData.EBLocationTag.UPPER.KEYSTONEAREA;
      pjEBData.EbLocationT.InterLocked = blackLevelData.EBLocationTag.UPPER.INTERLOCKED;
      pjEBData.EbLocationT.Color = blackLevelData.EBLocationTag.UPPER.COLOR.ToString();

      // EbLocationR
      pjEBData.EbLocationR.Enable = blackLevelData.EBLocationTag.RIGHT.ENABLE == 0 ? false : true;
      pjEBData.EbLocationR.Start = blackLevelData.EBLocationTag.RIGHT.START;
      pjEBData.EbLocationR.End = blackLevelData.EBLocationTag.RIGHT.WIDTH;
      pjEBData.EbLocationR.OutsideArea = blackLevelData.EBLocationTag.RIGHT.OUTSIDEAREA;
      pjEBData.EbLocationR.KeystoneArea = blackLevelData.EBLocationTag.RIGHT.KEYSTONEAREA;
      pjEBData.EbLocationR.InterLocked = blackLevelData.EBLocationTag.RIGHT.INTERLOCKED;
      pjEBData.EbLocationR.Color = blackLevelData.EBLocationTag.RIGHT.COLOR.ToString();

      // EbLocationB
      pjEBData.EbLocationB.Enable = blackLevelData.EBLocationTag.LOWER.ENABLE == 0 ? false : true;
      pjEBData.EbLocationB.Start = blackLevelData.EBLocationTag.LOWER.START;
      pjEBData.EbLocationB.End = blackLevelData.EBLocationTag.LOWER.WIDTH;
      pjEBData.EbLocationB.OutsideArea = blackLevelData.EBLocationTag.LOWER.OUTSIDEAREA;
      pjEBData.EbLocationB.KeystoneArea = blackLevelData.EBLocationTag.LOWER.KEYSTONEAREA;
      pjEBData.EbLocationB.InterLocked = blackLevelData.EBLocationTag.LOWER.INTERLOCKED;
      pjEBData.EbLocationB.Color = blackLevelData.EBLocationTag.LOWER.COLOR.ToString();
      // EbBrightInside

      pjEBData.EbBrightInside.InterLocked = blackLevelData.EBBrightInsideTag.INTERLOCKED;
      // The inside and outside brightness colours are packed into a single number from R, G and B
      // and stored as its decimal string.
      var mBR = Utilities.Utilities.RgbToLong(blackLevelData.EBBrightInsideTag.COLOR.R, blackLevelData.EBBrightInsideTag.COLOR.G, blackLevelData.EBBrightInsideTag.COLOR.B);
      pjEBData.EbBrightInside.Color = mBR.ToString();

      // EbBrightOutside
      pjEBData.EbBrightOutside.InterLocked = blackLevelData.EBBrightOutsideTag.INTERLOCKED;
      var mBOR = Utilities.Utilities.RgbToLong(blackLevelData.EBBrightOutsideTag.COLOR.R, blackLevelData.EBBrightOutsideTag.COLOR.G, blackLevelData.EBBrightOutsideTag.COLOR.B);
      pjEBData.EbBrightOutside.Color = mBOR.ToString();

      // The black-level locations are created fresh and filled side by side from BLLocationTag,
      // field for field.
      pjEBData.BlLocationL = new PjEdgeBlendingBlackLevelLocation();
      pjEBData.BlLocationT = new PjEdgeBlendingBlackLevelLocation();
      pjEBData.BlLocationR = new PjEdgeBlendingBlackLevelLocation();
      pjEBData.BlLocationB = new PjEdgeBlendingBlackLevelLocation();

      // BlLocationL
      pjEBData.BlLocationL.FreeShape = blackLevelData.BLLocationTag.LEFT.FREESHAPE;
      pjEBData.BlLocationL.BlackBorderWidth = blackLevelData.BLLocationTag.LEFT.BLACKBORDERWIDTH;
      pjEBData.BlLocationL.AdjustmentPoints = blackLevelData.BLLocationTag.LEFT.ADJUSTMENTPOINTS;
      pjEBData.BlLocationL.Points = blackLevelData.BLLocationTag.LEFT.POINT;
      pjEBData.BlLocationL.InterLocked = blackLevelData.BLLocationTag.LEFT.INTERLOCKED;
      pjEBData.BlLocationL.Color = blackLevelData.BLLocationTag.LEFT.COLOR.ToString();

      // BlLocationT
      pjEBData.BlLocationT.FreeShape = blackLevelData.BLLocationTag.UPPER.FREESHAPE;
      pjEBData.BlLocationT.BlackBorderWidth = blackLevelData.BLLocationTag.UPPER.BLACKBORDERWIDTH;
      pjEBData.BlLocationT.AdjustmentPoints = blackLevelData.BLLocationTag.UPPER.ADJUSTMENTPOINTS;
      pjEBData.BlLocationT.Points = blackLevelData.BLLocationTag.UPPER.POINT;
      pjEBData.BlLocationT.InterLocked = blackLevelData.BLLocationTag.UPPER.INTERLOCKED;
      pjEBData.BlLocationT.Color = blackLevelData.BLLocationTag.UPPER.COLOR.ToString();

      // BlLocationR
      pjEBData.BlLocationR.FreeShape = blackLevelData.BLLocationTag.RIGHT.FREESHAPE;
      pjEBData.BlLocationR.BlackBorderWidth = blackLevelData.BLLocationTag.RIGHT.BLACKBORDERWIDTH;
      pjEBData.BlLocationR.AdjustmentPoints = blackLevelData.BLLocationTag.RIGHT.ADJUSTMENTPOINTS;
      pjEBData.BlLocationR.Points = blackLevelData.BLLocationTag.RIGHT.POINT;
      pjEBData.BlLocationR.InterLocked = blackLevelData.BLLocationTag.RIGHT.INTERLOCKED;
      pjEBData.BlLocationR.Color = blackLevelData.BLLocationTag.RIGHT.COLOR.ToString();

      // BlLocationB
      pjEBData.BlLocationB.FreeShape = blackLevelData.BLLocationTag.LOWER.FREESHAPE;
      pjEBData.BlLocationB.BlackBorderWidth = blackLevelData.BLLocationTag.LOWER.BLACKBORDERWIDTH;
      pjEBData.BlLocationB.AdjustmentPoints = blackLevelData.BLLocationTag.LOWER.ADJUSTMENTPOINTS;
      pjEBData.BlLocationB.Points = blackLevelData.BLLocationTag.LOWER.POINT;
      pjEBData.BlLocationB.InterLocked = blackLevelData.BLLocationTag.LOWER.INTERLOCKED;
      pjEBData.BlLocationB.Color = blackLevelData.BLLocationTag.LOWER.COLOR.ToString();

      // EbGamma is not set by this conversion, so it keeps whatever a new PjEdgeBlendingAdjustData
      // gives it; the live-settings converter below does fill it.
      return pjEBData;
    }

    /// <summary>
    /// Converts the live manual settings read from the projector into the same shape. The export
    /// methods use it to resend the current settings with only BlackLevelArea changed.
    /// </summary>
    private PjEdgeBlendingAdjustData RmiaGeoEBBLMaunalTag_To_PjBlackLevelData(RmiaGeoEBBLMaunalTag rmiaGeoEBBLMaunalTag)
    {
      PjEdgeBlendingAdjustData pjEBData = new PjEdgeBlendingAdjustData()
      {
        EbLocationL = new EdgeBlendingLocation(),
        EbLocationT = new EdgeBlendingLocation(),
        EbLocationR = new EdgeBlendingLocation(),
        EbLocationB = new EdgeBlendingLocation(),
      };

      // EbGamma
      pjEBData.EbGamma.GammaL = rmiaGeoEBBLMaunalTag.EBGammaDataTag.GAMMA_LEFT / 100 == 0 ? 1 : rmiaGeoEBBLMaunalTag.EBGammaDataTag.GAMMA_LEFT / 100;
      // Each gamma value is the raw value divided by 100; a quotient of zero, for example from a
      // raw 0, is replaced with 1.
      pjEBData.EbGamma.GammaR = rmiaGeoEBBLMaunalTag.EBGammaDataTag.GAMMA_RIGHT / 100 == 0 ? 1 : rmiaGeoEBBLMaunalTag.EBGammaDataTag.GAMMA_RIGHT / 100;
      pjEBData.EbGamma.GammaT = rmiaGeoEBBLMaunalTag.EBGammaDataTag.GAMMA_UPPER / 100 == 0 ? 1 : rmiaGeoEBBLMaunalTag.EBGammaDataTag.GAMMA_UPPER / 100;
      pjEBData.EbGamma.GammaB = rmiaGeoEBBLMaunalTag.EBGammaDataTag.GAMMA_LOWER / 100 == 0 ? 1 : rmiaGeoEBBLMaunalTag.EBGammaDataTag.GAMMA_LOWER / 100;

      // EbSetting
      pjEBData.EbSetting.ControlMode = rmiaGeoEBBLMaunalTag.EBSettingTag.ControlMode;
      pjEBData.EbSetting.Marker = rmiaGeoEBBLMaunalTag.EBSettingTag.Marker == 0 ? false : true;
      pjEBData.EbSetting.BlackLevelArea = rmiaGeoEBBLMaunalTag.EBSettingTag.BlackLevelArea;

      // EbLocationL
      pjEBData.EbLocationL.Enable = rmiaGeoEBBLMaunalTag.EBLocationTag.LEFT.ENABLE == 0 ? false : true;
      pjEBData.EbLocationL.Start = rmiaGeoEBBLMaunalTag.EBLocationTag.LEFT.START;
      pjEBData.EbLocationL.End = rmiaGeoEBBLMaunalTag.EBLocationTag.LEFT.WIDTH;
      // In this conversion, OutsideArea, KeystoneArea, InterLocked and Color of the edge-blend
      // locations come from BLLocationTag rather than EBLocationTag.
      pjEBData.EbLocationL.OutsideArea = rmiaGeoEBBLMaunalTag.BLLocationTag.LEFT.BLACKBORDERWIDTH;
      // The OutsideArea just set is the side's BLACKBORDERWIDTH, the same value
      // BlLocationL.BlackBorderWidth receives further down.
      pjEBData.EbLocationL.KeystoneArea = rmiaGeoEBBLMaunalTag.BLLocationTag.LEFT.KEYSTONEAREA;
      pjEBData.EbLocationL.InterLocked = rmiaGeoEBBLMaunalTag.BLLocationTag.LEFT.INTERLOCKED;
      pjEBData.EbLocationL.Color = rmiaGeoEBBLMaunalTag.BLLocationTag.LEFT.COLOR.ToString();

      // EbLocationT
      pjEBData.EbLocationT.Enable = rmiaGeoEBBLMaunalTag.EBLocationTag.UPPER.ENABLE == 0 ? false : true;
      pjEBData.EbLocationT.Start = rmiaGeoEBBLMaunalTag.EBLocationTag.UPPER.START;
      pjEBData.EbLocationT.End = rmiaGeoEBBLMaunalTag.EBLocationTag.UPPER.WIDTH;
      // The other three sides use the same sources as the left side, only with InterLocked
      // assigned first; the assignment order has no effect on the result.
      pjEBData.EbLocationT.InterLocked = rmiaGeoEBBLMaunalTag.BLLocationTag.UPPER.INTERLOCKED;
      pjEBData.EbLocationT.OutsideArea = rmiaGeoEBBLMaunalTag.BLLocationTag.UPPER.BLACKBORDERWIDTH;
      pjEBData.EbLocationT.KeystoneArea = rmiaGeoEBBLMaunalTag.BLLocationTag.UPPER.KEYSTONEAREA;
      pjEBData.EbLocationT.Color = rmiaGeoEBBLMaunalTag.BLLocationTag.UPPER.COLOR.ToString();

      // EbLocationR
      pjEBData.EbLocationR.Enable = rmiaGeoEBBLMaunalTag.EBLocationTag.RIGHT.ENABLE == 0 ? false : true;
      pjEBData.EbLocationR.Start = rmiaGeoEBBLMaunalTag.EBLocationTag.RIGHT.START;
      pjEBData.EbLocationR.End = rmiaGeoEBBLMaunalTag.EBLocationTag.RIGHT.WIDTH;
      pjEBData.EbLocationR.InterLocked = rmiaGeoEBBLMaunalTag.BLLocationTag.RIGHT.INTERLOCKED;
      pjEBData.EbLocationR.OutsideArea = rmiaGeoEBBLMaunalTag.BLLocationTag.RIGHT.BLACKBORDERWIDTH;
      pjEBData.EbLocationR.KeystoneArea = rmiaGeoEBBLMaunalTag.BLLocationTag.RIGHT.KEYSTONEAREA;
      pjEBData.EbLocationR.Color = rmiaGeoEBBLMaunalTag.BLLocationTag.RIGHT.COLOR.ToString();

      // EbLocationB
      pjEBData.EbLocationB.Enable = rmiaGeoEBBLMaunalTag.EBLocationTag.LOWER.ENABLE == 0 ? false : true;
      pjEBData.EbLocationB.Start = rmiaGeoEBBLMaunalTag.EBLocationTag.LOWER.START;
      pjEBData.EbLocationB.End = rmiaGeoEBBLMaunalTag.EBLocationTag.LOWER.WIDTH;
      pjEBData.EbLocationB.InterLocked = rmiaGeoEBBLMaunalTag.BLLocationTag.LOWER.INTERLOCKED;
      pjEBData.EbLocationB.OutsideArea = rmiaGeoEBBLMaunalTag.BLLocationTag.LOWER.BLACKBORDERWIDTH;
      pjEBData.EbLocationB.KeystoneArea = rmiaGeoEBBLMaunalTag.BLLocationTag.LOWER.KEYSTONEAREA;
      pjEBData.EbLocationB.Color = rmiaGeoEBBLMaunalTag.BLLocationTag.LOWER.COLOR.ToString();


      // EbBrightInside

      pjEBData.EbBrightInside.InterLocked = rmiaGeoEBBLMaunalTag.EBBrightInsideTag.INTERLOCKED;
      var mBR = Utilities.Utilities.RgbToLong(rmiaGeoEBBLMaunalTag.EBBrightInsideTag.COLOR.R, rmiaGeoEBBLMaunalTag.EBBrightInsideTag.COLOR.G, rmiaGeoEBBLMaunalTag.EBBrightInsideTag.COLOR.B);
      pjEBData.EbBrightInside.Color = mBR.ToString();

      // EbBrightOutside
      pjEBData.EbBrightOutside.InterLocked = rmiaGeoEBBLMaunalTag.EBBrightOutsideTag.INTERLOCKED;
      var mBOR = Utilities.Utilities.RgbToLong(rmiaGeoEBBLMaunalTag.EBBrightOutsideTag.COLOR.R, rmiaGeoEBBLMaunalTag.EBBrightOutsideTag.COLOR.G, rmiaGeoEBBLMaunalTag.EBBrightOutsideTag.COLOR.B);
      pjEBData.EbBrightOutside.Color = mBOR.ToString();

      // The black-level locations are filled exactly as in BlackLevelData_To_PjBlackLevelData.
      pjEBData.BlLocationL = new PjEdgeBlendingBlackLevelLocation();
      pjEBData.BlLocationT = new PjEdgeBlendingBlackLevelLocation();
      pjEBData.BlLocationR = new PjEdgeBlendingBlackLevelLocation();
      pjEBData.BlLocationB = new PjEdgeBlendingBlackLevelLocation();

      // BlLocationL
      pjEBData.BlLocationL.FreeShape = rmiaGeoEBBLMaunalTag.BLLocationTag.LEFT.FREESHAPE;
      pjEBData.BlLocationL.BlackBorderWidth = rmiaGeoEBBLMaunalTag.BLLocationTag.LEFT.BLACKBORDERWIDTH;
      pjEBData.BlLocationL.AdjustmentPoints = rmiaGeoEBBLMaunalTag.BLLocationTag.LEFT.ADJUSTMENTPOINTS;
      pjEBData.BlLocationL.Points = rmiaGeoEBBLMaunalTag.BLLocationTag.LEFT.POINT;
      pjEBData.BlLocationL.InterLocked = rmiaGeoEBBLMaunalTag.BLLocationTag.LEFT.INTERLOCKED;
      pjEBData.BlLocationL.Color = rmiaGeoEBBLMaunalTag.BLLocationTag.LEFT.COLOR.ToString();

      // BlLocationT
      pjEBData.BlLocationT.FreeShape = rmiaGeoEBBLMaunalTag.BLLocationTag.UPPER.FREESHAPE;
      pjEBData.BlLocationT.BlackBorderWidth = rmiaGeoEBBLMaunalTag.BLLocationTag.UPPER.BLACKBORDERWIDTH;
      pjEBData.BlLocationT.AdjustmentPoints = rmiaGeoEBBLMaunalTag.BLLocationTag.UPPER.ADJUSTMENTPOINTS;
      pjEBData.BlLocationT.Points = rmiaGeoEBBLMaunalTag.BLLocationTag.UPPER.POINT;
      pjEBData.BlLocationT.InterLocked = rmiaGeoEBBLMaunalTag.BLLocationTag.UPPER.INTERLOCKED;
      pjEBData.BlLocationT.Color = rmiaGeoEBBLMaunalTag.BLLocationTag.UPPER.COLOR.ToString();

      // BlLocationR
      pjEBData.BlLocationR.FreeShape = rmiaGeoEBBLMaunalTag.BLLocationTag.RIGHT.FREESHAPE;
      pjEBData.BlLocationR.BlackBorderWidth = rmiaGeoEBBLMaunalTag.BLLocationTag.RIGHT.BLACKBORDERWIDTH;
      pjEBData.BlLocationR.AdjustmentPoints = rmiaGeoEBBLMaunalTag.BLLocationTag.RIGHT.ADJUSTMENTPOINTS;
      pjEBData.BlLocationR.Points = rmiaGeoEBBLMaunalTag.BLLocationTag.RIGHT.POINT;
      pjEBData.BlLocationR.InterLocked = rmiaGeoEBBLMaunalTag.BLLocationTag.RIGHT.INTERLOCKED;
      pjEBData.BlLocationR.Color = rmiaGeoEBBLMaunalTag.BLLocationTag.RIGHT.COLOR.ToString();

      // BlLocationB
      pjEBData.BlLocationB.FreeShape = rmiaGeoEBBLMaunalTag.BLLocationTag.LOWER.FREESHAPE;
      pjEBData.BlLocationB.BlackBorderWidth = rmiaGeoEBBLMaunalTag.BLLocationTag.LOWER.BLACKBORDERWIDTH;
      pjEBData.BlLocationB.AdjustmentPoints = rmiaGeoEBBLMaunalTag.BLLocationTag.LOWER.ADJUSTMENTPOINTS;
      pjEBData.BlLocationB.Points = rmiaGeoEBBLMaunalTag.BLLocationTag.LOWER.POINT;
      pjEBData.BlLocationB.InterLocked = rmiaGeoEBBLMaunalTag.BLLocationTag.LOWER.INTERLOCKED;
      pjEBData.BlLocationB.Color = rmiaGeoEBBLMaunalTag.BLLocationTag.LOWER.COLOR.ToString();

      return pjEBData;
    }
    /// <summary>
    /// 读取投影机和中继器当前blacklevel值到文件
    /// </summary>
    /// <param name="dirPath">文件存储路径</param>
    /// <param name="index">自动调整次数</param>
    /// <param name="contentArea">内容域</param>
    /// <returns>0:成功] [-1:异常]</returns>
    public int ReadProjectorResultByIndex(string dirPath, int index, ContentsOutlineObject contentArea)
    {
      // Returns 0 once every projector has been processed; no path here returns another value, and
      // failures surface as exceptions.
      int result = 0;

      if (index == 0)
      {
        // Index 0 is the state before any automatic attempt and lives in "Original". Attempt n is
        // read from "Attempt{n}".
        dirPath = dirPath + "\\AutoAdustHistory\\blacklevel\\Original";
      }
      else
      {
        // Example: dirPath D and index 3 give "D\AutoAdustHistory\blacklevel\Attempt3".
        dirPath = dirPath + "\\AutoAdustHistory\\blacklevel\\Attempt" + index;
      }

      // This list must be built in the same order and with the same empty-ID filtering as the
      // files were numbered. Otherwise projector_black_NN.prj would be loaded into the wrong
      // projector.
      List<string> pjIdList = [];
      for (int i = 0; i < contentArea.PjLayoutInfo.PjLayoutList.Count(); i++)
      {
        List<string> pjIds = contentArea.PjLayoutInfo.PjLayoutList[i].DevicseID.Where(x => !string.IsNullOrEmpty(x)).ToList();
        for (int j = 0; j < pjIds.Count(); j++)
        {
          if (!string.IsNullOrEmpty(pjIds[j]))
          {
            pjIdList.Add(pjIds[j]);
          }
        }
      }
      // Only files projector_black_01.prj up to the number of IDs are read; the outside files are
      // not used here.
      for (int i = 0; i < pjIdList.Count(); i++)
      {
        // File.ReadAllBytes throws if the file for this projector is missing, and it is not caught
        // here.
        byte[] PjBlData = File.ReadAllBytes(dirPath + "\\projector_black_" + ((i + 1).ToString("00")) + ".prj");
        string objectId = pjIdList[i];
        var pjCon = GetProjectorControllerById(objectId);
        // The current device info supplies the structure handle that the file bytes are parsed
        // into.
        var strBLInfo = pjCon.ReadDataByPjDevice();
        // The file bytes are parsed into the device's black-level structure before they are read
        // back as IIABlackLevelData. Only the plain inside-area file is restored, and the area is
        // forced to 0.
        pjCon.DeSerializeBlackLevelDataBuffer(strBLInfo.IRmiaGeoBlackLevelInfo, PjBlData, PjBlData.Length);
        var blackLevelData = pjCon.ReadDataBufferByPjDevice(strBLInfo.IRmiaGeoBlackLevelInfo);
        var blData = this.BlackLevelData_To_PjBlackLevelData(blackLevelData);
        pjCon.EdgeBlendingController.Objectid = objectId;
        blData.EbSetting.BlackLevelArea = 0;
        // The setting, location and brightness groups are sent as separate commands. The border
        // group uses 25x10 codes when the projector supports free-shape black border areas, and
        // 24x10 codes otherwise.
        pjCon.EdgeBlendingController.SendProjectorRmiaEBBLAllManualInfoCmd(blData, 21101, false);

        // The codes are sent in a fixed order: 21101, 22100 and 23100, then one of the two
        // four-code border sets.
        pjCon.EdgeBlendingController.SendProjectorRmiaEBBLAllManualInfoCmd(blData, 22100, false);

        pjCon.EdgeBlendingController.SendProjectorRmiaEBBLAllManualInfoCmd(blData, 23100, false);


        if (pjCon.EdgeBlendingController.IsSupportProjectorEBBL_BLACK_BORDER_AREA_FREE_SHAPE())
        {
          pjCon.EdgeBlendingController.SendProjectorRmiaEBBLAllManualInfoCmd(blData, 25110, false);

          pjCon.EdgeBlendingController.SendProjectorRmiaEBBLAllManualInfoCmd(blData, 25210, false);

          pjCon.EdgeBlendingController.SendProjectorRmiaEBBLAllManualInfoCmd(blData, 25310, false);

          pjCon.EdgeBlendingController.SendProjectorRmiaEBBLAllManualInfoCmd(blData, 25410, false);
        }
        else
        {
          pjCon.EdgeBlendingController.SendProjectorRmiaEBBLAllManualInfoCmd(blData, 24110, false);

          pjCon.EdgeBlendingController.SendProjectorRmiaEBBLAllManualInfoCmd(blData, 24210, false);

          pjCon.EdgeBlendingController.SendProjectorRmiaEBBLAllManualInfoCmd(blData, 24310, false);

          pjCon.EdgeBlendingController.SendProjectorRmiaEBBLAllManualInfoCmd(blData, 24410, false);
        }
      }

      return result;
    }

    /// <summary>
    /// 保存结果到历史Log
    /// </summary>
    /// <param name="result">调整结果</param>
    /// <returns>0:成功] [-1:保存失败]</returns>
    public int SaveHistory(AdjustResultTypes result)
    {
      // Uses the cached contents. When that is null, the error is logged and 0 is returned, which
      // is the same value as success.
      if (contents != null)
      {
        // Black判定
        var camLayout = contents.CamLayoutInfo.CamLayoutList[0];
        // Only the first camera layout's BlackLevelHistory is passed, so CamLayoutList must have
        // at least one entry.
        return _autoController.SaveAutoAdjustHistory(contents, camLayout.BlackLevelHistory, AdjustDataTypes.BlackLevelData, result);
      }
      else
      {
        DebugInfo.ErrorFormat(() => string.Format("contents is null"));
      }
      return 0;
    }

    /// <summary>
    /// 保存结果到历史Log
    /// </summary>
    /// <param name="result">调整结果</param>
    /// <returns>0:成功] [-1:保存失败]</returns>
    public int SaveHistory(AdjustResultTypes result, string srcFolder)
    {
      if (contents != null)
      {
        // Black判定
        var camLayout = contents.CamLayoutInfo.CamLayoutList[0];
        // Same as the other overload, but srcFolder is passed as the controller's first argument.
        return _autoController.SaveAutoAdjustHistory(srcFolder, contents, camLayout.BlackLevelHistory, AdjustDataTypes.BlackLevelData, result);
      }
      else
      {
        DebugInfo.ErrorFormat(() => string.Format("contents is null"));
      }
      return 0;
    }

    /// <summary>
    /// 设置各投影机的布局
    /// </summary>
    /// <param name="iIAAutoScreenProject"></param>
    /// <param name="contentArea"></param>
    public void SetProjectorLayout(IIAAutoScreenProject iIAAutoScreenProject, ContentsOutlineObject contentArea)
    {
      // Applies the same auto-screen layout to every non-empty projector ID in the content.
      for (int i = 0; i < contentArea.PjLayoutInfo.PjLayoutList.Count(); i++)
      {
        List<string> pjIdList = contentArea.PjLayoutInfo.PjLayoutList[i].DevicseID.Where(x => !string.IsNullOrEmpty(x)).ToList();
        for (int j = 0; j < pjIdList.Count(); j++)
        {
          string pjObjId = pjIdList[j];
          // No type check is made before the controller lookup, unlike the export methods, so each
          // non-empty ID is handled as a projector.
          var pjCon = GetProjectorControllerById(pjObjId);
          pjCon.SetProjectorLayout(iIAAutoScreenProject);
        }
      }
    }

    #endregion

    /// <summary>
    /// 刷新名称
    /// </summary>
    private void UpadataDivicesName()
    {
      // This local hides the field and is always a fresh lookup, so a renamed content shows its
      // new name even though the cached field is not refreshed.
      var contents = (ContentsOutlineObject)MasterDataManager.Default.GetObject(ObjectId);
      if (contents != null)
      {
        // Setting the generated property raises a change notification so the bound title updates;
        // a null lookup leaves the old name in place.
        DevicesName = contents.ObjName;
      }
    }

    /// <summary>
    /// 界面显示时调用虚方法
    /// </summary>
    protected override void OnActivated()
    {
      base.OnActivated();

      // Re-reads the name whenever a device-name update message arrives while the page is active.
      WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.UpdateDeviceName, (o, m) =>
      {
        // The message text is ignored and the name is always re-read from the stored content.
        // WeakReferenceMessenger holds this recipient only weakly.
        UpadataDivicesName();
      });
    }

    /// <summary>
    /// Required by INavigationAware; arriving at or leaving the page does nothing here.
    /// </summary>
    public void OnNavigatedFrom()
    {
    }

    public void OnNavigatedTo()
    {
    }
  }
}
