using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using log4net;
using Newtonsoft.Json;
using LorviZa.Controller;
using LorviZa.IntegratedImageAdjust;
using LorviZa.Model;
using LorviZa.Models;
using LorviZa.Utilities;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Messager;
using LorviZa.ViewModels.Pages;
using LorviZa.Views.Pages.Contents;
using LorviZa.Views.Windows;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using static LorviZa.Controller.ProjectManager;
using static LorviZa.Utilities.LicenseUtility;
using static LorviZa.Views.Pages.Contents.ProjectorContentsCursorPanel;
using LorviZa.SingletonModel;

namespace LorviZa.ViewModels.Contents
{
    public partial class ProjectorAutoAdjustGeoBlendingSectionViewModel : BasePageViewModel
    {
        #region const define
        private int MAX_CUSOR_NUM = 300;
        private int munalObjHorNum = 121;
        private int munalObjVerNum = 76;
        #endregion

        #region imple
        private AutoGeoEdgeblendingController _adjustController;
        private InsertType InsertType;
        private bool noHistory;
        private ContentsOutlineObject contents;
        #endregion
        #region properties

        #region ObservableProperty
        [ObservableProperty]
        private int _coordinate = 1;
        [ObservableProperty]
        private ObservableCollection<string> _coordinateList = new ObservableCollection<string>();
        [ObservableProperty]
        private bool _isGridSettingEnable = true;
        /// <summary>
        /// 调整目标
        /// </summary>
        [ObservableProperty]
        private int _targetValueIdx;
        [ObservableProperty]
        private bool _targetEnable;
        [ObservableProperty]
        private ObservableCollection<KeyValuePair<string, string>> _targetList = new ObservableCollection<KeyValuePair<string, string>>();
        /// <summary>
        /// 投影面类型
        /// </summary>
        [ObservableProperty]
        private int _screenType;
        [ObservableProperty]
        private ObservableCollection<KeyValuePair<int, string>> _screenTypeList = new ObservableCollection<KeyValuePair<int, string>>();
        /// <summary>
        /// 边缘混合
        /// </summary>
        [ObservableProperty]
        private bool _marginSetting;
        
