/*
 * Holds one projector layout's editable state for data binding: size, edge positions, rotation,
 * centre point, identifiers, descriptions, image name and several flags, each exposed as a
 * property generated by the toolkit from the private fields. Every property change is forwarded to
 * bindings and then broadcast to the app through the weak-reference messenger. Clone copies the
 * layout by round-tripping it through JSON.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Messager;
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Windows;

namespace LorviZa.ViewModels.Contents
{
    [Serializable]
    public partial class PjLayoutViewModel : BasePageViewModel
    {
        /// <summary>
        /// 幅
        /// </summary>
        [ObservableProperty]
        private double _width = 1920;

        /// <summary>
        /// 高さ
        /// </summary>
        [ObservableProperty]
        private double _height = 1080;

        /// <summary>
        /// 左端
        /// </summary>
        [ObservableProperty]
        private double _left;

        /// <summary>
        /// 上端
        /// </summary>
        [ObservableProperty]
        private double _top;

        /// <summary>
        /// 右端
        /// </summary>
        [ObservableProperty]
        private double _right;

        /// <summary>
        /// 下端
        /// </summary>
        [ObservableProperty]
        private double _bottom;

        /// <summary>
        /// 回転している角度
        /// </summary>
        [ObservableProperty]
        private double _rotateAngle;

        /// <summary>
        /// 差し込み指定を行っているかを示す値を取得または設定
        /// </summary>
        [ObservableProperty]
        private int _contentsType;

        /// <summary>
        /// 背景コンテンツかを取得または設定
        /// </summary>
        [ObservableProperty]
        private bool _isBaseContents;

        /// <summary>
        /// プロジェクターレイアウトID
        /// </summary>
        [ObservableProperty]
        private string _pjLayoutID = string.Empty;

        /// <summary>
        /// プロジェクターレイアウト名
        /// </summary>
        [ObservableProperty]
        private string _pjLayoutName = string.Empty;

        /// <summary>
        /// プロジェクターレイアウト名
        /// </summary>
        [ObservableProperty]
        private string _pjLayoutNameHV = string.Empty;

        /// <summary>
        /// プロジェクターレイアウト概要
        /// </summary>
        [ObservableProperty]
        private string _pjlayoutDescription = string.Empty;

        /// <summary>
        /// プロジェクターレイアウト概要
        /// </summary>
        [ObservableProperty]
        private List<string> _pjlayoutDescriptionList = [];

        /// <summary>
        /// プロジェクターレイアウトの中心点
        /// </summary>
        [ObservableProperty]
        private Point _centerPoint = new(0, 0);

        /// <summary>
        /// プロジェクターレイアウトの向き
        /// false：縦向き
        /// true：横向き
        /// </summary>
        [ObservableProperty]
        private bool _IsAlignLayoutType = true;

        /// <summary>
        /// PJレイアウト一覧軒のイメージ画像名
        /// </summary>
        [ObservableProperty]
        private string _imagePath = string.Empty;

        /// <summary>
        /// 角度が変更されたかどうかを取得または設定
        /// </summary>
        [ObservableProperty]
        private bool _isAngleChange;

        /// <summary>
        /// PJLayoutおよびActionをPRJ配下にインストールする際に、作成されたかを判別するフラグXML,PNG用
        /// </summary>
        [ObservableProperty]
        private bool _isUpload = true;
        /// <summary>
        /// Clone deserializes into new instances with this parameterless constructor, so a copy
        /// starts from the field defaults, such as 1920 by 1080 and a horizontal layout, before the
        /// serialized values are applied.
        /// </summary>
        public PjLayoutViewModel()
        {
        }

        /// <summary>
        /// プロパティ変更通知用のメソッド。
        /// プロパティが変更された際に、プロパティ変更メッセージを送信する
        /// </summary>
        /// <param name="e">プロパティ変更時に渡される値</param>
        protected override void OnPropertyChanged(System.ComponentModel.PropertyChangedEventArgs e)
        {
            // The base call runs first, so bound views see PropertyChanged before any messenger
            // recipient reacts to the same change.
            base.OnPropertyChanged(e);
            // The message carries the whole instance under the ChangePJLayout token, not the
            // property name, so recipients cannot tell which property changed. Every property
            // sends it, including flags such as IsUpload.
            WeakReferenceMessenger.Default.Send(this, MessageToken.ChangePJLayout);
        }

        //ディープコピー用メソッド
        public PjLayoutViewModel Clone()
        {
            // Only public readable properties reach the JSON, so the private backing fields are
            // copied through their generated properties.
            string byteString = JsonSerializer.Serialize(this);
            // Deserializing sets properties on the new copy, and each value that differs from a
            // default raises OnPropertyChanged, so cloning also broadcasts ChangePJLayout messages
            // carrying the clone.
            return JsonSerializer.Deserialize<PjLayoutViewModel>(byteString) ?? new PjLayoutViewModel();
        }
    }
}
