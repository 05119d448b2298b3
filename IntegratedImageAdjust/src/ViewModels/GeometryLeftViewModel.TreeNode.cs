/*
 * Builds the device tree shown in the geometry panel and lets the user show each selected output's
 * name on its hardware. Each TreeNodeViewModel holds one device's display, selection, menu and
 * status state, and can hold child nodes. The root nodes sit in a static collection, so every
 * instance of GeometryLeftViewModel shares them. ShowSelectedOutputNames collects output IDs from
 * the current selection. It then sends a show-name call to the FMP controller and the projector
 * controller for each output.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using CommunityToolkit.Mvvm.Input;
using System.Runtime.InteropServices;
using System;
using System.Timers;
using System.Security.Cryptography;
using LorviZa.Utilities;
using Wpf.Ui.Controls;
using LorviZa.Service;
using LorviZa.Controller;
using LorviZa.ViewModels.Common;
using LorviZa.Views.Windows;
using System.Windows.Controls;
using LorviZa.Views;
using Newtonsoft.Json;
using CommunityToolkit.Mvvm.ComponentModel;
using SharpCompress.Common;
using System.Windows.Ink;
using System.Net.Http;
using LorviZa.Model;
using Newtonsoft.Json.Linq;
using System.Net.NetworkInformation;

namespace LorviZa.ViewModels
{
    public partial class GeometryLeftViewModel : BasePageViewModel
    {
        public partial class TreeNodeViewModel : ObservableObject
        {
            [ObservableProperty]
            public string _ipAddress = "";

            [ObservableProperty]
            public string _deviceName = "";

            [ObservableProperty]
            private string _deviceIcon = "";

            [ObservableProperty]
            private bool _showInfoIcon = false;

            [ObservableProperty]
            private bool _isSelect = false;

            [ObservableProperty]
            private bool _isCurrentSelected = false;

            [ObservableProperty]
            private bool _isExpaned = false;

            [ObservableProperty]
            public ObjectTypes _deviceType;

            [ObservableProperty]
            private bool _isAddSibiling = false;

            [ObservableProperty]
            private bool _isAddSub = false;

            [ObservableProperty]
            private int _sortIndex = 0;

            [ObservableProperty]
            private int _levelIndex;

            [ObservableProperty]
            private int _deviceStatus;

            [ObservableProperty]
            private int _powerStatus;

            [ObservableProperty]
            private int _shutterStatus;

            [ObservableProperty]
            private Visibility _isGridMenuItemShow;

            [ObservableProperty]
            private Visibility _isGridMenuItemUpdateNameShow;

            [ObservableProperty]
            private bool _isContentMenuOpened = false;

            public string ObjectID { get; set; }

            public string TreeNodeId { get; set; }

            /// <summary>
            /// Not initialised here, so it stays null until whoever builds the tree assigns a
            /// collection.
            /// </summary>
            public ObservableCollection<TreeNodeViewModel> ChildDevice { get; set; }

            public TreeNodeViewModel()
            {
                // Each new node gets its own GUID string. TreeNodeId is set apart from ObjectID,
                // which the caller fills in.
                TreeNodeId = Guid.NewGuid().ToString();
            }
        }

        /// <summary>
        /// This field is static, so a change to the tree from one view model instance shows in all
        /// of them.
        /// </summary>
        [ObservableProperty]
        public static ObservableCollection<TreeNodeViewModel> _deviceCollection = new ObservableCollection<TreeNodeViewModel>();

        private void ShowSelectedOutputNames()
        {
            List<string> listOutputIds;
            // With two or more selected items, outputs are gathered across the whole selection.
            // With zero or one, only the outputs under _selectedNodeId are used.
            if (ListSelected.Count > 1)
                listOutputIds = GetAllProjectorsInSelected(ListSelected);
            else
                listOutputIds = GetDeviceList(_selectedNodeId);

            foreach (var outputId in listOutputIds)
            {
                // Both the FMP path and the projector path are tried for every output ID. A null
                // FMP controller only skips the first path.
                var fmpController = GetFmpControllerByOutput(outputId);
                int outputIndex = GetFmpOutputIndex(outputId);
                if (fmpController != null)
                    fmpController.ShowName(outputIndex);

                #region Projector
                // The enum value is cast across enum types. The "as" cast gives null for a
                // controller that is not a ProjectorController, and "?." then skips the call.
                var proController = ProjectManager.GetInstance().GetController((ProjectManager.ControllerType)ObjectTypes.FmpOutput, outputId) as ProjectorController;
                proController?.ShowName();
                #endregion
            }
        }
    }
}
