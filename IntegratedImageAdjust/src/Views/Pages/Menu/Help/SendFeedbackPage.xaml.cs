/*
 * Code-behind for a feedback page whose view model picks a support URL from the configured
 * application language, and which opens the developer feedback form page through PopWindowHelper.
 * The page closes its hosting window on request. While loaded, it clears the shared
 * CommonGlobal.IsMenuWith3D flag, and on unload it sets the flag back to true.
 */
using System.Windows.Controls;
using System.Windows;
using LorviZa.Utilities;
using CommunityToolkit.Mvvm.ComponentModel;
using LorviZa.ViewModels.Common;
using LorviZa.Common;
using LorviZa.Views.Pages.Menu.Help;
using GarvoLio.Enumeration;

namespace LorviZa.Views.Pages.Menu.Help
{
    public partial class SendFeedbackPage : Page
    {
        private SendFeedbackViewModel viewModel;

        public SendFeedbackPage()
        {
            InitializeComponent();
            viewModel = new SendFeedbackViewModel();
            this.DataContext = viewModel;

        }
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Utilities.Utilities.CloseWindow(this);
        }
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // A new form page is created on each click, so no state carries over between opens.
            PopWindowHelper.ShowDialogWindow(new FeedbackFormToDevelopersPage());
        }
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // Unloaded always restores true, whatever the flag held before this page loaded.
            CommonGlobal.IsMenuWith3D = false;
        }

        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            CommonGlobal.IsMenuWith3D = true;
        }
    }
    public partial class SendFeedbackViewModel : BasePageViewModel
    {
        const string urlJp= "https://www.vendor.example/jp-ja/products-services/projector/supportcenter";
        const string urlEn= "https://docs.vendor.example/projector/support";

        /// <summary>
        /// The toolkit generates a public ContactUsUrl property with change notification from this
        /// field, and the constructor assigns through that property so the view is notified.
        /// </summary>
        [ObservableProperty]
        private string _contactUsUrl;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public SendFeedbackViewModel() : base()
        {
            // English is the default, so a missing settings object or language leaves the English
            // URL.
            ApplicationSettingTypes.LangTypes langTypes = ApplicationSettingTypes.LangTypes.en_US;

            // The null-conditional check is false when either GeneralSettingDatas or LangType is
            // null, and only then is the cast below skipped.
            if (SingletonModel.GlobalSettingModeService.Instance.GlobalSettingModes.GeneralSettingDatas?.LangType is not null)
            {
                var nullableLangTypes = SingletonModel.GlobalSettingModeService.Instance.GlobalSettingModes.GeneralSettingDatas?.LangType;
                langTypes = (ApplicationSettingTypes.LangTypes)nullableLangTypes;
            }

            // Only ja_JP selects the Japanese page, and every other language, for example en_US,
            // gets the English one.
            if (langTypes == ApplicationSettingTypes.LangTypes.ja_JP)
            {
                ContactUsUrl = urlJp;
            }
            else
            {
                ContactUsUrl = urlEn;
            }
        }

    }
}
