/*
 * Builds the tree shown in the timetable editor's left panel. There is one row per playlist in
 * CmsDataManager.Default.PlayListList, and each playlist row holds its contents as child rows. The
 * constructor fills the tree once, and LoadPlaylists rebuilds it from the current CMS data. Every
 * row carries an id, title, thumbnail and duration text. The HAP and lost-material flags are set
 * only on playlist rows. BtnPlayVisible is the only row value that raises change notification.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.Utilities;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace LorviZa.ViewModels.CMS
{
    /// <summary>
    /// タイムテーブル編集の左パネル：プレイリストとその中のコンテンツのツリー
    /// （プレイリストの行をタイムテーブルへドラッグする）
    /// </summary>
    public partial class TimetableLeftPanelViewModel : ObservableObject
    {
        /// <summary>
        /// ツリーの行（プレイリストは Children にコンテンツを持つ）
        /// </summary>
        public partial class ContentItemModel : ObservableObject
        {
            /// <summary>
            /// コンテンツの ID
            /// </summary>
            public string Id { get; set; }

            public string Title { get; set; }

            public ImageSource DescImage { get; set; }

            /// <summary>
            /// 再生時間の表示文字列
            /// </summary>
            public string Duration { get; set; }

            /// <summary>
            /// HAP 動画を含むか
            /// </summary>
            public bool IsShowHAP { get; set; }

            /// <summary>
            /// プレイリストの素材が失われているか
            /// </summary>
            public bool IsLosed { get; set; }

            /// <summary>
            /// 再生ボタンの表示（マウスが行の上にあるときだけ表示）
            /// </summary>
            [ObservableProperty]
            private Visibility _btnPlayVisible = Visibility.Hidden;

            /// <summary>
            /// The collection is get-only and created with each row, so it is never null. Content
            /// rows leave it empty.
            /// </summary>
            public ObservableCollection<ContentItemModel> Children { get; } = new ObservableCollection<ContentItemModel>();
        }

        /// <summary>
        /// プレイリストの一覧
        /// </summary>
        public ObservableCollection<ContentItemModel> ContentItems { get; } = new ObservableCollection<ContentItemModel>();

        /// <summary>
        /// Loading runs during construction, so the CMS data manager has to be usable by the time
        /// this view model is created.
        /// </summary>
        public TimetableLeftPanelViewModel()
        {
            LoadPlaylists();
        }

        /// <summary>
        /// プレイリストの一覧を CMS データから読み直す
        /// </summary>
        public void LoadPlaylists()
        {
            // Clearing the same collection instance, rather than replacing it, keeps bindings
            // attached. A reload therefore replaces the rows instead of appending duplicates.
            ContentItems.Clear();
            foreach (PlayListContents playlist in CmsDataManager.Default.PlayListList)
            {
                // The duration in seconds is formatted as hours, minutes and seconds. For example,
                // 3725 becomes "01:02:05".
                var node = new ContentItemModel
                {
                    Id = playlist.ContentsId,
                    Title = playlist.ContentsName,
                    DescImage = MediaFileHelper.GetPlaylistThumbnail(playlist),
                    Duration = TimeSpan.FromSeconds(playlist.Duration).ToString(@"hh\:mm\:ss"),
                    IsShowHAP = CmsHelper.PlayListContainHAPVideo(playlist.ContentsId),
                    IsLosed = playlist.IsLosed,
                };
                // Children follow ascending PlayBackStaTime, whatever the stored order. OrderBy is
                // stable, so items with equal start times keep their list order.
                foreach (PlayItemInformation item in playlist.PlayItemList.OrderBy(it => it.PlayBackStaTime))
                {
                    // Content rows take their thumbnail from the item's MediaId. Their HAP and
                    // lost flags stay false.
                    node.Children.Add(new ContentItemModel
                    {
                        Id = item.ContentsId,
                        Title = item.ContentsName,
                        DescImage = CmsDataManager.Default.GetContentThumbnail(item.MediaId),
                        Duration = TimeSpan.FromSeconds(item.Duration).ToString(@"hh\:mm\:ss"),
                    });
                }
                // The node is added only after its children are filled, so it appears complete.
                ContentItems.Add(node);
            }
        }
    }
}
