/*
 * Code-behind that only builds the page from its XAML, with no data context or handlers.
 */
using Wpf.Ui.Controls;

namespace LorviZa.Views.Pages.Object.Structure
{
    /// <summary>
    /// TransformExpandTrianglePage.xaml の相互作用ロジック
    /// </summary>
    public partial class TransformExpandTrianglePage : UiPage
    {
        public TransformExpandTrianglePage()
        {
            InitializeComponent();
        }
    }
}
