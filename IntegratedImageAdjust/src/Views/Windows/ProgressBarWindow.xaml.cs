/*
 * Shows a modal, non-resizable wait dialog while a caller's action runs on a new background
 * thread. ShowDialog starts the thread and then blocks in the window's own ShowDialog. When the
 * work ends, even by a logged exception, closing the dialog and the optional completion run on the
 * owner's dispatcher. ShowDialogWithProgressBar instead gives the caller a delegate that runs code
 * against the dialog, and it closes the dialog itself only on an exception. Alt+F4 is swallowed,
 * and a dragged position is stored in global settings, written out on close, and restored at load
 * when it fits on a screen.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Drawing.Imaging;
using System.Windows.Interop;
using System.Drawing.Text;
using System.Threading;
using LorviZa.Utilities;
using Microsoft.Win32;
using LorviZa.Model;
using LorviZa.IntegratedImageAdjust;
using Application = System.Windows.Application;
using LorviZa.SingletonModel;
using System.Windows.Controls;
using Visibility = System.Windows.Visibility;
using Window = System.Windows.Window;
using Microsoft.AspNetCore.Http;
using IIAService.ServiceModel;

namespace LorviZa.Views.Windows
{
    /// <summary>
    /// ProgressBarWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ProgressBarWindow : Window
    {

        /// <summary>
        /// The delegate built in ShowDialogWithProgressBar runs the given action directly on
        /// whichever thread calls it. Code that touches the window from the worker has to marshal
        /// to the UI thread itself.
        /// </summary>
        public delegate void ProgressValueChangeDelegate(Action<ProgressBarWindow> work);

        /// <summary>
        /// Set when a drag moves the dialog. OnClosed then writes the settings file once.
        /// </summary>
        private bool isSaveJson = false;
        /// <summary>
        /// Static, so it holds only the worker most recently started by any dialog.
        /// </summary>
        private static Thread _thread;

        private ProgressBarWindow()
        {
            this.InitializeComponent();
            PreviewKeyDown += Window_PreviewKeyDown;
        }

        protected ProgressBarWindow(Window owner, Action work, string title = "", string content = "", bool isEnabledBtn = false, string cancelBtnContent = "", Action continuework = null) : this()
        {
            // ShowDialog可能能有三种使用情况:1.全空，2.有一个是空,3.全不为空  还是先处理好title和content问题
            // 1.1只有content内容(无title)，宽度过长会自动拉伸窗体。但如果content长度大于window显示区，不会自动换行。是为控件没有wrap效果
            //因为设置了当title与content都为空的默认显示窗口，所以保存title与content赋给textBlock.text为空的时候的系统显示方案
            if (string.IsNullOrEmpty(content) && string.IsNullOrEmpty(title))
            {
                title = LanguageUtils.GetLanguageText("GL_PleaseWait");
            }
            if (string.IsNullOrEmpty(title))
            {
                this.titleTextBlock.Visibility = Visibility.Collapsed;
            }
            else
            {
                this.titleTextBlock.Visibility = Visibility.Visible;
            }
            if (string.IsNullOrEmpty(content))
            {
                this.contentTextBlock.Visibility= Visibility.Collapsed;
            }
            else
            {
                this.contentTextBlock.Visibility=Visibility.Visible;
            }
            titleTextBlock.Text = title;
            contentTextBlock.Text = content;
            this.Owner = owner;
            if (isEnabledBtn)
            {
                bottomArea.Visibility=Visibility.Visible;
                topAreaBorder.CornerRadius = new CornerRadius(8,8,0,0);
                separatorLine.Visibility=Visibility.Visible;
            }
            else
            {
                bottomArea.Visibility=Visibility.Collapsed;
                topAreaBorder.CornerRadius = new CornerRadius(8);
                separatorLine.Visibility=Visibility.Collapsed;
            }
            cancelBtn.IsEnabled = isEnabledBtn;
            // A blank or whitespace label falls back to the localized Cancel text.
            cancelBtn.Content = string.IsNullOrWhiteSpace(cancelBtnContent) ? LanguageUtils.GetLanguageText("GL_Cancel") : cancelBtnContent;
            if (cancelBtn.IsEnabled)
            {
                // The handler is attached only when the button is enabled. The first click
                // disables the button, so continuework runs at most once per dialog.
                cancelBtn.Click += (object sender, RoutedEventArgs e) =>
                {
                    cancelBtn.IsEnabled = false;
                    continuework?.Invoke();
                };
            }
        }

        public static bool? ShowDialog(Window owner, Action work, string title = "", string content = "", bool isEnabledBtn = false, string cancelBtnContent = "", Action continuework = null)
        {
            // A no-op completion keeps this overload on the same close path as the full one.
            Action completeWork = () =>
            {
                //空实现
            };
            return ShowDialog(owner, work, completeWork, title, content, isEnabledBtn, cancelBtnContent,continuework);
        }

        public static bool? ShowDialog(Window owner, Action work, Action completeWork, string title = "", string content = "", bool isEnabledBtn = false, string cancelBtnContent = "", Action continuework = null)
        {
            // A null owner falls back to the main window, whose dispatcher later closes the
            // dialog.
            if (owner is null)
            {
                owner=Application.Current.MainWindow;
            }
            ProgressBarWindow pbw = new ProgressBarWindow(owner, work, title, content, isEnabledBtn, cancelBtnContent,continuework);
            pbw.Owner = owner;
            pbw.ResizeMode = ResizeMode.NoResize;
            pbw.ShowInTaskbar = false;
             // The worker starts before ShowDialog blocks. Close is marshalled through
             // owner.Dispatcher.Invoke, which waits until the dialog loop runs it, and
             // completeWork then runs on the UI thread. If work throws, the dialog is still closed.
             _thread = new Thread(() =>
            {
                try
                {
                    work();
                }
                catch (Exception ex)
                {
                    LogUtils.Error(ex);
                }
                owner.Dispatcher.Invoke(new Action(() =>
                {
                    pbw.Close();
                    if (completeWork != null)
                    {
                        completeWork();
                    }
                }));
            });
            _thread.Start();
            return pbw.ShowDialog();
        }

        public static bool? ShowDialogWithProgressBar(Window owner, Action work, ref ProgressValueChangeDelegate changeProgressValueEvent, string title = "", string content = "", bool isEnabledBtn = false, string cancelBtnContent = "", Action continuework = null)
        {
            if (owner is null)
            {
                owner=Application.Current.MainWindow;
            }
            ProgressBarWindow pbw = new ProgressBarWindow(owner, work, title, content, isEnabledBtn, cancelBtnContent,continuework);
            pbw.Owner = owner;
            pbw.ResizeMode = ResizeMode.NoResize;
            pbw.ShowInTaskbar = false;
            // The bar becomes determinate, so callers set its value through
            // changeProgressValueEvent.
            pbw.progressBar.IsIndeterminate = false;
            changeProgressValueEvent = progressBarWork =>
            {
                //更新ProgressBar
                progressBarWork(pbw);
            };
            // Nothing here closes this dialog when work ends normally; the caller must close it,
            // for example through changeProgressValueEvent. If work throws, the dialog is closed.
            _thread = new Thread(() =>
            {
                try
                {
                    work();
                }
                catch (Exception ex)
                {
                    LogUtils.Error(ex);
                    owner.Dispatcher.Invoke(new Action(() =>
                    {
                        // The visibility check skips closing a dialog the caller has already
                        // closed.
                        if (pbw.IsVisible)
                        {
                            pbw.Close();
                        }
                    }));
                }
            });
            _thread.Start();
            return pbw.ShowDialog();
        }

        // 重载
        public static bool? ShowDialog(Action work)
        {
            // Runs with the main window as owner, no text, and no cancel button, so the
            // constructor's localized wait title is shown.
            return ShowDialog(null, work, "", "", false, "");
        }

        private void Border_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();

                // DragMove returns after the mouse is released. Settings change only when the
                // position actually differs from the stored one.
                if(this.Left != GlobalSettingModeService.Instance.GlobalSettingModes.AppConfigDatas.ProgressDialogPositionX || 
                    this.Top != GlobalSettingModeService.Instance.GlobalSettingModes.AppConfigDatas.ProgressDialogPositionY)
                {
                    GlobalSettingModeService.Instance.GlobalSettingModes.AppConfigDatas.ProgressDialogPositionX = this.Left;
                    GlobalSettingModeService.Instance.GlobalSettingModes.AppConfigDatas.ProgressDialogPositionY = this.Top;
                    GlobalSettingModeService.Instance.GlobalSettingModes.AppConfigDatas.IsProgressDialogDropMove = true;
                    isSaveJson = true;
                }
            }
        }

        private void SetCustomWindowPosition()
        {
            var screens = System.Windows.Forms.Screen.AllScreens;
            var screenX = (int)GlobalSettingModeService.Instance.GlobalSettingModes.AppConfigDatas.ProgressDialogPositionX;
            var screenY = (int)GlobalSettingModeService.Instance.GlobalSettingModes.AppConfigDatas.ProgressDialogPositionY;

            // A saved position is used only after a recorded drag, and only when both the top-left
            // and bottom-right corners lie within the same screen's bounds. Otherwise the dialog
            // is centred on screen.
            if (GlobalSettingModeService.Instance.GlobalSettingModes.AppConfigDatas.IsProgressDialogDropMove &&
                screens.Any(x => x.Bounds.Contains(screenX, screenY) && x.Bounds.Contains(screenX + (int)this.ActualWidth, screenY+ (int)this.ActualHeight)))
            {
                this.WindowStartupLocation = WindowStartupLocation.Manual;
                this.Left = screenX;
                this.Top = screenY;
            }
            else
            {
                this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
        }

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (Keyboard.IsKeyDown(Key.F4))
            {
                // Alt+F4 is marked handled, so the key combination cannot close the dialog while
                // work runs.
                if (Keyboard.IsKeyDown(Key.LeftAlt) || Keyboard.IsKeyDown(Key.RightAlt))
                {
                    e.Handled= true;
                    return;
                }
            }
            base.OnPreviewKeyDown(e);
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            if (isSaveJson)
            {
                Utilities.Utilities.WriteSettingJson();
                isSaveJson = false;
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.SetCustomWindowPosition();
        }
    }
}