        [ObservableProperty]
        private bool _edgeBlending;
        [ObservableProperty]
        private int _horGridNum = 2;
        private int preHorGridNum = 2;
        [ObservableProperty]
        private int _verGridNum = 2;
        private int preVerGridNum = 2;
#if false // duplicate piece: the copy built is in ProjectorAutoAdjustGeoBlendingSectionViewModel.ObservableFields.cs
        [ObservableProperty]
        private bool _cursorSetting = true;
        [ObservableProperty]
        private int _guideValue;
#endif
        [ObservableProperty]
        private ObservableCollection<KeyValuePair<int, string>> _guideItems = new ObservableCollection<KeyValuePair<int, string>>();
#if false // duplicate piece: the copy built is in ProjectorAutoAdjustGeoBlendingSectionViewModel.ObservableFields.cs
        [ObservableProperty]
        private bool _isShowGuideEnable;
#endif
        [ObservableProperty]
        private ObservableCollection<ExecuteResult> _dataGridItemSource = new ObservableCollection<ExecuteResult>();
#if false // duplicate piece: the copy built is in ProjectorAutoAdjustGeoBlendingSectionViewModel.ObservableFields.cs
        [ObservableProperty]
        private int _currentHistoryIndex;
#endif
        [ObservableProperty]
        private int _selectedHistoryIndex = -1;
        [ObservableProperty]
        private int _showGuideType = 2;
#if false // duplicate piece: the copy built is in ProjectorAutoAdjustGeoBlendingSectionViewModel.ObservableFields.cs
        [ObservableProperty]
        private bool _restoreEnable;
        [ObservableProperty]
        private bool _isEnablePixelH;
        [ObservableProperty]
        private bool _isEnablePixelV;
        [ObservableProperty]
        private double _overlapHorNum;
        [ObservableProperty]
        private double _overlapHorNumPixel;
        [ObservableProperty]
        private double _maxOverlapHorNumPixel;
        [ObservableProperty]
        private bool _overlapHorAuto;
        [ObservableProperty]
        private double _overlapVerNum;
        [ObservableProperty]
        private double _overlapVerNumPixel;
        [ObservableProperty]
        private double _maxOverlapVerNumPixel;
        [ObservableProperty]
        private bool _overlapVerAuto;
        [ObservableProperty]
        private bool _isAutoAdjExecute;
        [ObservableProperty]
        private int _warpDataMemSendRet;
        [ObservableProperty]
        private bool _edgeBlendingSettingEnable;
        [ObservableProperty]
        private bool _gammaChanging;
#endif
        [ObservableProperty]
        private int _minHorGridNum = 2;
        [ObservableProperty]
        private int _minVerGridNum = 2;
        [ObservableProperty]
        private int _horUnits = 1;
        [ObservableProperty]
        private int _verUnits = 1;
#if false // duplicate piece: the copy built is in ProjectorAutoAdjustGeoBlendingSectionViewModel.ObservableFields.cs
        [ObservableProperty]
        private bool _isWarpDataSaved = true;
        [ObservableProperty]
        private bool _isNotFreeShapeMode = true;
        [ObservableProperty]
        private bool _horDeleteBtnEnable;
        [ObservableProperty]
        private bool _verDeleteBtnEnable;
        [ObservableProperty]
        private bool _isAutoAdjButtonEnable = true;
#endif
        [ObservableProperty]
        private double _gamma = 1.0f;
        [ObservableProperty]
        private bool _horInsertBtnEnable = true;
        [ObservableProperty]
        private bool _verInsertBtnEnable = true;
#if false // duplicate piece: the copy built is in ProjectorAutoAdjustGeoBlendingSectionViewModel.ObservableFields.cs
        [ObservableProperty]
        private bool _isSizeOptimization;
#endif
        [ObservableProperty]
        private ObservableCollection<AutoFocusTargetAreaSetting> _targetAreaList = new ObservableCollection<AutoFocusTargetAreaSetting>();
        [ObservableProperty]
        private bool _isAutoFocusOn;
        [ObservableProperty]
        private bool _isSupportAFTestPattern;
        [ObservableProperty]
        private bool _isHasLicense;
        [ObservableProperty]
        private bool _isAZSshow;
        [ObservableProperty]
        private bool _isAdjustSettingSaveshow;
        private bool _autoFocusCancel;
        #endregion

        private bool isLoad;
        private bool blnRollback;
        private bool targetRollback;
        private bool bStitchedImgInit;
        private bool _isRestoreRunning;
        private int _isFromAZS;
        private bool _onlySettingRestore;

        private int preTargetValueIdx = 1;
        #endregion

