using LorviZa.ViewModels.Common;
using System;
using System.Windows;

namespace LorviZa.ViewModels
{
    public partial class IIAMainWindowViewModel : BasePageViewModel
    {
        /// <summary>
        /// Positions of the main navigation items, in the order the main window declares them
        /// (home, sim3d, onsite, playlist, schedule).
        /// </summary>
        public enum PageIndex
        {
            HOME = 0,
            SIM = 1,
        }

        /// <summary>
        /// ナビゲーション項目の表示を切り替える通知の内容（NavigationIndex は RootNavigation.Items の位置）
        /// </summary>
        public class EventHandlerEventArgs : EventArgs
        {
            public int NavigationIndex { get; set; }

            public Visibility VisibilityType { get; set; }
        }
    }
}
