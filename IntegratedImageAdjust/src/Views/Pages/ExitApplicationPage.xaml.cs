/*
 * A borderless dialog that offers three ways out: discard changes, save and close, or cancel.
 * Discarding deletes a project that is still flagged as new from its save folder. Saving closes
 * the dialog only when the save call reports success. Before closing, each path sends a message
 * marking the first scene in the scene list as not enabled, if that list has any scenes.
 * DialogResult is true for discard and save and false for cancel, so the caller can tell whether
 * to go on.
 */
using System.Windows;
using System.Windows.Controls;
using Wpf.Ui.Controls;
using Wpf.Ui.Mvvm.Contracts;
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.Utilities;
using LorviZa.CommunicationMsg;

#nullable disable

namespace LorviZa.Views.Pages
{
    /// <summary>
    /// Exit Application page
    /// </summary>
    public partial class ExitApplicationPage : Window
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ExitApplicationPage"/> class.
        /// </summary>
        public ExitApplicationPage()
        {
            InitializeComponent();
        }

        #region WindowEvents

        /// <summary>  
        /// Rise when dont save and close button is click  
        /// </summary>  
        private void noSave_ButtonClick(object sender, RoutedEventArgs e)
        {
            // Only a project still flagged as new is removed from disk; an existing project keeps
            // its saved files, and its unsaved edits are dropped.
            if (ProjectManager.GetInstance().IsNewProject)
            {
                Utilities.Utilities.RemoveProject(ProjectManager.GetInstance().ProjectName,
                ProjectManager.GetInstance().SaveFolder);
            }
            
            // The count check guards the [0] index below; with no scenes, no message is sent.
            if (IIAController.Controller.MasterDataManager.Default.SceneList(true).Count != 0)
            {
                // Scene 押せない
                CommunicationMsgManager.Default.GetMessage<UpdateObjectMsg>().
                    SceneIsEnabledWpf(IIAController.Controller.MasterDataManager.Default.SceneList(true)[0].ObjId, false, (v) => { });
            }
            // True tells the code that showed this dialog that the user chose to leave.
            this.DialogResult = true;
            this.Close();
        }

        /// <summary>  
        /// Rise when save to file and close button is click  
        /// </summary>  
        private void save_ButtonClick(object sender, RoutedEventArgs e)
        {
            // Save and close  
            if (Utilities.Utilities.SaveVSSFile(this, false))
            {
                // This is reached only when SaveVSSFile returns true; on false the dialog stays
                // open and the scene is left as it was.
                if (IIAController.Controller.MasterDataManager.Default.SceneList(true).Count != 0)
                {
                    // Scene 押せない
                    CommunicationMsgManager.Default.GetMessage<UpdateObjectMsg>().
                        SceneIsEnabledWpf(IIAController.Controller.MasterDataManager.Default.SceneList(true)[0].ObjId, false, (v) => { });
                }
                this.DialogResult = true;
                this.Close();
            }

        }

        /// <summary>  
        /// Rise when close button is click  
        /// </summary>  
        private void close_ButtonClick(object sender, RoutedEventArgs e)
        {
            if (IIAController.Controller.MasterDataManager.Default.SceneList(true).Count != 0)
            {
                // Scene 押せない
                CommunicationMsgManager.Default.GetMessage<UpdateObjectMsg>().
                    SceneIsEnabledWpf(IIAController.Controller.MasterDataManager.Default.SceneList(true)[0].ObjId, false, (v) => { });
            }
            // False separates cancel from the two choices that close the project.
            this.DialogResult = false;
            this.Close();
        }

        private void Border_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // DragMove lets the user drag the borderless window by this border, and it is called
            // only while the left button is down.
            if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }
        #endregion
    }
}
