using CommunityToolkit.Mvvm.ComponentModel;
using LorviZa.ViewModels.Common;
using System.Windows;

namespace LorviZa.ViewModels.Projector
{
    /// <summary>
    /// The ProjectorColorAdjust ViewModel.
    /// </summary>
    public class ProjectorColorAdjustViewModel : BasePageViewModel
    {
        #region 変数の定義
        /// <summary>
        /// Holds only the selected colour matching tab; the setter raises no change notification,
        /// so the view is not refreshed when code changes it.
        /// </summary>
        private int _colorMatchingTabIdx = 0;

        /// <summary>
        /// Starts collapsed, so the black level part stays hidden until set; changes made later do
        /// not notify the view.
        /// </summary>
        private Visibility _isBlackLevelShow = Visibility.Collapsed;
        #endregion
        #region プロパティの定義
        /// <summary>
        /// _colorMatchingTabIdx.
        /// </summary>
        public int ColorMatchingTabIdx
        {
            get
            {
                return _colorMatchingTabIdx;
            }

            set
            {
                _colorMatchingTabIdx = value;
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
