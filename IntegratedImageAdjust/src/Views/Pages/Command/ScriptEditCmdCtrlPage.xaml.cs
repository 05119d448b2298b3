/*
 * Edits a working copy of another view model's scripts and writes them back on save. The
 * constructor clones the caller's ScriptModel items into a private CmdCtrlRoolPanelViewModel, so
 * edits stay local. SaveClose_Click then copies them into the caller's list and the shared
 * CommandControlUtils.ScriptModels, and writes that list to pjCommand.Json. The title box drops
 * rejected characters and collapses blank lines, and Enter is limited. The rich-text command box
 * writes its text into the selected script.
 */
using LorviZa.Models;
using LorviZa.Utilities;
using LorviZa.ViewModels;
using LorviZa.ViewModels.Command;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System;
using System.Linq;
using System.Collections.Generic;
using LorviZa.Extensions;

namespace LorviZa.Views.Pages.Command
{
    /// <summary>
    /// ScriptEditCmdCtrlPage.xaml 的交互逻辑
    /// </summary>
    public partial class ScriptEditCmdCtrlPage : System.Windows.Controls.Page
    {
        /// <summary>
        /// The page's own working copy, used as DataContext.
        /// </summary>
        private CmdCtrlRoolPanelViewModel cmdCtrlRoolPanelViewModel;
        /// <summary>
        /// The caller's view model; when it is null, both cloning and saving are skipped.
        /// </summary>
        public CmdCtrlRoolPanelViewModel comControl_VM;
        /// <summary>
        /// Set while tbTitle_TextChanged rewrites the text, so the TextChanged raised by that
        /// assignment returns at once instead of running the filter again.
        /// </summary>
        private bool isInternalChange;
        public ScriptEditCmdCtrlPage(CmdCtrlRoolPanelViewModel control_VM)
        {
            comControl_VM = control_VM;
            cmdCtrlRoolPanelViewModel = new CmdCtrlRoolPanelViewModel(null);
            DataContext = cmdCtrlRoolPanelViewModel;
            // Init runs before InitializeComponent, so the working list is filled before the
            // bindings attach.
            Init();
            InitializeComponent();
        }
        private void Init()
        {
            if (comControl_VM != null)
            {
                cmdCtrlRoolPanelViewModel.ScriptList.Clear();
                foreach (ScriptModel script in comControl_VM.ScriptList)
                {
                    // New objects with copied No, Title and CommandContent, so editing them leaves
                    // the caller's items untouched.
                    cmdCtrlRoolPanelViewModel.ScriptList.Add(new ScriptModel { No = script.No, Title = script.Title, CommandContent = script.CommandContent });
                }
            }
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            LorviZa.Utilities.Utilities.CloseWindow(this);
        }

        private void tbTitle_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !LorviZa.Utilities.Utilities.VerifyTextInput(e.Text);
        }

        private void tbTitle_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (isInternalChange)
            {
                return;
            }

