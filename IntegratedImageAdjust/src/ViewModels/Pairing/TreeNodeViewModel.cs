/*
 * Holds the display and state data for one device node in a pairing tree, with child nodes of the
 * same type nested under ChildDevice. Each field marked ObservableProperty gets a generated
 * property that raises change notifications, while ObjectID, TreeNodeId and ChildDevice are plain
 * properties that do not.
 */
using LorviZa.Model;
using System;
using System.Collections.ObjectModel;

using LorviZa.Model;
using LorviZa.Service;
using CommunityToolkit.Mvvm.ComponentModel;
using GarvoLio.Enumeration;

namespace LorviZa.ViewModels.Pairing
{   
    public partial class TreeNodeViewModel : ObservableObject
    {           
        public string ObjectID { get; set; }
        public string TreeNodeId { get; set; }
        /// <summary>
        /// Null when no child collection is set; adding or removing items still notifies through
        /// ObservableCollection.
        /// </summary>
        public ObservableCollection<TreeNodeViewModel>? ChildDevice { get; set; }

        /// <summary>
        /// The generator builds the property name from the field name, so this field is exposed as
        /// IpAddress.
        /// </summary>
        [ObservableProperty]
        public string _ipAddress = "";
        [ObservableProperty]
        public string _deviceName = "";
        [ObservableProperty]
        private string _deviceIcon = "";

        [ObservableProperty]
        private bool _showInfoIcon;

        [ObservableProperty]
        private bool _isSelect;

        [ObservableProperty]
        private bool _isCurrentSelected;
       
        [ObservableProperty]
        private bool _isExpaned;

        [ObservableProperty]
        public ObjectTypes _deviceType;

        [ObservableProperty]
        private bool _isAddSibiling;

        [ObservableProperty]
        private bool _isAddSub;

        [ObservableProperty]
        private int _sortIndex; 

        [ObservableProperty]
        private int _levelIndex;       

        [ObservableProperty]
        private int _deviceStatus;

        [ObservableProperty]
        private int _powerStatus;

        [ObservableProperty]
        private int _shutterStatus;

        [ObservableProperty]
        private bool _isSupportPairing;

        [ObservableProperty]
        private bool _pairingIsEnabled;

        [ObservableProperty]
        private PairingTypes _pairingType;

        public TreeNodeViewModel()
        {
            // Each new node gets its own GUID string, which stays unless the settable property is
            // overwritten.
            TreeNodeId = Guid.NewGuid().ToString();
        }
    }
}
