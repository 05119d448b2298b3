/*
 * Receives a playlist name through the weak-reference messenger and exposes it as bindable
 * properties. The constructor activates the recipient, which runs OnActivated to register for
 * messages under the GetPlaylistName token. OnDeactivated removes that registration.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.Utilities;
using LorviZa.ViewModels.Messager;

namespace LorviZa.ViewModels.CMS.Playlist
{
    internal partial class EditPlaylistAddViewModel : ObservableRecipient
    {
        public EditPlaylistAddViewModel()
        {
            // Setting IsActive to true triggers OnActivated, so the handler is registered as soon
            // as the object is built.
            IsActive = true;
        }
        protected override void OnActivated()
        {
            WeakReferenceMessenger.Default.Register<TransferValueMessage<PlaylistDataMessage>, string>(this, MessageToken.GetPlaylistName, (o, m) => GetPlaylistName(m));
        }
        private void GetPlaylistName(TransferValueMessage<PlaylistDataMessage> msg)
        {
            PlaylistDataMessage data = msg.TValue;
            string name = data.Name;
            // Name is assigned first and then BackName, so both end up holding the received name.
            BackName = (Name = name);
        }
        protected override void OnDeactivated()
        {
            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<PlaylistDataMessage>, string>(this, MessageToken.GetPlaylistName);
        }
        [ObservableProperty]
        private string _playListResolution;

        [ObservableProperty]
        private string _name = string.Empty;

        [ObservableProperty]
        private string _backName = string.Empty;

        [ObservableProperty]
        private int _inputMaxLength = Utilities.Utilities.InputMaxLength;
    }
}
