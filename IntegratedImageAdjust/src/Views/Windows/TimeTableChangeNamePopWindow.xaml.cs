/*
 * Rename dialog for a timetable entry. The constructor builds a view model from the
 * TimeTableContents, binds it, and subscribes to its CloseRequest so the view model can close the
 * window. Pressing the border drags the window.
 */
using LorviZa.Model;
using LorviZa.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace LorviZa.Views.Windows
{
    /// <summary>
    /// TimeTableChangeNamePopWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class TimeTableChangeNamePopWindow : Window
    {
        private TimeTableChangeNamePopWindowViewModel _vm;

        public TimeTableChangeNamePopWindow(TimeTableContents ttc)
        {
            _vm = new TimeTableChangeNamePopWindowViewModel(ttc);

            DataContext = _vm;
            // Subscribing here lets the view model close the window itself, for example after
            // confirming or cancelling the rename.
            _vm.CloseRequest += Vm_CloseRequest;
            InitializeComponent();
        }

        private void Border_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // WPF's DragMove throws unless the left button is down, so the pressed check must come
            // first.
            if (e.LeftButton == MouseButtonState.Pressed)
                DragMove();
        }

        private void Vm_CloseRequest(object? sender, EventArgs e)
        {
           this.Close();
        }
    }
}
