using LorviZa.Controller;
using LorviZa.IntegratedImageAdjust;
using LorviZa.Model;
using LorviZa.Service;
using LorviZa.Utilities;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Messager;
using LorviZa.ViewModels.Projector;
using LorviZa.Views.Pages.Projector;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using IIAController.Controller;
using GarvoLio;
using System;
using System.Drawing;
using System.IO;
using System.Linq.Expressions;
using System.Runtime.InteropServices.JavaScript;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Media.Media3D;
using Wpf.Ui.Controls;
using LorviZa.Models;
using IIAService;
using static System.Windows.Forms.AxHost;

namespace LorviZa.ViewModels.Projector
{
    #region [描  述] ProjectorEdgeBlendingPanelViewModel WPF投影机编辑边缘融合面板的视图模型｜EdgeBlendingPanel ViewModel of WPF Projector
    /// <summary>
    /// WPF投影机编辑边缘融合面板的视图模型
    /// EdgeBlendingPanel ViewModel of WPF Projector
    /// </summary>
    public partial class ProjectorEdgeBlendingPanelViewModel : BasePageViewModel
    {
        /// <summary>
        /// 构造函数
        /// Construction function
        /// </summary>
        public ProjectorEdgeBlendingPanelViewModel() : base()
        {
            // 页面在线状态
            IsActive = true;
        }

        /// <summary>
        /// 属性值改变处理函数
        /// Property value change handling function 
        /// </summary>
        /// <param name="e">属性值更改参数,提供 System.ComponentModel.INotifyPropertyChanged.PropertyChanged 事件
        /// Property value change handling function 
        /// </param>
        protected override void OnPropertyChanged(System.ComponentModel.PropertyChangedEventArgs e)
        {
            // The base call runs first so the toolkit raises PropertyChanged to bindings before
            // the linked views are messaged; every edge position sent below is the value already
            // stored.
            base.OnPropertyChanged(e);

            // Each edge position is forwarded on its own token, so a linked view only hears about
            // the side it registered for. Setting a value equal to the current one raises no
            // change through the generated setter, so nothing is sent.
            switch (e.PropertyName)
            {
                // 边缘融合左侧起始坐标
                case nameof(LeftStartPos):
                    TransferValueMessage<int> msgLeftStart = new TransferValueMessage<int>(this.LeftStartPos);
                    WeakReferenceMessenger.Default.Send(msgLeftStart, MessageToken.LinkFmpEbLeftStartPos);
                    break;
                // 边缘融合左侧结束坐标
                case nameof(LeftEndPos):
                    TransferValueMessage<int> msglftEnd = new TransferValueMessage<int>(this.LeftEndPos);
                    WeakReferenceMessenger.Default.Send(msglftEnd, MessageToken.LinkFmpEbLeftEndPos);
                    break;
                // 边缘融合顶部起始坐标
                case nameof(UpperStartPos):
                    TransferValueMessage<int> msgUpStart = new TransferValueMessage<int>(this.UpperStartPos);
                    WeakReferenceMessenger.Default.Send(msgUpStart, MessageToken.LinkFmpEbUpperStartPos);
                    break;
                // 边缘融合顶部结束坐标
                case nameof(UpperEndPos):
                    TransferValueMessage<int> msgUpEnd = new TransferValueMessage<int>(this.UpperEndPos);
                    WeakReferenceMessenger.Default.Send(msgUpEnd, MessageToken.LinkFmpEbUpperEndPos);
                    break;
                // 边缘融合右侧起始坐标
                case nameof(RightStartPos):
                    TransferValueMessage<int> msgRghStart = new TransferValueMessage<int>(this.RightStartPos);
                    WeakReferenceMessenger.Default.Send(msgRghStart, MessageToken.LinkFmpEbRightStartPos);
                    break;

                // 边缘融合右侧结束坐标
                case nameof(RightEndPos):
                    TransferValueMessage<int> msgRghEnd = new TransferValueMessage<int>(this.RightEndPos);
                    // This token name is spelled differently from its siblings; it must match the
                    // name the receiving side registers with, so change both together or neither.
                    WeakReferenceMessenger.Default.Send(msgRghEnd, MessageToken.LinkFmpEbRigntEndPos);
                    break;
                // 边缘融合底部起始坐标
                case nameof(LowerStartPos):
                    TransferValueMessage<int> msgLowStart = new TransferValueMessage<int>(this.LowerStartPos);
                    WeakReferenceMessenger.Default.Send(msgLowStart, MessageToken.LinkFmpEbLowerStartPos);
                    break;
                // 边缘融合底部结束坐标
                case nameof(LowerEndPos):
                    TransferValueMessage<int> msgLowEnd = new TransferValueMessage<int>(this.LowerEndPos);
                    WeakReferenceMessenger.Default.Send(msgLowEnd, MessageToken.LinkFmpEbLowerEndPos);
                    break;
                // Scale changes arrive here after the Scale setter has already recomputed ScaleX
                // and ScaleY, so the onsite control resets against the new zoom and the manager
                // records the same value.
                case nameof(Scale):
                    var ctrl = App.GetService<ProjectorEdgeBlendingPanelOnsite>();
                    // The service lookup may yield null when the onsite control is not registered;
                    // the zoom is still stored in the project manager in that case.
                    if (ctrl != null)
                    {
                        ctrl.ResetScale();
                    }
                    ProjectManager.GetInstance().ManualAdjustScale = Scale;
                    break;
            }
        }

