/*
 * Hosts the command-control root page. It builds a CmdCtrlRoolPanelViewModel from the projector
 * list and keeps one log page and one script-edit page, each shown in its own popup window. The
 * log page's update method is handed to the view model. The script-edit page gets that same view
 * model, so saved scripts come back into it. On close, the view model's scripts are copied into
 * the shared CommandControlUtils.ScriptModels list. Text boxes drop characters that
 * VerifyTextInput rejects, both as they are typed and after any other change.
 */
using LorviZa.Controls;
using LorviZa.Services;
using LorviZa.Utilities;
using LorviZa.ViewModels;
using LorviZa.ViewModels.Contents;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using LorviZa.ViewModels.Command;
using LorviZa.Controller;
using LorviZa.Models;
using System.Linq;
using LorviZa.Views.Windows;
using Wpf.Ui.Controls;
using System;
using System.Collections.Generic;
using LorviZa.Extensions;
using TabControl = System.Windows.Controls.TabControl;


namespace LorviZa.Views.Pages.Command
{
    /// <summary>
    /// コマンドコントロールルート画面
    /// </summary>
    public partial class CmdCtrlRootPanel : System.Windows.Controls.Page
    {
        /// <summary>
        /// Created once with the page and reused, so every log click shows the same page instance.
        /// </summary>
        private CmdLogCtrlPage cmdLogCtrlPage = new CmdLogCtrlPage();
        //ViewModel
        private CmdCtrlRoolPanelViewModel cmdCtrlRoolPanelViewModel;
        private ScriptEditCmdCtrlPage scriptEdit;
        public CmdCtrlRootPanel(List<string> projectorList)
        {
            cmdCtrlRoolPanelViewModel = new CmdCtrlRoolPanelViewModel(projectorList);
            // The view model keeps the log page's update method so it can refresh that page's log.
            cmdCtrlRoolPanelViewModel.action = cmdLogCtrlPage.GetUpdataFun();
            DataContext = cmdCtrlRoolPanelViewModel;
            scriptEdit = new ScriptEditCmdCtrlPage(cmdCtrlRoolPanelViewModel);
            InitializeComponent();
        }
        private void log_Click(object sender, RoutedEventArgs e)
        {
            // The page goes through CloseWindow first, so the one instance is detached before
            // ShowWindow hosts it again.
            Utilities.Utilities.CloseWindow(cmdLogCtrlPage);
            PopWindowHelper.ShowWindow(cmdLogCtrlPage, 560, 785);
        }

        private void scriptEdit_Click(object sender, RoutedEventArgs e)
        {
            Utilities.Utilities.CloseWindow(scriptEdit);
            PopWindowHelper.ShowDialogWindow(scriptEdit);
        }

        private void btnSelClose_Click(object sender, RoutedEventArgs e)
        {
            // The shared list is replaced, not merged: it is cleared and then filled with the same
            // ScriptModel instances, so an empty ScriptList leaves it empty.
            CommandControlUtils.ScriptModels.Clear();
            if (cmdCtrlRoolPanelViewModel.ScriptList.Any())
            {
                foreach (ScriptModel script in cmdCtrlRoolPanelViewModel.ScriptList)
                {
                    CommandControlUtils.ScriptModels.Add(script);
                }
            }
            Utilities.Utilities.CloseWindow(cmdLogCtrlPage);
            Utilities.Utilities.CloseWindow(this);
        }

        private void TextBox_TextInput(object sender, TextCompositionEventArgs e)
        {
            // Typed text that fails VerifyTextInput is marked handled and never reaches the box.
            e.Handled = !LorviZa.Utilities.Utilities.VerifyTextInput(e.Text);
        }

        private void TextBox_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            System.Windows.Controls.TextBox textBox = sender as System.Windows.Controls.TextBox;
            try
            {
                // A sender that is not a TextBox is logged with its location and the handler
                // returns.
                if (textBox == null)
                {
                    Utilities.DebugInfo.GetLocation();
                    throw new InvalidOperationException(Utilities.DebugInfo.FormatMessage("textBox is null"));
                }
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
                return;
            }
            // Covers text that arrives without TextInput, such as a paste. The loop reads this
            // captured string, so removals don't shift its indexes. Each rejected character has
            // every occurrence removed: for example "ab#c" becomes "abc" if '#' fails. The caret
            // then moves to the end.
            string text = textBox.Text;
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (!Utilities.Utilities.VerifyTextInput(c.ToString()))
                {
                    textBox.Text = textBox.Text.Replace(c.ToString(), string.Empty);
                    textBox.CaretIndex = textBox.Text.Length;
                }
            }
        }
    }
}
