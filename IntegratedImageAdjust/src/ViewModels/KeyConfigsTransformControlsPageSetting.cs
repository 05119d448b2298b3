using CommunityToolkit.Mvvm.ComponentModel;

namespace LorviZa.ViewModels
{
   /// <summary>
   /// 変形コントロール画面のキー設定の設定情報
   /// </summary>
   public partial class KeyConfigsTransformControlsPageSetting : ObservableRecipient
   {
      /// <summary>
      /// 1つ目の変形コントロールのコマンド名
      /// </summary>
      [ObservableProperty]
      public string _firstTransformControlsCommandName = string.Empty;

      /// <summary>
      /// 1つ目の変形コントロールのショートカット名
      /// </summary>
      [ObservableProperty]
      public string _firstTransformControlsShortCutName = string.Empty;

      /// <summary>
      /// 2つ目の変形コントロールのコマンド名
      /// </summary>
      [ObservableProperty]
      public string _secondTransformControlsCommandName = string.Empty;

      /// <summary>
      /// 2つ目の変形コントロールのショートカット名
      /// </summary>
      [ObservableProperty]
      public string _secondTransformControlsShortCutName = string.Empty;
   }
}
