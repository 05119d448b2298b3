/*
 * The constructor activates this view model as a recipient of three string messages on the
 * weak-reference messenger. FloatingWinShow sets the visibility and raises ShowChange.
 * FloatingWinChangeSize raises PositionChange. FloatingWinShowOrHide_Right forwards the message to
 * the UpdateShowOrHide callback. The window sets that callback, the shown object, and the
 * remembered tab indexes, and listens to the two events. The Undo and Redo commands act only while
 * shortcut keys are enabled.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.Common;
using LorviZa.Model;
using LorviZa.Utilities;
using LorviZa.ViewModels.Messager;
using System;
using System.Linq;
using System.Windows;

namespace LorviZa.ViewModels
{
    /// <summary>
    /// 右フローティングウィンドウ（オブジェクトの設定パネル）の ViewModel
    /// </summary>
    public partial class RightFloatingWindowViewModel : ObservableRecipient
    {
        /// <summary>
        /// 表示中のオブジェクトの ID（ウィンドウが設定する）
        /// </summary>
        public string ShowDeviceId { get; set; }

        /// <summary>
        /// 表示中のオブジェクトの種類（ウィンドウが設定する）
        /// </summary>
        public string ObjectType { get; set; }

        /// <summary>
        /// 各設定ページで最後に選択したタブの番号（ページを開き直したときに戻す）
        /// </summary>
        public int PjPreAdjustIdx { get; set; }
        public int FmpPreAdjustIdx { get; set; }
        public int SimPjContentsSelectedPageIdx { get; set; }
        public int SimFmpContentsSelectedPageIdx { get; set; }
        public int SimMultiDisplaySelectedPageIdx { get; set; }
        public int SimCameraSelectedPageIdx { get; set; }
        public int SimFmpOutputSelectedPageIdx { get; set; }
        public int SimFmpSelectedPageIdx { get; set; }
        public int SimLedDisplaySelectedPageIdx { get; set; }
        public int SimLightSelectedPageIdx { get; set; }

        /// <summary>
        /// 構造物の種類ごとに最後に選択したタブの番号（(int)StructureTypes で引く）
        /// </summary>
        public int[] SimStructuresSelectedPageIdx { get; set; } = new int[Enum.GetValues<StructureTypes>().Max(t => (int)t) + 1];

        /// <summary>
        /// Must be set by the window before any ShowOrHide message or command arrives.
        /// </summary>
        public System.Action<string> UpdateShowOrHide;
        public double _menubarWidth;
        [ObservableProperty]
        double _currentScreenH = SystemParameters.PrimaryScreenHeight;

        /// <summary>
        /// 表示状態（左フローティングウィンドウと同じく "1"・"2" のページで表示）
        /// </summary>
        [ObservableProperty]
        private Visibility _isShowStatus = Visibility.Collapsed;

        public event EventHandler<Visibility>? ShowChange;

        protected virtual void OnShowChange(Visibility visibility)
        {
            ShowChange?.Invoke(this, visibility);
        }

        public event EventHandler? PositionChange;

        protected virtual void OnPositionChange()
        {
            PositionChange?.Invoke(this, EventArgs.Empty);
        }

        public RightFloatingWindowViewModel()
        {
            // Setting IsActive calls OnActivated, so the registrations are made during
            // construction.
            IsActive = true;
        }

        protected override void OnActivated()
        {
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.FloatingWinShow, (o, m) =>
            {
                // Any other message, including null, collapses the window.
                IsShowStatus = m == "1" || m == "2" ? Visibility.Visible : Visibility.Collapsed;
                OnShowChange(IsShowStatus);
            });
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.FloatingWinChangeSize, (o, m) =>
            {
                // The message text is ignored; only the event is raised.
                OnPositionChange();
            });
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.FloatingWinShowOrHide_Right, (o, m) =>
            {
                ShowOrHide(m);
            });
        }

        /// <summary>
        /// Also reachable as a bound command, so the view and the messenger take the same path.
        /// </summary>
        [RelayCommand]
        private void ShowOrHide(string m)
        {
            UpdateShowOrHide.Invoke(m);
        }

        /// <summary>
        ///     Edit Undo
        /// </summary>
        [RelayCommand]
        private void Undo()
        {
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
            if (CommonGlobal.IsShortCutKeyEnable)
            {
                UndoUtils.Redo();
            }
        }
    }
}
