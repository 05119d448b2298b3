using CommunityToolkit.Mvvm.Messaging;
using LorviZa.Model;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Messager;
using GarvoLio.Enumeration;
namespace LorviZa.ViewModels.Projector
{
    /// <summary>
    /// The ProjectorColorPanelViewModel.
    /// </summary>
    public class ProjectorColorPanelViewModel : BasePageViewModel
    {

        /// <summary>
        /// Keeps the last id given to UpdateShowData, so a device name update can look up the same
        /// object again; it stays empty until that first call.
        /// </summary>
        private string _objId = string.Empty;

        /// <summary>
        /// Gets or sets the name of the device.
        /// </summary>
        /// <value>The name of the device.</value>
        public string DeviceName
        {
            get
            {
                return this.deviceName;
            }

            set
            {
                this.deviceName = value;
                // Raises change notification by name, so this string must match the property name
                // or the view will not update.
                this.OnPropertyChanged("DeviceName");
            }
        }

        /// <summary>
        /// Gets or sets the flip angle.
        /// </summary>
        /// <value>The flip angle.</value>
        public int FlipAngle
        {
            get
            {
                return this.flipAngle;
            }

            set
            {
                this.flipAngle = value;
                this.OnPropertyChanged("FlipAngle");
            }
        }

        /// <summary>
        /// Gets or sets the text flip angle.
        /// </summary>
        /// <value>The text flip angle.</value>
        public int TextFlipAngle
        {
            get
            {
                return this.textFlipAngle;
            }

            set
            {
                this.textFlipAngle = value;
                this.OnPropertyChanged("TextFlipAngle");
            }
        }

        /// <summary>
        /// The device name.
        /// </summary>
        private string deviceName;

        /// <summary>
        /// The flip angle.
        /// </summary>
        private int flipAngle;

        /// <summary>
        /// The text flip angle.
        /// </summary>
        private int textFlipAngle;

        /// <summary>
        /// ctor.
        /// </summary>
        public ProjectorColorPanelViewModel()
        {
        }
        /// <summary>
        /// Calls when the view model is activated.
        /// Register messager.
        /// </summary>
        protected override void OnActivated()
        {
            base.OnActivated();
            // Any string message on the UpdateDeviceName token triggers a refresh; the message
            // content is ignored and the name is read again from master data.
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.UpdateDeviceName, (o, m) =>
            {
                this.UpadataDivicesName();
            });
        }

        /// <summary>
        /// Calls when the view model is deactivated.
        /// UnRegister messager.
        /// </summary>
        protected override void OnDeactivated()
        {
            base.OnDeactivated();
            // Removes the handler registered in OnActivated so a deactivated panel stops reacting
            // to name updates.
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.UpdateDeviceName);
        }

        /// <summary>
        /// Update device name.
        /// </summary>
        private void UpadataDivicesName()
        {
            // A direct cast: an object of another type under this id throws here instead of being
            // skipped; a null result leaves the name unchanged.
            ProjectorObject? device = (ProjectorObject?)IIAController.Controller.MasterDataManager.Default.GetObject(_objId);
            if (device != null)
            {
                this.DeviceName = device.ObjName!;
            }
        }

        /// <summary>
        /// Update Show Data.
        /// </summary>
        /// <param name="strObjId">string</param>
        public override void UpdateShowData(string strObjId)
        {
            // The id is stored before the lookup, so it is kept even when no projector is found.
            _objId = strObjId;
            // "as" gives null for a missing id or an object of another type, and then every
            // displayed value is left as it was.
            ProjectorObject? device = IIAController.Controller.MasterDataManager.Default.GetObject(strObjId) as ProjectorObject;
            if (device != null)
            {
                this.DeviceName = device.ObjName!;
                ProjectorInformation projectorInfo = device.ProjectorInfo;
                // Each mounting direction sets the image angle and the text angle to opposite
                // values, so the text cancels out the image rotation; for example 180 with -180.
                if (projectorInfo.ImageDirection == ImageDirectionTypes.BACK_DOWN_FLIP)
                {
                    this.FlipAngle = 0;
                    this.TextFlipAngle = 0;
                }
                else if (projectorInfo.ImageDirection == ImageDirectionTypes.BACK_CEILING_FLIP)
                {
                    this.FlipAngle = 180;
                    this.TextFlipAngle = -180;
                }
                else if (projectorInfo.ImageDirection == ImageDirectionTypes.FRONT_DOWN_FLIP)
                {
                    this.FlipAngle = 90;
                    this.TextFlipAngle = -90;
                }
                else if (projectorInfo.ImageDirection == ImageDirectionTypes.FRONT_CEILING_FLIP)
                {
                    // A direction not listed here leaves both angles at their previous values.
                    this.FlipAngle = 270;
                    this.TextFlipAngle = -270;
                }
            }
        }
    }
}
