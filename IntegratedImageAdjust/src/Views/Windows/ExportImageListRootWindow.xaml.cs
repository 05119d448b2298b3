/*
 * Page whose buttons send messages by string token through WeakReferenceMessenger, with an empty
 * payload. While loaded, it listens for the SelectScreenshot token, whose payload is a bool that
 * enables or disables the delete and export buttons together. Both buttons start disabled on every
 * load. Unloading removes the registration, and loading the root frame selects the first
 * navigation page once the UI tree is ready.
 */
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.Utilities;
using LorviZa.ViewModels;
using LorviZa.ViewModels.Messager;
using System;
using System.Windows;
using System.Windows.Controls;

namespace LorviZa.Views.Windows
{
    /// <summary>
    /// ExportImageListRootWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class ExportImageListRootWindow : Page
    {

#pragma warning disable CS0108
        public ExportImageListWindowViewModel _exportImageListWindowVM;
#pragma warning restore CS0108

        public ExportImageListRootWindow()
        {
            InitializeComponent();
            Loaded += Page_loaded;
            Unloaded += Page_Unloaded;
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Utilities.Utilities.CloseWindow(this);
        }

        /// <summary>
        /// Receivers act on the ExportScreenshot token alone, since the payload is an empty string.
        /// </summary>
        private void btnOutPut_Click(object sender, RoutedEventArgs e)
        {
            //出力処理
            WeakReferenceMessenger.Default.Send<object, string>("", MessageToken.ExportScreenshot);
        }

        /// <summary>
        /// Carries an empty payload, so only the DeleteScreenshot token matters.
        /// </summary>
        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            //削除処理
            WeakReferenceMessenger.Default.Send<object, string>("", MessageToken.DeleteScreenshot);
        }

        private void Page_loaded(object sender, RoutedEventArgs e)
        {
            // WeakReferenceMessenger throws if this recipient is already registered for the same
            // token, so this registration relies on Page_Unloaded having removed the previous one.
            WeakReferenceMessenger.Default.Register<object, string>(this, MessageToken.SelectScreenshot, (o, m) =>
            {
                SelectScreenshot(m);
            });

            // They stay disabled until a selection message reports true.
            btnDelete.IsEnabled = false;
            btnExport.IsEnabled = false;
        }
        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            WeakReferenceMessenger.Default.Unregister<object, string>(this, MessageToken.SelectScreenshot);
        }

        /// <summary>
        /// スクリーンショットの選択
        /// </summary>
        /// <param name="m"></param>
        private void SelectScreenshot(object m)
        {
            // The payload must be a bool, or the cast throws InvalidCastException.
            btnDelete.IsEnabled = (bool)m;
            btnExport.IsEnabled = (bool)m;
        }

        private void rootFrame_Loaded(object sender, RoutedEventArgs e)
        {
            // Pageが表示されたままののUIツリー構築や表示テンプレート適用を待つ
            Dispatcher.BeginInvoke(new Action(() =>
            {
                // Background priority runs this after pending layout work, and the null check
                // covers the named element not existing yet.
                if (RootNavigation != null)
                {
                    RootNavigation.SelectedPageIndex = 0;
                    RootNavigation.UpdateLayout();
                }
            }), System.Windows.Threading.DispatcherPriority.Background);
        }
    }
}
