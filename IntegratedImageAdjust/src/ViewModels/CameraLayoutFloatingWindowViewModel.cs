/*
 * A view model for a floating camera-layout window. It receives messages through
 * WeakReferenceMessenger and fills a collection of ExposureInfoArea entries from them. It also
 * exposes grid row and column counts and cell sizes worked out from that collection. While the
 * view model is active, four message registrations route into setVisibility, SelectCameraImage,
 * ShowCameraImage and RefreshImage, and OnDeactivated removes them. Once the Loaded command has
 * run, each Add or Remove on the collection re-notifies GridColums and GridRows, whose getters
 * also write the template cell sizes. ShowCameraImage calls the CameraLayoutState delegate, so
 * that delegate must be assigned first.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using GarvoLio;
using LorviZa.Common;
using LorviZa.Model;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Messager;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Threading;

namespace LorviZa.ViewModels
{
    public partial class CameraLayoutFloatingWindowViewModel : BasePageViewModel
    {
        private BaseObject? contents;
        public Action CameraLayoutState;

        /// <summary>
        /// Messages equal to any entry here are treated like "true" by setVisibility, so a message
        /// of "3" shows the window.
        /// </summary>
        private List<string> showIndexs;

        public CameraLayoutFloatingWindowViewModel()
        {

            IsActive = true;
            showIndexs = new List<string> { "3" };

            // The field has no initializer, so this check passes on construction and the object is
            // looked up by ObjectId.
            if (contents == null)
            {
                // The object for ObjectId is stored only when it is not an FmpOutput; otherwise
                // contents stays null.
                if (IIAController.Controller.MasterDataManager.Default.GetObject(ObjectId) is not FmpOutput)
                {
                    contents = IIAController.Controller.MasterDataManager.Default.GetObject(ObjectId);
                }


            }
        }

        //UI画布动态显示控件定位用
        [ObservableProperty]
        Visibility _isShowCenterStatus = Visibility.Hidden;
        [ObservableProperty]
        double _windowsLeft = 457; //457
        [ObservableProperty]
        double _windowsTop = 530; //530
        [ObservableProperty]
        double _windowsWidth = CommonGlobal.currentScreenW - 455d - 575d - 6; //其他窗体动态调整获取剩余画布尺寸
        [ObservableProperty]
        double _windowsHeight = 500; //500
        [ObservableProperty]
        double _scaleX = 0.1;
        [ObservableProperty]
        double _scaleY = 0.1;
        double _scale = 0.1;
        public bool IsScrollChanged { get; set; }
        public double LastScale { get; set; }
        public double Scale
        {
            get
            {
                return _scale;
            }
            set
            {
                // Equal values are ignored, so LastScale and IsScrollChanged change only on a real
                // change; going from 0.1 to 0.2 leaves LastScale at 0.1 and both axis scales at
                // 0.2.
                if (_scale != value)
                {
                    LastScale = _scale;
                    SetProperty(ref _scale, value);
                    ScaleX = Scale;
                    ScaleY = Scale;
                    IsScrollChanged = true;
                }
            }
        }
        [ObservableProperty]
        double _currentScreenH = 200;
        [ObservableProperty]
        double _currentScreenW = 200;
        [ObservableProperty]
        double _canvasWidth = 1000;
        [ObservableProperty]
        double _canvasHeight = 1000;
        public bool IsSIMFMP { get; set; }

        [ObservableProperty]
        ObservableCollection<ExposureInfoArea> _autoAdjustCameraInfo = new ObservableCollection<ExposureInfoArea>();

        public int GridColums
        {
            get
            {
                // With 0 or 1 items, cols is below 1, giving one column with cells 4010/4000 wide;
                // from 2 items on, it is two columns with cells 2510/2500 wide (3 items give 1.5,
                // which is still two columns).
                double cols = AutoAdjustCameraInfo.Count / 2.0;
                int colNum = 0;
                // Reading this property also writes the width properties, so the cell width
                // follows whichever count was current at the last read.
                if (cols < 1)
                {
                    colNum = 1;
                    TemplateItemBlackGridWidth = 4010;
                    TemplateItemImageGridWidth = 4000;
                }
                else
                {
                    colNum = 2;
                    TemplateItemBlackGridWidth = 2510;
                    TemplateItemImageGridWidth = 2500;
                }
                return colNum;
            }
        }

        public int GridRows
        {
            get
            {
                // Rows are the item count halved and rounded up: 0 or 1 item gives 1 row of height
                // 2610/2500, 2 items give 1 row of 3010/3000, and 5 items give 2.5, rounded up to
                // 3 rows of 1510/1400.
                double rows = AutoAdjustCameraInfo.Count / 2.0;
                int rowCount = 0;
                if (rows < 1)
                {
                    rowCount = 1;
                    TemplateItemBlackGridHeight = 2610;
                    TemplateItemImageGridHeight = 2500;
                }
                else
                {
                    rowCount = (int)Math.Ceiling(rows);
                    if (AutoAdjustCameraInfo.Count == 2)
                    {
                        TemplateItemBlackGridHeight = 3010;
                        TemplateItemImageGridHeight = 3000;
                    }
                    else
                    {
                        TemplateItemBlackGridHeight = 1510;
                        TemplateItemImageGridHeight = 1400;
                    }
                }
                return rowCount;
            }
        }

        /// <summary>
        /// 定义模板图片网格长宽
        /// </summary>
        [ObservableProperty]
        double _templateItemBlackGridWidth = 1920;
        [ObservableProperty] 
        double _templateItemBlackGridHeight = 1080;

        [ObservableProperty]
        double _templateItemImageGridWidth = 1344;
        [ObservableProperty]
        double _templateItemImageGridHeight = 756;


        #region 事件处理

        /// <summary>
        /// Each registration here is keyed by message type and token and is matched by an
        /// Unregister in OnDeactivated, so reactivating does not stack handlers.
        /// </summary>
        protected override void OnActivated()
        {
            base.OnActivated();
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.CameraLayoutFloatingWinShow, (o, m) =>
            {
                setVisibility(m);
            });

            //选中相机项，显示图片，单列，局部的
            WeakReferenceMessenger.Default.Register<List<object>, string>(this, MessageToken.SimCameraLayoutFloatingWinShowImage, (o, m) =>
            {
                SelectCameraImage(m);
            });

            //auto fp detective result show image 全局的
            WeakReferenceMessenger.Default.Register<List<object>, string>(this, MessageToken.SimCameraLayoutFeaturePointDetectionImage, (o, m) =>
            {
                ShowCameraImage(m);
            });

            //刷新单相机结果图
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.SimCameraLayoutRefreshImage, (o, m) =>
            {
                RefreshImage(m);
            });
        }

        protected override void OnDeactivated()
        {
            base.OnDeactivated();
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.CameraLayoutFloatingWinShow);
            WeakReferenceMessenger.Default.Unregister<List<object>, string>(this, MessageToken.SimCameraLayoutFloatingWinShowImage);
            WeakReferenceMessenger.Default.Unregister<List<object>,string>(this, MessageToken.SimCameraLayoutFeaturePointDetectionImage);
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.SimCameraLayoutRefreshImage);
        }

        #endregion


        #region command
        /// <summary>
        /// Loaded and UnLoaded must be paired; a second Loaded without UnLoaded attaches the
        /// handler twice and doubles the grid notifications.
        /// </summary>
        [RelayCommand]
        public void Loaded()
        {
            AutoAdjustCameraInfo.CollectionChanged += AutoAdjustCameraInfo_CollectionChanged;
        }

        [RelayCommand]
        public void UnLoaded()
        {
            AutoAdjustCameraInfo.CollectionChanged -= AutoAdjustCameraInfo_CollectionChanged;
        }

        #endregion

        #region bll
        /// <summary>
        /// The message is positional: camera id, content area id, layout index, name and result
        /// image path. An empty first entry only clears the collection.
        /// </summary>
        private void SelectCameraImage(List<object> msg)
        {
            AutoAdjustCameraInfo.Clear();
            if (!string.IsNullOrEmpty(msg[0].ToString()))
            {
                var info = new ExposureInfoArea();
                info.CameraID = msg[0].ToString();
                info.ContentAreaID = msg[1].ToString();
                // Convert.ToInt32 throws if the third entry is not an integer string.
                info.CameraLayoutIndex = Convert.ToInt32(msg[2].ToString());
                info.CameraName = msg[3].ToString();
                info.ResultImagePath = msg[4].ToString();
                AutoAdjustCameraInfo.Add(info);
            }
        }

        /// <summary>
        /// msg[0] must be a List&lt;ExposureInfoArea&gt;. An empty message leaves the collection
        /// empty, and CameraLayoutState is called in both cases.
        /// </summary>
        private void ShowCameraImage(List<object> msg)
        {
            AutoAdjustCameraInfo.Clear();
            if(msg.Count != 0)
            {
                foreach (var item in (List<ExposureInfoArea>)msg[0])
                {
                    AutoAdjustCameraInfo.Add(item);
                }
            }
            
            CameraLayoutState();
        }

        private void RefreshImage(string index)
        {
            // The lookup and the assignments run on the UI dispatcher, because the collection is
            // bound to the view.
            Application.Current.Dispatcher.Invoke(() =>
            {
                string imagePath = string.Empty;
                // Only the first item whose CameraLayoutIndex matches the parsed index is
                // refreshed; with no match, nothing changes.
                ExposureInfoArea? info = AutoAdjustCameraInfo.FirstOrDefault(x => x.CameraLayoutIndex  == Convert.ToInt32(index));
                if(info != null)
                {
                    imagePath = info.ResultImagePath;
                    // Assigning empty and then the same path again makes two assignments, so
                    // anything observing ResultImagePath sees a change even though the final value
                    // is unchanged.
                    info.ResultImagePath = string.Empty;
                    info.ResultImagePath = imagePath;
                }
                
            });
        }

        private void AutoAdjustCameraInfo_CollectionChanged(object? sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Only Add and Remove notify. Clear raises Reset, which falls through the switch, but
            // the Adds that follow a Clear still refresh the grid.
            switch (e.Action)
            {
                case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
                case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
                    OnPropertyChanged(nameof(GridColums));
                    OnPropertyChanged(nameof(GridRows));
                    break;
            }
        }

        /// <summary>
        /// 显示相机卡片
        /// </summary>
        /// <param name="message"></param>
        private void setVisibility(string message)
        {
            // "FMPTrue" shows the window and sets IsSIMFMP, while "true" or a listed index shows
            // it with IsSIMFMP cleared. Any other text, such as "false", hides it and clears the
            // flag.
            if (showIndexs.Contains(message) || message.Equals("true") || message.Equals("FMPTrue"))
            {
                if (message.Equals("FMPTrue"))
                {
                    IsSIMFMP = true;
                }
                else
                {
                    IsSIMFMP = false;
                }
                IsShowCenterStatus = Visibility.Visible;
            }
            else
            {
                IsSIMFMP = false;
                IsShowCenterStatus = Visibility.Hidden;
            }
            // ShowChange is raised on every call, even when the visibility did not change.
            OnShowChange(IsShowCenterStatus);
        }


        #endregion

        #region  function
        public event EventHandler<Visibility> ShowChange;

        /// <summary>
        /// The null-conditional invoke makes a call with no subscribers a no-op.
        /// </summary>
        protected virtual void OnShowChange(Visibility visibility)
        {
            ShowChange?.Invoke(this, visibility);
        }

        #endregion

    }
}
