/*
 * Observable state for one device entry. It holds an ID, a numeric ID used for sorting, a name,
 * visibility, resolution, model, link and geometry flags, a warning brush and drop-cursor layout
 * values. Each underscored field becomes a change-notifying property through the toolkit source
 * generator. The constructor reads the application-wide resource dictionary when an instance is
 * created.
 */
using System;
using System.Windows;
using System.Windows.Media;
using CommunityToolkit.Mvvm.ComponentModel;
using LorviZa.Model;

namespace LorviZa.Models
{
    /// <summary>
    /// デバイス情報を保持するクラス
    /// </summary>
    public partial class DeviceInfoItem : ObservableObject
    {
        /// <summary>
        /// デバイスID
        /// </summary>
        [ObservableProperty]
        private string _deviceID = string.Empty;

        /// <summary>
        /// デバイス端末の数値ID
        /// 1始まり
        /// 番号ソートをするために使用
        /// </summary>
        [ObservableProperty]
        private int _deviceNumId;

        /// <summary>
        /// デバイス名
        /// </summary>
        [ObservableProperty]
        private string _deviceName = "---";

        /// <summary>
        /// 表示非表示設定
        /// </summary>
        [ObservableProperty]
        private bool _isShow = true;

        /// <summary>
        /// 解像度情報
        /// </summary>
        [ObservableProperty]
        private Resolution _resolutionInfo = new Resolution();

        /// <summary>
        /// 表示デバイスタイプ（モデル名）
        /// </summary>
        [ObservableProperty]
        private string _deviceModel = string.Empty;

        /// <summary>
        /// プロジェクターの場合に他のプロジェクターと連携しているかどうか
        /// </summary>
        [ObservableProperty]
        public bool _isLinkDevice;

        /// <summary>
        /// プロジェクターのジオメトリ補正をしているかどうか
        /// </summary>
        [ObservableProperty]
        public bool _isGeometry;

        /// <summary>
        /// ワーニング色
        /// </summary>
        [ObservableProperty]
        public Brush _warningColor = new SolidColorBrush(Colors.Red);

        /// <summary>
        /// ジオメトリ補正が有効かどうか
        /// </summary>
        [ObservableProperty]
        public bool _geoIsEnable;

        /// <summary>
        /// DropCursorのStatePath
        /// </summary>
        [ObservableProperty]
        private string _dropCursorStatePath = string.Empty;
        /// <summary>
        /// DropCursorのMargin
        /// </summary>
        [ObservableProperty]
        private Thickness _cursorMargin = new Thickness(0.0, 0.0, 0.0, 10.0);

        /// <summary>
        /// DeviceInfoItemのコンストラクター
        /// </summary>
        public DeviceInfoItem()
        {
            // If no application object exists, Application.Current is null and this line throws.
            // Instances can therefore be created only while a WPF application is running.
            var r = Application.Current.Resources;
            // Replaces the default red warning brush only when this resource is defined; without
            // it, WarningColor stays red.
            if (r.Contains("TextFillColorSecondaryBrush"))
            {
                // The cast assumes the resource is a SolidColorBrush and throws if it is any other
                // type.
                WarningColor = (SolidColorBrush)r["TextFillColorSecondaryBrush"];
            }
        }

    }
}
