using LorviZa.ViewModels.Common;
using System;
using System.Windows;

namespace LorviZa.ViewModels
{
    public partial class IIAMainWindowViewModel : BasePageViewModel
    {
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
