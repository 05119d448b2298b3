/*
 * Code-behind for a page that passes its richTextBox control to a new view model and closes its
 * hosting window on request. While loaded it clears CommonGlobal.IsMenuWith3D, and it restores the
 * flag to true on unload.
 */
using LorviZa.Common;
using LorviZa.ViewModels.Menu.Help;
using System.Windows;
using System.Windows.Controls;

namespace LorviZa.Views.Pages.Menu.Help;

public partial class SoftwareLicensePage : Page
{
    private SoftwareLicensePageViewModel viewModel;


    public SoftwareLicensePage()
    {
        InitializeComponent();
        // This must follow InitializeComponent, which creates richTextBox, otherwise the view
        // model would receive null.
        viewModel=new SoftwareLicensePageViewModel(richTextBox);
        this.DataContext = viewModel;
    }

    /// <summary>
    /// 閉じるボタン押下時、ウィンドウを閉じる
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void btnClose_Click(object sender, RoutedEventArgs e)
    {
        Utilities.Utilities.CloseWindow(this);
    }
    private void Page_Loaded(object sender, RoutedEventArgs e)
    {
        CommonGlobal.IsMenuWith3D = false;
    }

    private void Page_Unloaded(object sender, RoutedEventArgs e)
    {
        CommonGlobal.IsMenuWith3D = true;
    }
}
