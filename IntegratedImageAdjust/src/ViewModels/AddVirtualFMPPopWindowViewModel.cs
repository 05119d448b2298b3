using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Pages.Object.Device.FMP;
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace LorviZa.ViewModels
{
    /// <summary>
    /// 仮想 FMP 追加ウィンドウの ViewModel
    /// </summary>
    public partial class AddVirtualFMPPopWindowViewModel : ObservableObject, IBaseViewModel
    {
        /// <summary>
        /// 追加先の親オブジェクトの ID
        /// </summary>
        public string ParentID { get; set; }

        [ObservableProperty]
        private string _deviceName = string.Empty;

        /// <summary>
        /// FMP 機種一覧（media_proc.json、プロパティページと同じもの）
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<MediaProcFMPModel.FMPDevice> _listFMP = new();

        [ObservableProperty]
        private MediaProcFMPModel.FMPDevice? _selectFMP;

        /// <summary>
        /// 出力モード（Mode は出力数、プロパティページが OutputNum に読むもの）
        /// </summary>
        [ObservableProperty]
        private MediaProcFMPModel.OutputMode? _selectMode;

        /// <summary>
        /// The window closes itself when this is raised.
        /// </summary>
        public event EventHandler CloseRequest;

        protected virtual void OnCloseRequest()
        {
            CloseRequest?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Fills the model list and the default name when the dialog opens.
        /// </summary>
        public void Initialize(object? parameter)
        {
            DeviceName = IIAObjectFactory.Default.GetObjectDefaultName(new FmpObject { Is3DObject = true });
            ListFMP = MediaProcFMPModel.GetMediaProcFMPModelList();
            SelectFMP = ListFMP.FirstOrDefault();
        }

        partial void OnSelectFMPChanged(MediaProcFMPModel.FMPDevice? value)
        {
            SelectMode = value?.OutputModeList.FirstOrDefault();
        }

        /// <summary>
        /// Adds an FMP of the chosen model with as many outputs as the chosen mode names.
        /// </summary>
        [RelayCommand]
        private void Add()
        {
            if (SelectFMP == null || SelectMode == null || !uint.TryParse(SelectMode.Mode, out uint outputNum))
            {
                return;
            }
            var fmp = new FmpObject { Is3DObject = true, ObjName = DeviceName, OutputNum = outputNum };
            fmp.FmpInfo.ModelName = SelectFMP.Name;
            ObjectManager.GetInstance().AddFMP(fmp);
            OnCloseRequest();
        }

        [RelayCommand]
        private void Close()
        {
            OnCloseRequest();
        }
    }
}
