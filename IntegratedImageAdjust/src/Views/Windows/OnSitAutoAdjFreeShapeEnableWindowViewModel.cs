/*
 * Holds the state of the free-shape dialog and derives which controls are usable from the
 * projectors assigned to the current object. Every time FreeShapeEnable changes, the override of
 * OnPropertyChanged enables or disables the save-in choice. When free shape is switched off it
 * also clears KeepGeo. It then recomputes KeepGeoEnable by querying the geometry mode of each
 * projector in the object's layouts. Switching free shape on also checks the projectors for mixed
 * flex black-level modes and warns if they are mixed.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.Service;
using LorviZa.SingletonModel;
using LorviZa.ViewModels.Common;
using IIAController.Controller;
using static LorviZa.Controller.ProjectManager;

namespace LorviZa.Views.Windows
{
    public partial class OnSitAutoAdjFreeShapeEnableWindowViewModel : BasePageViewModel
    {
        /// <summary>
        /// The toolkit generates public properties such as FreeShapeEnable from these fields, and
        /// each setter raises PropertyChanged only when the value actually changes.
        /// </summary>
        [ObservableProperty]
        private bool _freeShapeEnable;

        [ObservableProperty]
        private int _selectedSaveInIdx;

        [ObservableProperty]
        private bool _saveInEnable;

        [ObservableProperty]
        private bool _keepGeo;

        [ObservableProperty]
        private bool _keepGeoEnable;

        public OnSitAutoAdjFreeShapeEnableWindowViewModel() : base()
        {
        }


        /// <summary>
        /// Every property change passes through here. Setting SaveInEnable, KeepGeo or
        /// KeepGeoEnable below re-enters this method with another name and is ignored.
        /// </summary>
        protected override void OnPropertyChanged(System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            if (e.PropertyName == nameof(FreeShapeEnable))
            {
                if (FreeShapeEnable == true)
                {
                    SaveInEnable = true;
                    ShowFlexWarningDialog();
                }
                else
                {
                    SaveInEnable = false;
                    KeepGeo = false;
                }

                KeepGeoEnableCheck();
            }
        }

        private void KeepGeoEnableCheck()
        {
            // Starts from FreeShapeEnable, so keep-geo can never be offered while free shape is
            // off.
            KeepGeoEnable = FreeShapeEnable;
            if (KeepGeoEnable == false)
                return;

            // Stays true unless some projector reports a non-zero geometry mode, and a true value
            // disables keep-geo at the end.
            bool isFirmUp = true;

            BaseObject masterObject = (IIAController.Controller.MasterDataManager.Default.GetObject(ObjectId));
            if (masterObject is ContentsOutlineObject)
            {
                ContentsOutlineObject condition = (ContentsOutlineObject)masterObject;

                foreach (PjLayout pjLayout in condition.PjLayoutInfo.PjLayoutList)
                {
                    if (pjLayout != null)
                    {

                        foreach (string deviceId in pjLayout.DevicseID)
                        {
                            if (deviceId == null)
                                continue;


                            var controller = (ProjectorController)ProjectManager.GetInstance().GetController(ControllerType.ProjectorController, deviceId);

                            var ret = controller.GetGeometoryMode();
                            if (ret != null)
                            {
                                // QCP,AXW,AXU
                                if (ret.Value.valueIdx == 1 || ret.Value.valueIdx == 2 || ret.Value.valueIdx > 5)
                                {
                                    isFirmUp = false;
                                    KeepGeoEnable = false;
                                    return;
                                }
                                // “ONLY FREE GRID”
                                else if (ret.Value.valueIdx != 0)
                                {
                                    isFirmUp = false;
                                    ret = controller.GetCustomCommand(VisualProtocolTypes.VisProtocol_PJLink, "GEOMETRY", "GEOMETRY - FREE GRID(ON/OFF)");
                                    if (ret != null && ret.Value.valueIdx != 0)
                                    {
                                        // “2nd ON status” Impossible to keep
                                        KeepGeoEnable = false;
                                        return;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Reached when no layouts or devices exist or every device reported mode 0 or null, so
            // keep-geo is disabled.
            if (isFirmUp == true)
            {
                // Impossible keep geo
                KeepGeoEnable = false;
            }
        }

        private void ShowFlexWarningDialog()
        {
            bool flexLevel2 = false;
            bool flexLevel3 = false;

            BaseObject masterObject = (IIAController.Controller.MasterDataManager.Default.GetObject(ObjectId));
            if (masterObject is ContentsOutlineObject)
            {
                ContentsOutlineObject condition = (ContentsOutlineObject)masterObject;

                foreach (PjLayout pjLayout in condition.PjLayoutInfo.PjLayoutList)
                {
                    if (pjLayout != null)
                    {

                        foreach (string deviceId in pjLayout.DevicseID)
                        {
                            if (deviceId == null)
                                continue;


                            var controller = (ProjectorController)ProjectManager.GetInstance().GetController(ControllerType.ProjectorController, deviceId);

                            // Mode 1 and mode 2 are tracked separately because the warning depends
                            // only on whether both occur among the object's projectors.
                            if (controller.iiaPjDevice.RmiaModelInfo.FlexBlackLevelMode == 1)
                            {
                                flexLevel2 = true;
                            }
                            else if(controller.iiaPjDevice.RmiaModelInfo.FlexBlackLevelMode == 2)
                            {
                                flexLevel3 = true;
                            }
                        }
                    }
                }
            }

            // A single mode repeated across projectors shows nothing. The dialog appears only when
            // modes 1 and 2 are mixed.
            if (flexLevel2 && flexLevel3)
            {
                MessageBoxWindow.ShowWarningDialog(null, "WM_O_CA_DifferentFlexBlackLevelCorrectAreas_Title",
                    "WM_O_CA_DifferentFlexBlackLevelCorrectAreas_Content", "", "GL_Close");
            }

        }
    }
}
