using CommunityToolkit.Mvvm.ComponentModel;
using LorviZa.ViewModels.Common;
using System.Windows;

namespace LorviZa.ViewModels.Projector
{
    /// <summary>
    /// The Blending ViewModel.
    /// </summary>
    public partial class ProjectorBlendingViewModel : BasePageViewModel
    {

        #region 変数の定義
        /// <summary>
        /// Holds only the selected tab index; the setter raises no change notification, so the view
        /// reads it but does not refresh when code changes it.
        /// </summary>
        private int _blendingTabIdx = 0;
        /// <summary>
        /// Starts collapsed, so the black level part stays hidden until something sets this;
        /// setting it later does not notify the view.
        /// </summary>
        private Visibility _isBlackLevelShow = Visibility.Collapsed;

        /// <summary>
        /// The toolkit generates an observable EbToggleEnabled property from this field; it starts
        /// enabled.
        /// </summary>
        [ObservableProperty]
        public bool _ebToggleEnabled = true;

        #endregion
        #region プロパティの定義
        /// <summary>
        /// _BlendingTabIdx.
        /// </summary>
        public int BlendingTabIdx
        {
            get
            {
                return _blendingTabIdx;
            }

            set
            {
                _blendingTabIdx = value;
            }
        }

        /// <summary>
        /// Visibility of the black level.
        /// </summary>
        public Visibility IsBlackLevelShow
        {
            get
            {
                return _isBlackLevelShow;
            }

            set
            {
                _isBlackLevelShow = value;
            }
        }
        #endregion

        /// <summary>
        /// Clear Current Marker and End Translation.
        /// </summary>
        /// <param name="objID">The object identifier.</param>
        public void ClearCurrentMarker(string objID)
        {
        }

        /// <summary>
        /// Clear Other Marker when Modify Device In Case Select Many Device.
        /// </summary>
        /// <param name="objID">The object identifier.</param>
        public void ClearOtherMarker(string objID)
        {
        }
    }
}
