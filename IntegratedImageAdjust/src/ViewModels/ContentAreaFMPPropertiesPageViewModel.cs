/*
 * Backs a properties page where the user picks a color for one content-area outline object, which
 * is identified by the inherited ObjectId. UpdateShowData loads the object's current color into
 * GridColorIdx under the IsInit guard, so loading does not echo changes back. When the user
 * selects a palette entry, WColorkItemsChange may open a color dialog and put a custom entry into
 * slot 0. It then sends the chosen color through the content-area message and writes it onto the
 * master-data object. While the page is active, it answers close requests for its own ObjectId
 * with true.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.Common;
using LorviZa.CommunicationMsg;
using LorviZa.Models;
using LorviZa.Utilities;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Messager;
using IIAColor = LorviZa.Model.IIAColor;
using System.Windows.Forms;
namespace LorviZa.ViewModels
{
    public partial class ContentAreaFMPPropertiesPageViewModel : BasePageViewModel
    {
        /// <summary>
        /// Fetched once in the constructor; NotifyUnityToProperties sends color updates through it.
        /// </summary>
        private readonly ContentAreaMsg contentAreaMsg;

        public ContentAreaFMPPropertiesPageViewModel()
        {
            contentAreaMsg = CommunicationMsgManager.Default.GetMessage<ContentAreaMsg>();
            IIAController.Controller.MasterDataManager.Default.GetObject(ObjectId);
        }

        /// <summary>
        /// Palette shown to the user; slot 0 may hold a custom color that WColorkItemsChange
        /// inserts and InitColorData removes.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<ColorkItem> _wColorkItems = ColorkItem.WColorkItems;

        /// <summary>
        /// Index of the selected color in WColorkItems; while it is negative, both the send and the
        /// save steps do nothing.
        /// </summary>
        [ObservableProperty]
        private int _gridColorIdx;
        private bool isUnitySend = false;
        /// <summary>
        /// Every change is passed to the base class, but sending and saving happen only for user
        /// edits. They are skipped during UpdateShowData (IsInit), for properties declared on
        /// BasePageViewModel, for a null name, and for GridColorIdx, whose changes
        /// WColorkItemsChange sends explicitly instead.
        /// </summary>
        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (IsInit)
                return;

            if (typeof(BasePageViewModel).GetProperties().ToList().Find(p => p.Name == e.PropertyName) != null)
                return;

            if (e.PropertyName == null)
                return;

            if (e.PropertyName.Equals(nameof(GridColorIdx)))
                return;

            NotifyUnityToProperties(ObjectId);
            SaveChangeInfoExpand(ObjectId);
        }

        protected override void OnActivated()
        {
            base.OnActivated();
            // Registration uses the SettingExpandPageClose token and is undone in OnDeactivated,
            // so close requests are answered only while the page is active.
            WeakReferenceMessenger.Default.Register<CloseSubPageRequestMessager<bool>, string>(
                   this,
                   MessageToken.SettingExpandPageClose,
                   (o, m) =>
                   {
                       this.CheckCanbeClose(m);
                   });
        }

        protected override void OnDeactivated()
        {
            base.OnDeactivated();
            WeakReferenceMessenger.Default.Unregister<CloseSubPageRequestMessager<bool>, string>(this, MessageToken.SettingExpandPageClose);
        }
        protected void CheckCanbeClose(CloseSubPageRequestMessager<bool> message)
        {
            // Requests for other objects get no reply from this page.
            if (message.ObjectId != ObjectId)
                return;
            message.Reply(true);
        }

        public override void UpdateShowData(string message)
        {
            // IsInit stays true until the end, so setting GridColorIdx below does not trigger a
            // send or save through OnPropertyChanged.
            IsInit = true;
            base.UpdateShowData(message);

            var item = (GarvoLio.Data.ContentsOutlineSimObject)IIAController.Controller.MasterDataManager.Default.GetObject(message);
            // 初期化処理
            if (item != null)
            {
                // Utilities.ColorController turns the stored color into the palette index.
                GridColorIdx = Utilities.Utilities.ColorController(item.Color, WColorkItems);
            }

            IsInit = false;
        }

        private void NotifyUnityToProperties(string objID)
        {
            if (isUnitySend) return;

            // Only Color is set on this fresh object; it carries the new value to UpdateColorWpf
            // for objID.
            var preValue = new GarvoLio.Data.ContentsOutlineSimObject();
            //// 変更したプロパティを更新
            if (GridColorIdx >= 0)
            {
                var colors = this.WColorkItems[GridColorIdx].ItemColor.Color;
                preValue.Color = new IIAColor(colors.R, colors.G, colors.B, colors.A);
                contentAreaMsg.UpdateColorWpf(objID, preValue, v => { });
            }
        }

        private void SaveChangeInfoExpand(string objID)
        {
            // Writes the selected palette color directly onto the master-data object; nothing is
            // saved when the object is missing or no entry is selected.
            var item = (GarvoLio.Data.ContentsOutlineSimObject)IIAController.Controller.MasterDataManager.Default.GetObject(objID);
            if (item == null || GridColorIdx < 0) return;

            var colors = this.WColorkItems[GridColorIdx].ItemColor.Color;
            item.Color = new IIAColor(colors.R, colors.G, colors.B, colors.A);
        }


        [RelayCommand]
        private void WColorkItemsChange(object obj)
        {
            var args = (SelectionChangedEventArgs)obj;
            if (obj != null && args.AddedItems.Count > 0)
            {
                var item = args.AddedItems[0] as ColorkItem;
                try
                {
                    if (item == null)
                    {
                        throw new System.InvalidOperationException("ContentAreaFMPPropertiesPageViewModel.cs WColorkItemsChange dt is null");
                    }
                    // Only the Other entry needs extra handling; for any other added entry, the
                    // send and save after the try block apply the current selection.
                    if (item.ItemText.Equals("Other"))
                    {
                        if (CommonGlobal.colorDialog.ShowDialog() == DialogResult.OK)
                        {
                            var color = CommonGlobal.colorDialog.Color;
                            // If slot 0 still holds the #FFE05B52 entry, the custom color is
                            // inserted ahead of it; otherwise slot 0 holds an earlier custom color
                            // and is replaced. FromArgb copies the dialog color's A, R, G and B.
                            if (this.WColorkItems[0].ItemColor.Color.ToString().Equals("#FFE05B52"))
                            {
                                this.WColorkItems.Insert(0, new ColorkItem() { ItemColor = new SolidColorBrush(System.Windows.Media.Color.FromArgb(color.A, color.R, color.G, color.B)) });
                            }
                            else
                            {
                                this.WColorkItems.RemoveAt(0);
                                this.WColorkItems.Insert(0, new ColorkItem() { ItemColor = new SolidColorBrush(System.Windows.Media.Color.FromArgb(color.A, color.R, color.G, color.B)) });
                            }
                            // Index 0 is the new custom color.
                            GridColorIdx = 0;
                        }
                        else
                        {
                            // On cancel, the selection goes back to the previously selected entry,
                            // or to 0 if there was none; if that entry is no longer in the list,
                            // IndexOf gives -1 and the send and save below do nothing.
                            if (args.RemovedItems.Count > 0)
                            {
                                var removeItem = args.RemovedItems[0] as ColorkItem;
                                if (removeItem != null)
                                {
                                    GridColorIdx = WColorkItems.IndexOf(removeItem);
                                }
                            }
                            else
                            {
                                GridColorIdx = 0;
                            }
                        }
                    }
                }
                catch (System.InvalidOperationException ex)
                {
                    // The failure is only logged; the send and save below still run with the
                    // current GridColorIdx.
                    LogUtils.Error(ex);
                }
                NotifyUnityToProperties(ObjectId);
                SaveChangeInfoExpand(ObjectId);
            }
        }

        [RelayCommand]
        public void InitColorData(object obj)
        {
            // Removes a custom color left in slot 0, then selects the #FFFFFFFF entry if the
            // palette has one; otherwise GridColorIdx is left unchanged.
            if (!this.WColorkItems[0].ItemColor.Color.ToString().Equals("#FFE05B52"))
            {
                this.WColorkItems.RemoveAt(0);
            }

            var white = this.WColorkItems.FirstOrDefault(item => item.ItemColor.Color.ToString().Equals("#FFFFFFFF"));
            if (white != null)
            {
                GridColorIdx = WColorkItems.IndexOf(white);
            }
        }

        [RelayCommand]
        public void Loaded(object obj)
        {
            // Sets CommonGlobal.Sim_LastPageIndex to 1 when the view loads.
            CommonGlobal.Sim_LastPageIndex = 1;
        }
    }
}
