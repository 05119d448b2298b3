/*
 * Backs an edge blending adjustment panel for one FmpOutput. It holds start and end positions for
 * the left, upper, right and lower blend regions, plus the scale and flip values the view binds
 * to. When a position property changes, OnPropertyChanged sends the new value on
 * WeakReferenceMessenger under a token for that edge, so linked views can mirror it. A Scale
 * change instead resets the panel's scale and stores the value in ProjectManager. UpdateShowData
 * selects the output first; InitEdgeBlendingPos and UploadData then read from it.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using LorviZa.Controller;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Messager;
using LorviZa.IntegratedImageAdjust;
using LorviZa.Model;
using LorviZa.Service;
using LorviZa.Views.Pages.Object.Device.FMP;
using CommunityToolkit.Mvvm.Messaging;
using System.IO;
using System.Windows;
using IIAController.Controller;


namespace LorviZa.ViewModels.Pages.Object.Device.FMP
{
#pragma warning disable MVVMTK0045

    /// <summary>
    /// 模拟3D-エプロン調整 - EDGE BLENDING 
    /// </summary>
    public partial class Fmp3DSimEdgeBlendingPanelViewModel : BasePageViewModel
    {
        /// <summary>
        /// 左セットスタート値
        /// </summary>
        [ObservableProperty]
        private int _leftStartPos;

        /// <summary>
        /// 左セットエンド値
        /// </summary>
        [ObservableProperty]
        private int _leftEndPos;

        /// <summary>
        /// 上セットスタート値
        /// </summary>
        [ObservableProperty]
        private int _upperStartPos;

        /// <summary>
        /// 上セットエンド値
        /// </summary>
        [ObservableProperty]
        private int _upperEndPos;

        /// <summary>
        /// 右セットスタート値
        /// </summary>
        [ObservableProperty]
        private int _rightStartPos;

        /// <summary>
        /// 右セットエンド値
        /// </summary>
        [ObservableProperty]
        private int _rightEndPos;

        /// <summary>
        /// 下セットスタート値
        /// </summary>
        [ObservableProperty]
        private int _lowerStartPos;

        /// <summary>
        /// 下セットエンド値
        /// </summary>
        [ObservableProperty]
        private int _lowerEndPos;

        /// <summary>
        /// 画面スケールX
        /// </summary>
        [ObservableProperty]
        private double _scaleX = 1;

        /// <summary>
        /// 画面スケールY
        /// </summary>
        [ObservableProperty]
        private double _scaleY = 1;

        /// <summary>
        /// フリップオブジェクトを変化させる角度
        /// </summary>
        [ObservableProperty]
        private int _flipAngle;

        /// <summary>
        /// フリップオブジェクトの中心X
        /// </summary>
        [ObservableProperty]
        private double _flipCenterX;

        /// <summary>
        /// フリップオブジェクトの中心Y
        /// </summary>
        [ObservableProperty]
        private double _flipCenterY;

        /// <summary>
        /// タイトル表示制御
        /// </summary>
        [ObservableProperty]
        private Visibility _titleVisibility;

        /// <summary>
        /// FmpSimダイレクトタブタブにて、
        /// スライドバーを移動し他の値に反映したときにイベントが再起してしまう
        /// 再起しないようにするためのフラグ
        /// </summary>
        private bool _isPassiveFlg;

        /// <summary>
        /// 対象アウトプット
        /// </summary>
        private FmpOutput? _fmpOutput;

        /// <summary>
        /// 処理を行う表示番号(0～3)
        /// </summary>
        private int _imageIndex;

        /// <summary>
        /// 左右反転
        /// </summary>
        public double FlipX
        {
            get => flipX;
            set
            {
                // ScaleX is recomputed on every assignment, even when SetProperty reports no
                // change.
                SetProperty(ref flipX, value);
                // The flip sign is folded into the rendered scale, e.g. FlipX -1 with Scale 0.25
                // gives ScaleX -0.25, which mirrors the view horizontally.
                ScaleX = this.FlipX * Scale;
            }
        } 
        /// <summary>
        /// 1 means not flipped; -1 means mirrored.
        /// </summary>
        private double flipX = 1;

        /// <summary>
        /// 上下反転
        /// </summary>
        public double FlipY
        {
            get => flipY;
            set
            {
                SetProperty(ref flipY, value);
                // Same rule as FlipX, on the vertical axis: ScaleY = FlipY * Scale.
                ScaleY = this.FlipY  * Scale;
            }
        }   
        /// <summary>
        /// 1 means not flipped; -1 means mirrored.
        /// </summary>
        private double flipY = 1;

        /// <summary>
        /// 拡大縮小率
        /// </summary>
        public double Scale
        {
            get => scale;
            set
            {
                // SetProperty raises the Scale notification, and OnPropertyChanged handles it
                // before ScaleX and ScaleY are recomputed on the next two lines.
                SetProperty(ref scale, value);
                // Both axes keep their own flip sign, e.g. FlipX -1, FlipY 1, Scale 0.5 gives
                // ScaleX -0.5 and ScaleY 0.5.
                this.ScaleX = this.FlipX * Scale;
                this.ScaleY = this.FlipY * Scale;
            }
        }
        /// <summary>
        /// Initial zoom factor shared by both axes.
        /// </summary>
        private double scale = 0.25;

        /// <summary>
        /// スキン名表示用
        /// </summary>
        [ObservableProperty]
        private string _devicesName = "";


        public Fmp3DSimEdgeBlendingPanelViewModel()
        {
            // Sets IsActive when the view model is created, so the base class activation runs
            // immediately.
            this.IsActive = true;
        }
        /// <summary>
        /// PropertyChanged
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPropertyChanged(System.ComponentModel.PropertyChangedEventArgs e)
        {
            // The base notification runs first, so bindings update even while broadcasting is
            // suppressed.
            base.OnPropertyChanged(e);
            // The flag stops only the message broadcasts below, not the change notification
            // itself.
            if (this._isPassiveFlg)
            {
                // メインモードで変更された場合は反映処理を行いなくていため
                return;
            }

            // Properties not listed here, such as ScaleX, FlipAngle or DevicesName, cause no
            // message.
            switch (e.PropertyName)
            {
                // Each position case wraps the current value in a TransferValueMessage<int> and
                // sends it under that edge's token, e.g. setting LeftStartPos to 40 sends 40 on
                // LinkFmpEbLeftStartPos.
                case nameof(this.LeftStartPos):
                    TransferValueMessage<int> leftStart = new(this.LeftStartPos);
                    WeakReferenceMessenger.Default.Send(leftStart, MessageToken.LinkFmpEbLeftStartPos);
                    break;
                case nameof(this.LeftEndPos):
                    TransferValueMessage<int> leftEnd = new(this.LeftEndPos);
                    WeakReferenceMessenger.Default.Send(leftEnd, MessageToken.LinkFmpEbLeftEndPos);
                    break;
                case nameof(this.UpperStartPos):
                    TransferValueMessage<int> upperStart = new(this.UpperStartPos);
                    WeakReferenceMessenger.Default.Send(upperStart, MessageToken.LinkFmpEbUpperStartPos);
                    break;
                case nameof(this.UpperEndPos):
                    TransferValueMessage<int> upperEnd = new(this.UpperEndPos);
                    WeakReferenceMessenger.Default.Send(upperEnd, MessageToken.LinkFmpEbUpperEndPos);
                    break;
                case nameof(this.RightStartPos):
                    TransferValueMessage<int> rightStart = new(this.RightStartPos);
                    WeakReferenceMessenger.Default.Send(rightStart, MessageToken.LinkFmpEbRightStartPos);
                    break;
                case nameof(this.RightEndPos):
                    TransferValueMessage<int> rightEnd = new(this.RightEndPos);
                    WeakReferenceMessenger.Default.Send(rightEnd, MessageToken.LinkFmpEbRigntEndPos);
                    break;
                case nameof(this.LowerStartPos):
                    TransferValueMessage<int> lowerStart = new(this.LowerStartPos);
                    WeakReferenceMessenger.Default.Send(lowerStart, MessageToken.LinkFmpEbLowerStartPos);
                    break;
                case nameof(this.LowerEndPos):
                    TransferValueMessage<int> lowerEnd = new(this.LowerEndPos);
                    WeakReferenceMessenger.Default.Send(lowerEnd, MessageToken.LinkFmpEbLowerEndPos);
                    break;
                // Scale is handled here rather than sent as a message.
                case nameof(this.Scale):
                    //同期的にEdgeBlendingPanelの「位置合わせのサポート」線 のScaleを調整,線同期、調整保存が目的
                    Fmp3DSimEdgeBlendingPanel? fmpEdgeBlendPanel = IntegratedImageAdjust.App.GetService<Fmp3DSimEdgeBlendingPanel>();
                    if (fmpEdgeBlendPanel is not null)
                    {
                        // Resets the scale of the panel's alignment support lines so they follow
                        // the new value.
                        fmpEdgeBlendPanel.ResetScale();
                    }
                    // Stores the scale in the ProjectManager instance, even when no panel was
                    // found.
                    ProjectManager.GetInstance().ManualProjectorAdjustScale = Scale;
                    break;
            }
        }

        /// <summary>
        /// OutputObjIdにより、初期化を行う
        /// ・Objectからデータを取得
        /// ・保持する変数を更新する
        /// </summary>
        public override void UpdateShowData(string strObjId)
        {
            // The `as` cast yields null when the object is missing or is not an FmpOutput, which
            // clears the selected output.
            this._fmpOutput = MasterDataManager.Default.GetObject(strObjId) as FmpOutput;

            // When no output is found, DevicesName keeps its previous text.
            if (_fmpOutput is not null)
            {
                this.DevicesName = _fmpOutput.ObjName;
            }
        }

        /// <summary>
        /// EBにIndividualMarkerのパラメータをセットする
        /// </summary>
        /// <param name="individualMarker"></param>
        public void SetEBIndividualMarker(IIAFmpIndividualMarker individualMarker)
        {

        }

        /// <summary>
        /// EBのVssLineのパラメータをセットする
        /// </summary>
        /// <param name="vssLineMarker">VssLineパラメータ</param>
        public void SetEBVssLineMarker(IIAFmpVssLineMarker vssLineMarker)
        {
        }

        /// <summary>
        /// データのダウンロードを行う
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        public string DownloadData(string filename)
        {
            return string.Empty;
        }

        /// <summary>
        /// アップロードを行う
        /// </summary>
        /// <param name="path"></param>
        public void UploadData(string path)
        {
            // A path that does not exist leaves the device unchanged.
            if (System.IO.File.Exists(path))
            {
                // The controller and output index are both looked up from the selected output's
                // ObjId, so UpdateShowData must have set an output first.
                FmpController? fmpController = this.GetFmpControllerByOutput(this._fmpOutput!.ObjId);
                int fmpIndex = this.GetFmpOutputIndex(this._fmpOutput!.ObjId);

                // When no controller owns this output, the file is not imported.
                if (fmpController is not null)
                {
                    // Passes the output's index and the PNG path to the controller's blend image
                    // import.
                    fmpController.ImportBlendPngFile(fmpIndex, path);
                }
            }
        }
        /// <summary>
        ///     画像ファイルをバイト配列に変換する
        /// </summary>
        /// <param name="strFile">画像ファイルパス</param>
        /// <returns>バイト配列</returns>
        private byte[] GetBytesByImagePath(string strFile)
        {
            byte[] bytes = null;

            // The file is opened read-only and disposed once the bytes are read.
            using (FileStream fs = new FileStream(strFile, FileMode.Open, FileAccess.Read))
            {
                using (BinaryReader bizinReader = new BinaryReader(fs))
                {
                    // Reads the whole file in one call, using the stream length as the byte count.
                    bytes = bizinReader.ReadBytes((int)fs.Length);
                }
            }

            return bytes;
        }

        /// <summary>
        /// Loads the stored edge blending positions into the eight position properties without
        /// broadcasting them.
        /// </summary>
        public void InitEdgeBlendingPos()
        {
            // Raising the flag makes OnPropertyChanged skip its messages while stored values are
            // assigned.
            _isPassiveFlg = true;
            // If the output is unset, or either list is empty, the positions keep their current
            // values.
            if (_fmpOutput is not null && 
                _fmpOutput.FmpAdjustInfoList.Count > 0 &&
                _fmpOutput.FmpAdjustInfoList[0].EbHistory.AdjustDataList.Count > 0)
            {              
                // Only the first adjust info entry and the first data entry in its EB history are
                // used. The cast throws if that entry is not EdgeBlendingAdjustData.
                EdgeBlendingAdjustData eb = (EdgeBlendingAdjustData)_fmpOutput.FmpAdjustInfoList[0].EbHistory.AdjustDataList[0];

                // Location L, T, R and B map to the left, upper, right and lower properties, each
                // split into Start and End.
                LeftStartPos = eb.EbLocationL.Start;
                LeftEndPos = eb.EbLocationL.End;
                UpperStartPos = eb.EbLocationT.Start;
                UpperEndPos = eb.EbLocationT.End;
                RightStartPos = eb.EbLocationR.Start;
                RightEndPos = eb.EbLocationR.End;
                LowerStartPos = eb.EbLocationB.Start;
                LowerEndPos = eb.EbLocationB.End;
            }
            // Cleared again so that later edits by the user are broadcast.
            _isPassiveFlg = false;
        }
    }
#pragma warning restore MVVMTK0045
}
