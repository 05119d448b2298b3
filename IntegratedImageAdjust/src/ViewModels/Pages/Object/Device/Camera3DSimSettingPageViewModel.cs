/*
 * Backs the camera simulation page. It copies the camera's name and inverted lock flag from the
 * master data into bindable properties. It shows a status icon when feature points are enabled and
 * the lowest projector effective-point ratio is under 10. Navigation requests arriving through
 * WeakReferenceMessenger are filtered by ObjectId and raised as NavigationPage events, with a
 * follow-up CameraPageRequestMessage when a segment is given. Name and lock refresh subscriptions
 * come from OnActivated and are removed together by the UnregisterSim token, while the
 * constructor's navigation and status subscriptions stay. UpdateShowData sets FeaturePointEnable
 * before recomputing the icon, which reads it.
 */
using System.Linq;
using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using GarvoLio.Data;
using LorviZa.Model;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Messager;

namespace LorviZa.ViewModels.Pages.Object.Device
{
    /// <summary>
    /// Sim カメラネービゲーション画面
    /// </summary>
    public partial class Camera3DSimSettingPageViewModel : BasePageViewModel
    {
        /// <summary>
        /// カメラ情報
        /// </summary>
        private CameraObject cameraInfo;

        /// <summary>
        /// 特徴位置有効
        /// </summary>

        [ObservableProperty]
        private bool _featurePointEnable = true;

        /// <summary>
        /// 特徴位置結果アイコン
        /// </summary>
        [ObservableProperty]
        private Visibility _statusImageVisibility = Visibility.Hidden;

        /// <summary>
        /// デバイス名
        /// </summary>
        [ObservableProperty]
        private string _devicesName = string.Empty;

        /// <summary>
        /// Simロック
        /// </summary>
        [ObservableProperty]
        private bool _simLock = true;

