/*
 * Reads, renames and checks the three colour-matching user adjustment slots of one projector
 * through its ProjectorController. The constructor finds the controller by projector object id.
 * Each call passes ColorModel, so it has to be set before them. When no controller was found,
 * every call returns at once, giving false or leaving the names unchanged. Close raises
 * CloseRequest for the window.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using GarvoLio;
using LorviZa.Controller;
using System;

namespace LorviZa.ViewModels.ColorMatching
{
    /// <summary>
    /// カラーマッチングのユーザー調整データ（USER1～USER3）の選択・名前変更ウィンドウの ViewModel
    /// </summary>
    public partial class UserAdjustmentDataPopWindowViewModel : ObservableObject
    {
        /// <summary>
        /// Looked up once, in the constructor. The direct cast throws InvalidCastException if the
        /// id maps to another controller type, while null passes through.
        /// </summary>
        private readonly ProjectorController _pjController;

        /// <summary>
        /// プロジェクタのオブジェクト ID
        /// </summary>
        public string PjObjId { get; set; }

        /// <summary>
        /// カラーマッチングのモデル（COLOR_MODE の値）
        /// </summary>
        public int ColorModel { get; set; }

        /// <summary>
        /// 選択中のユーザーデータ（0:USER1, 1:USER2, 2:USER3）
        /// </summary>
        [ObservableProperty]
        private int _selectUserDataIndex;

        /// <summary>
        /// プロジェクタに保存されたユーザーデータ名（空なら既定名のまま）
        /// </summary>
        public string User1TempName { get; set; }
        public string User2TempName { get; set; }
        public string User3TempName { get; set; }

        public UserAdjustmentDataPopWindowViewModel(string pjObjId)
        {
            PjObjId = pjObjId;
            // A null result is kept, and every later method checks for it instead of failing.
            _pjController = (ProjectorController)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, PjObjId);
        }

        /// <summary>
        /// ユーザーデータ名をプロジェクタから読み込む
        /// </summary>
        public void UpdateItemName()
        {
            if (_pjController == null) return;
            // Each call reads all three names again with the current ColorModel, overwriting the
            // previous values.
            User1TempName = _pjController.GetUserAdjustmentDataName(ColorModel, ColorUserAdjustmentDataMode.USER1);
            User2TempName = _pjController.GetUserAdjustmentDataName(ColorModel, ColorUserAdjustmentDataMode.USER2);
            User3TempName = _pjController.GetUserAdjustmentDataName(ColorModel, ColorUserAdjustmentDataMode.USER3);
        }

        /// <summary>
        /// ユーザーデータ名をプロジェクタに設定する
        /// </summary>
        public bool SetUserAdjustmentDataName(ColorUserAdjustmentDataMode mode, string newName)
        {
            if (_pjController == null) return false;
            // The result is the controller's; false also means no controller was found.
            return _pjController.SetUserAdjustmentDataName(ColorModel, mode, newName);
        }

        /// <summary>
        /// 選択中のユーザーデータに調整データが保存されているか
        /// </summary>
        public bool IsUserAdjustmentContainsData()
        {
            if (_pjController == null) return false;
            // The selection index is passed as it is, so with the mapping above, index 1 checks
            // USER2.
            return _pjController.IsUserAdjustmentContainsData(ColorModel, SelectUserDataIndex);
        }

        /// <summary>
        /// The window closes itself when this is raised.
        /// </summary>
        public event EventHandler CloseRequest;

        [RelayCommand]
        private void Close()
        {
            // The handler is null-checked, so closing with no subscriber does nothing.
            CloseRequest?.Invoke(this, EventArgs.Empty);
        }
    }
}
