/*
 * Holds the bindable state for the simulator page's menus: the current test pattern and content,
 * the captions of the add-object menu entries, view and display toggles, and the selected scene
 * item. Each private field is turned into a public property by the CommunityToolkit source
 * generator, which raises change notification when the property is set. Assigning the field
 * directly skips that notification.
 */
#region CommandLineUsing
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using LorviZa.Model;
using LorviZa.SingletonModel;
using LorviZa.ViewModels.Common;
using LorviZa.Views;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection.Metadata;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Windows;
using System.Windows.Media.Animation;
#endregion

namespace LorviZa.ViewModels
{
    /// <summary>
    /// 模拟器页面ViewModel类
    /// </summary>
    public partial class DeviceList3DSimulatorPageViewModel : BasePageViewModel
    {
        /// <summary>
        /// The four test-pattern fields copy the name, caption, caption key and image of
        /// CommonModel.Instance.SelectTestPatternCmd once, when the view model is constructed.
        /// Later changes to that singleton only show here if these properties are set again.
        /// </summary>
        [ObservableProperty]
        public string _currentTestPatternCmdName = CommonModel.Instance.SelectTestPatternCmd.Name;

        [ObservableProperty]
        public string _currentTestPatternShowName = CommonModel.Instance.SelectTestPatternCmd.ShowName;

        [ObservableProperty]
        public string _currentTestPatternShowNameKey = CommonModel.Instance.SelectTestPatternCmd.ShowNameKey;

        [ObservableProperty]
        public string _currentTestPatternImage = CommonModel.Instance.SelectTestPatternCmd.Image;

        /// <summary>
        /// Has no initializer, so it starts as null, while its key below starts from
        /// CommonModel.Instance.SelectContentFileName.
        /// </summary>
        [ObservableProperty]
        public string _currentContentShowName;

        [ObservableProperty]
        public string _currentContentShowNameKey = CommonModel.Instance.SelectContentFileName;

        /// <summary>
        /// Starts as null until an image source is assigned.
        /// </summary>
        [ObservableProperty]
        public System.Windows.Media.ImageSource _currentContentImage;

        /// <summary>
        /// Each add-menu caption starts as an empty string rather than null, although the nullable
        /// type still allows null.
        /// </summary>
        [ObservableProperty]
        public string? _addMenuContentAreaFmp = "";

        [ObservableProperty]
        public string? _addMenuContentAreaProjector = "";

        [ObservableProperty]
        public string? _addMenuProjector = "";

        [ObservableProperty]
        public string? _addMenuCamera = "";

        [ObservableProperty]
        public string? _addMenuFmp = "";

        [ObservableProperty]
        public string? _addMenuLight = "";

        [ObservableProperty]
        public string? _addMenuScreen = "";

        [ObservableProperty]
        public string? _addMenuLedDisplay = "";

        [ObservableProperty]
        public string? _addMenuCube = "";

        [ObservableProperty]
        public string? _addMenuSphere = "";

        [ObservableProperty]
        public string? _addMenuCylinder = "";

        [ObservableProperty]
        public string? _addMenuPyramid = "";

        [ObservableProperty]
        public string? _addMenuCone = "";

        [ObservableProperty]
        public string? _addMenuPlane = "";

        [ObservableProperty]
        public string? _addMenuDiagram = "";

        [ObservableProperty]
        public string? _addMenuTorus = "";

        [ObservableProperty]
        public string? _addMenuSelectFromFile = "";

        [ObservableProperty]
        public string? _addMenuSelectFromGeoSimFile = "";

        [ObservableProperty]
        public string? _addMenuHuman = "";

        /// <summary>
        /// These flags all start as false.
        /// </summary>
        [ObservableProperty]
        public bool _isSurface;

        [ObservableProperty]
        public bool _isShading;

        [ObservableProperty]
        public bool _isPerspective;

        [ObservableProperty]
        public bool _isParallel;

        [ObservableProperty]
        public bool _showListName;

        [ObservableProperty]
        public bool _sceneCardIsExpanded;

        /// <summary>
        /// Starts as null until a scene item is selected.
        /// </summary>
        [ObservableProperty]
        public SceneItem _selectSceneItem;
    }
}
