/*
 * Code-behind for a multi-control properties page that filters keyboard and paste input and passes
 * reset and load events to its view model. The view model gets callbacks that blank combo boxes
 * and text fields, so it can clear the UI when a value no longer applies. Each kind of text box
 * uses a pair of handlers: a PreviewTextInput handler trims the current text and rejects a bad
 * typed character, and a paste CanExecute handler blocks pasting when the clipboard holds any bad
 * character. Port fields instead check the whole resulting text against the range 1 to 65535.
 */
using LorviZa.Controls;
using LorviZa.IntegratedImageAdjust;
using LorviZa.Utilities;
using LorviZa.ViewModels;
using LorviZa.ViewModels.MultiControl;
using Wpf.Ui.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace LorviZa.Views.Pages.MultiControl
{
    /// <summary>
    /// Interaction logic for MultiControlPropertiesPage.xaml
    /// </summary>
    public partial class MultiControlPropertiesPage : UiPage, IDisposable
    {
        private MultiControlPropertiesPageViewModel _vm;
        /// <summary>
        /// Extra characters that isValidChar accepts beyond its regular expression: square brackets
        /// and backslash.
        /// </summary>
        private char[] validFileNameChars = new char[] { '[', ']', '\\' };
        #region constructor

        public MultiControlPropertiesPage()
        {
            // The clear callbacks are assigned before the view model becomes the DataContext and
            // before InitializeComponent runs.
            _vm = new MultiControlPropertiesPageViewModel();
            _vm.ImageDirectionValue = new Action(ImageDirectionValueNull);
            _vm.ProjectionMethodValue = new Action(ProjectionMethodValueNull);
            _vm.MinDistanceValue = new Action(MinDistanceValueNull);
            _vm.ListLensRotateValue = new Action(ListLensRotateValueNull);
            _vm.ProjectorValue = new Action(ProjectorValueNull);
            _vm.LensValue = new Action(LensValueNull);
            _vm.ScreenFormatValue = new Action(ScreenFormatValueNull);
            DataContext = _vm;
            InitializeComponent();
        }
        #endregion
        public void Dispose()
        {

        }

        /// <summary>
        /// Clears both the editable text and the bound selection; default(KeyValuePair&lt;string,
        /// string&gt;) has a null key and a null value.
        /// </summary>
        private void ProjectorValueNull()
        {
            ComboProjector.Text = null;
            _vm.SelectProjector = default(KeyValuePair<string, string>);
        }
        private void LensValueNull()
        {
            ComboListLens.Text = null;
            _vm.SelectLens = default(KeyValuePair<string, string>);
        }
        private void ScreenFormatValueNull()
        {
            ComboScreenFormat.Text = null;
            _vm.SelectScreenFormat = default(KeyValuePair<string, string>);
        }
        private void ListLensRotateValueNull()
        {
            ComboListLensRotate.Text = null;
            _vm.SelectLensRotate = default(KeyValuePair<string, string>);
        }
        /// <summary>
        /// These three callbacks only blank the control text; no view model selection is reset for
        /// them.
        /// </summary>
        private void ProjectionMethodValueNull()
        {
            ProjectionMethod.Text = null;
        }
        private void ImageDirectionValueNull()
        {
            ImageDirection.Text = null;
        }
        private void MinDistanceValueNull()
        {
            MinDis.Text = null;
        }

        private void ProjectorNameTextChanged(object sender, TextChangedEventArgs e)
        {
            // ComboBox is_editable の最大文字数設定
            Wpf.Ui.Controls.TextBox textBox = sender as Wpf.Ui.Controls.TextBox;
            // Text longer than 256 characters is cut to its first 256 and the caret is moved to
            // the end, so a 300-character paste keeps characters 0 to 255.
            if (textBox != null && textBox.Text.Length > 256)
            {
                textBox.Text = textBox.Text.Substring(0, 256);
                textBox.Select(textBox.Text.Length, 0);
            }
        }

        private void TextBox_IPAddressPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            var textbox = e.Source as Wpf.Ui.Controls.TextBox;
            if (textbox != null && !string.IsNullOrEmpty(textbox.Text))
            {
                // The existing text is cut at its first character that is not a digit or a dot, so
                // "192.16a8" becomes "192.16". If no bad character is found, len stays the full
                // length and the text is unchanged.
                int len = textbox.Text.Length;
                for (int i = 0; i < textbox.Text.Length; i++)
                {
                    if (!isValidIPNumber(textbox.Text[i]))
                    {
                        len = i;
                        break;
                    }
                }
                textbox.Text = textbox.Text.Substring(0, len);
            }
            if (!string.IsNullOrEmpty(e.Text))
            {
                // Only the first character of the typed text is tested, and setting Handled drops
                // the input.
                e.Handled = !isValidIPNumber(e.Text[0]);
            }
        }

        private void CommandBinding_CanExecuteIpaddrPaste(object sender, CanExecuteRoutedEventArgs e)
        {
            // Setting Handled without setting CanExecute stops the routing with CanExecute still
            // false, which disables paste as soon as any clipboard character is not a digit or
            // dot. An empty clipboard passes.
            var txt = Clipboard.GetText();
            for (int i = 0; i < txt.Length; i++)
            {
                char x = txt[i];
                if (!isValidIPNumber(x))
                {
                    e.Handled = true;
                    return;
                }
            }
        }

        /// <summary>
        /// Tests a single character for a digit or a dot; octet ranges and the number of dots are
        /// not checked.
        /// </summary>
        private bool isValidIPNumber(char val)
        {
            string pattern = "^[0-9.]+$";
            return Regex.IsMatch(val.ToString(), pattern);
        }

        /// <summary>
        /// Works like isValidIPNumber but accepts digits only.
        /// </summary>
        private bool isValidNumber(char val)
        {
            string pattern = "^[0-9]+$";
            return Regex.IsMatch(val.ToString(), pattern);
        }

        private void TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            var textbox = e.Source as Wpf.Ui.Controls.TextBox;
            if (textbox != null && !string.IsNullOrEmpty(textbox.Text))
            {
                // Unlike the IP handler, every invalid character is removed, not only the tail
                // after the first one.
                textbox.Text = deleteUnValidChar(textbox.Text);
            }
            if (!string.IsNullOrEmpty(e.Text))
            {
                e.Handled = !isValidChar(e.Text[0]);
            }
        }

        /// <summary>
        /// Same check as the IP paste handler, but it uses isValidChar.
        /// </summary>
        private void CommandBinding_CanExecuteCharPaste(object sender, CanExecuteRoutedEventArgs e)
        {
            var txt = Clipboard.GetText();
            for (int i = 0; i < txt.Length; i++)
            {
                char x = txt[i];
                if (!isValidChar(x))
                {
                    e.Handled = true;
                    return;
                }
            }
        }

        private bool isValidChar(char val)
        {
            // Letters, digits and the listed ASCII symbols pass. Space, quotes, '-', '=', ';', ':'
            // and non-ASCII characters fail unless they are in validFileNameChars.
            string pattern = @"^[a-zA-Z0-9~!@#$%^&*()_+|}{<>.,/?`]+$";
            return Regex.IsMatch(val.ToString(), pattern) || validFileNameChars.Contains(val);
        }

        /// <summary>
        /// Keeps each valid character in order; null or empty input gives an empty string.
        /// </summary>
        private string deleteUnValidChar(string oriStr)
        {
            string res = string.Empty;
            if (!string.IsNullOrEmpty(oriStr))
            {
                for (int i = 0; i < oriStr.Length; i++)
                {
                    if (isValidChar(oriStr[i]))
                    {
                        res = res + oriStr[i];
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// ModelName reset hander
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ModelReset_Click(object sender, RoutedEventArgs e)
        {
            _vm.ModelReset();
        }
        /// <summary>
        /// port number input check
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextBox_NumbericPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Accepts 1 to 65535 with no leading zero through these branches: 1 to 4 digits
            // starting 1–9, then 10000–59999, 60000–64999, 65000–65499, 65500–65529 and
            // 65530–65535. Empty text and "0" fail.
            string numReg = @"(^[1-9]\d{0,3}$)|(^[1-5]\d{4}$)|(^6[0-4]\d{3}$)|(^65[0-4]\d{2}$)|(^655[0-2]\d$)|(^6553[0-5]$)";
            var txt = sender as System.Windows.Controls.TextBox;
            if (txt != null)
            {
                int len = txt.Text.Length;
                for (int i = 0; i < txt.Text.Length; i++)
                {
                    if (!isValidNumber(txt.Text[i]))
                    {
                        len = i;
                        break;
                    }
                }
                // The existing text is cut at the first non-digit before the new input is put in.
                txt.Text = txt.Text.Substring(0, len);
                // A leading zero is refused in the same way: typing "0" into an empty box gives
                // "0", which no branch matches.
                var pasteTxt = txt.Text.Remove(txt.SelectionStart, txt.SelectionLength).Insert(txt.SelectionStart, e.Text);
                // The box's text with the typed text in place of the selection is checked, so
                // typing a digit that would exceed 65535 is refused.
                e.Handled = !Regex.IsMatch(pasteTxt, numReg);
            }
        }

        private void CommandBinding_CanExecutePortPaste(object sender, CanExecuteRoutedEventArgs e)
        {
            // The clipboard text is taken whole, so "8o" or " 80" fails the full-string match.
            // With "80" fully selected and "8080" on the clipboard, the result "8080" passes.
            var pasteTxt = Clipboard.GetText();
            string numReg = @"(^[1-9]\d{0,3}$)|(^[1-5]\d{4}$)|(^6[0-4]\d{3}$)|(^65[0-4]\d{2}$)|(^655[0-2]\d$)|(^6553[0-5]$)";
            var txt = sender as System.Windows.Controls.TextBox;
            if (txt != null)
            {
                var oriTxt = txt.Text.Remove(txt.SelectionStart, txt.SelectionLength).Insert(txt.SelectionStart, pasteTxt);
                // As with typing, the clipboard text is judged in place of the selection at the
                // caret.
                e.Handled = !Regex.IsMatch(oriTxt, numReg);
            }
        }

        /// <summary>
        /// DeviceSetting reset hander
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DeviceSettingReset_Click(object sender, RoutedEventArgs e)
        {
            _vm.DeviceSettingReset();
        }

        private void txt_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Space key presses are swallowed at key-down; none of the character filters on this
            // page accepts a space.
            if (e.Key == Key.Space)
            {
                e.Handled = true;
            }
        }
        /// <summary>
        /// Each Loaded handler asks the view model to load the values for its control once that
        /// control exists.
        /// </summary>
        private void ImageDirection_Loaded(object sender, RoutedEventArgs e)
        {
            _vm.LoadImageDirectionValue();
        }

        private void ProjectionMethod_Loaded(object sender, RoutedEventArgs e)
        {
            _vm.LoadProjectionMethodValue();
        }

        private void MinDis_Loaded(object sender, RoutedEventArgs e)
        {
            _vm.LoadMinDistanceValue();
        }

        private void ComboListLens_Loaded(object sender, RoutedEventArgs e)
        {
            _vm.LoadLensValue();
        }
    }
}
