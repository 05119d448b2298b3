using System.Collections.Generic;
using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using log4net;
using LorviZa.ViewModels.Common;
using System.Collections.ObjectModel;
using System.Windows.Threading;
using Microsoft.AspNetCore.Http;
using LorviZa.Services;
using Newtonsoft.Json;
using LorviZa.Controls;
using LorviZa.Views.Pages.Contents;
using LorviZa.Views.Windows;
using Wpf.Ui.Controls;

namespace LorviZa.ViewModels.Contents
{
    /// <summary>
    ///  メッセージを受信する側かつプロパティ宣言変更通知を受信する側
    /// </summary>
    public partial class ProjectorAutoAdjustGeoBlendingSectionViewModel : BasePageViewModel
    {
        /// <summary>
        /// キャラクターボード設定状態を取得／設定する
        /// </summary>
        [ObservableProperty]
        private bool _cursorSetting = false;

        /// <summary>
        /// ガイド線設定値を取得／設定する
        /// </summary>
        [ObservableProperty]
        private int _guideValue = 1;

         /// <summary>
        /// ガイド線機能 有効無効
        /// </summary>
        [ObservableProperty]
        private bool _isShowGuideEnable = true;

#if false // duplicate piece: the copy built is in ProjectorAutoAdjustGeoBlendingSectionViewModel.cs
        /// <summary>
        /// ガイド線サイズを取得／設定する
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<KeyValuePair<int, string>> _guideItems;

        /// <summary>
        /// DateButton用ItemsSourceを取得／設定する
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<ExecuteResult> _dataGridItemSource;

        /// <summary>
        /// 選択した履歴番号
        /// </summary>
        [ObservableProperty]
        private int _selectedHistoryIndex = 1;
#endif

        /// <summary>
        /// DateButtonのSelectIndex
        /// </summary>
        [ObservableProperty]
        private int _currentHistoryIndex = 0;

#if false // duplicate piece: the copy built is in ProjectorAutoAdjustGeoBlendingSectionViewModel.cs
        /// <summary>
        /// The toolkit generates a public ShowGuideType property from this field, and only
        /// assignments through that property raise PropertyChanged. Writing to _showGuideType
        /// directly leaves bound views showing the old value. It starts at 0, while the
        /// neighbouring GuideValue starts at 1 and SelectedHistoryIndex at 1, so the three are not
        /// interchangeable defaults.
        /// </summary>
        [ObservableProperty]
        private int _showGuideType = 0;

        /// <summary>
        /// 横方向最小グリッド点数
        /// </summary>
        [ObservableProperty]
        private int _minHorGridNum = 3;

        /// <summary>
        /// 縦方向最小グリッド点数
        /// </summary>
        [ObservableProperty]
        private int _minVerGridNum = 3;
#endif

        /// <summary>
        /// 初期状態に戻るボタンの有効状態
        /// </summary>
        [ObservableProperty]
        private bool _restoreEnable = false;

        /// <summary>
        /// 横ピクセルマッピング
        /// </summary>
        [ObservableProperty]
        private bool _isEnablePixelH = true;

         /// <summary>
        /// 縦ピクセルマッピング
        /// </summary>
        [ObservableProperty]
        private bool _isEnablePixelV = true;

#if false // duplicate piece: the copy built is in ProjectorAutoAdjustGeoBlendingSectionViewModel.cs
        /// <summary>
        /// 横ユニット数
        /// </summary>
        [ObservableProperty]
        private int _horUnits = 1;

         /// <summary>
        /// 縦ユニット数
        /// </summary>
        [ObservableProperty]
        private int _verUnits = 1;
#endif

        /// <summary>
        /// オーバーラップ幅
        /// </summary>
        [ObservableProperty]
        private double _overlapHorNum = 0;

         /// <summary>
        /// オーバーラップ幅ピクセル
        /// </summary>
        [ObservableProperty]
        private double _overlapHorNumPixel = 1;

        /// <summary>
        /// オーバーラップ幅ピクセル
        /// </summary>
        [ObservableProperty]
        private double _maxOverlapHorNumPixel = 100;

        /// <summary>
        /// オーバーラップ設置自動
        /// </summary>
        [ObservableProperty]
        private bool _overlapHorAuto = true;
        /// <summary>
        /// オーバーラップ幅
        /// </summary>
        [ObservableProperty]
        private double _overlapVerNum = 0;

         /// <summary>
        /// オーバーラップ幅ピクセル
        /// </summary>
        [ObservableProperty]
        private double _overlapVerNumPixel = 1;

        /// <summary>
        /// オーバーラップ幅ピクセル
        /// </summary>
        [ObservableProperty]
        private double _maxOverlapVerNumPixel = 100;

        /// <summary>
        /// オーバーラップ設置自動
        /// </summary>
        [ObservableProperty]
        private bool _overlapVerAuto = true;

        /// <summary>
        /// 幾何補正データ 保存状態
        /// </summary>
        [ObservableProperty]
        private bool _isWarpDataSaved = false;

        /// <summary>
        /// 自動調整 自動調整実行
        /// </summary>
        [ObservableProperty]
        private bool _isAutoAdjExecute = false;

                /// <summary>
        /// 幾何補正データ 保存状態
        /// </summary>
        [ObservableProperty]
        private int _warpDataMemSendRet = 0;

         /// <summary>
        /// 幾何補正データ 非自由形変形を使用中
        /// </summary>
        [ObservableProperty]
        private bool _isNotFreeShapeMode = false;


         /// <summary>
        /// 試験モード移行ボタン 有効状態
        /// </summary>
        [ObservableProperty]
        private bool _edgeBlendingSettingEnable = false;

        /// <summary>
        /// 条件確認完了ボタン 有効状態
        /// </summary>
        [ObservableProperty]
        private bool _isAutoAdjButtonEnable = false;

 

        /// <summary>
        /// ガンマ補正値を取得／設定する
        /// </summary>
        [ObservableProperty]
        private bool _gammaChanging = false;

#if false // duplicate piece: the copy built is in ProjectorAutoAdjustGeoBlendingSectionViewModel.cs
        /// <summary>
        /// ガンマ補正値を取得／設定する
        /// </summary>
        [ObservableProperty]
        private double _gamma = 1;

        /// <summary>
        ///　自動調整中の項目はボタン無効
        /// </summary>
        [ObservableProperty]
        private bool _horInsertBtnEnable = true;

        /// <summary>
        ///　自動調整中の項目はボタン無効
        /// </summary>
        [ObservableProperty]
        private bool _verInsertBtnEnable = true;
#endif

        /// <summary>
        ///　自動調整中の項目はボタン無効
        /// </summary>
        [ObservableProperty]
        private bool _horDeleteBtnEnable = true;

        /// <summary>
        ///　自動調整中の項目はボタン無効
        /// </summary>
        [ObservableProperty]
        private bool _verDeleteBtnEnable = true;

        /// <summary>
        /// 索引持ちメッシュ最適化
        /// </summary>
        [ObservableProperty]
        private bool _isSizeOptimization = false;

       
    }
}
