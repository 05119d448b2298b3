using System.Windows;

namespace LorviZa.Views.Windows
{
    /// <summary> 进度等待窗口 </summary>
    public partial class ProgressRingWnd : Window
    {
        #region 构造

        /// <summary> 初始化 ProgressRingWnd 类的新实例 </summary>
        public ProgressRingWnd()
        {
            // The content line starts collapsed, so the window initially shows only the title and
            // the progress bar.
            InitializeComponent();
            this.contentTextBlock.Visibility = Visibility.Collapsed;
        }
        #endregion

        #region 使消息弹出框可手动拖动
        /// <summary> 使消息弹出框可手动拖动 </summary>
        /// <param name="sender"> 事件源 </param>
        /// <param name="e"> 鼠标事件数据 </param>
        private void Border_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // DragMove requires the left button to be pressed, so other buttons are ignored.
            if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
                this.DragMove();
        }
        #endregion


    }
}
