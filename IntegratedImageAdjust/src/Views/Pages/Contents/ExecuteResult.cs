/*
 * Holds one execution-result row as bindable properties that CommunityToolkit generates from the
 * private fields. The lock and unlock flags are independent, so callers must set both. The result
 * dot starts transparent.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System.Windows.Media;

namespace LorviZa.Views.Pages.Contents
{
    public partial class ExecuteResult : ObservableRecipient
    {
        /// <summary>
        /// Sets nothing, so the strings start null and the flags start false until callers assign
        /// them.
        /// </summary>
        public ExecuteResult()
        {
        }

        // システム名
        [ObservableProperty]
        private string _name;

        // 実施日時
        [ObservableProperty]
        private string _date;

        // 実施結果
        [ObservableProperty]
        private string _result;

        // ロックアイコン表示用
        [ObservableProperty]
        private bool _isLocked;

        // アンロックアイコン表示用
        [ObservableProperty]
        private bool _isUnLocked;

        // ゴミ箱アイコン表示用
        [ObservableProperty]
        private bool _isDeletable;

        // 結果ドット表示用
        [ObservableProperty]
        private Brush _resultColor = new SolidColorBrush(Colors.Transparent);
    }
}
