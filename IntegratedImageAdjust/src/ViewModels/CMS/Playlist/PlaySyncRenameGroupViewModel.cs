/*
 * Keeps the data for renaming a play sync group. When the view model is active, it listens on the
 * GetPlaySyncGroupName token for a message that carries a name and an id. It copies the name into
 * both OldName and BackName and stores the id. The handler does not touch NewName. The constructor
 * activates the instance, and deactivating it removes the subscription.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.ViewModels.Messager;


namespace LorviZa.ViewModels.CMS.Playlist
{
    internal partial class PlaySyncRenameGroupViewModel : ObservableRecipient
    {
        #region PROPERTIES

        [ObservableProperty]
        private string _oldName = string.Empty;

        [ObservableProperty]
        private string _newName = string.Empty;

        [ObservableProperty]
        private string _backName = string.Empty;

        [ObservableProperty]
        private string _id = string.Empty;
        [ObservableProperty]
        private int _inputMaxLength = Utilities.Utilities.InputMaxLength;

        #endregion PROPERTIES

        #region CONSTRUCTOR

        public PlaySyncRenameGroupViewModel()
        {
            // Setting IsActive to true runs OnActivated, so the message subscription exists as
            // soon as the object is built.
            IsActive = true;
        }

        #endregion CONSTRUCTOR

        #region METHODS

        protected override void OnActivated()
        {
            WeakReferenceMessenger.Default.Register<TransferValueMessage<PlaylistDataMessage>, string>(this, MessageToken.GetPlaySyncGroupName, (o, m) => GetPlaySyncGroupName(m));
        }

        private void GetPlaySyncGroupName(TransferValueMessage<PlaylistDataMessage> msg)
        {
            var data = msg.TValue;
            // Both names start from the incoming value, so BackName keeps the received name even
            // if OldName is edited later.
            BackName = OldName = data.Name;
            Id = data.Id;
        }
        protected override void OnDeactivated()
        {
            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<PlaylistDataMessage>, string>(this, MessageToken.GetPlaySyncGroupName);
        }
        #endregion METHODS
    }
}
