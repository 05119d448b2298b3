/*
 * Holds the id and current name of a playlist being renamed, filled by a GetPlaylistName message.
 * Setting IsActive in the constructor runs OnActivated, which registers the handler. OnDeactivated
 * unregisters the same token.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.Common;
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.Utilities;
using LorviZa.ViewModels.Messager;

namespace LorviZa.ViewModels.CMS.Playlist
{
    internal partial class RenamePlaylistViewMode : ObservableRecipient
    {
        [ObservableProperty]
        private string _oldName = string.Empty;
        [ObservableProperty]
        private string _newName = string.Empty;
        [ObservableProperty]
        private string _id = string.Empty;
        [ObservableProperty]
        private string _backName = string.Empty;
        [ObservableProperty]
        private int _inputMaxLength = Utilities.Utilities.InputMaxLength;
        public RenamePlaylistViewMode()
        {
            IsActive = true;
        }
        #region OnActivated/OnDeactivated
        protected override void OnActivated()
        {
            // Only messages sent with the GetPlaylistName token reach this handler.
            WeakReferenceMessenger.Default.Register<TransferValueMessage<PlaylistDataMessage>, string>(this, MessageToken.GetPlaylistName, (o, m) =>
            {
                GetPlaylistName(m);
            });
        }
        #endregion



        #region RegisterMessage
        private void GetPlaylistName(TransferValueMessage<PlaylistDataMessage> msg)
        {
            var value = msg.TValue;
            var name = value.Name;
            // OldName and BackName both get the current name. NewName and the input limit are not
            // touched here, so NewName keeps any earlier value.
            BackName = OldName = name;
            Id = value.Id;
        }
        #endregion

        protected override void OnDeactivated()
        {
            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<PlaylistDataMessage>, string>(this, MessageToken.GetPlaylistName);
        }
    }

}
