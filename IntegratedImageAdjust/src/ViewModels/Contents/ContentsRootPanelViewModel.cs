/*
 * Holds the state of the on-site content area layout panel: the shown area, the drawing canvas,
 * the projector layouts, the screen size and the zoom. A FloatingWinChangeSize message is
 * forwarded as PositionChange so the panel can reposition itself. The Undo and Redo commands reach
 * UndoUtils only while CommonGlobal.IsShortCutKeyEnable is true. A zoom change keeps the previous
 * scale in LastScale and sets IsScrollChanged.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.Common;
using LorviZa.Model;
using LorviZa.Utilities;
using LorviZa.ViewModels.Messager;
using System;
using System.Collections.ObjectModel;
using System.Windows.Controls;

namespace LorviZa.ViewModels.Contents
{
    /// <summary>
    /// 映像表示エリアのレイアウト表示パネル（実機）の ViewModel
    /// </summary>
    public partial class ContentsRootPanelViewModel : ObservableRecipient
    {
        /// <summary>
        /// 表示中の映像表示エリア（パネルを表示する側が設定する）
        /// </summary>
        public ContentsOutlineObject contents;

        /// <summary>
        /// レイアウトを描くキャンバス（パネルが設定する）
        /// </summary>
        public Canvas drawingCanvas;

        /// <summary>
        /// プロジェクタのレイアウト
        /// </summary>
        public ObservableCollection<PjLayoutViewModel> PjLayouts { get; } = new ObservableCollection<PjLayoutViewModel>();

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
        /// Suppose Scale goes from 2 to 1: LastScale becomes 2 and IsScrollChanged becomes true.
        /// Assigning an equal value does not reach this method.
        /// </summary>
        partial void OnScaleChanged(double oldValue, double newValue)
        {
            LastScale = oldValue;
            IsScrollChanged = true;
        }

        public event EventHandler PositionChange;
        public event EventHandler<ObservableCollection<PjLayoutViewModel>> initPjLayoutViewRequest;
        public event EventHandler<PjLayoutViewModel> delPjLayoutViewRequest;
        public event EventHandler<ObservableCollection<PjLayoutViewModel>> initPjLayoutViewRequest_Rect;
        public event EventHandler<PjLayoutViewModel> delPjLayoutViewRequest_Rect;

        public ContentsRootPanelViewModel()
        {
            // IsActive makes ObservableRecipient run OnActivated, which registers the size-change
            // handler.
            IsActive = true;
        }

        protected override void OnActivated()
        {
            // Only the arrival of the message matters; its text is not read.
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.FloatingWinChangeSize, (o, m) =>
            {
                PositionChange?.Invoke(this, EventArgs.Empty);
            });
        }

        /// <summary>
        ///     Edit Undo
        /// </summary>
        [RelayCommand]
        private void Undo()
        {
            // While shortcut keys are disabled, the command silently does nothing. Its CanExecute
            // stays true, because no condition is given to RelayCommand.
            if (CommonGlobal.IsShortCutKeyEnable)
            {
                UndoUtils.Undo();
            }
        }

        /// <summary>
        ///     Redo
        /// </summary>
        [RelayCommand]
        private void Redo()
        {
            // Same guard as Undo: redo runs only while shortcut keys are enabled.
            if (CommonGlobal.IsShortCutKeyEnable)
            {
                UndoUtils.Redo();
            }
        }
    }
}
