/*
 * Shows a dialog for adding a timetable. It creates its own view model as DataContext, closes when
 * that view model raises CloseRequest, and moves when its border is dragged with the left button.
 */
using LorviZa.Services;
using LorviZa.ViewModels; 
using System; 
using System.Windows;
using System.Windows.Input; 

namespace LorviZa.Views.Windows
{
    /// <summary>
    /// AddTimeTablePopWindow.xaml 的交互逻辑
    /// </summary>
    public partial class AddTimeTablePopWindow : Window
    {
        private AddTimeTablePopWindowViewModel _vm;
        public AddTimeTablePopWindow()
        {
            _vm = new AddTimeTablePopWindowViewModel();
            DataContext = _vm;
            // Subscribed before InitializeComponent, so the handler is in place before any
            // XAML-driven code runs.
            _vm.CloseRequest += Vm_CloseRequest;
            InitializeComponent();
        }

        private void Border_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }

        private void Vm_CloseRequest(object? sender, EventArgs e)
        {
            Close();
        }
    }
}
