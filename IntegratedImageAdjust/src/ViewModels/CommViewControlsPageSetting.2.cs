using CommunityToolkit.Mvvm.ComponentModel;

namespace LorviZa.ViewModels
{
    public partial class CommViewControlsPageSetting: ObservableRecipient
    {
        /// <summary>
        /// One two-column row: the left and right command names, each with its shortcut text. Empty
        /// strings mark a side with no entry.
        /// </summary>
        [ObservableProperty]
        public string _firstViewControlsCommandName = string.Empty;

        [ObservableProperty]
        public string _firstViewControlsShortCutName = string.Empty;

        [ObservableProperty]
        public string _secondViewControlsCommandName = string.Empty;

        [ObservableProperty]
        public string _secondViewControlsShortCutName = string.Empty;
    }
}
