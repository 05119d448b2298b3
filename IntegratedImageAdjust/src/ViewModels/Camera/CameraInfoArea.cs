/*
 * Holds the bindable state of one camera area: title, plant names, IDs, checkbox, slider, scale,
 * result image and CSV paths, and valid points. Progress drives the two colors. Its setter stores
 * the value and then reports SymbolIconColor and TextColor as changed, so bound views re-read
 * getters that build brushes from Progress at that moment. The other fields use generated
 * observable properties.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Media;

namespace LorviZa.ViewModels.Camera
{
    /// <summary>
    /// カメラ領域情報クラス
    /// </summary>
    public partial class CameraInfoArea : ObservableObject
    {

        #region プロパティ

        /// <summary>
        /// プログレス値
        /// </summary>
        public int Progress
        {
            get
            {
                return _progress;
            }
            set
            {
                // SetProperty reports a change only when the value differs, but the two color
                // notifications below are raised on every set, even when Progress is unchanged.
                SetProperty(ref _progress, value);
                OnPropertyChanged("SymbolIconColor");
                OnPropertyChanged("TextColor");
            }
        }

        /// <summary>
        /// シンボルアイコンの色
        /// </summary>
        public Brush SymbolIconColor
        {
            get
            {

                // Bands: 50 or more is light green, 10 to 49 is transparent, and anything lower,
                // negatives included, is red. For example, 49 gives transparent and 9 gives red.
                if (Progress >= 50)
                {
                    // A new brush is created on every read, so the view gets a fresh instance each
                    // time this color is reported as changed.
                    return new SolidColorBrush(Colors.LightGreen);
                }
                else if (10 <= Progress && Progress <= 49)
                {
                    return new SolidColorBrush(Colors.Transparent);
                }
                else
                {
                    return new SolidColorBrush(Colors.Red);
                }
            }
            set { SetProperty(ref _symbolIconColor, value); }
        }

        /// <summary>
        /// テキストの色
        /// </summary>
        public Brush TextColor
        {
            get
            {

                // Same bands as SymbolIconColor, except that 10 to 49 is orange. At Progress 30
                // the icon is hidden while the text shows orange.
                if (Progress >= 50)
                {
                    return new SolidColorBrush(Colors.LightGreen);
                }
                else if (10 <= Progress && Progress <= 49)
                {
                    return new SolidColorBrush(Colors.Orange);
                }
                else
                {
                    return new SolidColorBrush(Colors.Red);
                }
            }
            set { SetProperty(ref _textColor, value); }
        }

        /// <summary>
        /// カメラID
        /// </summary>
        public string CameraID { get => cameraID; set => cameraID = value; }

        /// <summary>
        /// プロジェクトのオブジェクトID
        /// </summary>
        public string PjObjID { get => pjObjID; set => pjObjID = value; }

        #endregion

        #region プロパティ

        /// <summary>
        /// 領域のタイトル
        /// </summary>
        [ObservableProperty]
        private string _areaTitle;

        /// <summary>
        /// 工場名（複数ある場合がある）
        /// </summary>
        [ObservableProperty]
        private string _plantNames;

        /// <summary>
        /// プログレスの値
        /// </summary>
        private int _progress;

        /// <summary>
        /// カメラID
        /// </summary>
        private string cameraID;

        /// <summary>
        /// プロジェクトのオブジェクトID
        /// </summary>
        private string pjObjID;

        /// <summary>
        /// チェックボックスにチェックがついているか
        /// </summary>
        [ObservableProperty]
        private bool _isActivateChecked;

        /// <summary>
        /// 結果画像のパスを保持する
        /// </summary>
        [ObservableProperty]
        private string _resultImagePath;

        /// <summary>
        /// スライダーの値
        /// </summary>
        [ObservableProperty]
        private double _sliderValue = 100;

        /// <summary>
        /// UIの比率計算
        /// </summary>
        [ObservableProperty]
        private double scale = 1;

        /// <summary>
        /// コンテンツアウトラインのオブジェクトID
        /// </summary>
        [ObservableProperty]
        private string _contentOutlineObjId;

        /// <summary>
        /// PJレイアウトのIndex
        /// </summary>
        [ObservableProperty]
        private int _pjLayoutIndex;

        /// <summary>
        /// CSVファイルパス
        /// </summary>
        [ObservableProperty]
        private string _cvsFilePath;

        /// <summary>
        /// 有効点群の座標点
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<Point> _csvValidPoint;

        /// <summary>
        /// シンボルアイコンの色
        /// </summary>
        private Brush _symbolIconColor = new SolidColorBrush(Colors.Transparent);

        /// <summary>
        /// テキストの色
        /// </summary>
        private Brush _textColor = new SolidColorBrush(Colors.Transparent);

        #endregion

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public CameraInfoArea()
        {
            // Strings start empty rather than null, so bound text shows nothing. With Progress 0,
            // both color getters fall in the red band until a value is set.
            _areaTitle = string.Empty;
            _plantNames = string.Empty;
            _progress = 0;
        }
    }
}
