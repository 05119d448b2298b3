using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.ViewModels.Common;
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace LorviZa.ViewModels
{
    /// <summary>
    /// 仮想 LED ディスプレイ追加ウィンドウの ViewModel
    /// </summary>
    public partial class AddVirtualLedDisplayPopWindowViewModel : ObservableObject, IBaseViewModel
    {
        /// <summary>
        /// 追加先の親オブジェクトの ID
        /// </summary>
        public string ParentID { get; set; }

        [ObservableProperty]
        private string _deviceName = string.Empty;

        /// <summary>
        /// LED ディスプレイ機種一覧（led_display.json、プロパティページと同じもの）
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<LedDisplayModel.LedDisplayDevice> _listDevice = new();

        [ObservableProperty]
        private LedDisplayModel.LedDisplayDevice? _selectDevice;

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
            DeviceName = IIAObjectFactory.Default.GetObjectDefaultName(new LedDisplayObject { Is3DObject = true });
            ListDevice = LedDisplayModel.GetLedDisplayModelList();
            SelectDevice = ListDevice.FirstOrDefault();
        }

        /// <summary>
        /// Adds an LED display of the chosen model, its model data copied as the properties page
        /// copies it.
        /// </summary>
        [RelayCommand]
        private void Add()
        {
            if (SelectDevice == null)
            {
                return;
            }
            var led = new LedDisplayObject { Is3DObject = true, ObjName = DeviceName, ModelName = SelectDevice.Name };
            led.LedDisplayModelData = new LedDisplayModelData
            {
                ModelName = SelectDevice.Name,
                Size = SelectDevice.Size,
                Weight = SelectDevice.Weight,
                DisplayPanelSize = SelectDevice.DisplayPanelSize,
                DisplayPanelWeight = SelectDevice.DisplayPanelWeight,
                ControlBoxSize = SelectDevice.ControlBoxSize,
                ControlBoxWeight = SelectDevice.ControlBoxWeight,
                PowerBoxSize = SelectDevice.PowerBoxSize,
                PowerBoxWeight = SelectDevice.PowerBoxWeight,
                ScreenSize = SelectDevice.ScreenSize,
                Resolution = SelectDevice.Resolution,
                Fov = SelectDevice.Fov,
            };
            ObjectManager.GetInstance().AddLedDisplay(led);
            OnCloseRequest();
        }

        [RelayCommand]
        private void Close()
        {
            OnCloseRequest();
        }
    }
}
