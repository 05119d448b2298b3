/*
 * ReLightMode reads the projector's current brightness settings into bindable properties. The
 * single-value Set methods send one setting each without reading it back. SetApply or
 * SetApplyRestart then sends the apply command. GetMaxLightLevel and GetLightOutput write a slider
 * value and then read back what the projector reports. The brightness controller is looked up by
 * ObjectId on every call, and each method does nothing when no ProjectorController is registered
 * for that id.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using LorviZa.Controller;
using LorviZa.ViewModels.Common;

namespace LorviZa.ViewModels.Projector
{
    /// <summary>
    /// プロジェクタの輝度調整（一定輝度モード・連携・起動時キャリブレーション・キャリブレーション時刻・
    /// 光出力）ページの ViewModel。値の読み書きはプロジェクタの輝度コントローラーで行う
    /// </summary>
    public partial class ProjecotrBrightnessAdjustViewModel : BasePageViewModel
    {
        /// <summary>
        /// 調整前の設定（確認ページで「前の設定」を選ぶときに表示する）
        /// </summary>
        public class PreviousModel
        {
            public int ConstantMode { get; set; }
            public int Link { get; set; }
            public int Hours { get; set; }
            public int Mins { get; set; }
        }

        /// <summary>
        /// プロジェクタが適用コマンド・起動時キャリブレーションに対応しているか
        /// </summary>
        public bool _isExistenceApplyCmd;
        /// <summary>
        /// Set by ReLightMode; when false, the startup-calibration read is skipped and
        /// IsStartupChecked keeps its old value.
        /// </summary>
        public bool isStartupCalibration;

        /// <summary>
        /// スライダーを放したときだけ true（ドラッグ中は送らない）
        /// </summary>
        public bool _isGetLightLevel;
        /// <summary>
        /// Gate for GetLightOutput, as _isGetLightLevel is for GetMaxLightLevel; both are set from
        /// outside this class.
        /// </summary>
        public bool _isGetLightOutput;

        [ObservableProperty]
        private int _constantModeSelectValue;

        [ObservableProperty]
        private int _linkSelectValue;

        [ObservableProperty]
        private bool _isStartupChecked;

        [ObservableProperty]
        private bool _isShowMessageChecked;

        [ObservableProperty]
        private bool _isCalibrationTimeChecked;

        [ObservableProperty]
        private int _hoursSelectValue;

        [ObservableProperty]
        private int _minsSelectValue;

        [ObservableProperty]
        private int _maxLightLevel;

        [ObservableProperty]
        private int _lightOutput;

        /// <summary>
        /// Looked up again on each access; null when ObjectId maps to no ProjectorController.
        /// </summary>
        private ProjectorBrightnessController BrightnessController =>
            (ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, ObjectId) as ProjectorController)?.BrightnessController;

        /// <summary>
        /// 現在の設定をプロジェクタから読み直す
        /// </summary>
        public void ReLightMode()
        {
            var controller = BrightnessController;
            if (controller == null) return;
            _isExistenceApplyCmd = controller.IsSupportProjector_BRIGHTNESS_CONTROL_SETUP_APPLY();
            isStartupCalibration = controller.IsSupportProjector_BRIGHTNESS_CONTROL_SETUP_STARTUP_CALIBRATION();
            // The same variable is passed by ref to each read in turn.
            int value = 0;
            controller.GetProjectorBrightnessControlSetupModeCmd(ref value);
            ConstantModeSelectValue = value;
            controller.GetProjectorBrightnessControlSetupLinkCmd(ref value);
            LinkSelectValue = value;
            if (isStartupCalibration)
            {
                controller.GetProjectorBrightnessControlSetupCalibrationStartupCmd(ref value);
                // Any nonzero reply counts as checked.
                IsStartupChecked = value != 0;
            }
            controller.GetProjectorBrightnessControlSetupCalibrationMessageCmd(ref value);
            IsShowMessageChecked = value != 0;
            // Only the first element of each returned array is used.
            MaxLightLevel = controller.GetProjectorMaxLightOutputCmd()[0];
            LightOutput = controller.GetProjectorLightOutputCmd()[0];
        }

        /// <summary>
        /// These only send; the bindable properties are not updated here.
        /// </summary>
        public void SetConstantMode(int value) => BrightnessController?.SendProjectorBrightnessControlSetupModeCmd(value);

        public void SetLinkSelect(int value) => BrightnessController?.SendProjectorBrightnessControlSetupLinkCmd(value);

        public void SetStartup(int value) => BrightnessController?.SendProjectorBrightnessControlSetupCalibrationStartupCmd(value);

        public void SetShowMessage(int value) => BrightnessController?.SendProjectorBrightnessControlSetupCalibrationMessageCmd(value);

        /// <summary>
        /// Hours and minutes go together in one command.
        /// </summary>
        public void SetCalibrationTime(int hour, int min) => BrightnessController?.SendProjectorBrightnessControlSetupTimeCmd(hour, min);

        /// <summary>
        /// 送った設定を適用する（適用コマンドの 0）
        /// </summary>
        public void SetApply() => BrightnessController?.SendProjectorBrightnessControlSetupApplyCmd(0);

        /// <summary>
        /// 前の設定のまま再開する（適用コマンドの 1）
        /// </summary>
        public void SetApplyRestart() => BrightnessController?.SendProjectorBrightnessControlSetupApplyCmd(1);

        /// <summary>
        /// スライダーを放した値を送り、プロジェクタが受け付けた最大光出力を読み直す
        /// </summary>
        public void GetMaxLightLevel()
        {
            var controller = BrightnessController;
            if (controller == null || !_isGetLightLevel) return;
            // The value is written first and then read back, so the slider settles on what the
            // projector reports rather than where it was dragged.
            controller.SendProjectorMaxLightOutputCmd(MaxLightLevel);
            MaxLightLevel = controller.GetProjectorMaxLightOutputCmd()[0];
        }

        /// <summary>
        /// スライダーを放した値を送り、プロジェクタが受け付けた光出力を読み直す
        /// </summary>
        public void GetLightOutput()
        {
            var controller = BrightnessController;
            if (controller == null || !_isGetLightOutput) return;
            controller.SendProjectorLightOutputCmd(LightOutput);
            LightOutput = controller.GetProjectorLightOutputCmd()[0];
        }
    }
}
