using System.Windows.Controls;

namespace LorviZa.Views.Pages
{
    /// <summary>
    /// Empty page
    /// </summary>
    public partial class EmptyPage : Wpf.Ui.Controls.UiPage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EmptyPage"/> class.
        /// </summary>
        public EmptyPage()
        {
            // Builds the single unnamed-handler layout from EmptyPage.xaml; the page has no
            // code-behind logic beyond this.
            InitializeComponent();
        }
    }
}