            try
            {
                isInternalChange = true;
                if (sender is not System.Windows.Controls.TextBox textBox)
                {
                    return;
                }

                // 記录当前光标位置
                string text = textBox.Text;
                // Text that is empty or made only of spaces is left as it is.
                if (string.IsNullOrEmpty(text.Replace(" ", "")))
                {
                    return;
                }
                int caretIndex = textBox.CaretIndex;
                int currentLineIndex = textBox.GetLineIndexFromCharacterIndex(caretIndex);

                var lines = text.Split(new string[] { Environment.NewLine }, StringSplitOptions.None);
                List<int> emptyIndex = new List<int>();
                bool changed = false;
                if (lines.Any())
                {
                    for (int i = 0; i < lines.Length; i++)
                    {
                        if (!string.IsNullOrWhiteSpace(lines[i]))
                        {
                            for (int i1 = 0; i1 < lines[i].Length; i1++)
                            {
                                char c = lines[i][i1];
                                if (!LorviZa.Utilities.Utilities.VerifyTextInput(c.ToString()))
                                {
                                    changed = true;
                                    lines[i] = lines[i].Replace(lines[i][i1].ToString(), String.Empty);
                                }
                            }
                        }
                        else
                        {
                            emptyIndex.Add(i);
                        }
                    }

                    // The text is rebuilt only when a character was removed or two or more lines
                    // are blank. Text ending in a newline always splits with an empty last line,
                    // so one blank alone does not trigger it. For example, "A\r\n\r\nB\r\n" splits
                    // into A, empty, B, empty and becomes "A\r\nB\r\n".
                    if (emptyIndex.Count >= 2 | changed)
                    {
                        StringBuilder linesStr = new StringBuilder();
                        // Keeps only non-blank lines, each followed by a newline, so the rebuilt
                        // text always ends with one.
                        for (int i = 0; i < lines.Length; i++)
                        {
                            if (!string.IsNullOrWhiteSpace(lines[i]))
                            {
                                linesStr.Append(lines[i]);
                                linesStr.Append(Environment.NewLine);
                            }
                        }

                        textBox.Text = linesStr.ToString();

                        // 恢复
                        SetCaretToLine(textBox, currentLineIndex);
                    }
                }
            }
            finally
            {
                isInternalChange = false;
            }
        }

        private void SetCaretToLine(System.Windows.Controls.TextBox textBox, int lineNumber)
        {
            if (lineNumber < 0 || lineNumber >= textBox.LineCount)
                return;

            var lines = textBox.Text.Split(new string[] { Environment.NewLine }, StringSplitOptions.None);
            int caretIndex = 0;

            for (int i = 0; i < lineNumber; i++)
            {
                caretIndex += lines[i].Length + Environment.NewLine.Length;
            }

            textBox.CaretIndex = caretIndex;
        }

        private void TextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Enter is refused when the text already has several lines and any of them is blank,
            // or when it has 20 or more lines. For example, after "A" and one Enter the text
            // splits into A and an empty line, so a second Enter is blocked and empty lines cannot
            // stack up.
            int count = 20;
            if (sender is System.Windows.Controls.TextBox textBox && e.Key == Key.Enter)
            {
                var lines = textBox.Text.Split(new string[] { Environment.NewLine }, StringSplitOptions.None);
                if (lines.Count() > 1 && lines.Count(x => string.IsNullOrWhiteSpace(x)) > 0)
                {
                    e.Handled = true;
                }
                else if (lines.Count() >= count)
                {
                    e.Handled = true;
                }
            }
        }

        private void tbCmd_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !LorviZa.Utilities.Utilities.VerifyTextInput(e.Text);
        }

        private void tbCmd_TextChanged(object sender, TextChangedEventArgs e)
        {
            RichTextBox t = sender as RichTextBox;
            // Skips changes raised before the page is initialized or while no script is selected.
            // Otherwise the whole document text, start to end, replaces the selected script's
            // CommandContent.
            if (IsInitialized && lstView.SelectedItem != null && lstView.SelectedIndex != -1)
            {
                if (sender is not RichTextBox textBox)
                {
                    return;
                }

                ((ScriptModel)lstView.SelectedItem).CommandContent =
                    new TextRange(t.Document.ContentStart, t.Document.ContentEnd).Text;
            }
        }

        private void SaveClose_Click(object sender, RoutedEventArgs e)
        {
            if (comControl_VM != null)
            {
                // UpdataScriptName runs on the working list before its items are handed over.
                cmdCtrlRoolPanelViewModel.UpdataScriptName();
                // Both target lists are cleared and then get the same ScriptModel instances, so
                // the caller and the shared list hold identical objects.
                comControl_VM.ScriptList.Clear();
                Utilities.CommandControlUtils.ScriptModels.Clear();
                if (cmdCtrlRoolPanelViewModel.ScriptList.Any())
                {
                    foreach (ScriptModel script in cmdCtrlRoolPanelViewModel.ScriptList)
                    {
                        comControl_VM.ScriptList.Add(script);
                        Utilities.CommandControlUtils.ScriptModels.Add(script);
                    }
                }
                // The saved scripts now belong to the caller, so the page takes fresh copies for
                // the next edit.
                Init();

                string filePath = Path.Combine(Utilities.Utilities.GetGlobalPath(), "pjCommand.Json");
                FileInfo f = new FileInfo(filePath);
                // When no file exists yet, the file's folder is created before the list is written
                // there.
                if (!File.Exists(filePath))
                {
                    f.Directory?.Create();
                }
                // The list is written even when empty, so a save with no scripts leaves none in the file.
                CommandControlUtils.ScriptModels.ObjectToJson(filePath);
            }
            // The window closes whether or not anything was saved.
            LorviZa.Utilities.Utilities.CloseWindow(this);
        }
    }
}
