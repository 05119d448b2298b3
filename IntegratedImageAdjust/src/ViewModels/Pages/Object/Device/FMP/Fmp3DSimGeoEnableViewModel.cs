/*
 * Shows and edits one on/off geometry flag for a 3D FMP output object. UpdateShowData looks the
 * object up, makes sure its first adjust information and first warp history exist, and binds _data
 * to the warp entry in that history. If there is no such entry, it creates one and adds it. The
 * flag is kept on _data as an int, while the page exposes a bool. OnPropertyChanged copies the
 * bool back into _data, broadcasts it and passes it to the grid panel, so UpdateShowData must run
 * first for edits to reach the stored history.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using IIAController.Controller;
using LorviZa.IntegratedImageAdjust;
using LorviZa.Model;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Messager;
using LorviZa.Views.Pages.Object.Device.FMP;
using System.Linq;
using System.Windows;
using Wpf.Ui.Controls;

namespace LorviZa.ViewModels.Pages.Object.Device.FMP
{
    /// <summary>
    /// Fmp3DSimGeoEnableViewModel
    /// </summary>
    public partial class Fmp3DSimGeoEnableViewModel : BasePageViewModel
    {
        #region FIELD
        /// <summary>
        /// Page-side flag; every change to it, from the view or from UpdateShowData, goes through
        /// OnPropertyChanged, which writes 1 or 0 into _data.
        /// </summary>
        [ObservableProperty]
        private bool _isGeoEnable;

        /// <summary>
        /// 対象オブジェクトID
        /// </summary>
        [ObservableProperty]
        private string _strObjId = "";

        /// <summary>
        /// 保存日時
        /// </summary>
        [ObservableProperty]
        private string _savedTime = "";

        /// <summary>
        /// 保存先のインデックス値
        /// </summary>
        [ObservableProperty]
        private int _saveInIndex;

        /// <summary>
        /// 保存先の表示状態
        /// </summary>
        [ObservableProperty]
        private Visibility _saveInVisibility = Visibility.Collapsed;

        /// <summary>
        /// DeviceJust傾き補正変換履歴（編集操作画面用）
        /// </summary>
        private WarpAdjustData _data = new();

        #endregion

        #region CONSTRUCTOR

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public Fmp3DSimGeoEnableViewModel()
        {
            IsActive = true;
        }

        #endregion

        #region EVENT

        /// <summary>
        /// Sim情報更新（編集中ときは都度呼び出し、矩形編集時）
        /// </summary>
        /// <param name="strObjId">オブジェクトID</param>
        public override void UpdateShowData(string strObjId)
        {
            StrObjId = strObjId;
            BaseObject? st = MasterDataManager.Default.GetObject(strObjId);
            // Only 3D FmpOutput objects are handled; for any other object the page keeps its
            // previous flag and _data.
            if (st is FmpOutput
                && st!.Is3DObject)
            {
                //デフォルト対応
                FmpOutput? fp = MasterDataManager.Default.GetObject(strObjId) as FmpOutput;
                if (null != fp)
                {
                    // 初期化されてない場合、追加する
                    if (fp.FmpAdjustInfoList.Count == 0)
                    {
                        FmpAdjustInformation newInfo = new();
                        fp.FmpAdjustInfoList.Add(newInfo);
                    }

                    // Slot 0 is indexed directly, so WarpHistoryList must already hold at least
                    // one slot; only a null slot is filled here.
                    if (fp.FmpAdjustInfoList.ElementAt(0).WarpHistoryList[0] == null)
                    {
                        fp.FmpAdjustInfoList.ElementAt(0).WarpHistoryList[0] = new AdjustHistory();
                    }
                    bool hasAdd = false;
                    // Only the first WarpData entry is used; any later ones are ignored.
                    foreach (AdjustData adjData in fp.FmpAdjustInfoList.ElementAt(0).WarpHistoryList[0].AdjustDataList)
                    {
                        if (adjData.AdjustDataType == AdjustDataTypes.WarpData)
                        {
                            _data = (WarpAdjustData)adjData;
                            hasAdd = true;
                            break;
                        }
                    }

                    // When no Warp entry exists, a new _data is added to the history, so the stored
                    // data and this page share one instance.
                    if (!hasAdd)
                    {
                        _data = new WarpAdjustData();
                        _data.AdjustDataType = AdjustDataTypes.WarpData;
                        fp.FmpAdjustInfoList.ElementAt(0).WarpHistoryList[0].AdjustDataList.Add(_data);
                    }
                }

                // A value of -1 is shown as disabled and rewritten to 0. The explicit write is
                // needed because the generated setter raises a change only when the bool actually
                // changes; if IsGeoEnable was already false, nothing else would reset _data.
                if (_data.IsGeoEnable == -1)
                {
                    IsGeoEnable = false;
                    _data.IsGeoEnable = 0;
                    return;
                }

                // Any other nonzero value, such as 1, shows as enabled.
                if (_data.IsGeoEnable == 0)
                {
                    IsGeoEnable = false;
                }
                else
                {
                    IsGeoEnable = true;
                }
            }
        }

        #endregion

        #region PRIVATE_METHOD 

        /// <summary>
        /// プロパティ値変更時発行
        /// </summary>
        /// <param name="e">e</param>
        protected override void OnPropertyChanged(System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            // The panel is resolved on every property change, before the name is checked, and may
            // be null.
            Fmp3DSimGeoAdjustGridPanel? fmp3DSimGeoAdjustGridPanel = App.GetService<Fmp3DSimGeoAdjustGridPanel>();
            switch (e.PropertyName)
            {
                case nameof(IsGeoEnable):
                    {
                        TransferValueMessage<bool> messageToken = new(IsGeoEnable);
                        // Listeners are notified before the panel and _data are updated.
                        WeakReferenceMessenger.Default.Send(messageToken, MessageToken.RefreshFmpGeoEnable);  // Repeat 再描画 
                        if (fmp3DSimGeoAdjustGridPanel != null)
                        {
                            fmp3DSimGeoAdjustGridPanel.SetFmpGeoEnable(IsGeoEnable);
                        }

                        // Keeps the stored warp data in step with the page: true becomes 1 and
                        // false becomes 0.
                        if (IsGeoEnable == true)
                        {
                            _data.IsGeoEnable = 1;
                        }
                        else
                        {
                            _data.IsGeoEnable = 0;
                        }
                    }
                    break;

                // SaveInIndex changes are matched here but trigger no action.
                case nameof(SaveInIndex):

                    break;

            }
        }

        #endregion
    }
}
