/*
 * Holds the title and rotation angles for one FMP output's colour panel. UpdateShowData stores the
 * output id, builds the title as the parent device name, " - " and the output name, and sets the
 * two angles from the image direction. While the panel is active, an UpdateDeviceName message
 * rebuilds the title, but only when the stored id is the current object. An UnregisterSim message
 * removes both message handlers.
 */
using System;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Messager;
using LorviZa.Utilities;
using CommunityToolkit.Mvvm.Messaging;
using GarvoLio.Enumeration;
using CommunityToolkit.Mvvm.ComponentModel;
using LorviZa.Model;
using IIAController.Controller;

namespace LorviZa.ViewModels.FMP
{
    public partial class FmpColorPanelViewModel: BasePageViewModel
    {
        /// <summary>
        /// The ObservableProperty attribute generates FmpName, FlipAngle and TextflipAngle, each of
        /// which raises change notifications for the view.
        /// </summary>
        [ObservableProperty]
        private string fmpName = string.Empty;
        [ObservableProperty]
        private int flipAngle;
        [ObservableProperty]
        private int textflipAngle;

        /// <summary>
        /// Stays empty until UpdateShowData runs, and the name refresh reads it to decide whether
        /// this panel is current.
        /// </summary>
        private string _objId = string.Empty;

        public FmpColorPanelViewModel()
        {
           
        }

        protected override void OnActivated()
        {
            base.OnActivated();
            // Both handlers ignore the message text and act only on the token.
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.UpdateDeviceName, (o, m) =>
            {
                this.UpadataDivicesName();
            });
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.UnregisterSim, (o, m) =>
            {
                this.UnregisterSim();
            });
        }

        private void UpadataDivicesName()
        {
            // Panels for objects that are not current ignore the rename.
            if(Utilities.Utilities.IsCurrentObject(_objId) == false)
            {
                return;
            }

            // The direct cast lets a null result through to the check below.
            var fmpoutObject = (FmpOutput)IIAController.Controller.MasterDataManager.Default.GetObject(_objId);
            if (fmpoutObject != null)
            {
                var fmpObject = IIAController.Controller.MasterDataManager.Default.GetObject(fmpoutObject.ParentId) as FmpObject;
                // A missing parent is only logged. The title then starts with " - ", so an output
                // "Out1" without a parent shows " - Out1".
                try
                {
                    if (fmpObject == null)
                    {
                        throw new InvalidOperationException(DebugInfo.FormatMessage("fmpObject is null"));
                    }
                }
                catch (InvalidOperationException ex)
                {
                    LogUtils.Error(ex);
                }
                FmpName = (fmpObject?.ObjName ?? string.Empty) +" - " + fmpoutObject.ObjName;
            }           
        }

        protected override void OnDeactivated()
        {
            base.OnDeactivated();
            // Only the rename handler is removed here. The UnregisterSim handler stays registered
            // until an UnregisterSim message arrives.
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.UpdateDeviceName);
        }

        protected void UnregisterSim()
        {
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.UpdateDeviceName);
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.UnregisterSim); 
        }

        public override void UpdateShowData(string strObjId)
        {
            _objId = strObjId;
            var fmpoutObject = IIAController.Controller.MasterDataManager.Default.GetObject(strObjId) as FmpOutput;
            if (fmpoutObject != null)
            {
                var fmpObject = IIAController.Controller.MasterDataManager.Default.GetObject(fmpoutObject.ParentId) as FmpObject;
                try
                {
                    if (fmpObject == null)
                    {
                        throw new InvalidOperationException(DebugInfo.FormatMessage("fmpObject is null"));
                    }
                }
                catch (InvalidOperationException ex)
                {
                    LogUtils.Error(ex);
                }
                FmpName = (fmpObject?.ObjName ?? string.Empty) + " - " + fmpoutObject.ObjName;

                // The mapping is FRONT 0/0, Back 180/-180, RightSide 90/-90 and LeftSide 270/-270.
                // TextflipAngle is always the negative of FlipAngle, so the two cancel out. Any
                // other direction leaves the previous angles as they were.
                if (fmpoutObject.FmpInfo.ImageDirection == ImageDirectionTypes.FRONT)
                {
                    FlipAngle = 0;
                    TextflipAngle = 0;
                }
                else if (fmpoutObject.FmpInfo.ImageDirection == ImageDirectionTypes.Back)
                {
                    FlipAngle = 180;
                    TextflipAngle = -180;
                }
                else if (fmpoutObject.FmpInfo.ImageDirection == ImageDirectionTypes.RightSide)
                {
                    FlipAngle = 90;
                    TextflipAngle = -90;
                } 
                else if (fmpoutObject.FmpInfo.ImageDirection == ImageDirectionTypes.LeftSide)
                {
                    FlipAngle = 270;
                    TextflipAngle = -270;
                }
            }
        }

        protected override void OnPropertyChanged(System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
        }

    }
}
