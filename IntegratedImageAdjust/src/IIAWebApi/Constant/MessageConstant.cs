namespace IIAWebApi.Constant
{
    /// <summary>
    /// メッセージ
    /// </summary>
    public class MessageConstant
    { 
        /// <summary>
        /// 削除成功
        /// </summary>
        public static string DeleteSuccess = "削除に成功";
        /// <summary>
        ///更新成功
        /// </summary>
        public static string UpdateSuccess = "更新が成功";

        /// <summary>
        ///リクエスト content 取得失敗
        /// </summary>
        public static string RequestBodyError = "リクエストコンテンツの取得に失敗しました";
        /// <summary>
        /// グリッド撮影中
        /// </summary>
        public static string CheckEquipmentError = "チェック実行中";
        /// <summary>
        /// ファイル取得失敗
        /// </summary>
        public static string GetFileError = "ファイルの取得に失敗しました";
        /// <summary>
        /// カメラ利用不可能
        /// </summary>
        public static string CameraNoHave = "カメラが利用可能ではありません";
        /// <summary>
        /// 名称無し
        /// </summary>
        public static string NullName = "名称が空です";
        /// <summary>
        /// 既存のcontentあり
        /// </summary>
        public static string HasContent = "コンテンツが既に存在しています";
    }
}
