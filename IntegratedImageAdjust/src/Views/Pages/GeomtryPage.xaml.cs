/*
 * Page that hosts one swappable panel: ShowPanel puts the given element into mainFrame, replacing
 * what was there.
 */
using System.Windows;


namespace LorviZa.Views.Pages
{
    /// <summary>
    /// GeomtryPage.xaml 的互動邏輯
    /// </summary>
    public partial class GeomtryPage
    {
        public GeomtryPage()
        {
            InitializeComponent();
        }
        public void ShowPanel(UIElement panel)
        {
            mainFrame.Content = panel;
        }
    }
}
