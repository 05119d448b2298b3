/*
 * Backs a projector's edge-blending panel in the 3D simulator. It holds a start and end position
 * for each of the four blend edges and sends each edge change on its own messenger token. When it
 * loads values from the projector's first edge-blending history entry, a flag stops those
 * assignments from being sent back out. FlipX, FlipY and Scale are combined into ScaleX and
 * ScaleY. UpdateShowData must run first to pick the projector, because the lock refresh, upload
 * and initialisation all read that object.
 */
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using IIAController.Controller;
using LorviZa.Controller;
using LorviZa.IntegratedImageAdjust;
using LorviZa.Model;
using LorviZa.Service;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Messager;
using LorviZa.Views.Pages.Object.Device;
using LorviZa.Views.Windows;

namespace LorviZa.ViewModels.Pages.Object.Device
{
    public partial class Projector3DSimEdgeBlendingPanelViewModel : BasePageViewModel
    {
        /// <summary>
        /// Each edge has a Start and End pair; Left, Upper, Right and Lower map to EbLocationL, T,
        /// R and B when loaded in InitEdgeBlendingPos.
        /// </summary>
        [ObservableProperty] private int _leftStartPos;
        [ObservableProperty] private int _leftEndPos;
        [ObservableProperty] private int _upperStartPos;
        [ObservableProperty] private int _upperEndPos;
        [ObservableProperty] private int _rightStartPos;
        [ObservableProperty] private int _rightEndPos;
        [ObservableProperty] private int _lowerStartPos;
        [ObservableProperty] private int _lowerEndPos;
        [ObservableProperty] private int _flipAngle;

        [ObservableProperty] private double _flipCenterX;
        [ObservableProperty] private double _flipCenterY;
        /// <summary>
        /// These start at 1, not FlipX * Scale (0.25), and stay there until a FlipX, FlipY or Scale
        /// setter runs.
        /// </summary>
        [ObservableProperty] private double _scaleX = 1;
        [ObservableProperty] private double _scaleY = 1;
        [ObservableProperty] private Visibility _titleVisibility;

        /// <summary>
        /// Acts as a sign multiplier for the horizontal axis. For example, with FlipX -1 and Scale
        /// 0.5, ScaleX becomes -0.5.
        /// </summary>
        public double FlipX
        {
            get => flipX;
            set
            {
                // プロパティ変更通知を状態の保持と更新を同時に行う
                SetProperty(ref flipX, value);
                // This runs even when SetProperty finds no change, so ScaleX is recomputed on
                // every assignment.
                ScaleX = FlipX * Scale; //Propertyの変更値でX座標反転とスケールを適用
            }
        }

        public double FlipY
        {
            get => flipY;
            set
            {
                SetProperty(ref flipY, value);
                ScaleY = FlipY * Scale; //Propertyの変更値でY座標反転とスケールを適用
            }
        }

        /// <summary>
        /// Updates both axes, and its change notification also reaches the Scale case in
        /// OnPropertyChanged.
        /// </summary>
        public double Scale
        {
            get => scale;
            set
            {
                SetProperty(ref scale, value);
                ScaleX = FlipX * Scale;
                ScaleY = FlipY * Scale;
            }
        }

        /// <summary>
        /// Backing fields for the hand-written properties above; 1.0 means not flipped.
        /// </summary>
        private double flipX = 1.0;
        private double flipY = 1.0;
        private double scale = 0.25;

        [ObservableProperty] private string _devicesName = "";
        [ObservableProperty] private bool _simLock = true;

        private ProjectorObject? _projectorObject;
        private int _imageIndex = 0;

        /// <summary>
        ///     EBの調整値が変更されたときにマニュアルモードに移行するかのフラグ
        /// </summary>
        private bool _isPassiveFlg = false;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public Projector3DSimEdgeBlendingPanelViewModel()
        {
            // Setting IsActive runs OnActivated, so the lock-update registration exists from
            // construction.
            IsActive = true;
        }

        /// <summary>
        /// アクティブ化
        /// </summary>
        protected override void OnActivated()
        {
            base.OnActivated();

            // The message payload is ignored; the handler only re-reads the lock flag from the
            // current projector.
            WeakReferenceMessenger.Default.Register<object, string, string>(this, MessageToken.UpdateDeviceLockSim,
                (o, m) => { UpadataDivicesLock(); });

            return;
        }

        protected override void OnDeactivated()
        {
            // Unregisters with the same token so messages stop reaching a deactivated instance.
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.UpdateDeviceLockSim);
        }

