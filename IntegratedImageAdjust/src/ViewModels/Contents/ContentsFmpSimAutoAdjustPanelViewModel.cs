/*
 * Drives the side panel for automatic geometry and edge-blending adjustment of a simulated content
 * outline. It looks up the content object by ObjectId and uses its projector and camera layout
 * counts to set which options start enabled. It also keeps the device-name label in step with
 * UpdateDeviceName messages. The exit command navigates back, turns the device grids off through
 * the auto controller and sends messenger notices that restore the cursor window, object locks and
 * toolbar.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using GarvoLio.Data;
using LorviZa.Controller;
using LorviZa.CommunicationMsg;
using LorviZa.IntegratedImageAdjust;
using LorviZa.Model;
using LorviZa.Services;
using LorviZa.Utilities;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Messager;
using LorviZa.Views.Windows;
using IIAController.Controller;
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using Wpf.Ui.Common.Interfaces;
using Timer = System.Timers.Timer;

namespace LorviZa.ViewModels.Contents
{
    public partial class ContentsFmpSimAutoAdjustPanelViewModel : BasePageViewModel, INavigationAware
    {
       
        /// <summary>
        /// Controller that turns the device grids off when the user exits auto adjustment.
        /// </summary>
        private SimAutoGeoEdgeblendingController _autoController;

        [ObservableProperty]
        private bool _autoGeoBlendingEnable = false;

        [ObservableProperty]
        private bool _autoMaskingEnable = false;

        [ObservableProperty]
        private bool _canExitAutoAdjust = false;

        [ObservableProperty]
        private bool _bkLevelIsEnabled=false;

        [ObservableProperty]
        private Visibility _maskingVisible;

        [ObservableProperty]
        private string _titleText;

        [ObservableProperty]
        private string _devicesName = string.Empty;

        /// <summary>
        /// Cached content object; filled lazily by getContents and then reused by ExitAutoAdjust
        /// and UpdateShowData.
        /// </summary>
        private ContentsOutlineSimObject contents;
        

        public ContentsFmpSimAutoAdjustPanelViewModel()
        {
            getContents();
            _autoController = new SimAutoGeoEdgeblendingController();
            _autoGeoBlendingEnable = true;
            _autoMaskingEnable = true;

            _canExitAutoAdjust = true;

            var contents = (ContentsOutlineSimObject)MasterDataManager.Default.GetObject(ObjectId);
            // Counts only projector slots with a non-empty ObjName, so a layout with three entries
            // of which two are named still enables the black-level option.
            if(contents.PjLayoutInfo.PjLayoutList.Where(x=>!string.IsNullOrEmpty(x.ObjName)).Count()>=2)
            {
                _bkLevelIsEnabled = true;
            }
            // With two or more camera layout entries, masking starts switched off.
            if(contents.CamLayoutInfo.CamLayoutList.Count() >=2)
            {
                AutoMaskingEnable = false;
            }
            UpadataDivicesName();
            MaskingVisible = Visibility.Visible;
            TitleText = LanguageUtils.GetLanguageText("S_CA_AutoAdjustMediaProc");
        }
        [ObservableProperty]
        private int _showContentsIndex;
        /// <summary>
        /// Holds the previous ShowContentsIndex, so a transition can be detected instead of just
        /// the current value.
        /// </summary>
        private int preShowContentsIndex;
        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.PropertyName == nameof(ShowContentsIndex))
            {
                // Only the step from index 0 to 1 sends the message: going 0 to 2 or 1 to 0 sends
                // nothing.
                if (preShowContentsIndex == 0 && ShowContentsIndex == 1)
                {
                    WeakReferenceMessenger.Default.Send(false.ToString(), Messager.MessageToken.SimContentsCursorFloatingWinShow);
                }
                // Updated after the check, so the next change compares against this value.
                preShowContentsIndex = ShowContentsIndex;
            }

        }
        [RelayCommand]
        public void  ExitAutoAdjust(object obj)
        {
            
            // Passing false to the panel navigation leaves this auto-adjust page for the FMP
            // auto-adjust page.
            PageUtilities.RightPanelNavigatePage("ContentFMPAutoAdjust", ObjectId, false);
            var  winService = App.GetService<IWindowsFocusService>() as WindowsFocusService;
            winService?.SetKeyboard(true);
            ProgressBarWindow.ShowDialog(null, () =>
            {
                // Brief pause before the page-change request and the grid-off call that run inside
                // the progress dialog.
                Thread.Sleep(100);
                    var msg = new NavigateNewPageRequestMessage();
                msg.ObjectId = ObjectId;
                // Asks the page host to switch this object's view to page 3.
                msg.PageIndex = 3;
                    WeakReferenceMessenger.Default.Send(msg);

                    _autoController.SetAllDeviceGridOff(contents);
            });

            WeakReferenceMessenger.Default.Send(false.ToString(), Messager.MessageToken.SimFmpContentsCursorFloatingWinShow);
            // Passing false releases the lock on all scene objects; the callback result is
            // ignored.
            CommunicationMsgManager.Default.GetMessage<SelectionObjectMsg>().LockAllUnityObjectWpf(false,(result) =>
            {

            });
            WeakReferenceMessenger.Default.Send(true.ToString(), Messager.MessageToken.UpdateToolbarEnableState);
        }

        public override void UpdateShowData(string message)
        {
            // IsInit stays true while the base class and the lookup refresh the data.
            IsInit = true;
            base.UpdateShowData(message);
            // Fetches only when the cached object is still null, so the name comes from the first
            // object loaded for ObjectId.
            getContents();
            DevicesName = contents.ObjName;
            IsInit = false;
        }

        private void getContents()
        {
            if (contents == null)
            {
                contents = (ContentsOutlineSimObject)MasterDataManager.Default.GetObject(ObjectId);
            }
        }



        private void UpadataDivicesName()
        {
            // Fetches a fresh object on each call instead of the cache, so a renamed device shows
            // its new name; a null lookup leaves DevicesName unchanged.
            var contents = (ContentsOutlineSimObject)MasterDataManager.Default.GetObject(ObjectId);
            if (contents != null)
            {
                DevicesName = contents.ObjName;
            }
        }
        protected override void OnActivated()
        {
            base.OnActivated();
            // The message body is ignored; any UpdateDeviceName message just triggers a fresh name
            // lookup.
            WeakReferenceMessenger.Default.Register<string, string>(this,
                Messager.MessageToken.UpdateDeviceName, (o, m) =>
                {
                    this.UpadataDivicesName();
                });
        }
        public void OnNavigatedFrom()
        {
        }

        public void OnNavigatedTo()
        {
        }

        public override void NeedUpdateLangText()
        {
            base.NeedUpdateLangText();
            // Reloads the localized title so it follows a language change.
            TitleText = LanguageUtils.GetLanguageText("S_CA_AutoAdjustMediaProc");
        }
    }
}