        /// <summary>
        /// 反左右触发处理函数
        /// Horizontal flip processing function
        /// </summary>
        public double FlipX
        {
            get => flipX;
            set
            {
                // ScaleX is recomputed even when SetProperty reports no change, so a repeated
                // assignment still raises ScaleX notifications.
                SetProperty(ref flipX, value);
                // FlipX is expected to be 1 or -1, so the sign mirrors the preview and Scale sets
                // the size; with FlipX = -1 and Scale = 0.25, ScaleX becomes -0.25.
                ScaleX = FlipX * Scale;
            }
        }

        /// <summary>
        /// 反上下触发处理函数
        /// Vertical flip processing function
        /// </summary>
        public double FlipY
        {
            get => flipY;
            set
            {
                SetProperty(ref flipY, value);
                // Same rule as the horizontal case: with FlipY = -1 and Scale = 0.5, ScaleY
                // becomes -0.5.
                ScaleY = FlipY * Scale;
            }
        }

        /// <summary>
        /// 倍数处理函数
        /// Multiplier processing function
        /// </summary>
        public double Scale
        {
            get => scale;
            set
            {
                // Scale is set first so the Scale case in OnPropertyChanged runs before ScaleX and
                // ScaleY are updated on the next two lines.
                SetProperty(ref scale, value);
                // Both axes must be refreshed, otherwise a zoom change would leave one axis at the
                // old size while keeping its flip sign.
                ScaleX = FlipX * Scale;
                ScaleY = FlipY * Scale;
            }
        }

        /// <summary>
        /// x方向反转倍数处理函数
        /// Processing function for x-direction reversal multiplier
        /// </summary>
        [ObservableProperty]
        private double _scaleX = 1;

        /// <summary>
        /// y方向反转倍数处理函数
        /// Processing function for y-direction reversal multiplier
        /// </summary>
        [ObservableProperty]
        private double _scaleY = 1;

        /// <summary>
        /// 边缘融合左侧起始坐标
        /// Edge fusion left start position
        /// </summary>
        [ObservableProperty]
        private int _leftStartPos;

        /// <summary>
        /// 边缘融合左侧结束坐标
        /// Edge fusion left end position
        /// </summary>
        [ObservableProperty]
        private int _leftEndPos;

        /// <summary>
        /// 边缘融合顶部起始坐标
        /// Edge fusion upper start position
        /// </summary>
        [ObservableProperty]
        private int _upperStartPos;

        /// <summary>
        /// 边缘融合顶部结束坐标
        /// Edge fusion upper end position
        /// </summary>
        [ObservableProperty]
        private int _upperEndPos;

        /// <summary>
        /// 边缘融合右侧起始坐标
        /// Edge fusion right start position
        /// </summary>
        [ObservableProperty]
        private int _rightStartPos;

        /// <summary>
        /// 边缘融右侧结束坐标
        /// Edge fusion right end position
        /// </summary>
        [ObservableProperty]
        private int _rightEndPos;

        /// <summary>
        /// 边缘融合底部起始坐标
        /// Edge fusion lower start position
        /// </summary>
        [ObservableProperty]
        private int _lowerStartPos;

        /// <summary>
        /// 边缘融合底部结束坐标
        /// Edge fusion lower end position
        /// </summary>
        [ObservableProperty]
        private int _lowerEndPos;

        /// <summary>
        /// 边缘融合翻转角度
        /// Edge fusion flip angle
        /// </summary>
        [ObservableProperty]
        private int _flipAngle;

        /// <summary>
        /// 边缘融合翻转中心X坐标
        /// Edge fusion flip center X coordinate
        /// </summary>
        [ObservableProperty]
        private double _flipCenterX;

        /// <summary>
        /// 边缘融合翻转中心Y坐标
        /// Edge fusion flip center Y coordinate
        /// </summary>
        [ObservableProperty]
        private double _flipCenterY;

        /// <summary>
        /// 标题控件的可见性
        /// Visibility of the title control
        /// </summary>
        [ObservableProperty]
        private Visibility _titleVisibility;

        /// <summary>
        /// 设备名称
        /// Device name
        /// </summary>
        [ObservableProperty]
        private string _devicesName = "";

        /// <summary>
        /// 撤销图像操作及可使用状态
        /// Undo image operation and available status
        /// </summary>
        [ObservableProperty]
        public bool _undoEnable;

        /// <summary>
        /// 恢复图像操作及可使用状态
        /// Redo image operation and available status
        /// </summary>
        [ObservableProperty]
        public bool _redoEnable;

