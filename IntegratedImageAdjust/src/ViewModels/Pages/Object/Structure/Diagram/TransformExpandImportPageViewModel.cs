/*
 * A page shell for an import structure object, sharing the lifecycle of the diagram size page but
 * with no size properties. Only ImagePath is editable. Changes to it pass the base-property filter
 * and call notify and save methods that have empty bodies, and no undo entries are made. While
 * active, the page answers close checks for its own object.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.CommunicationMsg;
using LorviZa.Model;
using LorviZa.Models;
using LorviZa.Utilities;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Messager;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media.TextFormatting;
using Point = System.Windows.Point;
using IIAController.Controller;


using static LorviZa.ViewModels.Pages.Object.Structure.Diagram.TransformExpandDiagramPageViewModel;
using LorviZa.Service;
using System;
using System.Linq;

namespace LorviZa.ViewModels.Pages.Object.Structure.Diagram
{
    public partial class TransformExpandImportPageViewModel : BasePageViewModel
    {
        /// <summary>
        /// Fetched once at construction; no other member here reads it.
        /// </summary>
        private UpdateObjectMsg updateObjectMsg;
        public Action UIUndoAction;
        public Action UnUIUndoAction;

        // ユニティから通知受けたときの重複送信防止
        private bool isUnitySend;

        #region プロパティ
        [ObservableProperty]
        /// <summary>
        /// イメージパス
        /// </summary>
        private string _imagePath = "";
        #endregion

        #region コマンド
        /// <summary>
        /// ロード時コマンド
        /// </summary>
        [RelayCommand]
        public void Loaded(object obj)
        {
        }

        /// <summary>
        /// ロード解除時コマンド
        /// </summary>
        [RelayCommand]
        public void UnLoaded(object obj)
        {
        }
        #endregion

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public TransformExpandImportPageViewModel()
        {
            if (IsActive == false)
            {
                // IsInit is raised so turning the page active does not run the change handler's
                // notify and save calls.
                IsInit = true;
                IsActive = true;
                IsInit = false;
            }

            updateObjectMsg = CommunicationMsgManager.Default.GetMessage<UpdateObjectMsg>();
        }

        /// <summary>
        /// プロパティ変更時
        /// </summary>
        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            if (!IsInit)
            {
                // Properties declared on BasePageViewModel are skipped, so only ImagePath reaches
                // the calls below.
                if (typeof(BasePageViewModel).GetProperties().ToList().Find(p => p.Name == e.PropertyName) != null)
                {
                    return;
                }

                NotifyUnityToDiagram(ObjectId);
                SaveChangeInfoExpand(ObjectId);
            }
        }

        /// <summary>
        /// 有効化時コマンド
        /// </summary>
        protected override void OnActivated()
        {
            base.OnActivated();

            // Only the close-check handler is registered here; it is removed in OnDeactivated.
            WeakReferenceMessenger.Default.Register<CloseSubPageRequestMessager<bool>, string>(this, MessageToken.SettingExpandPageClose, (o, m) => CheckCanbeClose(m));
        }

        /// <summary>
        /// 無効化時コマンド
        /// </summary>
        protected override void OnDeactivated()
        {
            base.OnDeactivated();

            WeakReferenceMessenger.Default.Unregister<CloseSubPageRequestMessager<bool>, string>(this, MessageToken.SettingExpandPageClose);
            WeakReferenceMessenger.Default.Unregister<object, string>(this, MessageToken.SimUndoCommandDeactivate);
            WeakReferenceMessenger.Default.Unregister<object, string>(this, MessageToken.SimUndoCommandActivation);
        }

        /// <summary>
        /// 閉じる可能かどうかチェック
        /// </summary>
        protected void CheckCanbeClose(CloseSubPageRequestMessager<bool> message)
        {
            // Only messages for this page's ObjectId get a reply, and the reply is always true, so
            // the page never blocks closing.
            if (message.ObjectId != ObjectId)
            {
                return;
            }
            message.Reply(true);
        }

        /// <summary>
        /// 表示更新
        /// </summary>
        public override void UpdateShowData(string message)
        {

        }

        /// <summary>
        /// Unityへ通知
        /// </summary>
        private void NotifyUnityToDiagram(string objID)
        {

        }

        /// <summary>
        /// 拡大変更内容を保存
        /// </summary>
        private void SaveChangeInfoExpand(string objID)
        {

        }
    }
}
