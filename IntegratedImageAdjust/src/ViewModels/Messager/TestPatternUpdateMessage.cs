namespace LorviZa.ViewModels.Messager
{
    /// <summary>
    /// 選択されたテストパターンを伝えるメッセージ
    /// </summary>
    public class TestPatternUpdateMessage
    {
        /// <summary>
        /// テストパターンのコマンド名
        /// </summary>
        public string TestPatternName { get; set; }

        /// <summary>
        /// 表示名の言語キー
        /// </summary>
        public string TestShowNameKey { get; set; }

        /// <summary>
        /// テストパターン画像のパス
        /// </summary>
        public string TestPatternImage { get; set; }

        /// <summary>
        /// 3D シミュレーションからの選択か
        /// </summary>
        public bool Is3DSim { get; set; }
    }
}
