/*
 * Tab host for the playlist pages that records the selected tab and guards tab switches while any
 * group plays on FMP. A preview mouse-down on a tab runs before the selection changes. It can ask
 * for confirmation, stop play sync and select the clicked tab, or cancel the click. The
 * selection-changed handler then stores the index and, for the second tab, requests a lost-media
 * refresh.
 */
using System;
using System.Windows;
using System.Windows.Controls;


using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.ViewModels.Messager;
using LorviZa.Utilities;
using LorviZa.Views.Windows;
using Microsoft.Extensions.Configuration;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.ViewModels;

namespace LorviZa.Views.Pages.CMS.PlayList
{
    public partial class PlayListRootPanel : Page
    {
        private int preIndex = 0;

        public PlayListRootPanel()
        {
            InitializeComponent();
        }

        private void tbcTS_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Stored globally so other code can read which playlist tab is showing.
            Utilities.Utilities.PlaylistPageIndex = tbcTS.SelectedIndex;

            if (this.tbcTS.SelectedIndex == 1)
            {
                WeakReferenceMessenger.Default.Send<string, string>("", MessageToken.RefreshReplaceLosedMedia);
            }
        }

        /// <summary>
        /// SelectedIndex is still the tab being left here, because the preview event fires before
        /// the selection changes.
        /// </summary>
        private void TabItem_PreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Tab切り替えたら一番目のTabが選択状態の場合Index＝０の処理をスキップします
            if (this.tbcTS.SelectedIndex == 0)
            {
                return;
            }

            // Scans every group; one with IsPlayOnFmp set is enough to require confirmation.
            bool hasPlayOnFmpOn = false;
            CmsDataManager.Default.GroupList.ForEach(group =>
            {
                if (group.IsPlayOnFmp)
                {
                    hasPlayOnFmpOn = true;
                }
            });
            if (hasPlayOnFmpOn)
            {
                var result = new MessageBoxWindow(
                null,
                LanguageUtils.GetLanguageText("WM_CMS_SOP_Title"),
                LanguageUtils.GetLanguageText("WM_CMS_SOP_Content"),
                LanguageUtils.GetLanguageText("GL_OK"),
                LanguageUtils.GetLanguageText("GL_Cancel"))
                {
                    MessageIcon = MessageBoxWindow.IconType.Warning,
                };

                if (result.ShowDialog() == true)
                {
                    // 停止再生同期 
                    WeakReferenceMessenger.Default.Send("", MessageToken.SwitchPageOffPlaySync);

                    // On OK the clicked tab is selected directly; a sender that is not a TabItem
                    // is logged rather than propagated.
                    var item = sender as TabItem;
                    try
                    {
                        if (item != null) item.IsSelected = true;
                        else throw new InvalidOperationException("PlaylistRootPanel.xaml.cs TabItem_PreviewMouseDown item is null");
                    }
                    catch (InvalidOperationException ex)
                    {
                        LogUtils.Error(ex);
                    }
                }
                else
                {
                    // Marking the preview event handled stops the click from switching tabs, so
                    // the current tab and its playback stay as they are.
                    e.Handled = true;
                    return;
                }
            }
        }
    }
}
