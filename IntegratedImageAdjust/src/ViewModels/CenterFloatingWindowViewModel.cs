/*
 * Holds the state of the floating window that draws a 3D-simulation content area's layout: the
 * area chosen through setContents, the drawing canvas, the projector layouts, the screen size and
 * the zoom. Two messenger channels are turned into window events. FloatingCenterWinShow sets
 * IsCanvasShow and raises ShowChange, and FloatingWinChangeSize raises PositionChange. A zoom
 * change keeps the previous scale and flags a scroll correction for the view.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using GarvoLio.Data;
using IIAController.Controller;
using LorviZa.ViewModels.Contents;
using LorviZa.ViewModels.Messager;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace LorviZa.ViewModels
{
    /// <summary>
    /// 中央フローティングウィンドウ（3D シミュレーションの映像表示エリアのレイアウト表示）の ViewModel
    /// </summary>
    public partial class CenterFloatingWindowViewModel : ObservableRecipient
    {
        /// <summary>
        /// 表示中の映像表示エリアの ID
        /// </summary>
        public string ObjectId { get; set; }

        /// <summary>
        /// 表示中のデバイスの ID（ウィンドウが設定する）
        /// </summary>
        public string ShowDeviceId { get; set; }

        /// <summary>
        /// 表示中の映像表示エリア
        /// </summary>
        public ContentsOutlineSimObject contents;

        /// <summary>
        /// レイアウトを描くキャンバス（ウィンドウが設定する）
        /// </summary>
        public Canvas drawingCanvas;

        /// <summary>
        /// プロジェクタのレイアウト
        /// </summary>
        public ObservableCollection<PjLayoutViewModel> PjLayouts { get; } = new ObservableCollection<PjLayoutViewModel>();

        /// <summary>
        /// The canvas starts hidden and stays hidden until a show message other than "-1" arrives.
        /// </summary>
        [ObservableProperty]
        private Visibility _isCanvasShow = Visibility.Collapsed;

        [ObservableProperty]
        private double _currentScreenH;

        [ObservableProperty]
        private double _currentScreenW;

        /// <summary>
        /// 表示倍率。変わると LastScale に前の値を残し、IsScrollChanged を立てる（ビューがスクロール位置を直す）
        /// </summary>
        [ObservableProperty]
        private double _scale = 1;

        public double LastScale { get; set; } = 1;

        public bool IsScrollChanged { get; set; }

        /// <summary>
        /// Suppose Scale goes from 1 to 1.5: LastScale becomes 1 and IsScrollChanged becomes true.
        /// The generated setter calls this only when the value actually changes, so assigning the
        /// same scale leaves the flag as it was.
        /// </summary>
        partial void OnScaleChanged(double oldValue, double newValue)
        {
            LastScale = oldValue;
            IsScrollChanged = true;
        }

        /// <summary>
        /// ShowChange carries the visibility that was just stored in IsCanvasShow.
        /// </summary>
        public event EventHandler<Visibility> ShowChange;
        public event EventHandler PositionChange;
        public event EventHandler WinWHLTSChange;
        public event EventHandler<ObservableCollection<PjLayoutViewModel>> initPjLayoutViewRequest;
        public event EventHandler<PjLayoutViewModel> delPjLayoutViewRequest;
        public event EventHandler<ObservableCollection<PjLayoutViewModel>> initPjLayoutViewRequest_Rect;
        public event EventHandler<PjLayoutViewModel> delPjLayoutViewRequest_Rect;

        public CenterFloatingWindowViewModel()
        {
            // Setting IsActive makes ObservableRecipient call OnActivated, which registers the
            // message handlers. Without it, this instance receives no messages.
            IsActive = true;
        }

        /// <summary>
        /// "-1" hides the window; any other page index shows it.
        /// </summary>
        protected override void OnActivated()
        {
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.FloatingCenterWinShow, (o, m) =>
            {
                // For example, "-1" gives Collapsed, while "0" or "3" gives Visible.
                IsCanvasShow = m == "-1" ? Visibility.Collapsed : Visibility.Visible;
                ShowChange?.Invoke(this, IsCanvasShow);
            });
            // The message text is ignored. Any size-change message only tells the window to
            // reposition.
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.FloatingWinChangeSize, (o, m) =>
            {
                PositionChange?.Invoke(this, EventArgs.Empty);
            });
        }

        /// <summary>
        /// 表示する映像表示エリアを設定する
        /// </summary>
        public void setContents(string objectId)
        {
            // ObjectId is stored even when the lookup fails. The "as" cast yields null for an id
            // of another object type, so contents can be null afterwards.
            ObjectId = objectId;
            contents = MasterDataManager.Default.GetObject(objectId) as ContentsOutlineSimObject;
        }
    }
}
