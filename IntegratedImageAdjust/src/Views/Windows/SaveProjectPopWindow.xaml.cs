using LorviZa.Common;
using LorviZa.IntegratedImageAdjust;
using LorviZa.Services;
using LorviZa.Utilities;
using LorviZa.ViewModels;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace LorviZa.Views.Windows
{
	public partial class SaveProjectPopWindow
	{
		/// <summary>
		/// Holds the characters not allowed in file names; both input handlers filter against this
		/// set.
		/// </summary>
		private char[] invalidFileNameChars = System.IO.Path.GetInvalidFileNameChars();

		public SaveProjectPopWindow()
		{
			InitializeComponent();

			var vm = new SaveProjectPopWindowViewModel();
			DataContext = vm;

			// An action already supplied by the view model is kept; only a missing one is set to
			// close this window.
			if (vm.CloseAction == null)
			{
				vm.CloseAction = () => this.Close();
			}
			Owner = System.Windows.Application.Current.MainWindow;
			ResizeMode = ResizeMode.NoResize;
			ShowInTaskbar = false;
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
		/// OK: the name and folder stay in the view model, where SaveVSSFile reads them once the
		/// dialog has returned true.
		/// </summary>
		private void btnOk_Click(object sender, RoutedEventArgs e)
		{
			DialogResult = true;
		}

		/// <summary>
		/// TextBoxのTextChangedイベント
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void TextBox_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
		{
			var textBox = sender as System.Windows.Controls.TextBox;
			try
			{
				if (textBox == null)
				{
					DebugInfo.GetLocation();
					throw new InvalidOperationException(DebugInfo.FormatMessage("textBox is null"));
				}
			}
			catch (InvalidOperationException ex) { LogUtils.Error(ex); return; }

			string text = textBox.Text;

			// Pasted or programmatic text bypasses PreviewTextInput, so the whole text is filtered
			// here as well.
			foreach (char invalidChar in invalidFileNameChars)
			{
				if (text.Contains(invalidChar))
				{
					// Setting Text raises TextChanged again; the nested call finds nothing left to
					// remove, so it ends there.
					textBox.Text = textBox.Text.Replace(invalidChar.ToString(), string.Empty);
					// After removal the caret moves to the end, because its old index may point
					// past the shortened text.
					textBox.CaretIndex = textBox.Text.Length;
				}
			}
		}

		/// <summary>
		/// TextBoxのPreviewTextInputイベント
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void TextBox_PreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
		{
			// Only the first character of the composition is checked, so typed input is blocked
			// before it reaches the box.
			if (!string.IsNullOrEmpty(e.Text) && invalidFileNameChars.Contains(e.Text[0]))
			{
				e.Handled = true;
			}
		}

		/// <summary>
		/// ページ読み込み完了時のイベントハンドラ
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Page_Loaded(object sender, RoutedEventArgs e)
		{
			var windowsFocusService = App.GetService<IWindowsFocusService>() as WindowsFocusService;
			windowsFocusService?.SetIsMenu(true);
			// Loaded and Unloaded must stay paired, because each reverses the menu and 3D flags
			// the other sets.
			CommonGlobal.IsMenuWith3D = false;
		}

		/// <summary>
		/// ページアンロード時のイベントハンドラ
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Page_Unloaded(object sender, RoutedEventArgs e)
		{
			var windowsFocusService = App.GetService<IWindowsFocusService>() as WindowsFocusService;
			windowsFocusService?.SetIsMenu(false);
			CommonGlobal.IsMenuWith3D = true;
		}
	}
}