        #region construct
        public ProjectorAutoAdjustGeoBlendingSectionViewModel() : base()
        {
            _adjustController = new AutoGeoEdgeblendingController();

            // isLoad stays true until the end of the constructor, so that property assignments
            // made during setup can be distinguished from edits made by the user.
            isLoad = true;

            if (contents == null)
            {
                // プロジェクトエディットのマスターデータを使用できない場合はコンテンツデータを使用
                contents = (ContentsOutlineObject)IIAController.Controller.MasterDataManager.Default.GetObject(ObjectId);
            }

            // Without the licence, the geometry lock is cleared on every history entry of the
            // first camera layout. This means locked data cannot remain stuck while the lock
            // option is hidden.
            IsHasLicense = LicenseUtility.GetLicenseStateByLicenseNameWordKey(ISOPRONAME);
            
            if(!IsHasLicense)
            {
                // This indexes element 0 directly, so an empty CamLayoutList throws here before
                // the null check runs.
                CamLayout camlayout = contents.CamLayoutInfo.CamLayoutList[0];
                if (camlayout != null )
                {
                    foreach (var camLayoutHistory in camlayout.GeoHistory)
                    {
                        camLayoutHistory.IsGeoAdjustDataLocked = false;
                    }
                }
            }

            // The auto zoom/shift and adjust-setting-save options are shown only when a licence is
            // present and FreeShapeSaveIn is 0. The zoom/shift option can additionally be hidden
            // through the app configuration.
            IsAZSshow = IsHasLicense && (contents.FreeShapeSaveIn == 0)
                                     && !GlobalSettingModeService.Instance.GlobalSettingModes.AppConfigDatas.IsNotShowAutoZoomShift;
            IsAdjustSettingSaveshow = IsHasLicense && (contents.FreeShapeSaveIn == 0);


            // Which history list counts depends on FreeShapeSaveIn: GeoHistory is used when it is
            // 0, and GeoFSHistory when it is greater than 0. A negative value always results in
            // noHistory.
            if (contents.FreeShapeSaveIn == 0 && contents.CamLayoutInfo.CamLayoutList[0].GeoHistory.Count > 0)
            {
                noHistory = false;
            }
            else if (contents.FreeShapeSaveIn > 0 && contents.CamLayoutInfo.CamLayoutList[0].GeoFSHistory.Count > 0)
            {
                noHistory = false;
            }
            else
            {
                noHistory = true;
            }

            _isFromAZS = contents.IsFromAZS;

            initPageData();

            HorUnits = contents.PjLayoutInfo.PjLayoutNumH;
            VerUnits = contents.PjLayoutInfo.PjLayoutNumV;

            // IsInit is cleared before the history grid and view are built, so the steps that
            // follow run as normal (not initial) updates.
            IsInit = false;//init finish

            initGeoHistoryGrid();

            RefreshHistoryView();


            var recentlyGeoHistory = _adjustController.GetRecentlyGeoSetting(contents);

            // When not coming from AZS, the overlap values are restored from the most recent
            // geometry setting. If there is no history, the defaults are 10 in each direction with
            // auto off. When coming from AZS, the layout's own overlap values are used and auto is
            // always off.
            if ( _isFromAZS == 0)
            {
                if (recentlyGeoHistory == null)
                {
                    // The pixel overlap values are not set on this path, so they keep whatever
                    // they held before.
                    OverlapHorNum = 10;
                    OverlapVerNum = 10;
                    OverlapHorAuto = false;
                    OverlapVerAuto = false;
                }
                else
                {
                    OverlapHorNum = recentlyGeoHistory.BlendingX_Overlap;
                    OverlapVerNum = recentlyGeoHistory.BlendingY_Overlap;

                    OverlapHorNumPixel = recentlyGeoHistory.BlendingX_Overlap_Pixel;
                    OverlapVerNumPixel = recentlyGeoHistory.BlendingY_Overlap_Pixel;

                    OverlapHorAuto = recentlyGeoHistory.BlendingX_Overlap_Auto;
                    OverlapVerAuto = recentlyGeoHistory.BlendingY_Overlap_Auto;
                }
            }
            else
            {
                OverlapHorNum = contents.PjLayoutInfo.BlendingX_Overlap;
                OverlapVerNum = contents.PjLayoutInfo.BlendingY_Overlap;
                OverlapHorAuto = false;
                OverlapVerAuto = false;
            }
            

            // The screen type is applied before the pixel check and the cursor drawing, because
            // both of those depend on the grid and screen settings it produces.
            changeScreenType();
            CheckEnablePixel();

            ShowScreenPanel();
            calcScreenOrCamCursorPosition(CoordinatePositionConverterType.CoordinatePositionConverterType_ScreenToCamera, 0);
            DrawMiddlePanelCursor();
            RefreshTargetAreaList();

            // Autofocus test-pattern support is taken from the connected projectors. The first
            // projector that lacks support stops both loops, so the result is true only when every
            // controller that was found reports support. Empty device IDs and devices with no
            // controller are skipped. If none are found, the previous value is kept.
            foreach (var pjItem in contents.PjLayoutInfo.PjLayoutList)
            {
                foreach (var devicesId in pjItem.DevicseID)
                {
                    if (!devicesId.Equals(String.Empty))
                    {
                        ProjectorController controller = ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, devicesId) as ProjectorController;
                        if (controller != null)
                        {
                            IsSupportAFTestPattern = controller.IsSupportAutoFocusTestPattern();

                            if (!IsSupportAFTestPattern)
                            {
                                break;
                            }
                        }
                    }
                }

                if (!IsSupportAFTestPattern)
                {
                    break;
                }
            }

