/*
 * Supplies colour swatch items for WPF binding: each instance carries a brush, a text and two
 * visibility flags, exposed as change-notifying properties generated from the annotated fields.
 * The static collections are ready-made palettes shared by every user of the class. Ten of them
 * hold seven coloured swatches followed by a text-only "Other" entry, the projector list holds
 * eleven colours before its "Other" entry, and the last list pairs eight named colours with
 * localized labels. All static lists are built once, when the class is first touched, and each
 * list holds its own item and brush objects.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using LorviZa.Utilities;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Media;

namespace LorviZa.Models
{
    public partial class ColorkItem : ObservableObject
    {
        /// <summary>
        /// The source generator turns this field into a public ItemColor property that raises
        /// change notifications only when the new value differs. The default brush repeats the
        /// first palette colour: in "#FFE05B52" the leading FF is alpha 255 (opaque), then red E0 =
        /// 224, green 5B = 91 and blue 52 = 82. Object initializers that set ItemColor replace this
        /// default brush right after it is built. The brushes are not frozen, so each stays tied to
        /// the thread that created it.
        /// </summary>
        [ObservableProperty]
        private SolidColorBrush _itemColor = new((Color)ColorConverter.ConvertFromString("#FFE05B52"));

        /// <summary>
        /// Declared nullable, so null is a legal value alongside the Visibility members; Visible by
        /// default so a new item shows its swatch. Hidden, unlike Collapsed, still reserves layout
        /// space, so a hidden swatch keeps the item the same size as its neighbours.
        /// </summary>
        [ObservableProperty]
        private Visibility? _itemColorVisibility = Visibility.Visible;

        /// <summary>
        /// Hidden by default, so a plain swatch item shows only its colour and text appears only on
        /// entries that opt in, such as each "Other" entry.
        /// </summary>
        [ObservableProperty]
        private Visibility? _itemTextVisibility = Visibility.Hidden;

        /// <summary>
        /// Starts empty rather than null, so bindings and string operations on ItemText work before
        /// any text is set.
        /// </summary>
        [ObservableProperty]
        private string _itemText = string.Empty;

        /// <summary>
        /// Used by every object initializer below; the field initializers supply all starting
        /// values.
        /// </summary>
        public ColorkItem() { }

        #region Pointcloud
        /// <summary>
        /// Shared list of eight entries: indexes 0 to 6 are opaque colour swatches ending with
        /// white, and index 7 is the "Other" entry, whose swatch is hidden and text shown. Because
        /// the field is static, every binding to it sees the same list and the same item objects,
        /// so changing an item here shows up everywhere it is bound. An invalid colour string would
        /// throw during type initialization, and .NET then reports a TypeInitializationException on
        /// every later use of the class.
        /// </summary>
        public static ObservableCollection<ColorkItem> WColorkItems = new()
        {
            new ColorkItem() { ItemColor = new((Color)ColorConverter.ConvertFromString("#FFE05B52")) },
            new ColorkItem() { ItemColor = new((Color)ColorConverter.ConvertFromString("#FFE1A752")) },
            new ColorkItem() { ItemColor = new((Color)ColorConverter.ConvertFromString("#FFE0D252")) },
            new ColorkItem() { ItemColor = new((Color)ColorConverter.ConvertFromString("#FF1FAD77")) },
            new ColorkItem() { ItemColor = new((Color)ColorConverter.ConvertFromString("#FF5281E0")) },
            new ColorkItem() { ItemColor = new((Color)ColorConverter.ConvertFromString("#FFCB52E0")) },
            new ColorkItem() { ItemColor = new((Color)ColorConverter.ConvertFromString("#FFFFFFFF")) },
            new ColorkItem() { ItemColorVisibility = Visibility.Hidden, ItemTextVisibility = Visibility.Visible, ItemText = "Other" }
        };

        /// <summary>
        /// Same eight entries in the same order as the list above, but built from new objects, so
        /// recolouring an item in this list leaves the other lists unchanged.
        /// </summary>
        public static ObservableCollection<ColorkItem> WColorkItems_Cube = new()
        {
            new ColorkItem() { ItemColor = new((Color)ColorConverter.ConvertFromString("#FFE05B52")) },
            new ColorkItem() { ItemColor = new((Color)ColorConverter.ConvertFromString("#FFE1A752")) },
            new ColorkItem() { ItemColor = new((Color)ColorConverter.ConvertFromString("#FFE0D252")) },
            new ColorkItem() { ItemColor = new((Color)ColorConverter.ConvertFromString("#FF1FAD77")) },
            new ColorkItem() { ItemColor = new((Color)ColorConverter.ConvertFromString("#FF5281E0")) },
            new ColorkItem() { ItemColor = new((Color)ColorConverter.ConvertFromString("#FFCB52E0")) },
            new ColorkItem() { ItemColor = new((Color)ColorConverter.ConvertFromString("#FFFFFFFF")) },
            new ColorkItem() { ItemColorVisibility = Visibility.Hidden, ItemTextVisibility = Visibility.Visible, ItemText = "Other" }
        };

        /// <summary>
        /// Identical layout again; the "Other" entry sits at index 7, the last position, here and
        /// in every other eight-entry list.
        /// </summary>
        public static ObservableCollection<ColorkItem> WColorkItems_Sphere = new()
        {
            new ColorkItem() { ItemColor = new((Color)ColorConverter.ConvertFromString("#FFE05B52")) },
            new ColorkItem() { ItemColor = new((Color)ColorConverter.ConvertFromString("#FFE1A752")) },
            new ColorkItem() { ItemColor = new((Color)ColorConverter.ConvertFromString("#FFE0D252")) },
            new ColorkItem() { ItemColor = new((Color)ColorConverter.ConvertFromString("#FF1FAD77")) },
            new ColorkItem() { ItemColor = new((Color)ColorConverter.ConvertFromString("#FF5281E0")) },
            new ColorkItem() { ItemColor = new((Color)ColorConverter.ConvertFromString("#FFCB52E0")) },
            new ColorkItem() { ItemColor = new((Color)ColorConverter.ConvertFromString("#FFFFFFFF")) },
            new ColorkItem() { ItemColorVisibility = Visibility.Hidden, ItemTextVisibility = Visibility.Visible, ItemText = "Other" }
        };

        public static ObservableCollection<ColorkItem> WColorkItems_Cylinder = new()
        {
            new ColorkItem() { ItemColor = new((Color)ColorConverter.ConvertFromString("#FFE05B52")) },
            new ColorkItem() { ItemColor = new((Color)ColorConverter.ConvertFromString("#FFE1A752")) },
            new ColorkItem() { ItemColor = new((Color)ColorConverter.ConvertFromString("#FFE0D252")) },
            new ColorkItem() { ItemColor = new((Color)ColorConverter.ConvertFromString("#FF1FAD77")) },
            new ColorkItem() { ItemColor = new((Color)ColorConverter.ConvertFromString("#FF5281E0")) },
            new ColorkItem() { ItemColor = new((Color)ColorConverter.ConvertFromString("#FFCB52E0")) },
            new ColorkItem() { ItemColor = new((Color)ColorConverter.ConvertFromString("#FFFFFFFF")) },
            new ColorkItem() { ItemColorVisibility = Visibility.Hidden, ItemTextVisibility = Visibility.Visible, ItemText = "Other" }
        };

        /// <summary>
        /// Another independent copy; its items and brushes are distinct instances from those in
        /// every other list.
        /// </summary>
        public static ObservableCollection<ColorkItem> WColorkItems_Pyramid = new()
        {
            new ColorkItem() { ItemColor = new((Color)ColorConverter.ConvertFromString("#FFE05B52")) },
            new ColorkItem() { ItemColor = new((Color)ColorConverter.ConvertFromString("#FFE1A752")) },
            new ColorkItem() { ItemColor = new((Color)ColorConverter.ConvertFromString("#FFE0D252")) },
            new ColorkItem() { ItemColor = new((Color)ColorConverter.ConvertFromString("#FF1FAD77")) },
            new ColorkItem() { ItemColor = new((Color)ColorConverter.ConvertFromString("#FF5281E0")) },
            new ColorkItem() { ItemColor = new((Color)ColorConverter.ConvertFromString("#FFCB52E0")) },
            new ColorkItem() { ItemColor = new((Color)ColorConverter.ConvertFromString("#FFFFFFFF")) },
            new ColorkItem() { ItemColorVisibility = Visibility.Hidden, ItemTextVisibility = Visibility.Visible, ItemText = "Other" }
        };

        public static ObservableCollection<ColorkItem> WColorkItems_Cone = new()
        {
            new ColorkItem() { ItemColor = new((Color)ColorConverter.ConvertFromString("#FFE05B52")) },
            new ColorkItem() { ItemColor = new((Color)ColorConverter.ConvertFromString("#FFE1A752")) },
            new ColorkItem() { ItemColor = new((Color)ColorConverter.ConvertFromString("#FFE0D252")) },
            new ColorkItem() { ItemColor = new((Color)ColorConverter.ConvertFromString("#FF1FAD77")) },
            new ColorkItem() { ItemColor = new((Color)ColorConverter.ConvertFromString("#FF5281E0")) },
            new ColorkItem() { ItemColor = new((Color)ColorConverter.ConvertFromString("#FFCB52E0")) },
            new ColorkItem() { ItemColor = new((Color)ColorConverter.ConvertFromString("#FFFFFFFF")) },
            new ColorkItem() { ItemColorVisibility = Visibility.Hidden, ItemTextVisibility = Visibility.Visible, ItemText = "Other" }
        };

        public static ObservableCollection<ColorkItem> WColorkItems_Plane = new()
        {
            new ColorkItem() { ItemColor = new((Color)ColorConverter.ConvertFromString("#FFE05B52")) },
            new ColorkItem() { ItemColor = new((Color)ColorConverter.ConvertFromString("#FFE1A752")) },
            new ColorkItem() { ItemColor = new((Color)ColorConverter.ConvertFromString("#FFE0D252")) },
            new ColorkItem() { ItemColor = new((Color)ColorConverter.ConvertFromString("#FF1FAD77")) },
            new ColorkItem() { ItemColor = new((Color)ColorConverter.ConvertFromString("#FF5281E0")) },
            new ColorkItem() { ItemColor = new((Color)ColorConverter.ConvertFromString("#FFCB52E0")) },
            new ColorkItem() { ItemColor = new((Color)ColorConverter.ConvertFromString("#FFFFFFFF")) },
            new ColorkItem() { ItemColorVisibility = Visibility.Hidden, ItemTextVisibility = Visibility.Visible, ItemText = "Other" }
        };

        /// <summary>
        /// Same seven colours and "Other" entry; changes to this collection do not reach the other
        /// lists.
        /// </summary>
        public static ObservableCollection<ColorkItem> WColorkItems_Torus = new()
        {
            new ColorkItem() { ItemColor = new((Color)ColorConverter.ConvertFromString("#FFE05B52")) },
            new ColorkItem() { ItemColor = new((Color)ColorConverter.ConvertFromString("#FFE1A752")) },
            new ColorkItem() { ItemColor = new((Color)ColorConverter.ConvertFromString("#FFE0D252")) },
            new ColorkItem() { ItemColor = new((Color)ColorConverter.ConvertFromString("#FF1FAD77")) },
            new ColorkItem() { ItemColor = new((Color)ColorConverter.ConvertFromString("#FF5281E0")) },
            new ColorkItem() { ItemColor = new((Color)ColorConverter.ConvertFromString("#FFCB52E0")) },
            new ColorkItem() { ItemColor = new((Color)ColorConverter.ConvertFromString("#FFFFFFFF")) },
            new ColorkItem() { ItemColorVisibility = Visibility.Hidden, ItemTextVisibility = Visibility.Visible, ItemText = "Other" }
        };

        /// <summary>
        /// Like the other copies, this list starts with the same red swatch as the class default
        /// brush.
        /// </summary>
        public static ObservableCollection<ColorkItem> WColorkItems_Human = new()
        {
            new ColorkItem() { ItemColor = new((Color)ColorConverter.ConvertFromString("#FFE05B52")) },
            new ColorkItem() { ItemColor = new((Color)ColorConverter.ConvertFromString("#FFE1A752")) },
            new ColorkItem() { ItemColor = new((Color)ColorConverter.ConvertFromString("#FFE0D252")) },
            new ColorkItem() { ItemColor = new((Color)ColorConverter.ConvertFromString("#FF1FAD77")) },
            new ColorkItem() { ItemColor = new((Color)ColorConverter.ConvertFromString("#FF5281E0")) },
            new ColorkItem() { ItemColor = new((Color)ColorConverter.ConvertFromString("#FFCB52E0")) },
            new ColorkItem() { ItemColor = new((Color)ColorConverter.ConvertFromString("#FFFFFFFF")) },
            new ColorkItem() { ItemColorVisibility = Visibility.Hidden, ItemTextVisibility = Visibility.Visible, ItemText = "Other" }
        };


        /// <summary>
        /// Same seven colours and trailing "Other" entry as the lists above, held in its own
        /// collection with its own item objects.
        /// </summary>
        public static ObservableCollection<ColorkItem> BColorkItems = new()
        {
            new ColorkItem() { ItemColor = new((Color)ColorConverter.ConvertFromString("#FFE05B52")) },
            new ColorkItem() { ItemColor = new((Color)ColorConverter.ConvertFromString("#FFE1A752")) },
            new ColorkItem() { ItemColor = new((Color)ColorConverter.ConvertFromString("#FFE0D252")) },
            new ColorkItem() { ItemColor = new((Color)ColorConverter.ConvertFromString("#FF1FAD77")) },
            new ColorkItem() { ItemColor = new((Color)ColorConverter.ConvertFromString("#FF5281E0")) },
            new ColorkItem() { ItemColor = new((Color)ColorConverter.ConvertFromString("#FFCB52E0")) },
            new ColorkItem() { ItemColor = new((Color)ColorConverter.ConvertFromString("#FFFFFFFF")) },
            new ColorkItem() { ItemColorVisibility = Visibility.Hidden, ItemTextVisibility = Visibility.Visible, ItemText = "Other" }
        };

        /// <summary>
        /// Twelve entries with a separate colour set: indexes 0 to 9 are distinct colours, index 10
        /// is white and index 11 is the "Other" entry. Its last position therefore differs from
        /// that of the eight-entry lists.
        /// </summary>
        public static ObservableCollection<ColorkItem> ProjectorColorkItems = new()
        {
            new ColorkItem() { ItemColor = new((Color)ColorConverter.ConvertFromString("#FFFF0055")) },
            new ColorkItem() { ItemColor = new((Color)ColorConverter.ConvertFromString("#FF00FF09")) },
            new ColorkItem() { ItemColor = new((Color)ColorConverter.ConvertFromString("#FF007BFF")) },
            new ColorkItem() { ItemColor = new((Color)ColorConverter.ConvertFromString("#FFFF9900")) },
            new ColorkItem() { ItemColor = new((Color)ColorConverter.ConvertFromString("#FFD900FF")) },
            new ColorkItem() { ItemColor = new((Color)ColorConverter.ConvertFromString("#FF00FFE6")) },
            new ColorkItem() { ItemColor = new((Color)ColorConverter.ConvertFromString("#FFFF6699")) },
            new ColorkItem() { ItemColor = new((Color)ColorConverter.ConvertFromString("#FF1500FF")) },
            new ColorkItem() { ItemColor = new((Color)ColorConverter.ConvertFromString("#FFFF6A00")) },
            new ColorkItem() { ItemColor = new((Color)ColorConverter.ConvertFromString("#FF66CFFF")) },
            new ColorkItem() { ItemColor = new((Color)ColorConverter.ConvertFromString("#FFFFFFFF")) },
            new ColorkItem() { ItemColorVisibility = Visibility.Hidden, ItemTextVisibility = Visibility.Visible, ItemText = "Other" }
        };
        #endregion
        #region Projector
        /// <summary>
        /// Eight named colours built from the WPF Colors constants, each paired with a label looked
        /// up by key. The labels are fetched once, while the static fields are initialized, so they
        /// reflect whichever language is active then, and nothing in this class refreshes them
        /// later. ItemTextVisibility is not set here, so these items keep its Hidden default.
        /// </summary>
        public static ObservableCollection<ColorkItem> GeoOptionColorkItems = new() {
            new ColorkItem() { ItemColor = new(Colors.Red), ItemText = LanguageUtils.GetLanguageText("GL_Red") },
            new ColorkItem() { ItemColor = new(Colors.Blue), ItemText = LanguageUtils.GetLanguageText("GL_Blue") },
            new ColorkItem() { ItemColor = new(Colors.Green), ItemText = LanguageUtils.GetLanguageText("GL_Green") },
            new ColorkItem() { ItemColor = new(Colors.Cyan), ItemText = LanguageUtils.GetLanguageText("GL_Cyan") },
            new ColorkItem() { ItemColor = new(Colors.Magenta), ItemText = LanguageUtils.GetLanguageText("GL_Magenta") },
            new ColorkItem() { ItemColor = new(Colors.Yellow), ItemText = LanguageUtils.GetLanguageText("GL_Yellow") },
            new ColorkItem() { ItemColor = new(Colors.White), ItemText = LanguageUtils.GetLanguageText("GL_White") },
            new ColorkItem() { ItemColor = new(Colors.Black), ItemText = LanguageUtils.GetLanguageText("GL_Black") }
        };
        #endregion
    }
}
