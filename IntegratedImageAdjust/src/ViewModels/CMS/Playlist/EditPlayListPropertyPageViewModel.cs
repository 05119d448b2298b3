/*
 * Page view model whose only state is an IsShow flag, exposed as a notifying property generated by
 * the toolkit.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace LorviZa.ViewModels.CMS.Playlist
{
    partial class EditPlayListPropertyPageViewModel : ObservableRecipient
    {
        public EditPlayListPropertyPageViewModel() { }

        [ObservableProperty]
        private bool _isShow;
    }
}