        /// <summary>
        /// 撤销恢复图像操作是否可见
        /// Whether the undo and redo image operations are visible
        /// </summary>
        [ObservableProperty]
        public Visibility _undoRedoVisibility = Visibility.Collapsed;

        /// <summary>
        /// 投影机对象
        /// Projector Object
        /// </summary>
        private ProjectorObject _projectorObject;

        /// <summary>
        /// 图像索引
        /// Image Index
        /// </summary>
        private int _imageIndex;

        /// <summary>
        /// 左右反转倍数
        /// Horizontal Flip Scale
        /// </summary>
        private double flipX = 1;

        /// <summary>
        /// 上下反转倍数
        /// Vertical Flip Scale
        /// </summary>
        private double flipY = 1;

        /// <summary>
        /// 缩放倍数
        /// Zoom Scale
        /// </summary>
        private double scale = 0.25;

        /// <summary>
        /// 视图数据的更新显示
        /// Update and Displaye View Data
        /// </summary>
        /// <param name="strObjId">视图对象ID（instanse id）View Object ID（instanse id）"strObjId"></param>
        public override void UpdateShowData(string strObjId)
        {
            // The cast yields null when the id is unknown or belongs to another object type, so
            // the stored projector object may be null afterwards.
            _projectorObject = MasterDataManager.Default.GetObject(strObjId) as ProjectorObject;
        }

        /// <summary>
        /// 收到Undo后的处理（每个ViewModel继承即可）
        /// Undo callback (Each ViewModel inherits it)
        /// </summary>
        /// <param name="recipient">接收者对象｜Receiver object</param>
        /// <param name="message">撤销历史｜Undo history</param>
        public override int OnUndoCallback(object recipient, UndoHistory message)
        {
            // The base handler runs first so the undo history is already applied when the button
            // states are read below.
            var ret = base.OnUndoCallback(recipient, message);

            // 撤销恢复按钮状态设置
            // Set the status of the undo button
            UndoEnable = UndoUtils.UndoCount() > 0;
            // The buttons are enabled only while the respective stack is non-empty; an empty redo
            // stack disables Redo right after a fresh edit.
            RedoEnable = UndoUtils.RedoCount() > 0;

            return ret;
        }

        /// <summary>
        /// 撤销恢复按钮状态更新
        /// Update the status of the undo button
        /// </summary>
        public override int OnChangeUndoHistory()
        {
            // As in the undo callback, the history is updated by the base call before the counts
            // are taken.
            var ret = base.OnChangeUndoHistory();

            // 设置撤销恢复按钮状态
            // Set undo and redo button status
            UndoEnable = UndoUtils.UndoCount() > 0;
            // Undo and Redo states are recomputed together so they never disagree with the history
            // after any change.
            RedoEnable = UndoUtils.RedoCount() > 0;

            return ret;
        }

        /// <summary>
        /// 设置撤销，恢复按钮及菜单的显隐
        /// Set the visibility of the undo, redo buttons and menus
        /// </summary>
        /// <param name="visibility">可见性｜Visibility</param>
        public void SetUndoRedoBtnVisiable(Visibility visibility)
        {
            // The undo and redo controls start Collapsed and stay hidden until the owner passes a
            // visible state here.
            UndoRedoVisibility = visibility;
        }

        /// <summary>
        /// 边缘融合个别标记同步所有员影机
        /// Synchronize edge fusion individual markers on all projectors
        /// </summary>
        /// <param name="individualMarker">individualMarker</param>
        public void SetEBIndividualMarker(IIAFmpIndividualMarker individualMarker)
        {
            return;
        }

        /// <summary>
        /// 边缘融合VSS线マーカ同步所有员影机
        /// Synchronize VSS line markers of edge fusion on all projectors
        /// </summary>
        /// <param name="vssLineMarker">vssLineMarker</param>
        public void SetEBVssLineMarker(IIAFmpVssLineMarker vssLineMarker)
        {
            return;
        }

        /// <summary>
        /// 下载数据
        /// Download data
        /// </summary>
        /// <param name="filename">filename</param>
        public string DownloadData(string filename)
        {
            return string.Empty;
        }

        /// <summary>
        /// 上传数据
        /// Upload data
        /// </summary>
        /// <param name="path">File path</param>
        public void UploadData(string path)
        {
            return;
        }

        private byte[] GetBytesByImagePath(string strFile)
        {
            byte[] buffer = null;
            // The file is opened read-only and both streams are disposed before returning; a
            // missing file throws instead of returning null.
            using (FileStream fileStream = new FileStream(strFile, FileMode.Open, FileAccess.Read))
            using (BinaryReader binReader = new BinaryReader(fileStream))
            {
                // The length is cast to int, so the whole file is read into one array; the cast
                // assumes the file is below 2 GB.
                buffer = binReader.ReadBytes((int)fileStream.Length);
            }
            return buffer;
        }
    }
    #endregion
}