        /// <summary>
        /// Constructor
        /// </summary>
        public Camera3DSimSettingPageViewModel()
        {
            // A null lookup or a non-camera object makes the `as` cast yield null, and SimLock
            // keeps its initial value.
            CameraObject cameraInfo = IIAController.Controller.MasterDataManager.Default.GetObject(this.ObjectId) as CameraObject;
            if (cameraInfo != null)
            {
                // SimLock is the inverse of the stored Lock flag: a locked camera gives SimLock
                // false.
                this.SimLock = !cameraInfo.Lock;
            }
            // Marks the page active; the name, lock and unregister subscriptions live in
            // OnActivated, apart from the three registered below.
            this.IsActive = true;

            // Navigation broadcasts reach every registered page, so only a message whose ObjectId
            // matches this page acts here.
            WeakReferenceMessenger.Default.Register<NavigateNewPageRequestMessage>(this, (object recipient, NavigateNewPageRequestMessage message) =>
            {
                if (message.ObjectId == ObjectId)
                {
                    this.OnNavigation(message.PageIndex);
                    // A SegmentIndex of 0 or less stops at page navigation; a positive one, e.g.
                    // 2, is also forwarded with this ObjectId in a CameraPageRequestMessage.
                    if (message.SegmentIndex > 0)
                    {
                        CameraPageRequestMessage cameraPageRequestMessage = new CameraPageRequestMessage();
                        cameraPageRequestMessage.ObjectId = message.ObjectId;
                        cameraPageRequestMessage.SegmentIndex = message.SegmentIndex;
                        WeakReferenceMessenger.Default.Send(cameraPageRequestMessage);
                    }
                }
            });

            // This token carries no object id, so every page registered for it raises
            // NavigationPage; the payload must be a decimal integer string, as int.Parse throws on
            // anything else.
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.SimCameraPageOnNavigationItem, (o, m) => { this.OnNavigation(int.Parse(m)); });

            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.UpdateCameraStatus, (o, m) =>
            {
                // The UpdateCameraStatus payload is an object id; only the page with that id
                // recomputes its icon.
                if (m == this.ObjectId)
                {
                    this.UpdateStatusMark();
                }
            });
            this.UpadataDivicesName();
        }

        /// <summary>
        /// ナビゲーションページ選択イベント
        /// </summary>
        public event System.EventHandler<int> NavigationPage;

        /// <summary>
        /// ナビゲーションページ選択通知
        /// </summary>
        /// <param name="index">選択ページ</param>
        private void OnNavigation(int index)
        {
            this.NavigationPage?.Invoke(this, index);
        }

        /// <summary>
        /// Activeになった時
        /// </summary>
        protected override void OnActivated()
        {
            base.OnActivated();

            // The handlers ignore the payload, so any broadcast on these tokens refreshes this
            // page from its own ObjectId.
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.UpdateDeviceName, (o, m) => { this.UpadataDivicesName(); });
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.UpdateDeviceLockSim, (o, m) => { this.UpadataDivicesLock(); });

            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.UnregisterSim, (o, m) => { this.UnregisterSim(); });
        }

        /// <summary>
        /// Unregister
        /// </summary>
        protected void UnregisterSim()
        {
            // Removes just the three tokens added in OnActivated; the constructor's navigation and
            // status subscriptions stay registered.
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.UpdateDeviceName);
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.UpdateDeviceLockSim);
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.UnregisterSim);
        }

        /// <summary>
        /// Divicesの名前更新
        /// </summary>
        private void UpadataDivicesName()
        {
            // Unlike the constructor's as cast, this direct cast throws if the id resolves to a
            // non-camera object; a null lookup leaves DevicesName unchanged.
            CameraObject information = (CameraObject)IIAController.Controller.MasterDataManager.Default.GetObject(this.ObjectId);
            if (information != null)
            {
                this.DevicesName = information.ObjName;
            }
        }

        /// <summary>
        /// Divicesロック
        /// </summary>
        private void UpadataDivicesLock()
        {
            CameraObject information = (CameraObject)IIAController.Controller.MasterDataManager.Default.GetObject(this.ObjectId);
            if (information == null)
            {
                return;
            }

            this.SimLock = ! information.Lock;
        }

        /// <summary>
        /// データの初期化をする
        /// </summary>
        /// <param name="strObjId">strObjId</param>
        public override void UpdateShowData(string strObjId)
        {
            base.UpdateShowData(strObjId);
            var result = IIAController.Controller.MasterDataManager.Default.GetSimContentAreasByCameraId(strObjId);
            if (result == null)
            {
                this.FeaturePointEnable = false;
            }
            else
            {
                // The flag comes from the first camera layout entry whose CameraID equals this
                // page's ObjectId.
                this.FeaturePointEnable = result.CamLayoutInfo.CamLayoutList.FirstOrDefault(item => item.CameraID.Equals(this.ObjectId)).FeaturePointEnable;
            }

            // Runs after FeaturePointEnable is set because the icon check reads it.
            this.UpdateStatusMark();
        }

        /// <summary>
        /// 　特徴位置判定結果を取得
        /// </summary>
        /// <param name="cameraId">カメラID</param>
        /// <returns>重なり面積最小の値</returns>
        private double GetDetectGridResult(string cameraId)
        {
            double result = 0;
            // 999 starts above every accepted ratio, so the loop keeps the smallest
            // EffectivePointRatio across the projector layouts.
            double effectivepoint = 999;
            var content = IIAController.Controller.MasterDataManager.Default.GetSimContentAreasByCameraId(cameraId);
            if (content != null)
            {
                foreach (var item in content.PjLayoutInfo.PjLayoutList)
                {
                    if (effectivepoint > item.EffectivePointRatio)
                    {
                        effectivepoint = item.EffectivePointRatio;
                    }
                }
            }

            // Only a minimum of 100 or less is returned, otherwise 0. Example: ratios 45, 8, 120
            // give 8. Ratios all above 100, no layouts, or no content area give 0.
            if (effectivepoint <= 100)
            {
                result = effectivepoint;
            }

            return result;
        }

        /// <summary>
        ///  アイコンを更新
        /// </summary>
        private void UpdateStatusMark()
        {
            double evr = this.GetDetectGridResult(this.ObjectId);
            // Example: a minimum ratio of 8 shows the icon and 12 hides it. A result of 0 also
            // counts as below 10, so it shows the icon when feature points are enabled.
            if (this.FeaturePointEnable && evr < 10)
            {
                this.StatusImageVisibility = Visibility.Visible;
            }
            else
            {
                this.StatusImageVisibility = Visibility.Hidden;
            }
        }
    }
}
