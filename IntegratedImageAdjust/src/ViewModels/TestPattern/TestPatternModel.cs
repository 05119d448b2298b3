using CommunityToolkit.Mvvm.ComponentModel;

namespace LorviZa.ViewModels.TestPattern
{
    /// <summary>
    /// テストパターン一覧の 1 項目
    /// </summary>
    public partial class TestPatternModel : ObservableObject
    {
        /// <summary>
        /// 一覧での番号
        /// </summary>
        [ObservableProperty]
        private int _index;

        /// <summary>
        /// 表示名の言語キー
        /// </summary>
        [ObservableProperty]
        private string _nameKey;

        /// <summary>
        /// 表示名（言語キーから引いた文字列）
        /// </summary>
        [ObservableProperty]
        private string _name;

        /// <summary>
        /// プロジェクタに送るテストパターンのコマンド名
        /// </summary>
        [ObservableProperty]
        private string _cmdName;

        /// <summary>
        /// サムネイル画像のパス
        /// </summary>
        [ObservableProperty]
        private string _imgSource;

        /// <summary>
        /// 表示中か
        /// </summary>
        [ObservableProperty]
        private bool _display;

        /// <summary>
        /// ユーザー定義のパターンか
        /// </summary>
        [ObservableProperty]
        private bool _customFlag;

        /// <summary>
        /// 選択された回数（よく使う順の並べ替えに使う）
        /// </summary>
        [ObservableProperty]
        private int _clickCount;

        /// <summary>
        /// 選択できるか
        /// </summary>
        [ObservableProperty]
        private bool _enable = true;

        /// <summary>
        /// 不透明度（選択できないときは半透明）
        /// </summary>
        [ObservableProperty]
        private double _opacity = 1;
    }
}
