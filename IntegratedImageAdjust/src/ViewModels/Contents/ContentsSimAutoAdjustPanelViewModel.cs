/*
 * Backs the panel for automatic geometry and blending adjustment of the contents object identified
 * by ObjectId. The constructor caches that contents object, creates the adjustment controller and
 * sets the starting flags and the title. ExitAutoAdjust leaves the mode in several steps. It sends
 * a save warning, restores the keyboard, navigates the right panel and shows a progress dialog
 * that requests page 3 and turns device grids off. It then restores each projector's original
 * geometry, blend and masking modes and unlocks scene objects. OnActivated registers two message
 * handlers, and the UnregisterSim message removes both of them.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.Controller;
using LorviZa.IntegratedImageAdjust;
using LorviZa.Model;
using LorviZa.Utilities;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Messager;
using LorviZa.Views.Windows;
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Wpf.Ui.Common.Interfaces;

namespace LorviZa.ViewModels.Contents
{
    public partial class ContentsSimAutoAdjustPanelViewModel : BasePageViewModel, INavigationAware
    {
        private SimAutoGeoEdgeblendingController _autoController;
        [ObservableProperty]
        private string _devicesName = string.Empty;
        [ObservableProperty]
        private bool _autoGeoBlendingEnable;
        [ObservableProperty]
        private bool _autoMaskingEnable;
        [ObservableProperty]
        private bool _canExitAutoAdjust;
        [ObservableProperty]
        private bool _bkLevelIsEnabled;
        [ObservableProperty]
        private Visibility _maskingVisible;
        [ObservableProperty]
        private string _titleText;
        private GarvoLio.Data.ContentsOutlineSimObject contents;
        [ObservableProperty]
        private int _showContentsIndex;
        private int preShowContentsIndex;

        public ContentsSimAutoAdjustPanelViewModel()
        {
            getContents();
            _autoController = new SimAutoGeoEdgeblendingController();

            // Backing fields are set directly, so the constructor raises no change notifications
            // for these flags.
            _autoGeoBlendingEnable = true;

            _autoMaskingEnable = true;

            _canExitAutoAdjust = true;
            // The background level option is enabled only when at least two layouts have a
            // non-empty object name; e.g. three layouts with one blank name count as 2 and enable
            // it.
            if (((GarvoLio.Data.ContentsOutlineSimObject)IIAController.Controller.MasterDataManager.Default.GetObject(ObjectId)).PjLayoutInfo.PjLayoutList.Where((PjLayout x) => !string.IsNullOrEmpty(x.ObjName)).Count() >= 2)
            {
                _bkLevelIsEnabled = true;
            }

            UpadataDivicesName();

            MaskingVisible = Visibility.Hidden;

            TitleText = LanguageUtils.GetLanguageText("S_CA_AutoAdjustProjector");
        }

        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
        }

        public override void NeedUpdateLangText()
        {
            base.NeedUpdateLangText();

            TitleText = LanguageUtils.GetLanguageText("S_CA_AutoAdjustProjector");
        }

        /// <summary>
        /// 自動幾何補正実行モードから抜ける
        /// </summary>
        /// <param name="obj"></param>
        [RelayCommand]
        public void ExitAutoAdjust(object obj)
        {
            // An empty string is sent under the save-warning token; receivers act on the token
            // alone.
            WeakReferenceMessenger.Default.Send("", MessageToken.AutoAdjustGeoSaveWarning);

            var service = App.GetService<Services.IWindowsFocusService>() as Services.WindowsFocusService;
            service?.SetKeyboard(true);

            //キャンセル
            PageUtilities.RightPanelNavigatePage("ContentPjAutoAdjust", ObjectId, false);

            // Inside the dialog action, a 100 ms pause comes before the page-3 navigation request,
            // and grids are turned off only after that request is sent.
            ProgressBarWindow.ShowDialog(null, () =>
            {
                System.Threading.Thread.Sleep(100);
                var msg = new NavigateNewPageRequestMessage
                {
                    ObjectId = ObjectId,
                    PageIndex = 3
                };

                WeakReferenceMessenger.Default.Send(msg);

                //もどった時
                _autoController.SetAllDeviceGridOff(contents);
            }, string.Empty, string.Empty, false, string.Empty, null);
            // A null cached contents throws here and is handled by the catch below, which shows
            // the unexpected-error dialog.
            try
            {
                if (contents == null)
                {
                    throw new InvalidOperationException(DebugInfo.FormatMessage("contents is null"));
                }

                foreach (var layout in contents.PjLayoutInfo.PjLayoutList)
                {
                    foreach (var deviceId in layout.DevicseID)
                    {
                        // One task runs per device ID in every layout. The tasks are not awaited,
                        // so the unlock and toolbar messages below are sent without waiting for
                        // any projector command.
                        _ = Task.Run(() =>
                        {
                            var pj = ProjectManager.GetInstance().GetController(deviceId) as ProjectorController;
                            var data = IIAController.Controller.MasterDataManager.Default.GetObject(deviceId) as ProjectorObject;

                            // ON only when the stored original geometry state is true; missing
                            // data gives OFF.
                            var AdvBlend = data?.AdjustInfo.OrigGeoSwitchState == true ? ConstValue.ON : ConstValue.OFF;
                            var Hardwarewarp = (data?.AdjustInfo.OrigBlendSwitchState ?? false) ? ConstValue.ON : ConstValue.OFF;

                            pj?.SetGeometryMode(AdvBlend);
                            pj?.SetBlendMode(Hardwarewarp);

                            // Geometry and blend calls are skipped for a missing controller
                            // through ?., but masking needs an explicit check before it is set.
                            if (pj == null)
                            {
                                return;
                            }

                            var switchState = (data?.AdjustInfo.OrigMaskSwitchState ?? false) ? ConstValue.ON : ConstValue.OFF;
                            pj.SetMaskingMode(switchState);
                        });

                    }
                }

            }
            catch (InvalidOperationException e)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    System.Nullable<bool> dialogResult = UnexpectedErrorMessageWindow.ShowErrorDialogUnexpected(null, ErrorCode.C_UnexpectedFatalerrorErrorCode, LanguageUtils.GetLanguageText("GL_Continue"), LanguageUtils.GetLanguageText("GL_End"));

                    // Only an explicit false result, the End choice, shuts the application down; a
                    // null result or Continue keeps it running.
                    if (dialogResult.HasValue && dialogResult == false)
                    {
                        Application.Current.Shutdown();
                    }
                });
                LogUtils.Error(e);
            }

            // All scene objects are unlocked again; the result callback ignores the outcome.
            CommunicationMsg.CommunicationMsgManager.Default.GetMessage<CommunicationMsg.SelectionObjectMsg>().LockAllUnityObjectWpf(false, (result) =>
            {
                // NOP
            });

            // The string "true" tells listeners to re-enable the toolbar.
            WeakReferenceMessenger.Default.Send("true", MessageToken.UpdateToolbarEnableState);
        }


        public override void UpdateShowData(string message)
        {
            // IsInit stays true while base data and the name refresh, and is cleared afterwards.
            IsInit = true;
            base.UpdateShowData(message);

            // The contents object is fetched only if none is cached yet, so an earlier object
            // stays in use.
            getContents();
            DevicesName = contents.ObjName;
            IsInit = false;
        }

        private void getContents()
        {
            if (contents == null)
            {
                contents = (GarvoLio.Data.ContentsOutlineSimObject)IIAController.Controller.MasterDataManager.Default.GetObject(ObjectId);
            }
        }

        private void UpadataDivicesName()
        {
            // A fresh object is looked up on every call, unlike getContents; a null result leaves
            // DevicesName unchanged.
            var content = (GarvoLio.Data.ContentsOutlineSimObject)IIAController.Controller.MasterDataManager.Default.GetObject(ObjectId);

            if (content == null)
            {
                return;
            }

            DevicesName = content.ObjName;
        }

        protected override void OnActivated()
        {
            base.OnActivated();
            // The recipient is passed in as r, so the handler does not capture this.
            WeakReferenceMessenger.Default.Register<ContentsSimAutoAdjustPanelViewModel, string, string>(this, MessageToken.UpdateDeviceName, (r, m) =>
            {
                r.UpadataDivicesName();
            });

            WeakReferenceMessenger.Default.Register<ContentsSimAutoAdjustPanelViewModel, string, string>(this, MessageToken.UnregisterSim, (r, m) =>
            {
                r.UnregisterSim();
            });

        }

        /// <summary>
        /// Both registrations from OnActivated are removed; the UnregisterSim message therefore
        /// removes its own handler as well.
        /// </summary>
        protected void UnregisterSim()
        {
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.UpdateDeviceName);

            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.UnregisterSim);
        }

        public void OnNavigatedFrom()
        {
        }

        public void OnNavigatedTo()
        {
        }
    }
}
