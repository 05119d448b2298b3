using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using LorviZa.Controller;
using LorviZa.IntegratedImageAdjust;
using LorviZa.Model;
using LorviZa.ViewModels.Common;
using ProjectorSettingSimulator.ProjectorModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace LorviZa.ViewModels
{
    /// <summary>
    /// 仮想プロジェクタ追加ウィンドウの ViewModel
    /// </summary>
    public partial class AddVirtualProjectorPopWindowViewModel : ObservableObject, IBaseViewModel
    {
        private readonly ModelDataLoader? _modelDataLoader = App.GetService<ModelDataLoader>();

        /// <summary>
        /// 追加先の親オブジェクトの ID
        /// </summary>
        public string ParentID { get; set; }

        /// <summary>
        /// 追加するプロジェクタの名前（既定の名前で始まる）
        /// </summary>
        [ObservableProperty]
        private string _deviceName = string.Empty;

        [ObservableProperty]
        private ObservableCollection<KeyValuePair<string, string>> _listProjector = new();

        [ObservableProperty]
        private KeyValuePair<string, string> _selectProjector;

        [ObservableProperty]
        private ObservableCollection<KeyValuePair<string, string>> _listLens = new();

        [ObservableProperty]
        private KeyValuePair<string, string> _selectLens;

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
            DeviceName = IIAObjectFactory.Default.GetObjectDefaultName(new ProjectorObject { Is3DObject = true });
            ListProjector = _modelDataLoader?.GetProjectorList() ?? new();
            if (ListProjector.Count > 0)
            {
                SelectProjector = ListProjector[0];
            }
        }

        partial void OnSelectProjectorChanged(KeyValuePair<string, string> value)
        {
            ListLens = value.Value != null ? _modelDataLoader?.GetLensList(value.Value) ?? new() : new();
            if (ListLens.Count > 0)
            {
                SelectLens = ListLens[0];
            }
        }

        /// <summary>
        /// Builds the projector from the chosen model and lens, as the properties page does when
        /// the lens changes, and adds it to the 3D simulation.
        /// </summary>
        [RelayCommand]
        private void Add()
        {
            if (_modelDataLoader == null || SelectProjector.Value == null || SelectLens.Value == null)
            {
                return;
            }
            string model = SelectProjector.Value;
            var projector = new ProjectorObject { Is3DObject = true, ObjName = DeviceName, ParentId = ParentID ?? string.Empty };
            projector.ProjectorInfo.ModelName = model;
            projector.ProjectorInfo.LensName = _modelDataLoader.GetLensNameForModel(SelectLens.Value);
            projector.ProjectorInfo.MajorId = _modelDataLoader.GetMajorIdByModel(model);
            projector.ProjectorInfo.MinorId = _modelDataLoader.GetMinorIdByModel(model);
            projector.ProjectorInfo.ExtId = _modelDataLoader.GetExtIdByModel(model);
            var lensType = new ProjectorLensTypeObject();
            _modelDataLoader.GetLensConfigParams(model, SelectLens.Value, ref lensType, ref projector);
            lensType.LensName = projector.ProjectorInfo.LensName;
            lensType.LensTransmittance = _modelDataLoader.GetLensTransmittanceByName(SelectLens.Value, model);
            projector.AdjustInfo.LensZoom = _modelDataLoader.GetDefaultZoomValue(projector);
            projector.AdjustInfo.LensRotate = _modelDataLoader.GetDefaultLensRotateValue(SelectLens.Value);
            // GetDefaultZoomValue sets the screen format to the model's first aspect, which the lens
            // takes as its default and current aspect (aspectIndex 0), with the zoom.
            lensType.defaultAspect.x = lensType.aspect.x = projector.ProjectorInfo.ScreenFormat.X;
            lensType.defaultAspect.y = lensType.aspect.y = projector.ProjectorInfo.ScreenFormat.Y;
            lensType.Zoom = projector.AdjustInfo.LensZoom;
            projector.ProjectorAndLensTypeObject = lensType;
            ObjectManager.GetInstance().AddVirtualProjector(projector);
            OnCloseRequest();
        }

        [RelayCommand]
        private void Close()
        {
            OnCloseRequest();
        }
    }
}
