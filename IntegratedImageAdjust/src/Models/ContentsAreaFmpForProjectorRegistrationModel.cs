/*
 * A list-row model for FMP projection area sensor registration. Each instance holds one
 * projector's display index, name, model name and linked contents area name, plus flags for
 * whether it is checked, shown and enabled. The toolkit source generator turns each underscored
 * field into a property that raises change notifications. A change to ProjectorName also raises
 * one for ProjectorShowName, so bound views refresh the combined label. ProjectorObjectId is a
 * plain property with no notification, so bindings do not see later changes to it.
 */
using CommunityToolkit.Mvvm;
using CommunityToolkit.Mvvm.ComponentModel;
using LorviZa.Models;
using LorviZa.ViewModels.Common;

namespace LorviZa.Models
{
    /// <summary>
    /// FMP投影領域のセンサー登録で使うFMP上のプロジェクターと契約によって制限があるプロジェクターの一覧表示に使うモデルのクラス
    /// </summary>
    public partial class ContentsAreaFmpForProjectorRegistrationModel : BasePageViewModel
    {
        /// <summary>
        /// プロジェクター一覧を表示するソル影の順番
        /// </summary>
        [ObservableProperty]
        private int _projectorIndex;

        /// <summary>
        /// プロジェクターのモデル名と接続器具区分
        /// </summary>
        public string ProjectorShowName
        {
            // Zero-pads the index to at least two digits, so index 3 and name "PJ-A" give
            // "[03]PJ-A". A change to ProjectorIndex raises no notification for this label; only a
            // change to ProjectorName does.
            get => "[" + ProjectorIndex.ToString("00") + "]" + ProjectorName;
        }

        /// <summary>
        /// プロジェクターが契約によって制限がかかっていないかどうかのフラグ
        /// </summary>
        [ObservableProperty]
        private bool _isProjectorChecked = false;

        /// <summary>
        /// プロジェクターの名前
        /// </summary>
        [NotifyPropertyChangedFor(nameof(ProjectorShowName))]
        [ObservableProperty]
        private string _projectorName = string.Empty;

        /// <summary>
        /// プロジェクターの型式名
        /// </summary>
        [ObservableProperty]
        private string _projectorModelName = string.Empty;

        /// <summary>
        /// プロジェクターの投射領域と関連付けられたコンテンツ領域名
        /// </summary>
        [ObservableProperty]
        private string _linkedContentsAreaName = "---";

        /// <summary>
        /// プロジェクターの投射領域の名前が表示項目かどうか
        /// </summary>
        [ObservableProperty]
        private bool _isShowLinkedContentsItem = true;

        /// <summary>
        /// プロジェクターが登録対象かどうかのフラグ
        /// </summary>
        [ObservableProperty]
        private bool _isProjectorEnableItem = true;

        /// <summary>
        /// FMP上のプロジェクターを紐づけするために使うIIAのプロジェクターやFMP上のプロジェクターのオブジェクトID
        /// </summary>
        public string ProjectorObjectId { get; set; } = string.Empty;
    }
}
