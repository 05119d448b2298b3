/*
 * Backs a light object's property panel. It loads a LightObject from MasterDataManager into
 * bindable properties for type, angles, intensity, range and color, and writes edits back into
 * that object before sending it out through UpdateObjectMsg.UpdateLightWpf. The IsInit flag
 * separates the two directions. UpdateShowData and the reset command set it while writing
 * properties, so OnPropertyChanged does not echo loads back; otherwise OnPropertyChanged pushes
 * type, intensity and range changes directly. Angle and color edits are pushed by their own
 * commands, which also keep the beam angle no larger than the field angle and manage a custom
 * color slot at the head of the color list.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using IIAController;
using IIAController.Controller;
using Microsoft.Extensions.DependencyInjection;
using LorviZa.CommunicationMsg;
using LorviZa.Common;
using LorviZa.Model;
using LorviZa.Utilities;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Messager;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using static LorviZa.Common.CommonGlobal;
using MessageBoxImage = System.Windows.MessageBoxImage;
using MessageBoxResult = System.Windows.MessageBoxResult;
using Path = System.IO.Path;

namespace LorviZa.ViewModels.Pages.Object.Light
{
    /// <summary>
    /// Light Property Page View Model
    /// </summary>
    public partial class LightPropertyPageViewModel : BasePageViewModel
    {
        /// <summary>
        /// Obtained once in the constructor; every push to the model goes through its
        /// UpdateLightWpf with a callback that ignores the result.
        /// </summary>
        private UpdateObjectMsg updateObjectMsg;
        /// <summary>
        /// The model object being edited. It is replaced on each UpdateShowData and may be null
        /// when the lookup finds nothing, in which case pushes and resets do nothing.
        /// </summary>
        private LightObject Lightobject;
        /// <summary>
        /// Only read in this class: when true, NotifyUnityToTorus returns before touching the
        /// model.
        /// </summary>
        private bool isUnitySend;
        #region Field

        /// <summary>
        /// Cast to and from the LightType enum; the value 1 switches IsShape off, both on load and
        /// on user change.
        /// </summary>
        [ObservableProperty]
        private int _lightTypeIndex;

        /// <summary>
        /// The defaults of 30 for both angles, 5 for intensity and 10 for range match the values
        /// ShowData restores.
        /// </summary>
        [ObservableProperty]
        private float _fieldAngle = 30.0f;

        [ObservableProperty]
        private float _beamAngle = 30.0f;

        /// <summary>
        /// Derived from LightTypeIndex rather than stored in the model; changes to it are never
        /// pushed.
        /// </summary>
        [ObservableProperty]
        private bool _isShape = true;

        [ObservableProperty]
        private float _intensity = 5.0f;

        [ObservableProperty]
        private float _range = 10.0f;

        /// <summary>
        /// Index into ColorkItems. It shifts whenever a custom color is inserted at position 0, so
        /// ColorController recomputes it on load.
        /// </summary>
        [ObservableProperty]
        private int _selectedColorIndex;

        /// <summary>
        /// Seven preset colors followed by an "Other" entry that opens a color picker; a custom
        /// color, when present, is kept at index 0 ahead of the presets.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<ColorkItem> _colorkItems =
                    [
                        new ColorkItem
                        {

                            // This first preset's value is also ColorkItem's default brush and the
                            // marker ColorkItemsChange uses to tell whether index 0 is still a
                            // preset.
                            ItemColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFE05B52"))
                        },
                        new ColorkItem
                        {
                            ItemColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFE1A752"))
                        },
                        new ColorkItem
                        {
                            ItemColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFE0D252"))
                        },
                        new ColorkItem
                        {
                            ItemColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF1FAD77"))
                        },
                        new ColorkItem
                        {
                            ItemColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF5281E0"))
                        },
                        new ColorkItem
                        {
                            ItemColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFCB52E0"))

                        },
                        new ColorkItem
                        {
                            ItemColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFFFFFFF"))
                        },

                        new ColorkItem()
                        {
                            ItemColorVisibility = Visibility.Collapsed,
                            ItemTextVisibility = Visibility.Visible,
                            ItemText = "Other"
                        },
                    ];
        #endregion


        #region Constructor
        /// <summary>
        /// CTor
        /// </summary>
        public LightPropertyPageViewModel()
        {
            // Uses whatever ObjectId holds at construction; UpdateShowData replaces this reference
            // with the object for the id it is given.
            this.Lightobject = (LightObject)MasterDataManager.Default.GetObject(this.ObjectId);
            this.updateObjectMsg = CommunicationMsgManager.Default.GetMessage<UpdateObjectMsg>();
        }
        #endregion
        #region Override function
        /// <summary>
        /// Runs for every generated property setter. With IsInit set it only forwards to the base;
        /// otherwise it pushes LightTypeIndex, Intensity, Range and any other property not filtered
        /// below.
        /// </summary>
        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            if (!IsInit)
            {
                // Public properties of BasePageViewModel are skipped, so base-class state changes
                // never trigger a push.
                if (typeof(BasePageViewModel).GetProperties().ToList().Find(p => p.Name == e.PropertyName) != null)
                {
                    return;
                }

                // These four are pushed by the commands that handle them, or in IsShape's case not
                // at all, so no push is made here.
                if (e.PropertyName.Equals("SelectedColorIndex") || e.PropertyName.Equals("IsShape") || e.PropertyName.Equals("FieldAngle") || e.PropertyName.Equals("BeamAngle"))
                {
                    return;
                }
                if (e.PropertyName.Equals("LightTypeIndex"))
                {
                    // Setting IsShape re-enters this method and returns at the filter above, so
                    // only one push follows.
                    if (LightTypeIndex == 1)
                    {
                        IsShape = false;
                    }
                    else
                    {
                        IsShape = true;
                    }
                }
                NotifyUnityToTorus(ObjectId);
            }
        }

        /// <summary>
        /// Called when the ViewModel is activated.
        /// </summary>
        protected override void OnActivated()
        {
            // After the base activation, this page subscribes to the parent's close request on the
            // SettingExpandPageClose token; OnDeactivated removes the same registration, so only
            // an active page answers.
            base.OnActivated();

            //Receive the close request message from the parent page
            WeakReferenceMessenger.Default.Register<CloseSubPageRequestMessager<bool>, string>(this, MessageToken.SettingExpandPageClose, (o, m) =>
            {
                CheckCanbeClose(m);
            });
        }

        /// <summary>
        /// Called when the ViewModel is deactivated.
        /// </summary>
        protected override void OnDeactivated()
        {
            base.OnDeactivated();

            //Unregister recipient with the specific message channel.
            WeakReferenceMessenger.Default.Unregister<CloseSubPageRequestMessager<bool>, string>(this, MessageToken.SettingExpandPageClose);
        }
        #endregion
        #region Close
        /// <summary>
        /// Identified whether the page will be closed.
        /// </summary>
        /// <param name="message"></param>
        protected void CheckCanbeClose(CloseSubPageRequestMessager<bool> message)
        {
            // Requests for other objects are left unanswered; for its own id the page replies true
            // unconditionally.
            if (message.ObjectId != this.ObjectId)
            {
                return;
            }

            //Reply parameter of the message to notify that close command can be executed.
            message.Reply(true);
        }
        #endregion
        #region Show

        /// <summary>
        /// Update data
        /// </summary>
        /// <param name="message"></param>
        public override void UpdateShowData(string message)
        {
            // IsInit is raised before the base call and every property write, so none of these
            // loads is pushed back to the model; it is cleared only at the end.
            IsInit = true;
            base.UpdateShowData(message);

            LightObject obj = (LightObject)MasterDataManager.Default.GetObject(message);
            this.Lightobject = obj;

            if (obj != null)
            {
                // The enum's numeric value is used directly as LightTypeIndex.
                this.LightTypeIndex = (int)obj.LightType;

                // IsShape must be set explicitly here because OnPropertyChanged skips its
                // LightTypeIndex rule while IsInit is set.
                if (this.LightTypeIndex == 1)
                {
                    IsShape = false;
                }
                else
                {
                    IsShape = true;
                }

                this.FieldAngle = (float)obj.FieldAngle;
                this.BeamAngle = (float)obj.BeamAngle;

                this.Intensity = (float)obj.Intensity;
                this.Range = (float)obj.Range;

                // May insert the stored color at index 0 of ColorkItems when it is not already
                // listed, returning 0 for it.
                this.SelectedColorIndex = ColorController(obj.Color, this.ColorkItems);
            }

            IsInit = false;
        }
        #endregion

        #region Notify unity to torus
        /// <summary>
        /// Notify unity
        /// </summary>
        /// <param name="objID"></param>
        private void NotifyUnityToTorus(string objID)
        {
            if (this.isUnitySend)
            {
                return; // tuning : C# send command to Unity
            }

            if (Lightobject == null)
            {
                return; // tuning : C# send command to Unity
            }

            ////ViewModel to Model
            Lightobject.LightType = (LightType)this.LightTypeIndex;

            // Together with the type line above, every bindable value is copied, so each push
            // carries the full current state even when only one property changed.
            Lightobject.FieldAngle = this.FieldAngle;
            Lightobject.BeamAngle = this.BeamAngle;

            Lightobject.Intensity = this.Intensity;
            Lightobject.Range = this.Range;

            // Reads the preset or custom entry at SelectedColorIndex; the "Other" entry still has
            // ItemColor set, to ColorkItem's default brush.
            ColorkItem color = this.ColorkItems[this.SelectedColorIndex];

            // A null item or brush is logged and the model keeps its previous color, but the
            // update is still sent.
            try
            {
                if (color != null && color.ItemColor != null)
                {
                    // Channels go to IIAColor in R, G, B, A order; ColorController reads them back
                    // as a, r, g, b.
                    System.Windows.Media.Color myColor = color.ItemColor.Color;
                    Lightobject.Color = new IIAColor(myColor.R, myColor.G, myColor.B, myColor.A);
                }
                else
                {
                    throw new InvalidOperationException("LightPropertyPageViewModel.cs NotifyUnityToTorus item is null");
                }
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
            }
                                   // tuning : C# send command to Unity
            updateObjectMsg.UpdateLightWpf(Lightobject, (bool v) => { });
        }
        #endregion

        #region Command
        /// <summary>
        /// ToggleButton_Checked,ToggleButton_Unchecked
        /// </summary>
        /// <param name="obj"></param>
        [RelayCommand]
        private void ShowData(object? obj)
        {
            // As in NotifyUnityToTorus, nothing is reset when the last lookup found no light.
            if (Lightobject == null)
            {
                return;
            }
            // IsInit is raised so the type and color writes below are not pushed as they happen;
            // the NotifyUnityToTorus call after the switch sends the result, and a null or unknown
            // text only does that push.
            this.IsInit = true;
            LightObject light = Lightobject;
            string text = ((obj == null) ? string.Empty : obj.ToString());
            switch (text)
            {
                case "General":
                    {
                        // Because IsInit is set, the LightTypeIndex rule in OnPropertyChanged does
                        // not run, so IsShape is left unchanged here.
                        this.LightTypeIndex = (int)LightType.Point;
                        light.LightType = LightType.Point;

                        break;
                    }
                case "Shape":
                    {
                        // Changing a value that is already 30 to -1 first, under IsInit, makes the
                        // later assignment of 30 a real change, since generated setters raise
                        // PropertyChanged only when the value differs: 30 goes to -1 and back to
                        // 30. A value like 45 goes straight to 30.
                        this.IsInit = true;
                        if (this.FieldAngle == 30.0f)
                        {
                            this.FieldAngle = -1.0f;
                        }
                        if (this.BeamAngle == 30.0f)
                        {
                            this.BeamAngle = -1.0f;
                        }
                        this.IsInit = false;

                        // IsInit is already cleared, but FieldAngle and BeamAngle are filtered in
                        // OnPropertyChanged, so these writes do not push; view model and model are
                        // set to 30 together.
                        light.FieldAngle = this.FieldAngle = 30.0f;
                        light.BeamAngle = this.BeamAngle = 30.0f;

                        break;
                    }
                case "Emission":
                    {
                        // Selects the first entry whose brush is opaque white, normally the white
                        // preset.
                        this.SelectedColorIndex = this.ColorkItems.ToList().FindIndex(person => person.ItemColor.Color == (Color)ColorConverter.ConvertFromString("#FFFFFFFF"));

                        ColorkItem color = this.ColorkItems[this.SelectedColorIndex];

                        ////ViewModel to Model:
                        try
                        {
                            if (color != null && color.ItemColor != null)
                            {
                                System.Windows.Media.Color myColor = color.ItemColor.Color;
                                light.Color = new IIAColor(myColor.R, myColor.G, myColor.B, myColor.A);
                            }
                            else
                            {
                                throw new InvalidOperationException("LightPropertyPageViewModel.cs ShowData item.ItemColor is null");
                            }
                        }
                        catch (InvalidOperationException ex)
                        {
                            LogUtils.Error(ex);
                        }

                        this.IsInit = true;
                        // Same -1 step as for the angles, so that restoring 5 and 10 always raises
                        // PropertyChanged.
                        if (this.Intensity == 5.0f)
                        {
                            this.Intensity = -1.0f;
                        }
                        if (this.Range == 10.0f)
                        {
                            this.Range = -1.0f;
                        }
                        this.IsInit = false;

                        // Intensity and Range are not filtered in OnPropertyChanged and IsInit is
                        // now clear, so each of these writes pushes the model on its own, before
                        // the push after the switch.
                        light.Intensity = this.Intensity = 5.0f;
                        light.Range = this.Range = 10.0f;

                        break;
                    }
            }
            this.IsInit = false;
            NotifyUnityToTorus(ObjectId);
        }
        /// <summary>
        /// Animation_Emission_Color_ComboBox_zcdx
        ///Animation_Emission_Color_ComboBox_zc
        /// </summary>
        /// <param name="obj"></param>
        [RelayCommand]
        private void ColorkItemsChange(object? obj)
        {
            // The command receives the raw SelectionChangedEventArgs; only the first added item is
            // considered.
            SelectionChangedEventArgs e = (SelectionChangedEventArgs)obj;
            if (obj != null&& e.AddedItems.Count>0)
            {
                ColorkItem dt = e.AddedItems[0] as ColorkItem;
                if (dt != null)
                {
                    // Preset entries have an empty ItemText, so only "Other" opens the shared
                    // color dialog; picking a preset goes straight to the push with the new index.
                    if (dt.ItemText.Equals("Other"))
                    {
                        if (CommonGlobal.colorDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        {
                            System.Drawing.Color thisColor = CommonGlobal.colorDialog.Color;
                            // WPF Color.ToString gives #AARRGGBB. If index 0 still equals the
                            // first preset, no custom slot exists yet and one is inserted (8 items
                            // become 9). Otherwise the custom color at index 0 is replaced,
                            // keeping the count.
                            if (ColorkItems[0].ItemColor.Color.ToString().Equals("#FFE05B52"))
                            {
                                ColorkItems.Insert(0, new ColorkItem()
                                {
                                    ItemColor = new SolidColorBrush(Color.FromArgb(thisColor.A, thisColor.R, thisColor.G, thisColor.B))
                                });

                            }
                            else
                            {
                                ColorkItems.RemoveAt(0);
                                ColorkItems.Insert(0, new ColorkItem()
                                {
                                    ItemColor = new SolidColorBrush(Color.FromArgb(thisColor.A, thisColor.R, thisColor.G, thisColor.B))
                                });
                            }
                            // Selects the new custom slot instead of leaving "Other" selected.
                            SelectedColorIndex = 0;
                        }
                        else if (e.RemovedItems.Count > 0)
                        {
                            // On cancel the selection returns to the previously selected item, or
                            // to index 0 when there was none or it is not a ColorkItem.
                            ColorkItem item = e.RemovedItems[0] as ColorkItem;
                            SelectedColorIndex = item != null ? ColorkItems.IndexOf(item) : 0;
                        }
                        else
                        {
                            SelectedColorIndex = 0;
                        }
                    }
                }
                else
                {
                    // An added item that is not a ColorkItem is thrown to the caller rather than
                    // logged.
                    throw new InvalidOperationException("LightPropertyPageViewModel.cs ColorkItemsChange dt is null");
                }
                NotifyUnityToTorus(ObjectId);
            }
        }

        /// <summary>
        /// fieldAngle SliederValueChanged
        /// fieldAngleTxt TextChanged
        /// </summary>
        /// <param name="obj"></param>
        bool isSyncing = false;
        /// <summary>
        /// isSyncing, declared just above, guards against re-entry when one angle command's
        /// assignment leads to the other angle command running.
        /// </summary>
        [RelayCommand]
        private void FieldAngleChange(object? obj)
        {
            if (isSyncing)
            {
                return;
            }

            // Keeps BeamAngle at most FieldAngle by lowering the beam: with field 40 and beam 30,
            // moving the field to 25 sets the beam to 25.
            if (FieldAngle <= BeamAngle)
            {
                isSyncing = true;
                BeamAngle = FieldAngle;
                isSyncing = false;
            }
            NotifyUnityToTorus(ObjectId);
        }
        /// <summary>
        /// BeamAngle SliederValueChanged
        /// BeamAngleTxt TextChanged
        /// </summary>
        /// <param name="obj"></param>
        [RelayCommand]
        private void BeamAngleChange(object? obj)
        {
            if (isSyncing)
            {
                return;
            }
            // The same rule from the other side raises the field: with field 30 and beam 20,
            // moving the beam to 45 sets the field to 45.
            if (BeamAngle >= FieldAngle)
            {
                isSyncing = true;
                FieldAngle = BeamAngle;
                isSyncing = false;
            }
            NotifyUnityToTorus(ObjectId);
        }
        #endregion
        /// <summary>
        /// Power-On Update,Select Update,SetLightData
        /// </summary>

        private int ColorController(IIAColor ac, ObservableCollection<ColorkItem> ColorItemList)
        {

            // IIAColor's a, r, g and b are cast to bytes before matching, so the comparison is
            // exact on all four channels.
            System.Windows.Media.Color items_color = System.Windows.Media.Color.FromArgb((byte)ac.a, (byte)ac.r, (byte)ac.g, (byte)ac.b);
            int index = 0;
            // Opaque white is only looked up, never inserted, giving -1 if no entry matches.
            if (items_color.A == 0xFF && items_color.B == 0xFF && items_color.G == 0xFF && items_color.R == 0xFF)
            {
                index = ColorItemList.ToList().FindIndex(person => person != null && person.ItemColor != null && person.ItemColor != null && person.ItemColor.Color == items_color);
            }
            else
            {
                // Any other color returns the index of the first matching entry. When none
                // matches, the color is inserted at index 0 and index stays 0, pointing at the new
                // entry; each load of an unlisted color inserts another entry.
                if (ColorItemList.Any(person => person.ItemColor != null && person.ItemColor.Color == items_color))
                {
                    index = ColorItemList.ToList().FindIndex(person => person.ItemColor != null && person.ItemColor != null && person.ItemColor.Color == items_color);
                }
                else//対象の色がリスト内に存在しない 
                {
                    ColorItemList.Insert(0, new ColorkItem()
                    {
                        ItemColor = new SolidColorBrush(items_color)
                    });
                }

            }

            return index;

        }

        /// <summary>
        /// Color list item
        /// </summary>
        public partial class ColorkItem : ObservableObject
        {
            /// <summary>
            /// The default brush is the first preset color; the "Other" entry keeps it while hiding
            /// the swatch, so it still has a usable ItemColor.
            /// </summary>
            [ObservableProperty]
            private SolidColorBrush _itemColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFE05B52"));

            /// <summary>
            /// Presets show the swatch and hide the text; the "Other" entry reverses both.
            /// </summary>
            [ObservableProperty]
            private Visibility? _itemColorVisibility = Visibility.Visible;

            [ObservableProperty]
            private Visibility? _itemTextVisibility = Visibility.Collapsed;

            /// <summary>
            /// Compared with "Other" in ColorkItemsChange; presets leave it empty.
            /// </summary>
            [ObservableProperty]
            private string _ItemText = string.Empty;
        }

    }
}
