/*
 * Code-behind for a popup dialog that creates its view model, belongs to the main window and can
 * be dragged by a border. It keeps a text box free of characters that are invalid in file names in
 * two stages: PreviewTextInput rejects a typed character before it reaches the box, and
 * TextChanged strips any that still arrive, for example by paste. Loaded turns the focus service's
 * menu flag on and clears CommonGlobal.IsMenuWith3D, and Unloaded reverses both.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using LorviZa.Services;
    
using LorviZa.Common;
using LorviZa.IntegratedImageAdjust;
using LorviZa.ViewModels;
using LorviZa.Utilities;
using System.IO;

namespace LorviZa.Views.Windows
{
    /// <summary>
    /// CreateNewPopWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class CreateNewPopWindow : Window
    {
        /// <summary>
        /// Filled once per window and read by both text handlers.
        /// </summary>
        private char[] invalidFileNameChars = Path.GetInvalidFileNameChars();
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public CreateNewPopWindow()
        {
            InitializeComponent();

            //ビューモデル生成
            var vm = new CreateNewPopWindowViewModel();
            //DataContext設定
            DataContext = vm;
            // ??= assigns only when the view model has not already set CloseAction, and gives the
            // view model a way to close this window.
            vm.CloseAction ??= () => { Close(); };

            //オーナー設定
            Owner = Application.Current.MainWindow;

            //画面のサイズ変更防止
            ResizeMode = ResizeMode.NoResize;
            //ダイアログをウインドウに出さない
            ShowInTaskbar = false;
        }

        /// <summary>
        /// マウスを押下するとウィンドウを移動する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Border_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // DragMove throws InvalidOperationException unless the left button is down, so it is
            // only called while that button is pressed.
            if ((e.LeftButton & System.Windows.Input.MouseButtonState.Pressed) == System.Windows.Input.MouseButtonState.Pressed)
                DragMove();
        }

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // as yields null when the sender is not a TextBox.
            TextBox textBox = sender as TextBox;

            try
            {
                // The exception is thrown and caught right here, so the null case only writes an
                // error log and returns without touching any text.
                if (textBox == null)
                {
                    DebugInfo.GetLocation();
                    throw new InvalidOperationException(DebugInfo.FormatMessage("textBox is null"));
                }

            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
                return;
            }

            // The loop tests this snapshot but removes characters from the current Text, which
            // earlier passes may already have changed.
            string text = textBox.Text;

            foreach (char invalidChar in invalidFileNameChars)
            {
                if (text.Contains(invalidChar))
                {
                    //入力された値を直接置き換えるため、カーソル制御
                    textBox.Text = textBox.Text.Replace(invalidChar.ToString(), string.Empty);
                    // Assigning Text moves the caret, so it is put at the end. The assignment also
                    // raises TextChanged again. For example, pasting "a/b" leaves "ab" with the
                    // caret at 2.
                    textBox.CaretIndex = textBox.Text.Length;
                }
            }
        }

        private void TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Only the first character of a composition is checked, and TextChanged removes any
            // others.
            if (!string.IsNullOrEmpty(e.Text) && invalidFileNameChars.Contains(e.Text[0]))
            {
                // Marking the event handled drops the input, so it never reaches the box.
                e.Handled = true;
            }
        }

        /// <summary>
        /// ポップアップのロード
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            //3Ｄにせずレイヤー管理へ合わせる
            if (App.GetService<IWindowsFocusService>() is WindowsFocusService winFocus)
            {
                // Skipped unless the resolved service is the concrete WindowsFocusService, but the
                // global flag below is set either way.
                winFocus.SetIsMenu(true);
            }

            CommonGlobal.IsMenuWith3D = false;
        }

        /// <summary>
        /// ポップアップのアンロード
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            //3Ｄ操作対応する
            if (App.GetService<IWindowsFocusService>() is WindowsFocusService winFocus)
            {
                winFocus.SetIsMenu(false);
            }

            CommonGlobal.IsMenuWith3D = true;
        }


    }
}
