/*
 * Holds the bindable state of an upload progress window: progress bar and percentage values,
 * elapsed-time text, a tip, a title, and flags that show or hide each part. Each
 * [ObservableProperty] field becomes a generated public property that raises change notifications,
 * and the three state methods set these in groups. InitControlStatus, run by the constructor,
 * restores the starting layout. Running_UpdateUIControl and Runed_UpdateUIControl switch the
 * layout for an ongoing run and a finished one, choosing by IsSuccessResult. Setting
 * IsSuccessResult also forces both progress values to 100 or 0.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace LorviZa.Views.Windows
{
    /// <summary>
    /// UploadingFilesToFMPWindowModel
    /// </summary>
    public partial class UploadingFilesToFMPWindowModel : ObservableRecipient
    {
        public UploadingFilesToFMPWindowModel()
        {

            this.InitControlStatus();
        }

        [ObservableProperty]
        private string _groupName = string.Empty;

        [ObservableProperty]
        private double _uploadProgressForBarValue;

        [ObservableProperty]
        private int _uploadProgressForNumberValue;

        [ObservableProperty]
        private string _uploadTimeValue = "00:00:00";

        [ObservableProperty]
        private string _tip = string.Empty;

        [ObservableProperty]
        private bool _isShowPercent = true;

        [ObservableProperty]
        private bool _isProgerssShow = true;

        [ObservableProperty]
        private bool _runnedResult;

        [ObservableProperty]
        private bool _isSuccess;

        [ObservableProperty]
        private bool _isWarning;

        [ObservableProperty]
        private bool _isError;

        [ObservableProperty]
        private bool _isShowUploadTime = true;

        [ObservableProperty]
        private bool _isShowMessageTip = false;

        [ObservableProperty]
        private string _title = string.Empty;

        [ObservableProperty]
        private bool _isShowMessageButton = false;

        /// <summary>
        /// Plain property; changing it raises no notification.
        /// </summary>
        public string GropId { get; set; } = string.Empty;

        private bool _isSuccessResult = false;

        /// <summary>
        /// result status
        /// </summary>
        public bool IsSuccessResult
        {
            get
            {
                return _isSuccessResult;
            }
            // Raises no notification for IsSuccessResult itself, only for the two progress
            // properties: true sets the bar and the number to 100, false resets both to 0.
            set
            {
                _isSuccessResult = value;

                if (_isSuccessResult)
                {
                    UploadProgressForBarValue = 100;
                    UploadProgressForNumberValue = 100;

                }
                else
                {
                    UploadProgressForBarValue = 0;
                    UploadProgressForNumberValue = 0;
                }

            }
        }

        /// <summary>
        /// run status for complete
        /// </summary>
        public void Runed_UpdateUIControl()
        {
            // Finished layout: the progress bar, time and percent are hidden and the message
            // button is shown; the message tip is shown only when IsSuccessResult is false.
            this.RunnedResult = true;
            if (IsSuccessResult)
            {
                this.IsShowMessageTip = false;

            }
            else
            {
                this.IsShowMessageTip = true;

            }
            this.IsProgerssShow = false;
            this.IsShowUploadTime = false;
            this.IsShowPercent = false;
            this.IsShowMessageButton = true;

        }

        /// <summary>
        /// run status for running
        /// </summary>
        public void Running_UpdateUIControl()
        {
            // While IsSuccessResult is true, the progress parts are shown. Otherwise they are
            // hidden and RunnedResult is set to true, as Runed_UpdateUIControl also does, but the
            // message button and tip keep their current state.
            if (IsSuccessResult)
            {
                this.IsProgerssShow = true;
                this.IsShowPercent = true;
                this.IsShowUploadTime = true;
                return;

            }
            this.IsProgerssShow = false;
            this.IsShowPercent = false;
            this.IsShowUploadTime = false;
            this.RunnedResult = true;
        }

        /// <summary>
        /// init status
        /// </summary>
        public void InitControlStatus()
        {
            // Resets only the layout flags, Tip and Title; GroupName, the progress values,
            // UploadTimeValue, GropId and IsSuccessResult keep their current values.
            this.Tip = string.Empty;
            this.IsShowPercent = true;
            this.RunnedResult = false;
            this.IsSuccess = false;
            this.IsWarning = false;
            this.IsError = false;
            this.IsProgerssShow = true;
            this.IsShowUploadTime = true;
            this.IsShowMessageTip = false;
            this.Title = string.Empty;
            this.IsShowMessageButton = false;


        }



    }
}
