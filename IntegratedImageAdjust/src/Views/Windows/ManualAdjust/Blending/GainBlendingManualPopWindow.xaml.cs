using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace LorviZa.Views.Windows.ManualAdjust.Blending
{
    /// <summary>
    /// GainBlendingManualPopWindow.xaml 的交互逻辑
    /// </summary>
    public partial class GainBlendingManualPopWindow : Window
    {
        public GainBlendingManualPopWindow()
        {
            this.InitializeComponent();
        }


        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Closes the pop-up with no result passed back.
            this.Close();
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Lets the borderless pop-up be dragged by a left mouse press; DragMove throws unless
            // the left button is down.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }
    }
}
