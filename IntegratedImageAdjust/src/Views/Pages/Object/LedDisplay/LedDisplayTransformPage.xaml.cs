/*
 * Code-behind for an LED display transform page that turns user edits of position, rotation and
 * scale into undo history entries. Every gesture is bracketed: at its start the view model creates
 * a history entry for the operation kind and UndoUtils.Lock is called, and at its end
 * UndoUtils.UnLock is called and the view model adds that entry. The three rotation sliders use
 * this bracket through preview mouse events, while scene handle drags use it through the BasePage
 * overrides, which act only when the dragged object's id equals the view model's ObjectId.
 */
using System;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;

using LorviZa.Controls;
using LorviZa.Models;
using LorviZa.ViewModels.Pages.Object.LedDisplay;
using LorviZa.Utilities;
using LorviZa.Common.CommonEnum;


namespace LorviZa.Views.Pages.Object.LedDisplay
{
    /// <summary>
    /// 変形ページ
    /// </summary>
    public partial class LedDisplayTransformPage : BasePage, IDisposable
    {
        private LedDisplayTransformPageViewModel _vm;
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public LedDisplayTransformPage()
        {
            _vm = new LedDisplayTransformPageViewModel();
            DataContext = _vm;
            InitializeComponent();
            // These delegates let the view model trigger the base page's SimUIRegisterUndoAction
            // and SimUnUIregisterUndoAction without holding a reference to the page.
            _vm.UIUndoAction = UIRegisterUndoAction;
            _vm.UnUIUndoAction = UnUIregisterUndoAction;
            this.Unloaded += TransformPage_Unloaded;

            //数値入力編集もスライダの操作にAction追加
            SliderRotationX.PreviewMouseDown += SliderRotation_MouseDown;
            // Preview events tunnel, so these handlers run ahead of the slider's own bubbling
            // mouse handling; each press must be followed by a release for Lock and UnLock to stay
            // paired.
            SliderRotationX.PreviewMouseUp += SliderRotation_MouseUp;
            SliderRotationY.PreviewMouseDown += SliderRotation_MouseDown;
            SliderRotationY.PreviewMouseUp += SliderRotation_MouseUp;
            SliderRotationZ.PreviewMouseDown += SliderRotation_MouseDown;
            SliderRotationZ.PreviewMouseUp += SliderRotation_MouseUp;
        }
        public void Dispose()
        {
            this._vm.IsActive = false;
            this.DataContext = null;
        }
        /// <summary>
        /// 回転スライダMouseUp時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SliderRotation_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // UnLock precedes AddTransformUndoHistory, mirroring the press handler where Lock
            // follows CreateTransformUndoHistory, so both history calls run unlocked.
            UndoUtils.UnLock();
            this._vm.AddTransformUndoHistory();
        }
        /// <summary>
        /// 回転スライダーのMouseDown時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SliderRotation_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            //スライダー操作時にフォーカスもらいTextBoxにたまった入力値をUndoにかける
            ((Slider)sender).Focus();
            // All three sliders, X, Y and Z, record the Rotation operation.
            this._vm.CreateTransformUndoHistory(TransformOperate.Rotation);
            UndoUtils.Lock();
        }
        /// <summary>
        /// Undoアクションを登録
        /// </summary>
        public void UIRegisterUndoAction()
        {
            // Public so the view model can call it through UIUndoAction; it only forwards to the
            // BasePage method.
            SimUIRegisterUndoAction();
        }
        /// <summary>
        /// UndoアクションをUI操作前へ
        /// </summary>
        public void UnUIregisterUndoAction()
        {
            SimUnUIregisterUndoAction();
        }
        /// <summary>
        /// 変形ページが閉じられるときに発生します。
        /// </summary>
        private void TransformPage_Unloaded(object sender, RoutedEventArgs e)
        {
        }
        /// <summary>
        /// ドラッグ開始
        /// </summary>
        /// <param name="objid"></param>
        /// <param name="toolType"></param>
        public override void OnHandleBeginDrag(object objid, EntityHandleTool toolType)
        {
            //自オブジェクトか比較
            if (objid is string id && id == this._vm.ObjectId)
            {
                //ツール毎分岐
                if (toolType == EntityHandleTool.GeneralMove)
                {
                    //移動は位置で処理
                    this._vm.CreateTransformUndoHistory(TransformOperate.Position);
                    // A drag on another object, a non-string id, or any tool other than these
                    // three matches no branch, so no entry is created and no lock is taken.
                    UndoUtils.Lock();
                }
                else if (toolType == EntityHandleTool.GeneraRotate)
                {
                    this._vm.CreateTransformUndoHistory(TransformOperate.Rotation);
                    UndoUtils.Lock();
                }
                else if (toolType == EntityHandleTool.GeneraScale)
                {
                    this._vm.CreateTransformUndoHistory(TransformOperate.Scale);
                    UndoUtils.Lock();
                }
            }
        }
        /// <summary>
        /// ドラッグ終了
        /// </summary>
        /// <param name="objid"></param>
        /// <param name="toolType"></param>
        public override void OnHandleEndDrag(object objid, EntityHandleTool toolType)
        {
            //自オブジェクトか比較
            if (objid is string id && id == this._vm.ObjectId)
            {
                //ツール毎分岐
                if (toolType == EntityHandleTool.GeneralMove)
                {
                    // Only an end event with the same id and one of the three tools releases the
                    // lock taken in OnHandleBeginDrag; for example, a GeneralMove drag creates a
                    // Position entry at begin and adds it here.
                    UndoUtils.UnLock();
                    //移動は位置で処理
                    this._vm.AddTransformUndoHistory();
                }
                else if (toolType == EntityHandleTool.GeneraRotate)
                {
                    UndoUtils.UnLock();
                    this._vm.AddTransformUndoHistory();
                }
                else if (toolType == EntityHandleTool.GeneraScale)
                {
                    UndoUtils.UnLock();
                    this._vm.AddTransformUndoHistory();
                }
            }
        }
    }
}
