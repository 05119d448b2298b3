/*
 * Backs a uniformity adjustment grid page and forwards data reads, data writes and cursor calls to
 * the projector controller chosen by object ID. UpdateShowData must run before the other methods,
 * since it sets the controller they all use. Flip factors and a shared zoom combine into ScaleX
 * and ScaleY for binding. A real change of Scale also resets the page's scale and stores the value
 * on the project manager.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using log4net.Util;
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.Service;
using LorviZa.Utilities;
using LorviZa.ViewModels.Common;
using LorviZa.Views.Pages;

namespace LorviZa.ViewModels
{
    public partial class UniformityAdjustGridPanelViewModel: BasePageViewModel
    {
        ProjectorController _pjController;
        string _pjObjId = string.Empty;
        /// <summary>
        /// The generated ScaleX is recomputed as FlipX times Scale; for example FlipX -1 and Scale
        /// 2 give -2, a mirrored view at double size.
        /// </summary>
        [ObservableProperty]
        double scaleX = 1.0;
        [ObservableProperty]
        double scaleY = 1.0;
        [ObservableProperty]
        int _flipAngle = 0;
        [ObservableProperty]
        double _flipCenterX = 0;
        [ObservableProperty]
        double _flipCenterY = 0;

        private double flipX = 1.0;
        public double FlipX
        {
            get => flipX;
            set
            {
                SetProperty(ref flipX, value);
                // Recomputed even when SetProperty finds flipX unchanged, so the product always
                // matches the current factors.
                ScaleX = FlipX * Scale;
            }
        }
        private double flipY = 1.0;
        public double FlipY
        {
            get => flipY;
            set
            {
                SetProperty(ref flipY, value);
                ScaleY = FlipY * Scale;
            }
        }
        private double scale = 1.0;
        public double Scale
        {
            get => scale;
            set
            {
                SetProperty(ref scale, value);
                // Both axes are refreshed because Scale feeds ScaleX and ScaleY alike.
                ScaleX = FlipX * Scale;
                ScaleY = FlipY * Scale;
            }
        }

        public override void UpdateShowData(string strObjId)
        { 
            base.UpdateShowData(strObjId);
            _pjObjId = strObjId;
            _pjController = (ProjectorController)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, strObjId);
        }

        public void GetUniformityData(uint level, ref uint horSize, ref uint verSize, RmiaColorFloatRGB[] pColorRGB)
        {
            // horSize and verSize are passed by ref so the controller can write sizes back while
            // it fills pColorRGB.
            _pjController.GetUniformityFCData(level, ref horSize, ref verSize, pColorRGB);
        }

        public void SendUniformityData(RmiaUniformitySendParam flexibleParam, RmiaRect changeArea, RmiaColorFloatRGB[] pColorRGB)
        {
            _pjController.SendUniformityFCData(flexibleParam, changeArea, pColorRGB);
        }

        public void SetCursor(int x, int y)
        {
            _pjController.SetDispCursorAll(true, x, y, 0);
        }

        public void HideCursor()
        {
            _pjController.SetDispCursorAll(false, 0, 0, 0);
        }

        protected override void OnPropertyChanged(System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            // SetProperty raises this only when Scale actually changes, so the page reset and the
            // stored ManualAdjustScale follow real zoom changes.
            if (e.PropertyName== "Scale")
            {
                var page = IntegratedImageAdjust.App.GetService<UniformityAdjustGridPanel>();
                // The page is reset only when the service lookup returns one, but the scale is
                // stored either way.
                if (page != null)
                {
                    page.ResetScale();
                }
                ProjectManager.GetInstance().ManualAdjustScale = this.Scale;
            }
        }
    }
}
