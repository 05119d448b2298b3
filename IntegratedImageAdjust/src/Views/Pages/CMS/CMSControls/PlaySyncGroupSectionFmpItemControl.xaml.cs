/*
 * Code-behind that gives keyboard focus to the FMP name edit box whenever it becomes visible and
 * clears keyboard focus when the box is hidden.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using LorviZa.Utilities;
using CommunityToolkit.Mvvm.Messaging;

namespace LorviZa.Views.Pages.CMS.CMSControls;

/// <summary>
///PlaySyncGroupSectionFmpItemControl.xaml の相互作用ロジック
/// </summary>
public partial class PlaySyncGroupSectionFmpItemControl : UserControl
{
    public PlaySyncGroupSectionFmpItemControl()
    {
        InitializeComponent();
    }

    /// <summary>
    /// 表示切替時
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void EditFMPName_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        // NewValue holds the new IsVisible value; Focus succeeds only on a visible element, which
        // is why it is called from this event.
        if ((bool)e.NewValue)
        {
            _ = ((TextBox)sender).Focus();
        }
        else
        {
            Keyboard.ClearFocus();
        }
    }
}
