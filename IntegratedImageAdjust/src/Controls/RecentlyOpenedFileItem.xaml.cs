/*
 * A list item for a recently opened file that exposes a click command, a toggle command and a
 * selection-mode flag as bindable dependency properties. Its inline open button hands the item's
 * DataContext to ClickItemCommand as the command parameter. It does not consult CanExecute and
 * does nothing while the command is null. The constructor adds a BooleanToVisibilityConverter to
 * the control's own resources.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace LorviZa.Controls;

/// <summary>
/// RecentlyOpenedFileItem.xaml 的interactive logic
/// </summary>
public partial class RecentlyOpenedFileItem
{
    /// <summary>
    /// 点击父容器来执行的对象
    /// </summary>
    public static readonly DependencyProperty ClickItemCommandProperty =
        DependencyProperty.Register("ClickItemCommand", typeof(ICommand), typeof(RecentlyOpenedFileItem), new PropertyMetadata(null));

    /// <summary>
    /// Defaults to null; this code-behind only stores it for bindings.
    /// </summary>
    public static readonly DependencyProperty ToggleSelectOnlyCommandProperty =
    DependencyProperty.Register("ToggleSelectOnlyCommand", typeof(ICommand), typeof(RecentlyOpenedFileItem), new PropertyMetadata(null));
    /// <summary>
    /// 是否是选择模式
    /// </summary>
    public static readonly DependencyProperty IsSelectionModeProperty =
        DependencyProperty.Register("IsSelectionMode", typeof(bool), typeof(RecentlyOpenedFileItem), new PropertyMetadata(false));




    /// <summary>
    /// constructor
    /// </summary>
    public RecentlyOpenedFileItem()
    {
        InitializeComponent();

        // Added after InitializeComponent under a fixed key; ResourceDictionary.Add throws if that
        // key is already present.
        BooleanToVisibilityConverter booleanToVisibilityConverter = new BooleanToVisibilityConverter();
        this.Resources.Add("BooleanToVisibilityConverter", booleanToVisibilityConverter);
    }

    private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
    {
    }

    #region Public property

    /// <summary>
    /// 点击父容器来执行的对象
    /// </summary>
    [Bindable(true)]
    [Category("Appearance")]
    public ICommand ClickItemCommand
    {
        get => (ICommand)GetValue(ClickItemCommandProperty);
        set => SetValue(ClickItemCommandProperty, value);
    }

    [Bindable(true)]
    [Category("Appearance")]
    public ICommand ToggleSelectOnlyCommand
    {
        get => (ICommand)GetValue(ToggleSelectOnlyCommandProperty);
        set => SetValue(ToggleSelectOnlyCommandProperty, value);
    }

    /// <summary>
    /// 是否是选择模式
    /// </summary>
    [Bindable(true)]
    [Category("Appearance")]
    public bool IsSelectionMode
    {
        // Defaults to false.
        get => (bool)GetValue(IsSelectionModeProperty);
        set => SetValue(IsSelectionModeProperty, value);
    }
    #endregion

    /// <summary>
    /// 点击 行内打开按钮
    /// </summary>
    private void backBtn_Click(object sender, RoutedEventArgs e)
    {
        //转发命令
        ClickItemCommand?.Execute(DataContext);
    }
}
