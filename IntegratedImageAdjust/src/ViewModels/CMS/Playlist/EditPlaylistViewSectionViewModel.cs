/*
 * Keeps SelectedPlaylist in step with the messenger: while active, it takes each
 * PlayListContentModel sent with the ChangeSelectedPlaylist token and stores it, and the generated
 * property raises change notifications for binding.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.ViewModels.Messager;

namespace LorviZa.ViewModels.CMS.Playlist
{
    partial class EditPlaylistViewSectionViewModel : ObservableRecipient
    {
        public EditPlaylistViewSectionViewModel()
        {
            // Setting IsActive here makes ObservableRecipient call OnActivated, so the messenger
            // registration exists as soon as the object is built.
            IsActive = true;
        }

        [ObservableProperty]
        private PlayListContentModel _selectedPlaylist;

        protected override void OnActivated()
        {
            base.OnActivated();

            WeakReferenceMessenger.Default.Register<PlayListContentModel, string>(this, MessageToken.ChangeSelectedPlaylist, (o, m) =>
            {
                // A null message is ignored, so the previous selection stays.
                if(m == null)
                {
                    return;
                }

                SelectedPlaylist = m;
            });

        }

        protected override void OnDeactivated()
        {
            base.OnDeactivated();

            WeakReferenceMessenger.Default.Unregister<PlayListContentModel, string>(this, MessageToken.ChangeSelectedPlaylist);
        }
    }
}