            // The current counts are recorded as the previous values so that later changes can be
            // compared against what was loaded.
            preHorGridNum = HorGridNum;
            preVerGridNum = VerGridNum;
            // Delete only applies to an odd count whose halved result, (n+1)/2, stays at or above
            // the minimum. With a minimum of 2, 3 is allowed (giving 2), but 2 is not, because the
            // count is even.
            if (HorGridNum % 2 == 0 || (HorGridNum + 1) / 2 < MinHorGridNum)
            {
                HorDeleteBtnEnable = false;
            }
            else
            {
                HorDeleteBtnEnable = true;
            }
            if (VerGridNum % 2 == 0 || (VerGridNum + 1) / 2 < MinVerGridNum)
            {
                VerDeleteBtnEnable = false;
            }
            else
            {
                VerDeleteBtnEnable = true;
            }
            isLoad = false;
            // MarginSetting is assigned after isLoad is cleared, so any handler for this change
            // runs as if the user had made it.
            MarginSetting = contents.MarginEnable;

        }
        #region command
        [RelayCommand]
        private void AddCursors(string param)
        {
            switch (param)
            {
                case "0":
                    InsertType = InsertType.INSERT;
                    // Insert doubles the intervals between grid points. 2 points (1 interval)
                    // become 3, and 3 become 5, so every existing point stays on the grid and a
                    // new point lands midway.
                    HorGridNum = (HorGridNum * 2) - 1;
                    break;
                case "1":
                    InsertType = InsertType.INSERT;
                    VerGridNum = (VerGridNum * 2) - 1;
                    break;
                case "2":
                    InsertType = InsertType.DELETE;
                    // Delete is the inverse of insert. n - (n-1)/2 takes 5 to 3 and 3 to 2,
                    // removing every second point. It is only reversible when n is odd, which is
                    // why the delete buttons require an odd count.
                    HorGridNum = HorGridNum - ((HorGridNum - 1) / 2);
                    break;
                case "3":
                    InsertType = InsertType.DELETE;
                    VerGridNum = VerGridNum - ((VerGridNum - 1) / 2);
                    break;
            }
            // InsertType is set only for the duration of the grid-count assignment above. Any
            // handler that runs during that assignment sees INSERT or DELETE, and everything after
            // this line sees NONE.
            InsertType = InsertType.NONE;
        }

        [RelayCommand]
        public void ScreenTypeLink(object obj)
        {
            // After the screen type changes, the grid counts may differ, so the delete buttons are
            // re-evaluated using the same rule the constructor applies.
            changeScreenType();
            if (HorGridNum % 2 == 0 || (HorGridNum + 1) / 2 < MinHorGridNum)
            {
                HorDeleteBtnEnable = false;
            }
            else
            {
                HorDeleteBtnEnable = true;
            }
            if (VerGridNum % 2 == 0 || (VerGridNum + 1) / 2 < MinVerGridNum)
            {
                VerDeleteBtnEnable = false;
            }
            else
            {
                VerDeleteBtnEnable = true;
            }
        }
        #endregion
        #endregion

        #region method

        protected override void OnActivated()
        {
            base.OnActivated();
            // Registration happens on each activation and the matching removal happens on
            // deactivation. The target-area token is removed first so that a repeated activation
            // does not fail on a duplicate registration.
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.AutoAdjustGeoSaveWarning, (o, m) =>
            {
                StoreToPjCheck();
            });
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.AutoFocusRefreshTargetAreaVisibility);
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.AutoFocusRefreshTargetAreaVisibility, (o, m) =>
            {
                refreshTargetAreaVisibility(m);
            });
        }

        protected override void OnDeactivated()
        {
            base.OnDeactivated();
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.AutoAdjustGeoSaveWarning);
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.AutoFocusRefreshTargetAreaVisibility);
        }

        private void StoreToPjCheck()
        {
            // Unsaved warp data is sent to the projectors only outside free-shape mode
            // (FreeShapeSaveIn == 0). In other cases the save warning does nothing.
            if (!IsWarpDataSaved && contents.FreeShapeSaveIn == 0)
            {
                // ワープ値をプロジェクターへ保存
                DoStoreToProjector();
            }
        }

        private void refreshTargetAreaVisibility(string message)
        {
            // If the autofocus panel service is not available, the refresh is skipped. The message
            // text is not used.
            var autoFocusPanel = App.GetService<ContentareaProjectorAutoFocusPanel>();
            if (autoFocusPanel != null)
            {
                autoFocusPanel.RefreshAutoFocusAreaVisibility(TargetAreaList);
            }
        }
        #endregion
    }
}