        /// <summary>
        /// Runs for every property change, including generated ones such as SimLock. Only the eight
        /// edge positions and Scale have side effects; flip changes are not forwarded.
        /// </summary>
        protected override void OnPropertyChanged(PropertyChangedEventArgs? e)
        {
            base.OnPropertyChanged(e);

            // Set only while InitEdgeBlendingPos copies stored values, so loading does not send
            // them back out as edits.
            if (_isPassiveFlg)
            {
                return;
            }

            switch (e?.PropertyName)
            {
                // Each edge position is sent on its own token, so a receiver learns which edge
                // changed from the token alone.
                case nameof(LeftStartPos):
                {
                    var message = new TransferValueMessage<int>(LeftStartPos);
                    WeakReferenceMessenger.Default.Send(message, MessageToken.LinkFmpEbLeftStartPos);
                }
                    break;
                case nameof(LeftEndPos):
                {
                    var message = new TransferValueMessage<int>(LeftEndPos);
                    WeakReferenceMessenger.Default.Send(message, MessageToken.LinkFmpEbLeftEndPos);
                }
                    break;
                case nameof(UpperStartPos):
                {
                    var message = new TransferValueMessage<int>(UpperStartPos);
                    WeakReferenceMessenger.Default.Send(message, MessageToken.LinkFmpEbUpperStartPos);
                }
                    break;
                case nameof(UpperEndPos):
                {
                    var message = new TransferValueMessage<int>(UpperEndPos);
                    WeakReferenceMessenger.Default.Send(message, MessageToken.LinkFmpEbUpperEndPos);
                }
                    break;
                case nameof(RightStartPos):
                {
                    var message = new TransferValueMessage<int>(RightStartPos);
                    WeakReferenceMessenger.Default.Send(message, MessageToken.LinkFmpEbRightStartPos);
                }
                    break;
                case nameof(RightEndPos):
                {
                    var message = new TransferValueMessage<int>(RightEndPos);
                    WeakReferenceMessenger.Default.Send(message, MessageToken.LinkFmpEbRigntEndPos);
                }
                    break;
                case nameof(LowerStartPos):
                {
                    var message = new TransferValueMessage<int>(LowerStartPos);
                    WeakReferenceMessenger.Default.Send(message, MessageToken.LinkFmpEbLowerStartPos);
                }
                    break;
                case nameof(LowerEndPos):
                {
                    var message = new TransferValueMessage<int>(LowerEndPos);
                    WeakReferenceMessenger.Default.Send(message, MessageToken.LinkFmpEbLowerEndPos);
                }
                    break;
                // A Scale change resets the panel view's scale, if the service resolves one, and
                // stores the value in the project manager.
                case nameof(Scale):
                {
                    var panel = App.GetService<Projector3DSimEdgeBlendingPanel>();
                    if (panel != null)
                    {
                        panel.ResetScale();
                    }

                    ProjectManager.GetInstance().ManualProjectorAdjustScale = Scale;
                }
                    break;
            }
        }

        /// <summary>
        ///     Device一覧表示時に現在のデバイス情報を更新
        /// </summary>
        /// <param name="strObjId"></param>
        public override void UpdateShowData(string strObjId)
        {
            // The "as" cast gives null for a missing or non-projector object. DevicesName then
            // keeps its previous text.
            _projectorObject = MasterDataManager.Default.GetObject(strObjId) as ProjectorObject;
            if (_projectorObject != null)
            {
                DevicesName = _projectorObject.ObjName;
            }
        }

        /// <summary>
        ///     デバイス情報のデータ更新
        /// </summary>
        public void UpadataDivicesLock()
        {
            // Until UpdateShowData selects a projector, lock messages leave SimLock at its default
            // of true.
            if (_projectorObject == null)
            {
                return;
            }

            // Copies the lock state from the projector object into SimLock.
            SimLock = _projectorObject.Lock;
        }

        /// <summary>
        ///     実機のコマンドをシュミレータのマーカーに設定
        /// </summary>
        public void SetEBIndividualMarker(IIAFmpIndividualMarker individualMarker)
        {
        }

        /// <summary>
        ///     実機のコマンドをシュミレータのマーカーに設定
        /// </summary>
        public void SetEBVssLineMarker(IIAFmpVssLineMarker vssLineMarker)
        {
        }

        /// <summary>
        /// プロジェクターからAdjustDataをファイルにエクスポート
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        public string DownloadData(string filename)
        {
            return string.Empty;
        }

        /// <summary>
        /// ファイルをプロジェクターにアップデート
        /// </summary>
        /// <param name="path"></param>
        public void UploadData(string path)
        {
            // Looks up the controller by the projector's ObjId, which is null when no projector is
            // selected. If the result is not a ProjectorController, nothing is imported.
            if (ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController,
                    _projectorObject?.ObjId) is ProjectorController projectorController)
            {
                projectorController.ImportBlendPngFile(path);
            }
        }

        /// <summary>
        /// Reads the whole file into memory in one call; the file is opened read-only.
        /// </summary>
        private byte[] GetBytesByImagePath(string strFile)
        {
            byte[] img = null;
            using (FileStream sFs = new FileStream(strFile, FileMode.Open, FileAccess.Read))
            {
                using (BinaryReader sReader = new BinaryReader(sFs))
                {
                    // The stream length sets how many bytes to request, so the array holds the
                    // full file.
                    img = sReader.ReadBytes((int)sFs.Length);
                }
            }

            return img;
        }

        /// <summary>
        /// EgdeBlending初期化
        /// </summary>
        public void InitEdgeBlendingPos()
        {
            // Raise the passive flag before assigning, so none of the eight assignments below
            // sends a message.
            _isPassiveFlg = true;
            // Only the first entry of the history list is read; an empty list leaves the current
            // positions unchanged.
            if (_projectorObject != null && _projectorObject.AdjustInfo.EbHistory.AdjustDataList.Count > 0)
            {
                //ビューにEB調整値に反映
                var ebData = (EdgeBlendingAdjustData)_projectorObject.AdjustInfo.EbHistory.AdjustDataList[0];
                LeftStartPos = ebData.EbLocationL.Start;
                LeftEndPos = ebData.EbLocationL.End;
                UpperStartPos = ebData.EbLocationT.Start;
                UpperEndPos = ebData.EbLocationT.End;
                RightStartPos = ebData.EbLocationR.Start;
                RightEndPos = ebData.EbLocationR.End;
                LowerStartPos = ebData.EbLocationB.Start;
                LowerEndPos = ebData.EbLocationB.End;
            }

            // Cleared so that later edits made by the user are sent again.
            _isPassiveFlg = false;
        }
    }
}
