/*
 * Code-behind for a light's transform page that records position, rotation and scale edits as undo
 * history. Each edit is wrapped the same way: on start the view model creates a history entry for
 * the operation and UndoUtils.Lock runs; on finish UndoUtils.UnLock runs and the view model adds
 * the entry. Rotation sliders drive this through preview mouse down and up, and scene handle drags
 * drive it through the BasePage overrides, which ignore drags whose id does not match the view
 * model's ObjectId.
 */
using System;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;

using LorviZa.Controls;
using LorviZa.Models;
using LorviZa.ViewModels.Pages.Object.Light;
using LorviZa.Utilities;
using LorviZa.Common.CommonEnum;

namespace LorviZa.Views.Pages.Object.Light
{
    /// <summary>
    /// 変形ページ
    /// </summary>
    public partial class LightTransformPage : BasePage, IDisposable
    {
        private LightTransformPageViewModel _vm;
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public LightTransformPage()
        {
            _vm = new LightTransformPageViewModel();
            DataContext = _vm;
            InitializeComponent();
            // The view model receives callbacks to the base page's SimUIRegisterUndoAction and
            // SimUnUIregisterUndoAction, so it can request undo registration without knowing the
            // page.
            _vm.UIUndoAction = UIRegisterUndoAction;
            _vm.UnUIUndoAction = UnUIregisterUndoAction;
            this.Unloaded += TransformPage_Unloaded;

            //数値入力編集もスライダの操作にAction追加
            SliderRotationX.PreviewMouseDown += SliderRotation_MouseDown;
            // Tunnelling preview events fire before the slider's bubbling mouse handlers; Lock in
            // the down handler stays held until the matching up handler calls UnLock.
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
            // Unlocking first means AddTransformUndoHistory runs unlocked, just as
            // CreateTransformUndoHistory ran before Lock in the down handler.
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
            // Whichever axis slider is pressed, the entry is created for the Rotation operation.
            this._vm.CreateTransformUndoHistory(TransformOperate.Rotation);
            UndoUtils.Lock();
        }
        /// <summary>
        /// Undoアクションを登録
        /// </summary>
        public void UIRegisterUndoAction()
        {
            // Forwards to the BasePage implementation; public because the view model reaches it
            // through the UIUndoAction delegate.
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
                    // A GeneralMove drag is recorded as a Position change; drags on other objects,
                    // non-string ids, or other tool types fall through without creating an entry
                    // or locking.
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
                    // The lock from OnHandleBeginDrag is released only when the end event carries
                    // the same id and one of these three tools, after which the pending entry is
                    // added.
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
