/*
 * Sets up and runs projector auto adjustment for a content area. From the projector grid size and
 * layout type it looks up the allowed camera-count range and horizontal/vertical mode in the
 * LayoutTypeDictionary tables. It blanks, restores or numbers the projectors through
 * ProjectorController calls inside progress dialogs. It runs whole-area or single-camera
 * adjustment through _autoAdjust and _autoGeoBlendController, with an abort callback. Each
 * projector is found by building a 1-based "row-column" label for every grid cell and matching it
 * against the names GetPjLayoutNameHV gives the PjLayoutList entries. A successful run marks the
 * camera layouts as detected, then rebuilds the result lists through ShowDetectGridResult,
 * updateMsg and UpdatAutoAdjustDetection.
 */
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.Service;
using LorviZa.Utilities;
using LorviZa.ViewModels.Camera;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Projector;
using LorviZa.Views.Pages.Contents;
using LorviZa.Views.Windows;
using System.IO;
using System.Windows;
using System.Windows.Media;
using Wpf.Ui.Common.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace LorviZa.ViewModels.Contents
{
  /// <summary>
  /// ViewModel for 手動調整[プロジェクター]ページ
  /// </summary>
  public partial class ContentAreaProjectorAutoAdjustViewModel : BasePageViewModel, INavigationAware
  {
    /// <summary>
    /// レイアウトパターンによってカメラ台数，横置き縦置きを設定する
    /// </summary>
    private void RefreshNormal()
    {
      // The projector grid's width and height together form the tuple key into each camera-limit
      // table.
      int nLayoutNumH = contents.PjLayoutInfo.PjLayoutNumH;
      int nLayoutNumV = contents.PjLayoutInfo.PjLayoutNumV;

      // blnInit stays true while the layout type, limits and mode flags are assigned, and is
      // cleared before CameraUnits is set at the end.
      blnInit = true;
      // Layout type 0 selects the CameraLimitsNormal table; the view model and contents are both
      // reset to it.
      LayoutType = 0;
      UpdateLayoutType(0);

      contents.LayoutType = 0;
      // If the grid size has no entry, the limits and toggles keep their earlier values, but
      // CameraUnits is still reset to the current CameraUnitsMin below.
      if (LayoutTypeDictionary.CameraLimitsNormal.ContainsKey((nLayoutNumH, nLayoutNumV)))
      {
        var limitValues = LayoutTypeDictionary.CameraLimitsNormal[(nLayoutNumH, nLayoutNumV)];
        // Two or more entries mean both orientations are listed, so both toggles are enabled and
        // the first entry's range is used; IsHorizontalMode is left as it is.
        if (limitValues.Count > 1)
        {
          CameraUnitsMin = limitValues[0].Item1;
          CameraUnitsMax = limitValues[0].Item2;
          HorModeEnabled = true;
          VerModeEnabled = true;
        }
        else
        {
          CameraUnitsMin = limitValues[0].Item1;
          CameraUnitsMax = limitValues[0].Item2;

          // A single entry fixes the orientation: Item3 decides which toggle stays enabled and
          // forces IsHorizontalMode, and any string other than "Horizontal" counts as vertical.
          if (limitValues[0].Item3.Equals("Horizontal"))
          {
            IsHorizontalMode = true;
            HorModeEnabled = true;
            VerModeEnabled = false;
          }
          else
          {
            IsHorizontalMode = false;
            HorModeEnabled = false;
            VerModeEnabled = true;
          }
        }
      }

      blnInit = false;
      // The camera count starts at the minimum of the chosen range and is passed on through
      // UpdateUnits.
      CameraUnits = CameraUnitsMin;
      UpdateUnits(CameraUnits);
    }

    //[横置き/縦置き]状態の反映
    //レイアウトパターンによってカメラ台数，横置き縦置きを設定する
    private void RefreshHorVerMode()
    {
      //当調整自動調整機能対象パターンを設定する
      int nLayoutNumH = contents.PjLayoutInfo.PjLayoutNumH;
      int nLayoutNumV = contents.PjLayoutInfo.PjLayoutNumV;
      // Grids at least 5 wide and 5 high are left untouched here; VisCameraLayoutWinShow uses the
      // same bound to return false.
      if (nLayoutNumH >= 5 && nLayoutNumV >= 5)
        return;

      // Each layout type reads its own table (0 normal, 1 360deg, 2 1by1); any other value changes
      // no limits and goes straight to the clamp at the end.
      if (LayoutType == 0)
      {
        if (LayoutTypeDictionary.CameraLimitsNormal.ContainsKey((nLayoutNumH, nLayoutNumV)))
        {
          var limitValues = LayoutTypeDictionary.CameraLimitsNormal[(nLayoutNumH, nLayoutNumV)];
          var mode = string.Empty;
          if (limitValues.Count > 1)
          {
            HorModeEnabled = true;
            VerModeEnabled = true;
          }
          if (IsHorizontalMode)
          {
            mode = "Horizontal";
          }
          else
          {
            mode = "Vertical";
          }

          // With one entry whose orientation differs from the current mode, the mode is forced to
          // the entry's orientation so the lookup below finds it; e.g. a vertical-only grid while
          // horizontal is set turns IsHorizontalMode false and enables only the vertical toggle.
          if (limitValues.Count == 1)
          {
            if (!limitValues[0].Item3.Equals(mode))
            {
              if (limitValues[0].Item3.Equals("Horizontal"))
              {
                // blnInit is held true only around the IsHorizontalMode assignment, not around the
                // toggle flags.
                blnInit = true;
                IsHorizontalMode = true;
                blnInit = false;
                HorModeEnabled = true;
                VerModeEnabled = false;
                mode = "Horizontal";
              }
              else
              {
                blnInit = true;
                IsHorizontalMode = false;
                blnInit = false;
                HorModeEnabled = false;
                VerModeEnabled = true;
                mode = "Vertical";
              }
            }
            else
            {
              // The mode already matches the only entry, so only that orientation's toggle is
              // enabled.
              if (IsHorizontalMode)
              {
                HorModeEnabled = true;
                VerModeEnabled = false;
              }
              else
              {
                HorModeEnabled = false;
                VerModeEnabled = true;
              }
            }
          }
          // The entry whose orientation string equals the final mode gives the new minimum and
          // maximum camera count.
          var defaultValue = limitValues.FirstOrDefault(item => item.Item3.Equals(mode));
          CameraUnitsMin = defaultValue.Item1;
          CameraUnitsMax = defaultValue.Item2;
        }
      }
      else if (LayoutType == 1)
      {
        if (LayoutTypeDictionary.CameraLimits360deg.ContainsKey((nLayoutNumH, nLayoutNumV)))
        {
          var limitValues = LayoutTypeDictionary.CameraLimits360deg[(nLayoutNumH, nLayoutNumV)];
          var mode = string.Empty;
          // In the 360deg table the mode is never forced; the current IsHorizontalMode picks the
          // entry and only its toggle is enabled.
          if (IsHorizontalMode)
          {
            mode = "Horizontal";
            HorModeEnabled = true;
            VerModeEnabled = false;
          }
          else
          {
            mode = "Vertical";
            HorModeEnabled = false;
            VerModeEnabled = true;
          }
          var defaultValue = limitValues.FirstOrDefault(item => item.Item3.Equals(mode));
          CameraUnitsMin = defaultValue.Item1;
          CameraUnitsMax = defaultValue.Item2;
        }
      }
      else if (LayoutType == 2)
      {
        if (LayoutTypeDictionary.CameraLimits1by1.ContainsKey((nLayoutNumH, nLayoutNumV)))
        {
          var limitValues = LayoutTypeDictionary.CameraLimits1by1[(nLayoutNumH, nLayoutNumV)];
          var mode = string.Empty;
        
          if (IsHorizontalMode)
          {
            mode = "Horizontal";
          }
          else
          {
            mode = "Vertical";
          }

          // The 1by1 case forces the mode from a single entry in the same way as the normal case,
          // but it clears both toggle flags whatever the entries say.
          if (limitValues.Count == 1)
          {
            if (!limitValues[0].Item3.Equals(mode))
            {
              if (limitValues[0].Item3.Equals("Horizontal"))
              {
                blnInit = true;
                IsHorizontalMode = true;
                blnInit = false;
                mode = "Horizontal";
              }
              else
              {
                blnInit = true;
                IsHorizontalMode = false;
                blnInit = false;
                mode = "Vertical";
              }
            }
          }
          HorModeEnabled = false;
          VerModeEnabled = false;

          var defaultValue = limitValues.FirstOrDefault(item => item.Item3.Equals(mode));
          CameraUnitsMin = defaultValue.Item1;
          CameraUnitsMax = defaultValue.Item2;
        }
      }

      // Clamps CameraUnits into the new range; e.g. with Min 2 and Max 4, a count of 6 becomes 4
      // and a count of 1 becomes 2.
      if( CameraUnitsMin > CameraUnits ||  CameraUnits > CameraUnitsMax)
      {
        if(CameraUnitsMin >= CameraUnits)
        {
          CameraUnits = CameraUnitsMin;
        }
        else if(CameraUnits >= CameraUnitsMax)
        {
          CameraUnits = CameraUnitsMax;
        }
      }

    }

    /// <summary>
    /// With isLoad true, every device at every grid position hides its number and shows a black
    /// test pattern, each in its own task. With isLoad false, only the first device at each
    /// position is reset, in order: test pattern off, then number hidden.
    /// </summary>
    private void SetProjectorProjectionBlack(bool isLoad)
    {
      ProgressBarWindow.ShowDialog(() =>
      {
        List<Task> lstTask = new List<Task>();
        var horizontal = contents.PjLayoutInfo.PjLayoutNumH;
        var vertical = contents.PjLayoutInfo.PjLayoutNumV;
        // PjLayoutNumS is the number of devices stacked at one grid position; DevicseID[number]
        // picks one of them.
        var multinumber = contents.PjLayoutInfo.PjLayoutNumS;
        for (int row = 0; row < vertical; row++)
        {
          for (int column = 0; column < horizontal; column++)
          {
            // Row 0 and column 2 give the label "1-3", which is compared with the name
            // GetPjLayoutNameHV derives from each layout entry.
            var point = (row + 1) + "-" + (column + 1);

            for (int number = 0; number < multinumber; number++)
            {
              string deviceId = string.Empty;
              // When no layout entry matches the cell, the null-conditional access leaves deviceId
              // null.
              deviceId = contents.PjLayoutInfo.PjLayoutList.FirstOrDefault(item => IIACommonUtility.GetPjLayoutNameHV(item.ObjName, horizontal, vertical) == point)?.DevicseID[number];
              var objectValue = IIAController.Controller.MasterDataManager.Default.GetObject(deviceId);
              var projectorobject = (ProjectorObject)objectValue;

              ProjectorController projectorControler = (ProjectorController)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, deviceId);
              if (projectorControler != null)
              {
                // Stacked devices (number above 0) are only blanked on load; on unload nothing is
                // sent to them.
                if (number > 0)
                {
                  if (isLoad)
                  {
                    //プロジェクター映像を消す：PJをブラックにする
                    lstTask.Add(Task.Run(() => 
                    {
                      projectorControler.HideProjectorNumber();
                      projectorControler.SetTestPattern("Black");
                    }));
                  }
                }
                else
                {
                  if (isLoad)
                  {
                    //プロジェクター映像を消す：PJをブラックにする
                    lstTask.Add(Task.Run(() =>
                    {
                      projectorControler.HideProjectorNumber();
                      projectorControler.SetTestPattern("Black");
                    }));
                  }
                  else
                  {
                    //プロジェクター映像を消す：PJをブラックにOFFする
                    projectorControler.SetTestPattern("OFF");
                    projectorControler.HideProjectorNumber();
                  }
                }
              }
            }
          }
        }

        // Waits for every blanking task before the dialog's work ends; on unload the list stays
        // empty because those calls run directly.
        Task.WaitAll(lstTask.ToArray());
      }
      );
    }

    /// <summary>
    /// Both wrappers pass the current contents to _autoGeoBlendController. CheckedMonochrome treats
    /// a non-empty name list as a warning case. StartDetection stops when the bool form returns
    /// anything but true.
    /// </summary>
    private List<string> ProjectorTypeByFeaturePoints()
    {
      return _autoGeoBlendController.ProjectorTypeByFeaturePoints(contents);
    }

    private bool ProjectorTypeByFeaturePointsCommand()
    {
      return _autoGeoBlendController.ProjectorTypeByFeaturePointsCommand(contents);
    }

    /// <summary>
    /// Returns false without a dialog if the content object is missing or any device reports 3 or
    /// fewer edge blending values. Otherwise, for layouts other than 360deg it shows the free-shape
    /// dialog and returns true only when FreeShapeEnableChanged is set; the dialog result itself is
    /// not used.
    /// </summary>
    private bool ShowAutoAdjustFreeShapeEnableWindow()
    {
      bool returnValue = true;
      ContentsOutlineObject? thisobject = IIAController.Controller.MasterDataManager.Default.GetObject(ObjectId) as ContentsOutlineObject;
      if (thisobject == null)
        return false;

      var horizontal = thisobject.PjLayoutInfo.PjLayoutNumH;
      var vertical = thisobject.PjLayoutInfo.PjLayoutNumV;
      var multinumber = thisobject.PjLayoutInfo.PjLayoutNumS;
      for (int row = 0; row < vertical; row++)
      {
        for (int column = 0; column < horizontal; column++)
        {
          var point = (row + 1) + "-" + (column + 1);
          for (int number = 0; number < multinumber; number++)
          {
            string deviceId = string.Empty;
            // The grid size comes from the object read by ObjectId, while device IDs are looked up
            // in the view model's contents.
            deviceId = contents.PjLayoutInfo.PjLayoutList.FirstOrDefault(item => IIACommonUtility.GetPjLayoutNameHV(item.ObjName, horizontal, vertical) == point)?.DevicseID[number];
            var @object = IIAController.Controller.MasterDataManager.Default.GetObject(deviceId);
            var projectorobject = (ProjectorObject)@object;

            ProjectorController projectorControler = (ProjectorController)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, deviceId);
            if (projectorControler != null)
            {
              // The first device with 3 or fewer edge blending values ends the scan at once with
              // false.
              if (projectorControler.GetEdgeBlendingValueList().Count <= 3)
              {
                returnValue = false;
                return false;
              }
            }
          }
        }
      }

      if (returnValue)
      {
        // For 360deg layouts this path returns false, though StartDetection still takes its retry
        // branch for that layout type.
        if (thisobject?.LayoutType != LayoutTypeDictionary.LayoutType360deg)
        {
          var window = new OnSitAutoAdjFreeShapeEnableWindow();
          bool? result = window.ShowDialog();
          if (window.FreeShapeEnableChanged)
          {
            return true;
          }
        }
      }
      return false;
    }

    /// <summary>
    /// プロジェクターに番号を表示
    /// </summary>
    public void StartProjectorProjectionNum()
    {
      // Blanks every device first in its own progress dialog, then opens a second dialog that
      // numbers only the first device at each grid position.
      SetProjectorProjectionBlack(true);
      ProgressBarWindow.ShowDialog(() =>
      {
        List<Task> lstTask = new List<Task>();
        int multinumber = 0;
        var horizontal = contents.PjLayoutInfo.PjLayoutNumH;
        var vertical = contents.PjLayoutInfo.PjLayoutNumV;
        for (int row = 0; row < vertical; row++)
        {
          for (int column = 0; column < horizontal; column++)
          {
            var point = (row + 1) + "-" + (column + 1);
            string deviceId = string.Empty;
            deviceId = contents.PjLayoutInfo.PjLayoutList.FirstOrDefault(item => IIACommonUtility.GetPjLayoutNameHV(item.ObjName, horizontal, vertical) == point)?.DevicseID[0];
            var objectValue = IIAController.Controller.MasterDataManager.Default.GetObject(deviceId);
            var projectorobject = (ProjectorObject)objectValue;
            ProjectorController projectorControler = (ProjectorController)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, deviceId);

            // In 1by1 layout the cells are counted in row-major order, so a 2-by-3 grid shows 1 to
            // 6. Otherwise horizontal mode shows the column number and vertical mode the row
            // number, so a whole column or row shares a number. Modulo 100 makes 100 show as 0.
            int showNum = 0;
            if (LayoutType == LayoutTypeDictionary.LayoutType1by1)
            {
              // The counter advances even when no controller is found, so a number follows the
              // cell position, not the count of reachable devices.
              multinumber++;
              showNum = (multinumber % 100);
              if (projectorControler != null)
              {
                lstTask.Add(Task.Run(() =>
                {
                  // showNum is declared inside the loop body, so each task captures its own value.
                  projectorControler.ShowProjectorNumber(showNum);
                }));
              }
            }
            else
            {
              if (IsHorizontalMode)
              {
                showNum = ((column + 1) % 100);
              }
              else
              {
                showNum = ((row + 1) % 100);
              }

              if (projectorControler != null)
              {
                lstTask.Add(Task.Run(() =>
                {
                  projectorControler.ShowProjectorNumber(showNum);
                }));
              }
            }
          }
        }

        Task.WaitAll(lstTask.ToArray());
      });
    }

    /// <summary>
    /// プロジェクターの番号を解除する
    /// </summary>
    public void ClosetProjectorProjectionNum()
    {
      //プロジェクター映像を消す：PJをブラックにOFFする
      SetProjectorProjectionBlack(false);
    }

    /// <summary>
    /// カメラレイアウトの設定画面を表示する
    /// </summary>
    /// <returns>falseの場合がいるカメラを自動調整機能は操作できない</returns>
    public bool VisCameraLayoutWinShow()
    {
      //当調整自動調整機能対象パターンを設定する
      int nLayoutNumH = contents.PjLayoutInfo.PjLayoutNumH;
      int nLayoutNumV = contents.PjLayoutInfo.PjLayoutNumV;
      // The same 5-by-5 bound as RefreshHorVerMode decides whether the camera layout settings can
      // be shown.
      if (nLayoutNumH >= 5 && nLayoutNumV >= 5)
        return false;

      return true;
    }

    public bool CheckedMonochrome()
    {
      // Stays false when colour mode is checked, because the feature-point check only runs in
      // monochrome mode.
      bool blnMonochrome = false;
      var lstprojectors = new List<string>();
      ProgressBarWindow.ShowDialog(null,
      () =>
      {
        if(IsColorModeChecked == false)
        {
          // Test patterns are switched off before the projector types are checked.
          _autoGeoBlendController.SetProjectorTestPatternOFF(contents);

          //プロジェクターの種類を確定する
          lstprojectors = ProjectorTypeByFeaturePoints();
          if (lstprojectors.Count > 0)
          {
            blnMonochrome = true; ;
          }
        }
      },
       //プロジェクタータイプが単色ではない場合,警告
      () =>
      {
        if (blnMonochrome)
        {
          // Each flagged projector name becomes its own line prefixed with "- ", appended after
          // the cause and approach texts.
          var projectornames = string.Join("\r\n", lstprojectors.Select(item => "- " + item));
          var msgBoxText = LanguageUtils.GetLanguageText("EM_O_MonochromeNotSupport_Cause") +
            "\r\n" + LanguageUtils.GetLanguageText("EM_O_MonochromeNotSupport_Approach") +
            "\r\n" + projectornames; ;

          MessageBoxWindow.ShowDialog(null, MessageBoxWindow.IconType.Error,
              LanguageUtils.GetLanguageText("EM_O_MonochromeNotSupport_Title"),
              msgBoxText, "",
              "");
        }
      }
      );
      return blnMonochrome;
    }

    /// <summary>
    /// 自動調整開始
    /// </summary>
    public void StartDetection()
    {
      // contentArea keeps the area that was current when detection started and is what the worker
      // passes on.
      var contentArea = contents;

      //調整実施前にエラーチェック
      if (!Utilities.Utilities.CheckDiskSpaceForAutoAdjust(contents, 0))
      {
        return;
      }

      bool isCancel = false;
      int result = 0;
      // The auto-adjust object's cancel flag is reset to false before each run.
      _autoAdjust._isCancel = isCancel;
      ProgressBarWindow.ShowDialog(null, () =>
      {
        // Stops before any adjustment when the projector-type check fails; result is set non-zero in
        // that case, so the completion callback takes the error branch.
        if (true != ProjectorTypeByFeaturePointsCommand())
        {
          result = -1;
          return;
        }

        //非平面の場合
        bool hasThreeEdgeBlending = ShowAutoAdjustFreeShapeEnableWindow();  // 3枚幅対応警告ダイアログの表示

        // The delegate captures isCancel by value at this point, so a later Abort press does not
        // change the flag passed into ALLAutoAdjustExecute; cancellation reaches the running work
        // only through CancelDetectGridOnsiteWithCamera.
        var autoAdjusting = () =>
        {
          //自動調整実行
          result = _autoAdjust.ALLAutoAdjustExecute(contentArea, IsColorModeChecked ? 0 : 1, isCancel, _autoGeoBlendController);
        };

        //エッジブレンディング3枚取得警告
        //非平面自動調整機能対応 非平面の場合
        if (hasThreeEdgeBlending || LayoutTypeDictionary.LayoutType360deg == contentArea.LayoutType)
        {
          //リトライループ
          try
          {
            // In the free-shape or 360deg case, a RetryAferEdgeblendingException from the first
            // run makes it run exactly once more; an exception from the second run is not caught
            // here.
            autoAdjusting();
          }
          catch (RetryAferEdgeblendingException ex)
          {
            autoAdjusting();
          }
        }
        else
        {
          // Other layouts run the adjustment once, with no retry handling.
          autoAdjusting();
        }


      }, () =>
      {
        // Result 0 means success. A non-zero result shows the cancel warning if Abort was pressed
        // and the detection-point error otherwise, which includes a failed projector-type check.
        if (result == 0)
        {
          MessageBoxWindow.ShowDialog(null, MessageBoxWindow.IconType.Success,
              LanguageUtils.GetLanguageText("O_CAM_DS_Title"),
              LanguageUtils.GetLanguageText("O_CAM_DS_Msg"), "", "");

          var exist = CameraInfoOutPutResults.ToList().
              FindIndex(x => x.CameraId.Equals(contents.CamLayoutInfo.CamLayoutList[0].CameraID));

          //領域検出結果
          //初期状態
          contents.CamLayoutInfo.CamLayoutList.ForEach(item => item.IsDetectGridDone = true);
          //再検出
          contents.CamLayoutInfo.CamLayoutList.ForEach(item => item.IsReDetectGridForGeo = true);
          //再検出
          contents.CamLayoutInfo.CamLayoutList.ForEach(item => item.IsReDetectGridForMask = true);

          // Every camera layout is marked as detected and as needing grid re-detection for
          // geometry and mask. The results are then rebuilt for the first camera in CamLayoutList,
          // which must be non-empty here or the indexing throws.
          CameraInfoOutPutResults = _autoAdjust.ShowDetectGridResult(
              contents.CamLayoutInfo.CamLayoutList[0].CameraID, CameraInfoOutPutResults, -1);
          updateMsg();
          UpdatAutoAdjustDetection();
          ShowDetectResult = true;
        }
        else if (isCancel)
        {
          MessageBoxWindow.ShowDialog(null, MessageBoxWindow.IconType.Warning,
          LanguageUtils.GetLanguageText("WM_Onsite_CDA_Title"),
          null, "", "");

        }
        else
        {
          MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_DetectionPointErrorCode, "", "");
        }
      }, LanguageUtils.GetLanguageText("O_CAM_FP_Detecting"),
      LanguageUtils.GetLanguageText("O_CAM_FP_DMsg"), true, LanguageUtils.GetLanguageText("GL_Abort"), () =>
      {
        // Sends the cancel request only once, however often Abort is pressed; isCancel then steers
        // the completion callback to the cancel warning.
        if (isCancel == false)
        {
          _autoGeoBlendController.CancelDetectGridOnsiteWithCamera();
          isCancel = true;
        }
      }
      );

    }

    /// <summary>
    /// カメラのエラー状態をクリア
    /// </summary>
    private void ErrorCameraLayoutState()
    {
      // Only entries whose ID resolves to an object get the error text and red brush.
      foreach (var item in CameraSettingList)
      {
        var cameraObject = (CameraObject)IIAController.Controller.MasterDataManager.Default.GetObject(item.CameraId);
        if (cameraObject != null)
        {
          item.Detection = LanguageUtils.GetLanguageText("O_CA_CL_Reliability_Error");
          item.DetectionTextColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFF64032")); //#FFF64032
        }
      }
      foreach (var item in AutoAdjustDetectionList)
      {
        var cameraObject = (CameraObject)IIAController.Controller.MasterDataManager.Default.GetObject(item.CameraID);
        if (cameraObject != null)
        {
          // This list stores the language key itself, while CameraSettingList above stores the
          // translated text.
          item.Detection = "O_CA_CL_Reliability_Error";
          item.DetectionTextColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFF64032")); //#FFF64032
        }
      }
    }

    //露出調整the ラストを使う
    public void GetCameraSettingFromPre()
    {
      // isEnable collects an OR over all cameras, so one camera that restores its previous
      // constant-exposure setting is enough.
      bool isEnable = false;
      if (contents != null)
      {
        for (int i = 0; i < contents.CamLayoutInfo.CamLayoutList.Count; i++)
        {
          var camlayout = contents.CamLayoutInfo.CamLayoutList[i];

          CameraController? controller = ProjectManager.GetInstance().GetController(
                ProjectManager.ControllerType.CameraController, camlayout.CameraID) as CameraController;
          if (controller != null)
          {
            bool resultflag = controller.GetCameraSettingFromPre(LorviZa.Model.ExposureType.ConstantExposure);
            if (resultflag)
            {
              // Each camera that succeeds switches the area's exposure setting again, so the call
              // can repeat once per camera.
              _autoGeoBlendController.SwitchExposureSetting(this.ObjectId, true);
            }
            isEnable |= resultflag;
          }
        }
      }
      // If contents is null, all three flags go false except IsExposureEnable, which then equals
      // DetectionBtnEnable.
      IsLastEnabled = isEnable;
      IsLastChecked = IsLastEnabled;

      // Exposure controls are enabled only when the previous setting is not in use and detection
      // is allowed.
      IsExposureEnable = !IsLastChecked && DetectionBtnEnable;
    }

    //カメラの露出調整結果画像ファイルパス取得
    public void RefreshLoadImageCallback()
    {
      // Runs synchronously on the UI dispatcher because it writes view-model properties that are
      // bound to the view.
      Application.Current.Dispatcher.Invoke(new Action(() =>
      {
        // ファイルパスを設定する
        string guid = LorviZa.Controller.ProjectManager.GetInstance().GetWorkspace() + "\\" + contents.ObjId;
        for (int i = 0; i < contents.CamLayoutInfo.CamLayoutList.Count; ++i)
        {
          // Builds workspace\objId\testK\CamNNN\LoadImage.png from the 1-based list index, padded
          // to three digits, so the third layout reads Cam003.
          string loadImagePath = guid + string.Format("\\testK\\Cam{0}", (i + 1).ToString("000")) + "\\LoadImage.png";
          if (File.Exists(loadImagePath))
          {
            // The image folder follows the list order, but the info entry is matched by camera ID;
            // a missing file or entry leaves the old path in place.
            var InfoAreaVM = ProjectorrootPanel.m_ViewModel.AutoAdjustCameraInfo.FirstOrDefault(x => x.CameraID.Equals(contents.CamLayoutInfo.CamLayoutList[i].CameraID));
            if (InfoAreaVM != null)
            {
              InfoAreaVM.ResultImagePath = loadImagePath;
            }
          }
        }
      }));
    }

    //自動調整機能でカメラをキャリブレーションする
    //自動調整機能
    public void AutoAdjustToCamera(string cameraID)
    {
      // An empty or null camera ID returns silently, before the disk-space check.
      if (string.IsNullOrEmpty(cameraID)) { return; }
      var contentArea = contents;

      //調整実施前にエラーチェック
      if (!Utilities.Utilities.CheckDiskSpaceForAutoAdjust(contents, 0))
      {
        return;
      }

      bool isCancel = false;
      int result = 0;
      ProgressBarWindow.ShowDialog(null, () =>
      {
        if (contentArea == null)
        {
          return;
        }

        foreach (var item in contentArea.PjLayoutInfo.PjLayoutList)
        {
          // Any projector position with no device or an empty device ID stops the run before
          // filters are touched; result is set non-zero in that case.
          if (item.DevicseID.Count == 0 || item.DevicseID.Any(obj => string.IsNullOrEmpty(obj)))
          {
            result = -1;
            return;
          }
        }

        // The filters are cleared only after every projector position has been checked for device
        // IDs.
        ClearFilterSetting(contentArea);

        //指定のカメラID，投影対象プロジェクターリスト
        CamLayout? camLayout = contentArea.CamLayoutInfo.CamLayoutList.
              FirstOrDefault(item => item.CameraID.Equals(cameraID));

        //投影対象プロジェクターリストをクリアしたので最初にもどす
        if (camLayout?.PjObjectFilterList.Count == 0)
        {
          // Rebuilds the filter list with one PjFilterState per device of each projector layout
          // this camera covers, all false; layout IDs that are not found are skipped. If no layout
          // has this camera ID, the count test is false and the rebuild is skipped, but the
          // adjustment below still runs.
          foreach (string PjlayoutObjId in camLayout.PjObjIdList)
          {
            PjLayout? pji = contentArea.PjLayoutInfo.PjLayoutList.FirstOrDefault(item => item.ObjId.Equals(PjlayoutObjId));
            if (pji != null)
            {
              foreach (string deviceId in pji.DevicseID)
              {
                camLayout.PjObjectFilterList.Add(new PjFilterState(deviceId, false));
              }
            }
          }
        }

        // カメラ台数2台以上で動作可能
        //指定の投影対象プロジェクターリストを処理対象とする
        AutoAdjustHelp.SetContentAreaProjectorOSD2Off(contentArea);
        // The colour-mode flag is passed as a bool here, whereas StartDetection maps it to 0 or 1.
        result = _autoAdjust.CameraIDAutoAdjustExecute(cameraID, contentArea, IsColorModeChecked, isCancel, _autoGeoBlendController);

      }, () =>
      {
        if (result == 0)
        {
          MessageBoxWindow.ShowDialog(null, MessageBoxWindow.IconType.Success,
            LanguageUtils.GetLanguageText("O_CAM_DS_Title"),
            LanguageUtils.GetLanguageText("O_CAM_DS_Msg"), "", "");

          var exist = CameraInfoOutPutResults.ToList().
              FindIndex(x => x.CameraId.Equals(cameraID));

          // The result list is emptied before it is rebuilt, and the detection flags are set only
          // on layouts whose ID equals cameraID.
          CameraInfoOutPutResults.Clear();

          //領域検出結果
          //初期状態
          contentArea.CamLayoutInfo.CamLayoutList.Where(item => cameraID?.Equals(item.CameraID) == true)
              .ToList().ForEach(item => item.IsDetectGridDone = true);
          //再検出
          contentArea.CamLayoutInfo.CamLayoutList.Where(item => cameraID?.Equals(item.CameraID) == true)
              .ToList().ForEach(item => item.IsReDetectGridForGeo = true);
          //再検出
          contentArea.CamLayoutInfo.CamLayoutList.Where(item => cameraID?.Equals(item.CameraID) == true)
              .ToList().ForEach(item => item.IsReDetectGridForMask = true);

          CameraInfoOutPutResults = _autoAdjust.ShowDetectGridResult(
              cameraID, CameraInfoOutPutResults, -1);
          updateMsg();
          UpdatAutoAdjustDetection();
          ShowDetectResult = true;
        }
        else if (isCancel)
        {
          MessageBoxWindow.ShowDialog(null, MessageBoxWindow.IconType.Warning,
            LanguageUtils.GetLanguageText("WM_Onsite_CDA_Title"),
            null, "", "");
          return;
        }
        else
        {
          MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_DetectionPointErrorCode, "", "");
        }
      }, LanguageUtils.GetLanguageText("O_CAM_FP_Detecting"),
      LanguageUtils.GetLanguageText("O_CAM_FP_DMsg"), true, LanguageUtils.GetLanguageText("GL_Abort"), () =>
      {
        // Sends the cancel request only once, as in StartDetection.
        if (isCancel == false)
        {
          _autoGeoBlendController.CancelDetectGridOnsiteWithCamera();
          isCancel = true;
        }
      }
      );
    }

    //自動調整機能で露出設定調整を実施する  
    public void AutoSetUpToCamera()
    {
      // The stack count comes from SelectStacks and must be set before ExposureExecute, which runs
      // only for the camera picked in ComDeviceSelectItem.
      _autoExposure.Stacks = Convert.ToInt32(SelectStacks);
      var ExposureInfoAreaList = _autoExposure.ExposureExecute(ComDeviceSelectItem.CameraID,
          contents, 0, LorviZa.Model.ExposureType.ConstantExposure);
      // An empty result leaves the existing info list in place; the messages and detection list
      // are refreshed either way.
      if (ExposureInfoAreaList.Count > 0)
      {
        Application.Current.Dispatcher.Invoke(new Action(() =>
        {
          ProjectorrootPanel.m_ViewModel.AutoAdjustCameraInfo = ExposureInfoAreaList;
        }));
      }
      updateMsg();
      UpdatAutoAdjustDetection();
    }

    /// <inheritdoc/>
    public void OnNavigatedFrom()
    {
    }

    /// <inheritdoc/>
    public void OnNavigatedTo()
    {
      // Reloads the page data for ObjectId every time the page is shown.
      UpdateShowData(ObjectId);
    }

    ///<inheritdoc/>
    public override void NeedUpdateLangText()
    {
      // Base texts are refreshed first, then the messages and data grid are rebuilt in the new
      // language.
      base.NeedUpdateLangText();

      updateMsg();
      RefreshDataGrid();
    }
  }
}
