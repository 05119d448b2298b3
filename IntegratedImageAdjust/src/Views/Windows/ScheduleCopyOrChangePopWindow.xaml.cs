/*
 * Creates its own view model and makes it the data context. The window closes itself when the view
 * model raises CloseRequest, and a left-button drag on the border moves it.
 */
using LorviZa.ViewModels;
using System;
using System.Windows;
using System.Windows.Input;

namespace LorviZa.Views.Windows
{
	public partial class ScheduleCopyOrChangePopWindow : Window
	{
		private ScheduleCopyOrChangePopWindowViewModel _vm;

		public ScheduleCopyOrChangePopWindow()
		{
			_vm = new ScheduleCopyOrChangePopWindowViewModel();
			this.DataContext = _vm;

			// ViewModelのCloseRequestイベントに対応
			_vm.CloseRequest += Vm_CloseRequest;

			// The DataContext and the CloseRequest handler are both set before InitializeComponent
			// runs.
			InitializeComponent();
		}

		/// <summary>
		/// ウィンドウをドラッグして移動
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Border_MouseDown(object sender, MouseButtonEventArgs e)
		{
			if (e.LeftButton == MouseButtonState.Pressed)
			{
				DragMove();
			}
		}

		/// <summary>
		/// ウィンドウを閉じるイベントハンドラ
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Vm_CloseRequest(object sender, EventArgs e)
		{
			this.Close();
		}

	}
}
