/*
 * Serves as the base view model for structure pages. While active, it registers with
 * WeakReferenceMessenger under the StructureUpdateInfo token and passes each message to the
 * virtual StructureUpdateInfo method.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.ViewModels.Messager;
using System.Windows.Media;

namespace LorviZa.ViewModels.Common
{
    public partial class StructureBasePageViewModel : BasePageViewModel
    {
        /// <summary>
        /// The toolkit generates public IsSolidLinked and SolidLinkedIconColor properties from
        /// these fields, which is why the class must be partial. The link flag starts true and the
        /// brush starts white.
        /// </summary>
        [ObservableProperty]
        public bool _isSolidLinked = true;
        [ObservableProperty]
        public Brush _solidLinkedIconColor = new SolidColorBrush(System.Windows.Media.Colors.White);

        public StructureBasePageViewModel() { }

        protected override void OnActivated()
        {
            base.OnActivated();

            // The registration happens on activation, so messages sent before OnActivated runs are
            // not received.
            WeakReferenceMessenger.Default.Register<object, string>(this, MessageToken.StructureUpdateInfo, (o, m) =>
            {
                this.StructureUpdateInfo(m);
            });
        }

        protected override void OnDeactivated()
        {
            base.OnDeactivated();

            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.StructureUpdateInfo);
        }

        /// <summary>
        /// The base implementation ignores the message, so a subclass has to override this method
        /// to respond to it.
        /// </summary>
        public virtual void StructureUpdateInfo(object obj)
        {
        }
    }
}
