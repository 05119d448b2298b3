/*
 * Holds the state behind the FMP edge-blending panel and moves edge-blend mask data between that
 * panel, the FMP controller and local files. The eight edge positions are observable values, and
 * each change is broadcast on its own messenger token from OnPropertyChanged. Scale and the two
 * flip multipliers combine into ScaleX and ScaleY, and a Scale change also resizes the panel and
 * is stored on the project manager. UpdateShowData picks the controller, output index and output
 * object from an output id. The marker, download and upload calls then act on whatever
 * UpdateShowData last stored.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.Service;
using LorviZa.Views.Pages.FMP;
using System.IO;
using System.Linq;
using System.Windows;
using System;
using LorviZa.ViewModels.Common;
using LorviZa.IntegratedImageAdjust;
using LorviZa.ViewModels.Messager;

namespace LorviZa.ViewModels.FMP
{
    public partial class FmpEdgeBlendingPanelViewModel : BasePageViewModel
    {
        /// <summary>
        /// ScaleX
        /// </summary>
        [ObservableProperty]
        private double _scaleX = 1.0;

        /// <summary>
        /// ScaleY
        /// </summary>
        [ObservableProperty]
        private double _scaleY = 1.0;

        /// <summary>
        /// Start and end positions for the left, upper, right and lower blend regions;
        /// OnPropertyChanged forwards every change of these eight values to listeners through the
        /// messenger.
        /// </summary>
        [ObservableProperty]
        private int _leftStartPos;
        [ObservableProperty]
        private int _leftEndPos;
        [ObservableProperty]
        private int _upperStartPos;
        [ObservableProperty]
        private int _upperEndPos;
        [ObservableProperty]
        private int _rightStartPos;
        [ObservableProperty]
        private int _rightEndPos;
        [ObservableProperty]
        private int _lowerStartPos;
        [ObservableProperty]
        private int _lowerEndPos;
        [ObservableProperty]
        private int _flipAngle;
        [ObservableProperty]
        private double _flipCenterX;
        [ObservableProperty]
        private double _flipCenterY;
        [ObservableProperty]
        private bool _undoEnable;
        [ObservableProperty]
        private bool _redoEnable;
        [ObservableProperty]
        private bool _revertEnable;

        /// <summary>
        /// Flip multiplier for the horizontal axis; it is kept apart from Scale so that either can
        /// change without losing the other.
        /// </summary>
        private double flipX = 1.0;
        public double FlipX
        {
            get { return flipX; }
            set
            {
                SetProperty(ref flipX, value);
                // Recomputed even when SetProperty reports no change; e.g. FlipX -1 with the
                // default Scale 0.25 gives ScaleX -0.25.
                ScaleX = FlipX * Scale;
            }
        }

        private double flipY = 1.0;
        public double FlipY
        {
            get { return flipY; }
            set
            {
                SetProperty(ref flipY, value);
                ScaleY = FlipY * Scale;
            }
        }

        /// <summary>
        /// ScaleX and ScaleY start at 1.0 and take the product with this 0.25 only once Scale or a
        /// flip is assigned.
        /// </summary>
        private double scale = 0.25;
        public double Scale
        {
            get { return scale; }
            set
            {
                // Both axes are refreshed here, because Scale feeds ScaleX and ScaleY alike.
                SetProperty(ref scale, value);
                ScaleX = FlipX * Scale;
                ScaleY = FlipY * Scale;
            }
        }




        /// <summary>
        /// choosed Fmp controller
        /// </summary>
        private FmpController _controller = new FmpController();

        /// <summary>
        /// choosed FmpOutput Index
        /// </summary>
        private int _outputIndex;

        /// <summary>
        /// choosed FmpOutput
        /// </summary>
        private FmpOutput _fmpOutputObject;

        /// <summary>
        /// choosed Image Index
        /// </summary>
        private int _imageIndex;

        public FmpEdgeBlendingPanelViewModel()
        {
            this.IsActive = true;
        }

        /// <summary>
        /// OnPropertyChanged
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPropertyChanged(System.ComponentModel.PropertyChangedEventArgs e)
        {
            // The base call runs first, so bound listeners see the change before any message is
            // sent or the panel is rescaled.
            base.OnPropertyChanged(e);
            // Only the edge positions and Scale are handled here; ScaleX, ScaleY, flips and the
            // enable flags also pass through this method but fall to the default case.
            switch (e.PropertyName)
            {
                case nameof(LeftStartPos):
                    // Each position is sent as a TransferValueMessage with its own token, so each
                    // receiver is addressed only by that token.
                    var leftStartPosMsg = new TransferValueMessage<int>(this.LeftStartPos);
                    WeakReferenceMessenger.Default.Send(leftStartPosMsg, MessageToken.LinkFmpEbLeftStartPos);
                    break;
                case nameof(LeftEndPos):
                    var leftEndPosMsg = new TransferValueMessage<int>(this.LeftEndPos);
                    WeakReferenceMessenger.Default.Send(leftEndPosMsg, MessageToken.LinkFmpEbLeftEndPos);
                    break;
                case nameof(UpperStartPos):
                    var upperStartPosMsg = new TransferValueMessage<int>(this.UpperStartPos);
                    WeakReferenceMessenger.Default.Send(upperStartPosMsg, MessageToken.LinkFmpEbUpperStartPos);
                    break;
                case nameof(UpperEndPos):
                    var upperEndPosMsg = new TransferValueMessage<int>(this.UpperEndPos);
                    WeakReferenceMessenger.Default.Send(upperEndPosMsg, MessageToken.LinkFmpEbUpperEndPos);
                    break;
                case nameof(RightStartPos):
                    var rightStartPosMsg = new TransferValueMessage<int>(this.RightStartPos);
                    WeakReferenceMessenger.Default.Send(rightStartPosMsg, MessageToken.LinkFmpEbRightStartPos);
                    break;
                case nameof(RightEndPos):
                    var rightEndPosMsg = new TransferValueMessage<int>(this.RightEndPos);
                    WeakReferenceMessenger.Default.Send(rightEndPosMsg, MessageToken.LinkFmpEbRigntEndPos);
                    break;
                case nameof(LowerStartPos):
                    var lowerStartPosMsg = new TransferValueMessage<int>(this.LowerStartPos);
                    WeakReferenceMessenger.Default.Send(lowerStartPosMsg, MessageToken.LinkFmpEbLowerStartPos);
                    break;
                case nameof(LowerEndPos):
                    var lowerEndPosMsg = new TransferValueMessage<int>(this.LowerEndPos);
                    WeakReferenceMessenger.Default.Send(lowerEndPosMsg, MessageToken.LinkFmpEbLowerEndPos);
                    break;
                case nameof(Scale):
                    // The panel is resolved from the service container and may be absent, so
                    // ResetScale is skipped in that case, but the project manager is still
                    // updated.
                    var panel  = App.GetService<FmpEdgeBlendingPanel>();
                    panel?.ResetScale(Scale);
                    Controller.ProjectManager.GetInstance().ManualAdjustScale = Scale;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// UpdateShowData
        /// </summary>
        /// <param name="strObjId"></param>
        public override void UpdateShowData(string strObjId)
        {
            // Get FmpController by FmpOutput ObjId
            _controller = GetFmpControllerByOutput(strObjId);
            // Get FmpOutput index by FmpOutput ObjId
            _outputIndex = GetFmpOutputIndex(strObjId);
            // Get FmpOutput object by FmpOutput ObjId
            _fmpOutputObject = IIAController.Controller.MasterDataManager.Default.GetObject(strObjId) as FmpOutput;
        }

        /// <summary>
        /// Set EB White Balance individual marker
        /// </summary>
        /// <param name="individualMarker">individual marker</param>
        public void SetEBIndividualMarker(IIAFmpIndividualMarker individualMarker)
        {
            // Applied to the output picked by the last UpdateShowData; before that call, the
            // default controller and index 0 are used.
            _controller.SetEBIndividualMarker(_outputIndex, individualMarker);
        }

        /// <summary>
        /// Set EB White Balance VSS Line marker
        /// </summary>
        /// <param name="vssLineMarker">VSS Line marker</param>
        public void SetEBVssLineMarker(IIAFmpVssLineMarker vssLineMarker)
        {
            _controller.SetEBVssLineMarker(_outputIndex, vssLineMarker);
        }

        /// <summary>
        /// Download data from FMP
        /// </summary>
        /// <param name="filename"> File name</param>
        /// <returns> File path </returns>
        public String DownloadData(String filename)
        {
            // This instance is replaced by the result of the download on the next statement.
            IIAFmpCgiContent iiaFmpCgiContent = new IIAFmpCgiContent();

            // Download settings from FMP
            iiaFmpCgiContent = _controller.DownloadData(_outputIndex, (int)FmpCgiDataTypes.EBMaskFile);

            // Write data to stream
            String filePath = String.Empty;
            // A null result or an empty data list writes no file and returns String.Empty, so
            // callers must check for an empty path.
            if (null != iiaFmpCgiContent && iiaFmpCgiContent.FmpCgiDataList.Count() > 0)
            {
                // The workspace path and filename are joined as plain strings, so the workspace
                // value must already end with a separator.
                filePath = ProjectManager.GetInstance().GetFmpSpace(_fmpOutputObject) + filename;
                if (File.Exists(filePath))
                {
                    // An existing file of that name is removed first, so the written file holds
                    // only the downloaded bytes.
                    File.Delete(filePath);
                }

                // Only the first data item of the response is written, whatever the list holds
                // beyond it.
                using (MemoryStream memStrm = new MemoryStream(iiaFmpCgiContent.FmpCgiDataList[0].Data)) 
                {
                    using (var fs = File.Create(filePath))
                    {
                        memStrm.CopyTo(fs);
                    }
                }
            }

            return filePath;
        }

        /// <summary>
        /// Upload data to FMP
        /// </summary>
        /// <param name="path"> File path </param>
        public void UploadData(String path)
        {
            // A missing file sends nothing and gives no sign of it to the caller.
            if (File.Exists(path))
            {
                byte[] fmpSetting = GetBytesByImagePath(path);

                IIAFmpCgiContent iiaFmpCgiContent = new IIAFmpCgiContent();
                IIAFmpCgiData iiaFmpCgiData = new IIAFmpCgiData();
                // The upload is tagged with the same EB mask type that DownloadData requests, so a
                // downloaded file can be sent back unchanged.
                iiaFmpCgiData.DataType = FmpCgiDataTypes.EBMaskFile;
                iiaFmpCgiData.Data = fmpSetting;
                iiaFmpCgiContent.FmpCgiDataList.Add(iiaFmpCgiData);
                // Upload settings to FMP
                _controller.UploadData(_outputIndex, iiaFmpCgiContent);
            }
        }

        /// <summary>
        /// Reads the whole file into one array for UploadData, with the read-only handle closed by
        /// the using blocks.
        /// </summary>
        private byte[] GetBytesByImagePath(string strFile)
        {
            byte[] buffer = null;
            using (FileStream fs = new FileStream(strFile, FileMode.Open, FileAccess.Read))
            {
                using (BinaryReader binReader = new BinaryReader(fs))
                {
                    // ReadBytes returns fewer bytes than requested if the stream ends early, so
                    // the array length follows what was actually read.
                    buffer = binReader.ReadBytes((Int32)fs.Length);
                }
            }
            return buffer;
        }



    }
}
