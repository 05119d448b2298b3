using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using IIAController.Controller;
using Newtonsoft.Json;
using LorviZa.Model;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Camera;
using LorviZa.Utilities;
using LorviZa.Views.Windows;
using LorviZa.Controller;
using Wpf.Ui.Common.Interfaces;
namespace LorviZa.ViewModels
{
    public partial class ContentAreaProjectorAutoAdjustViewModel : BasePageViewModel, INavigationAware
    {
#if false // duplicate piece: the copy built is in ContentAreaProjectorAutoAdjustViewModel.Commands.cs
        /// <summary>
        /// Handles a tab change on the auto-adjust page; the argument is matched against
        /// AutoAdjustTab values, and anything else only resets the color mode and switch state.
        /// </summary>
        [RelayCommand]
        void AutoAdjustTabIteSelection(object orgAutoAdjustTab)
        {
            IsOpenColorMode = false;
            // The global SwitchState always ends up mirroring IsPJSwitchStateSet.OldValue,
            // whichever tab is chosen.
            if (!IsPJSwitchStateSet.OldValue)
            {
                MasterDataManager.Default.SwitchState = false;
            }
            else
            {
                MasterDataManager.Default.SwitchState = true;
            }
            switch (orgAutoAdjustTab)
            {
                case AutoAdjustTab.Geometric:
                    SelectedAutoAdjustTab = AutoAdjustTab.Geometric;
                    // The edit action is created before the empty-ID check, so it exists even when
                    // no projector is selected.
                    _editGeoAction = new EditGeoAction(CurrentPJObjID);


                    if (String.IsNullOrEmpty(CurrentPJObjID))
                    {
                        break;
                    }

                    var deviceId = CurrentPJObjID;

                    // Start rendering for the projector with CurrentPJObjID
                    (ProjectManager.GetInstance().GetController(deviceId) as ProjectorController)?.StartRendering();
                    // - Backup switch state
                    var projector = IIAController.Controller.MasterDataManager.Default.GetObject(deviceId) as ProjectorObject;
                    try
                    {
                        // A missing projector is only logged; rendering has already been started
                        // and the tab change still completes.
                        if (projector == null)
                        {
                            throw new InvalidOperationException("ContentAreaProjectorAutoAdjustViewModel.cs StartAutoAdjust projector is null");
                        }
                        // Copies the current geometry, blend and mask switch states into the Orig
                        // fields so they can be restored later.
                        projector.AdjustInfo.OrigGeoSwitchState = projector.AdjustInfo.GeoSwitchState;
                        projector.AdjustInfo.OrigBlendSwitchState = projector.AdjustInfo.BlendSwitchState;
                        projector.AdjustInfo.OrigMaskSwitchState = projector.AdjustInfo.MaskSwitchState;
                    }
                    catch (InvalidOperationException ex)
                    {
                        LogUtils.Error(ex);
                    }
                    // Blocks the calling thread for half a second after rendering starts, which on
                    // the UI thread freezes the page for that time.
                    System.Threading.Thread.Sleep(500);

                    break;
                case AutoAdjustTab.Blend:
                    SelectedAutoAdjustTab = AutoAdjustTab.Blend;
                    // Leaving the blend tab active turns off the inset edge blend, legacy and
                    // blending modes each time it is entered.
                    InsetpEdgeBlendOption = false;
                    LegacyMode = false;
                    BlendingMode = false;
                    _editGeoAction = null;
                    break;
                case AutoAdjustTab.Mask:
                    SelectedAutoAdjustTab = AutoAdjustTab.Mask;
                    _editGeoAction = null;
                    break;
            }
        }
#endif
    }
}
