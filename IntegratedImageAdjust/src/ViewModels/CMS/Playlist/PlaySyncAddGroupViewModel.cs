/*
 * Receives the name of a play-sync group over the messenger and exposes it as an editable name
 * together with an input length limit.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using CommunityToolkit.Mvvm.Messaging.Messages;
using LorviZa.Utilities;
using LorviZa.ViewModels.Messager;

namespace LorviZa.ViewModels.CMS.Playlist
{
    partial class PlaySyncAddGroupViewModel : ObservableRecipient
    {
        public PlaySyncAddGroupViewModel() { 
            // Activating in the constructor runs OnActivated, which registers for
            // GetPlaySyncGroupName messages.
            IsActive = true;
        }

        protected override void OnActivated()
        {
            WeakReferenceMessenger.Default.Register<TransferValueMessage<PlaylistDataMessage>, string>
                                    (this, MessageToken.GetPlaySyncGroupName, (o, m) => {
                                       GetPlaySyncGroupName(m);
                                   });
        }

        private void GetPlaySyncGroupName(TransferValueMessage<PlaylistDataMessage> msg)
        {
            var data = msg.TValue.Name;
            // Both properties start from the received name, so BackName holds that value while
            // Name can be changed through its public setter.
            BackName = Name = data;

        }

        protected override void OnDeactivated()
        {
            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<PlaylistDataMessage>, string>(this, MessageToken.GetPlaySyncGroupName);
            
        }

        [ObservableProperty]
        private string _name = string.Empty;

        [ObservableProperty]
        private string _backName = string.Empty;

        [ObservableProperty]
        private int _inputMaxLength = Utilities.Utilities.InputMaxLength;
    }
}
