/*
 * Code-behind for a page that renames one scene within a list of scenes. The caller sets SceneItem
 * to the scene and SceneItemsList to the full list before the page loads. When the name box loads
 * it is filled from the scene, and OK writes the new name into the list entry with the same Id
 * before closing the window.
 */
using LorviZa.ViewModels;
using LorviZa.Views.Pages;
using LorviZa.Views.Windows;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Wpf.Ui.Controls;
using static LorviZa.ViewModels.DeviceList3DSimulatorPageViewModel;
using LorviZa.Utilities;

namespace LorviZa.Views.Pages
{
    /// <summary>
    /// Interaction logic for RenameScene.xaml
    /// </summary>
    public partial class RenameScene : Page
    {
        private RenameSceneViewModel viewModel;
        SceneItem sceneItem;
        ObservableCollection<SceneItem> sceneItemsList;

        /// <summary>
        /// 构造函数
        /// </summary>
        public RenameScene()
        {
            // The view model becomes the DataContext before InitializeComponent, so bindings find
            // it as soon as the XAML loads.
            viewModel = new RenameSceneViewModel();
            DataContext = viewModel;
            InitializeComponent();
        }

        public SceneItem SceneItem
        {
            get { return sceneItem; }
            set { sceneItem = value; }
        }

        public ObservableCollection<SceneItem> SceneItemsList
        {
            get { return sceneItemsList; }
            set { sceneItemsList = value; }
        }

        /// <summary>
        /// btnClose Button 点下的画面
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            //画面关闭
            Utilities.Utilities.CloseWindow(this);
        }

        private void Okbtn_Click(object sender, RoutedEventArgs e)
        {
            //Null判定
            if (string.IsNullOrEmpty(oldName.Text.Trim()))
            {
                // A blank name shows a warning; the method stops only when the dialog returns
                // false, and GetValueOrDefault turns a null result into false.
                var value2 = new MessageBoxWindow(
                    null,
                    LanguageUtils.GetLanguageText("WM_CMS_NB_Title"),
                    LanguageUtils.GetLanguageText("WM_CMS_NB_Content"),
                    "",
                    LanguageUtils.GetLanguageText("GL_Close")
                    ) { MessageIcon = MessageBoxWindow.IconType.Warning }.ShowDialog().GetValueOrDefault();
                if (!value2)
                {
                    return;
                }
            }

            //name是否有修改
            if (!oldName.Text.Trim().Equals(SceneItem.SceneName))
            {
                // A name already used by a scene in the list shows a warning; this lookup compares
                // the text as typed, without trimming.
                var value = SceneItemsList.FirstOrDefault(pl => pl.SceneName == oldName.Text);
                if (value != null)
                {
                    var messageBoxWindow = new MessageBoxWindow(
                    null,
                    LanguageUtils.GetLanguageText("WM_SIM_SameScene_Title"),
                    LanguageUtils.GetLanguageText("WM_SIM_SameScene_Content"),
                    "",
                    LanguageUtils.GetLanguageText("GL_Close")
                    ) { MessageIcon = MessageBoxWindow.IconType.Warning }.ShowDialog().GetValueOrDefault();

                    if (!messageBoxWindow)
                        return;
                }


                // The untrimmed text is stored as the new name.
                UpdateItemName(sceneItem.Id, oldName.Text);
            }

            Utilities.Utilities.CloseWindow(this);
        }
        private void oldName_Loaded(object sender, RoutedEventArgs e)
        {
            // sceneItem must be set before this runs, because its name fills the box.
            oldName.Text = sceneItem.SceneName;
        }


        /// <summary>
        /// Renames the first list entry with the given Id; an Id with no match changes nothing.
        /// </summary>
        public void UpdateItemName(string id, string newName)
        {
            var itemToUpdate = SceneItemsList.FirstOrDefault(i => i.Id == id);
            if (itemToUpdate != null)
            {
                itemToUpdate.SceneName = newName;
            }
        }
    }
}
