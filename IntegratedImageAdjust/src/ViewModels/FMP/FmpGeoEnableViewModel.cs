/*
 * Keeps one output's geometry-enable flag in step across three places: the master-data model
 * entry, the hardware through the controller, and other listeners through a messenger broadcast.
 * UpdateShowData must run first for an object id. It resolves the controller and output index,
 * finds or creates the warp adjust entry, and seeds the flag from stored data or from a hardware
 * read. Later changes to IsFmpGeoEnable update a grid panel, broadcast the value, write the
 * hardware mode and store 0 or 1 back into the shared data object.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.Service;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Messager;
using LorviZa.Views.Pages;
using System.ComponentModel;
using System.Linq;
using LorviZa.IntegratedImageAdjust;
using LorviZa.IntegratedImageAdjust;

namespace LorviZa.ViewModels.FMP
{
    public partial class FmpGeoEnableViewModel : BasePageViewModel
    {
        [ObservableProperty]
        private bool _isFmpGeoEnable;

        [ObservableProperty]
        private string _strObjId = "";

        private FmpController _controller = new FmpController();
        /// <summary>
        /// Stays -1 until UpdateShowData resolves an output; while it is negative,
        /// OnPropertyChanged skips the hardware write.
        /// </summary>
        private int _outputIndex = -1;
        private WarpAdjustData _data = new WarpAdjustData();

        public FmpGeoEnableViewModel()
        {
            IsActive = true;
        }

        public override void UpdateShowData(string strObjId)
        {
            StrObjId = strObjId;
            _controller = GetFmpControllerByOutput(strObjId);
            _outputIndex = GetFmpOutputIndex(strObjId);
            // Reset so an id with no FmpOutput does not keep the previous output's data.
            _data = new WarpAdjustData();

            // Model case
            FmpOutput? data = IIAController.Controller.MasterDataManager.Default.GetObject(strObjId) as FmpOutput;
            if (data != null)
            {
                // Guarantees an element at index 0, so the ElementAt(0) calls below do not throw
                // on an empty list.
                if (data.FmpAdjustInfoList.Count == 0)
                {
                    FmpAdjustInformation info = new FmpAdjustInformation();
                    data.FmpAdjustInfoList.Add(info);
                }
                // Only slot 0 of the first adjust info's warp history is read or created here.
                if (data.FmpAdjustInfoList.ElementAt(0).WarpHistoryList[0] == null)
                {
                    data.FmpAdjustInfoList.ElementAt(0).WarpHistoryList[0] = new AdjustHistory();
                }
                bool bfind = false;
                foreach (var item in data.FmpAdjustInfoList.ElementAt(0).WarpHistoryList[0].AdjustDataList)
                {
                    if (item.AdjustDataType == AdjustDataTypes.WarpData)
                    {
                        _data = (WarpAdjustData)item;
                        bfind = true;
                        break;
                    }
                }
                // With no WarpData entry, the fresh object is tagged and added to the list, so the
                // model and this view model share one instance and later writes to _data land in
                // master data.
                if (!bfind)
                {
                    // 初期化
                    _data.AdjustDataType = AdjustDataTypes.WarpData;
                    data.FmpAdjustInfoList.ElementAt(0).WarpHistoryList[0].AdjustDataList.Add(_data);
                }
            }

            // 初期化の場合
            if (_data.IsGeoEnable == -1)
            {
                // Get From Hardware
                var valueSet = _controller.GetGeometoryMode(_outputIndex);
                if (valueSet != null)
                {
                    // Any nonzero hardware index counts as enabled; zero or a null read counts as
                    // disabled. Storing 0 or 1 sends later calls to the else branch.
                    if (valueSet.Value.valueIdx == 0)
                    {
                        IsFmpGeoEnable = false;
                        _data.IsGeoEnable = 0;
                    }
                    else
                    {
                        IsFmpGeoEnable = true;
                        _data.IsGeoEnable = 1;
                    }
                }
                else
                {
                    IsFmpGeoEnable = false;
                    _data.IsGeoEnable = 0;
                }

                // Sent explicitly because a generated setter raises a change only when the value
                // differs, so a value that matches the current one would otherwise not reach
                // listeners.
                TransferValueMessage<bool> valueMsg = new(IsFmpGeoEnable);
                WeakReferenceMessenger.Default.Send(valueMsg, MessageToken.RefreshFmpGeoEnable);
            }
            else
            {
                // ロード時あるいはタブ切り替え時のIntegratedImageAdjustの切り替え済み
                if (_data.IsGeoEnable == 0)
                {
                    IsFmpGeoEnable = false;
                }
                else
                {
                    IsFmpGeoEnable = true;
                }
            }
        }

        /// <summary>
        /// プロパティが変更された時に呼ばれる
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            // Looked up on every property change; a null panel only skips the panel update.
            GeoAdjustGridPanel panel = App.GetService<GeoAdjustGridPanel>();

            if (e.PropertyName == "IsFmpGeoEnable")
            {
                if (panel != null)
                {
                    panel.SetFmpGeoEnable(IsFmpGeoEnable);
                }

                //// Broadcast
                TransferValueMessage<bool> valueMsg = new(IsFmpGeoEnable);
                WeakReferenceMessenger.Default.Send(valueMsg, MessageToken.RefreshFmpGeoEnable);

                if (_outputIndex >= 0)
                {
                    // Disabled writes index 0 and enabled writes 2, so setting the flag to true
                    // sends valueIdx 2, which a later hardware read maps back to enabled.
                    IIAPjCmdValueSet geoSet = default;
                    if (IsFmpGeoEnable == false)
                    {
                        geoSet.valueIdx = 0;
                    }
                    else
                    {
                        geoSet.valueIdx = 2;
                    }
                    _controller.SetGeometoryMode(_outputIndex, geoSet);
                }

                // Stored last, after the broadcast and the hardware write, into the object shared
                // with the model list.
                if (IsFmpGeoEnable)
                {
                    _data.IsGeoEnable = 1;
                }
                else
                {
                    _data.IsGeoEnable = 0;
                }
            }
        }
    }
}
