/*
 * Builds the camera list for the auto-adjust result page. On construction it looks up the selected
 * contents by the page's ObjectId and creates one CameraLayoutViewModel per camera layout entry,
 * holding that camera's name and its position in the layout list. A private helper decodes an
 * image file into an in-memory BitmapImage, the same type as each camera's result image.
 * Activation and deactivation only pass through to the base page.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using LorviZa.Model;
using LorviZa.ViewModels.Common;
using System.IO;
using System.Windows.Media.Imaging;
using System;
using System.Windows;
using System.Runtime.CompilerServices;

namespace LorviZa.ViewModels.Contents
{
    public partial class ContentsProjectorDeviceAutoAdjustResultViewModel : BasePageViewModel
    {
        private ContentsOutlineObject contents;

        /// <summary>
        /// カメラリスト
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<CameraLayoutViewModel> _cameraList = new ObservableCollection<CameraLayoutViewModel>();

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ContentsProjectorDeviceAutoAdjustResultViewModel()
        {
            // Emptying the list first keeps it to exactly the entries added below.
            this.CameraList.Clear();
            // The content area shown in the right panel (ObjectId is set by the base constructor).
            this.Contents = IIAController.Controller.MasterDataManager.Default.GetObject(this.ObjectId) as ContentsOutlineObject;
            // If the ObjectId does not resolve to a ContentsOutlineObject, the as-cast yields null
            // and the list stays empty.
            if (this.Contents != null)
            {
                for (int i = 0; i < this.Contents.CamLayoutInfo.CamLayoutList.Count; i++)
                {
                    // Each layout entry yields one item, so the third entry in CamLayoutList gets
                    // Index 2.
                    CameraLayoutViewModel camera = new CameraLayoutViewModel();
                    //カメラ名
                    CameraObject cameraObject = (CameraObject)IIAController.Controller.MasterDataManager.Default.GetObject(this.Contents.CamLayoutInfo.CamLayoutList[i].CameraID);
                    // The direct cast above throws if the camera ID resolves to an object of
                    // another type, instead of skipping the entry.
                    camera.CameraName = cameraObject.ObjName;
                    camera.Index = i;

                    //リストに追加
                    this.CameraList.Add(camera);
                }
            }
        }

        /// <summary>
        /// 選択しているコンテンツ
        /// </summary>
        public ContentsOutlineObject? Contents
        {
            get { return contents; }
            set { this.contents = value; }
        }

        /// <summary>
        /// 画像の読み込み
        /// </summary>
        /// <param name="imagePath"></param>
        /// <returns></returns>
        private BitmapImage LoadImage(string imagePath)
        {
            BitmapImage imagePaths = new BitmapImage();

            // The file is opened read-only, and FileStream throws if it does not exist.
            using (var stream = new FileStream(imagePath, FileMode.Open, FileAccess.Read))
            {
                imagePaths.BeginInit();
                imagePaths.StreamSource = stream;
                // OnLoad makes EndInit read the whole stream into memory, so the bitmap stays
                // usable after the using block disposes the stream.
                imagePaths.CacheOption = BitmapCacheOption.OnLoad;
                imagePaths.EndInit();
            }

            return imagePaths;
        }

        /// <summary>
        /// カレントページになったときに呼ばれる
        /// </summary>
        protected override void OnActivated()
        {
            base.OnActivated();
        }

        /// <summary>
        /// カレントページではなくなったときに呼ばれる
        /// </summary>
        protected override void OnDeactivated()
        {
            base.OnDeactivated();
        }
    }

    /// <summary>
    /// カメラの情報を保持するクラス
    /// </summary>
    public partial class CameraLayoutViewModel : BasePageViewModel
    {
        /// <summary>
        /// カメラの名称
        /// </summary>
        [ObservableProperty] public string _cameraName = string.Empty;

        /// <summary>
        /// カメラのリザルト画像
        /// </summary>
        [ObservableProperty] public BitmapImage _resultImage;

        private int index;

        /// <summary>
        /// Holds the camera's position in the contents' layout list, as set by the page view model.
        /// </summary>
        public int Index
        {
            get { return index; }
            set { index = value; }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public CameraLayoutViewModel()
        {
        }
    }
}
