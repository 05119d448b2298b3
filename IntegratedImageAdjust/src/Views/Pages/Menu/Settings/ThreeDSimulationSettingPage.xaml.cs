/*
 * Code-behind for a settings page that only loads its XAML layout and holds no logic of its own.
 */
using System.Windows.Controls;

namespace LorviZa.Views.Pages.Menu.Settings;

public partial class ThreeDSimulationSettingPage : Page
{
    /// <summary>
    /// コンストラクタ
    /// </summary>
    public ThreeDSimulationSettingPage()
    {
        InitializeComponent();
    }

}
