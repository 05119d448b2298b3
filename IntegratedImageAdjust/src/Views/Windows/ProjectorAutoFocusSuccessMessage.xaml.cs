/*
 * Shows a draggable auto-focus result window and fills its view model with layer and camera
 * choices while it is being constructed. The choices come from the master data for the view
 * model's ObjectId. Each combo-box selection change sends the chosen "layer/camera" string with
 * the AutoFocusShutter token through the default WeakReferenceMessenger. The re-run button closes
 * the window and sends the same string with the AutoFocusReRun token. The handlers only read the
 * view model's lists and selected indices, and they send nothing while either list is empty.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Messaging;
using IIAController.Controller;
using LorviZa.Model;
using LorviZa.Utilities;
using LorviZa.ViewModels.Messager;
using WpfApp = System.Windows.Application;

namespace LorviZa.Views.Windows
{
    /// <summary>
    /// ProjectorAutoFocusSuccessMessage.xaml の相互作用ロジック
    /// </summary>
    public partial class ProjectorAutoFocusSuccessMessage : Window
    {
        private Action<string, string>? _autoFocusExecutor;
        private ProjectorAutoFocusSuccessMessageViewModel _viewModel = new ProjectorAutoFocusSuccessMessageViewModel();
        public ProjectorAutoFocusSuccessMessage()
        {
            // DataContext is set before InitializeComponent so that bindings in the loaded XAML
            // find the view model from the start.
            DataContext = _viewModel;
            InitializeComponent();

            // When the object is not a ContentsOutlineObject, both lists stay empty and every send
            // in the handlers below is skipped.
            if (MasterDataManager.Default.GetObject(_viewModel.ObjectId) is ContentsOutlineObject objectOutline)
            {
                var tempLayoutList = new ObservableCollection<string>();
                // "ALL" is offered only when there is more than one layout. For PjLayoutNumS = 3
                // the list becomes ALL, 1, 2, 3 and StackEnable is true; for 1 it is just "1" and
                // StackEnable is false.
                if (objectOutline.PjLayoutInfo.PjLayoutNumS > 1)
                {
                    tempLayoutList.Add("ALL");
                    _viewModel.StackEnable = true;
                }
                else
                {
                    _viewModel.StackEnable = false;
                }
                for (int i = 0; i < objectOutline.PjLayoutInfo.PjLayoutNumS; i++)
                {
                    tempLayoutList.Add($"{i + 1}");
                }
                _viewModel.LayerList = tempLayoutList;

                var tempCameraList = new ObservableCollection<string>();
                // Whether "ALL" is added depends on the count of layout entries. A name is added
                // only for an entry whose CameraID resolves to a CameraObject, so the list can
                // hold fewer names than there are entries.
                if (objectOutline.CamLayoutInfo.CamLayoutList.Count() > 1)
                {
                    tempCameraList.Add("ALL");
                    _viewModel.CameraEnable = true;
                }
                else
                {
                    _viewModel.CameraEnable = false;
                }
                for (int i = 0; i < objectOutline.CamLayoutInfo.CamLayoutList.Count(); i++)
                {
                    if (MasterDataManager.Default.GetObject(objectOutline.CamLayoutInfo.CamLayoutList[i].CameraID) is CameraObject cameraOutline)
                    {
                        tempCameraList.Add(cameraOutline.ObjName);
                    }
                }
                _viewModel.CameraList = tempCameraList;
            }
        }

        private void Border_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // DragMove lets the user move the borderless window by holding the left button on
                // the border.
                DragMove();
            }
        }

        private void btnReRun_Click(object sender, RoutedEventArgs e)
        {
            Close();

            // The message has the form "layer/camera", for example "ALL/" plus a camera name, or
            // "2/" plus a camera name. Nothing is sent when either list is empty.
            if (_viewModel.LayerList.Count == 0 || _viewModel.CameraList.Count == 0)
            {
                return;
            }
            string sendPattern = _viewModel.LayerList[_viewModel.SelectedLayerIdx] + "/" + _viewModel.CameraList[_viewModel.SelectedCameraIdx];
            // Recipients registered for string messages on the AutoFocusReRun token receive the
            // pattern after the window has been closed.
            WeakReferenceMessenger.Default.Send(sendPattern, MessageToken.AutoFocusReRun);
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void LayerSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_viewModel.LayerList.Count == 0 || _viewModel.CameraList.Count == 0)
            {
                return;
            }
            string sendPattern = _viewModel.LayerList[_viewModel.SelectedLayerIdx] + "/" + _viewModel.CameraList[_viewModel.SelectedCameraIdx];
            // A layer change sends the current pair with AutoFocusShutter rather than
            // AutoFocusReRun, and the window stays open.
            WeakReferenceMessenger.Default.Send(sendPattern, MessageToken.AutoFocusShutter);
        }

        private void CameraSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_viewModel.LayerList.Count == 0 || _viewModel.CameraList.Count == 0)
            {
                return;
            }
            string sendPattern = _viewModel.LayerList[_viewModel.SelectedLayerIdx] + "/" + _viewModel.CameraList[_viewModel.SelectedCameraIdx];
            // This works the same as the layer handler, so any camera change resends the whole
            // layer/camera pair.
            WeakReferenceMessenger.Default.Send(sendPattern, MessageToken.AutoFocusShutter);
        }
    }
}
