using CommunityToolkit.Mvvm.ComponentModel;

namespace LorviZa.ViewModels
{
   /// <summary>
   /// ユーティリティー画面のキー設定の設定情報
   /// </summary>
   public partial class KeyConfigsUtilitiesPageSetting : ObservableRecipient
   {
      /// <summary>
      /// 1つ目のユーティリティーのコマンド名
      /// </summary>
      [ObservableProperty]
      public string _firstUtilitiesCommandName = string.Empty;

      /// <summary>
      /// 1つ目のユーティリティーのショートカット名
      /// </summary>
      [ObservableProperty]
      public string _firstUtilitiesShortCutName = string.Empty;

      /// <summary>
      /// 2つ目のユーティリティーのコマンド名
      /// </summary>
      [ObservableProperty]
      public string _secondUtilitiesCommandName = string.Empty;

      /// <summary>
      /// 2つ目のユーティリティーのショートカット名
      /// </summary>
      [ObservableProperty]
      public string _secondUtilitiesShortCutName = string.Empty;
   }
}
