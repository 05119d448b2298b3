/*
 * Shows a splash window that binds to itself so its XAML can display the fixed ApplicationName
 * text, and lets the user move it by dragging with the left mouse button held.
 */
using System.Windows; 
using System.Windows.Input; 

namespace LorviZa.Views
{
    public partial class SplashWindow : Window 
    { 
        public string ApplicationName
        {
            get { return "Visual Software Suite"; }
        }

        public SplashWindow()
        {
            DataContext = this; 
            InitializeComponent(); 
        }

        private void Window_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            { 
                this.DragMove();
            }
        }
    } 
}
