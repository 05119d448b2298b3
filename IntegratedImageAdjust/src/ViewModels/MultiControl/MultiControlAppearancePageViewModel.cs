/*
 * Edits the display settings shared by several selected projector objects. The projectors are
 * gathered from the current multi-selection, in the constructor and again in Onload. Each change
 * to a bound property is written to every projector's AppearanceObject, and an appearance update
 * message is sent for each one. Loading and reset methods read the projectors back: a property is
 * set only when all selected projectors agree, and otherwise the matching Action callback lets the
 * view show a mixed state. The IsRefresh flag lets InitBrightnessData and Appearance_Reset update
 * the UI without writing the same values back.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.CommunicationMsg;
using LorviZa.Common;
using LorviZa.Model;
using LorviZa.Models;
using LorviZa.Utilities;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Messager;
using IIAController.Controller;

namespace LorviZa.ViewModels.MultiControl;

public partial class MultiControlAppearancePageViewModel : BasePageViewModel
{
    public event EventHandler? CloseRequest;

    /// <summary>
    /// ColorValue, MeshValue, ViewTypeValue and BrightnessValue are invoked instead of setting the
    /// property when the selected projectors hold differing values, for example in LoadColorValue
    /// or Appearance_Reset.
    /// </summary>
    public Action ColorValue;

    public Action MeshValue;

    public Action ViewTypeValue;

    public Action BrightnessValue;

    /// <summary>
    /// Defaults such as true here, 1 for the mesh and false for the lines match the values
    /// Appearance_Reset writes. The constructor replaces them only when every projector agrees.
    /// </summary>
    [ObservableProperty]
    private bool _projectionArea = true;

    [ObservableProperty]
    private int _colorSelectIndex;

    [ObservableProperty]
    private bool _line;

    [ObservableProperty]
    private int _meshSelectIndex = 1;

    [ObservableProperty]
    private bool _triangle = true;

    [ObservableProperty]
    private bool _lensShiftArea;

    [ObservableProperty]
    private int _viewTypeSelectIndex;

    [ObservableProperty]
    private decimal _illuminance = 1;

    /// <summary>
    /// While true, OnPropertyChanged only updates bindings, so setting properties from projector
    /// data does not write them back or send more messages.
    /// </summary>
    private bool IsRefresh;

    /// <summary>
    /// Refilled by Onload on each MultipleDeviceSelected message. It is empty until the constructor
    /// adds any ProjectorObject among the selected elements.
    /// </summary>
    private List<ProjectorObject> _projectorObjects = new List<ProjectorObject>();

    /// <summary>
    /// Seven fixed swatches, then an "Other" entry with a hidden swatch and visible text, which is
    /// always the last item. OnPropertyChanged treats index Count - 1 as that entry and never
    /// writes a color for it.
    /// </summary>
    [ObservableProperty]
    [NotNull]
    private ObservableCollection<ColorkItem> _projectorColorkItems = new ObservableCollection<ColorkItem>{
        new ColorkItem {
            // The handler below compares index 0 against this first swatch's color string. If it
            // no longer matches, index 0 is treated as the custom color slot.
            ItemColor = new SolidColorBrush((System.Windows.Media.Color)ColorConverter.ConvertFromString("#FFE05B52"))
        },
        new ColorkItem
        {
            ItemColor = new SolidColorBrush((System.Windows.Media.Color)ColorConverter.ConvertFromString("#FFE1A752"))
        },
        new ColorkItem
        {
            ItemColor = new SolidColorBrush((System.Windows.Media.Color)ColorConverter.ConvertFromString("#FFE0D252"))
        },
        new ColorkItem
        {
            ItemColor = new SolidColorBrush((System.Windows.Media.Color)ColorConverter.ConvertFromString("#FF1FAD77"))
        },
        new ColorkItem
        {
            ItemColor = new SolidColorBrush((System.Windows.Media.Color)ColorConverter.ConvertFromString("#FF5281E0"))
        },
        new ColorkItem
        {
            ItemColor = new SolidColorBrush((System.Windows.Media.Color)ColorConverter.ConvertFromString("#FFCB52E0"))
        },
        new ColorkItem
        {
            ItemColor = new SolidColorBrush((System.Windows.Media.Color)ColorConverter.ConvertFromString("#FFFFFFFF"))
        },
        new ColorkItem
        {
            ItemColorVisibility = Visibility.Hidden,
            ItemTextVisibility = Visibility.Visible,
            ItemText = "Other"
        } };

    /// <summary>
    /// Runs on a palette selection change. Only a selected ColorkItem with non-null ItemText
    /// reaches the "Other" check, and other cases log an error and return. A custom color always
    /// ends up at index 0.
    /// </summary>
    [RelayCommand]
    private void ProjectorColorkItemsChange(object obj)
    {
        SelectionChangedEventArgs e = (SelectionChangedEventArgs)obj;
        if (obj != null && e.AddedItems.Count > 0)
        {
            DebugInfo.GetLocation();
            // The exception is thrown and caught at once only so that LogUtils records it with its
            // location. The method then returns without changing the selection.
            if (!(e.AddedItems[0] is ColorkItem colorkItem))
            {
                try
                {
                    throw new InvalidOperationException(DebugInfo.FormatMessage("dt is null"));
                }
                catch (InvalidOperationException e2)
                {
                    LogUtils.Error(e2);
                    return;
                }
            }
            if (colorkItem.ItemText == null)
            {
                try
                {
                    throw new InvalidOperationException(DebugInfo.FormatMessage("dt.ItemText is null"));
                }
                catch (InvalidOperationException e3)
                {
                    LogUtils.Error(e3);
                    return;
                }
            }
            if (colorkItem.ItemText.Equals("Other"))
            {
                if (CommonGlobal.colorDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    System.Drawing.Color color = CommonGlobal.colorDialog.Color;
                    if (ProjectorColorkItems.Count() > 0)
                    {
                        SolidColorBrush itemColor = ProjectorColorkItems[0].ItemColor;
                        // If index 0 still holds the original first swatch, the custom color is
                        // inserted and the palette grows, for example from 8 items to 9. Otherwise
                        // the earlier custom color is replaced, so a second pick keeps 9 items.
                        if (itemColor == null || !itemColor.Color.ToString()!
                            .Equals("#FFE05B52"))
                        {
                            ProjectorColorkItems.RemoveAt(0);
                            ProjectorColorkItems.Insert(0,
                                new ColorkItem
                                {
                                    ItemColor = new SolidColorBrush(
                                        System.Windows.Media.Color
                                            .FromArgb(color.A, color.R, color.G, color.B))
                                });
                        }
                        else
                        {
                            ProjectorColorkItems.Insert(0,
                                new ColorkItem
                                {
                                    ItemColor = new SolidColorBrush(
                                        System.Windows.Media.Color
                                            .FromArgb(color.A, color.R, color.G, color.B))
                                });
                        }

                        // Selecting index 0 raises OnPropertyChanged, which writes the new custom
                        // color to every projector.
                        ColorSelectIndex = 0;
                    }
                }
                else if (e.RemovedItems.Count > 0)
                {
                    // When the dialog is cancelled, the previous item is selected again. If that
                    // item is no longer in the list, IndexOf gives -1, no color is written, and an
                    // update message is still sent.
                    ColorSelectIndex = e.RemovedItems[0] is ColorkItem item ? ProjectorColorkItems.IndexOf(item) : 0;
                }
                else
                {
                    ColorSelectIndex = 0;
                }
            }
        }
    }

    public MultiControlAppearancePageViewModel()
    {
        // Under the toolkit's recipient pattern, setting IsActive calls OnActivated, which
        // registers for the selection message.
        base.IsActive = true;
        foreach (string selectElement in MasterDataManager.Default.GetMultiControlObject().SelectElement)
        {
            BaseObject @object = MasterDataManager.Default.GetObject(selectElement);
            if (!(@object is ProjectorObject))
            {
                continue;
            }

            ProjectorObject projectorObject = @object as ProjectorObject;
            if (projectorObject != null)
            {
                _projectorObjects.Add(projectorObject);
            }
        }

        // Distinct().Count() == 1 means every projector has the same value. With no projectors the
        // count is 0 and the default stays. The property is not set under IsRefresh, so if the
        // value changes, it is also written back to each projector with an update message.
        if (_projectorObjects.Select((ProjectorObject x) => x.AppearanceObject.dispProjectionArea).Distinct()
                .Count() == 1)
        {
            ProjectionArea = _projectorObjects[0].AppearanceObject.dispProjectionArea;
        }

        if (_projectorObjects.Select((ProjectorObject x) => x.AppearanceObject.dispLine).Distinct().Count() == 1)
        {
            Line = _projectorObjects[0].AppearanceObject.dispLine;
        }

        if (_projectorObjects.Select((ProjectorObject x) => x.AppearanceObject.dispTriangle).Distinct().Count() == 1)
        {
            Triangle = _projectorObjects[0].AppearanceObject.dispTriangle;
        }

        if (_projectorObjects.Select((ProjectorObject x) => x.AppearanceObject.dispLensShiftArea).Distinct().Count() ==
            1)
        {
            LensShiftArea = _projectorObjects[0].AppearanceObject.dispLensShiftArea;
        }
    }

    /// <summary>
    /// Raises CloseRequest so a subscribed view can close the page.
    /// </summary>
    protected virtual void OnCloseRequest()
    {
        this.CloseRequest?.Invoke(this, EventArgs.Empty);
    }

    protected override void OnActivated()
    {
        base.OnActivated();
        // The message content is ignored. Any MultipleDeviceSelected message only rebuilds the
        // projector list, and bound property values are not refreshed here.
        WeakReferenceMessenger.Default.Register<MultiControlAppearancePageViewModel, string, string>(this,
            MessageToken.MultipleDeviceSelected,
            delegate { Onload(); });
    }

    protected override void OnDeactivated()
    {
        WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.MultipleDeviceSelected);
    }

    /// <summary>
    /// Only rebuilds _projectorObjects from the current selection. Call the load methods afterwards
    /// to sync the UI with the new projectors.
    /// </summary>
    public void Onload()
    {
        _projectorObjects.Clear();
        foreach (string selectElement in MasterDataManager.Default.GetMultiControlObject().SelectElement)
        {
            BaseObject @object = MasterDataManager.Default.GetObject(selectElement);
            if (!(@object is ProjectorObject))
            {
                continue;
            }

            ProjectorObject projectorObject = @object as ProjectorObject;
            if (projectorObject != null)
            {
                _projectorObjects.Add(projectorObject);
            }
        }
    }

    protected override void OnPropertyChanged(PropertyChangedEventArgs e)
    {
        // The base call comes first, so bindings are notified even when IsRefresh stops
        // propagation.
        base.OnPropertyChanged(e);
        if (IsRefresh)
        {
            return;
        }

        foreach (ProjectorObject projectorObject in _projectorObjects)
        {
            switch (e.PropertyName)
            {
                case "ProjectionArea":
                    projectorObject.AppearanceObject.dispProjectionArea = ProjectionArea;
                    break;
                case "ColorSelectIndex":
                    // With 8 items, indices 0 to 6 write a color. Index 7 ("Other") or any larger
                    // index returns from the whole method, so no projector is updated or messaged.
                    // A negative index only skips the write, and the message is still sent.
                    if (ColorSelectIndex >= 0)
                    {
                        if (0 <= ColorSelectIndex && ColorSelectIndex < ProjectorColorkItems.Count - 1)
                        {
                            projectorObject.AppearanceObject.color = GetColor(ColorSelectIndex);
                            break;
                        }
                        return;
                    }

                    break;
                case "Line":
                    projectorObject.AppearanceObject.dispLine = Line;
                    break;
                case "MeshSelectIndex":
                    if (MeshSelectIndex >= 0)
                    {
                        projectorObject.AppearanceObject.mesh = MeshSelectIndex;
                    }

                    break;
                case "Triangle":
                    projectorObject.AppearanceObject.dispTriangle = Triangle;
                    break;
                case "LensShiftArea":
                    projectorObject.AppearanceObject.dispLensShiftArea = LensShiftArea;
                    break;
                case "ViewTypeSelectIndex":
                    if (ViewTypeSelectIndex >= 0)
                    {
                        projectorObject.AppearanceObject.viewType = ViewTypeSelectIndex;
                    }

                    break;
                case "Illuminance":
                    // Negative brightness is ignored. Otherwise the decimal is converted to double
                    // for storage.
                    if (Illuminance >= 0m)
                    {
                        projectorObject.AppearanceObject.illuminance = (double)Illuminance;
                    }

                    break;
            }

            if (projectorObject != null)
            {
                // Sent for every projector even when the switch matched no case, so any other
                // property change also sends update messages.
                CommunicationMsgManager.Default.GetMessage<UpdateProjectorMsg>().WpfCallUnityCommonSend(
                    UpdateProjectorMsgType.UpdateProjectorMsgType_Appearance, projectorObject.ObjId,
                    projectorObject);
            }
        }
    }

    /// <summary>
    /// Builds an opaque color from the swatch's RGB, dropping its alpha. An index past the end
    /// gives the default IIAColor.
    /// </summary>
    private Model.IIAColor GetColor(int index)
    {
        Model.IIAColor result = default(Model.IIAColor);
        if (ProjectorColorkItems.Count > index)
        {
            result = new Model.IIAColor(ProjectorColorkItems[index].ItemColor.Color.R,
                ProjectorColorkItems[index].ItemColor.Color.G,
                ProjectorColorkItems[index].ItemColor.Color.B, 255);
        }

        return result;
    }

    /// <summary>
    /// Sets brightness to 100 on every projector and messages each one. With at least one projector
    /// all values then agree and Illuminance becomes 100. With none, the distinct count is 0 and
    /// BrightnessValue is invoked.
    /// </summary>
    [RelayCommand]
    public void InitBrightnessData()
    {
        IsRefresh = true;
        foreach (ProjectorObject projectorObject in _projectorObjects)
        {
            projectorObject.AppearanceObject.illuminance = 100.0;
            if (projectorObject != null)
            {
                CommunicationMsgManager.Default.GetMessage<UpdateProjectorMsg>().WpfCallUnityCommonSend(
                    UpdateProjectorMsgType.UpdateProjectorMsgType_Appearance, projectorObject.ObjId,
                    projectorObject);
            }
        }

        if (_projectorObjects.Select((ProjectorObject x) => x.AppearanceObject.illuminance).Distinct().Count() == 1)
        {
            Illuminance = (decimal)_projectorObjects[0].AppearanceObject.illuminance;
        }
        else
        {
            BrightnessValue?.Invoke();
        }

        IsRefresh = false;
    }

    /// <summary>
    /// Not guarded by IsRefresh. Setting ColorSelectIndex here writes the resolved swatch color
    /// back to all projectors, and GetColorIndex may add a new swatch first.
    /// </summary>
    public void LoadColorValue()
    {
        if (_projectorObjects.Select((ProjectorObject x) => x.AppearanceObject.color).Distinct().Count() == 1)
        {
            ColorSelectIndex = GetColorIndex(_projectorObjects[0].AppearanceObject.color);
        }
        else
        {
            ColorValue?.Invoke();
        }
    }

    /// <summary>
    /// Setting MeshSelectIndex outside IsRefresh writes it back to every projector if it changed.
    /// The view-type and brightness loaders work the same way.
    /// </summary>
    public void loadMeshValue()
    {
        if (_projectorObjects.Select((ProjectorObject x) => x.AppearanceObject.mesh).Distinct().Count() == 1)
        {
            MeshSelectIndex = _projectorObjects[0].AppearanceObject.mesh;
        }
        else
        {
            MeshValue?.Invoke();
        }
    }

    public void loadViewTypeValue()
    {
        if (_projectorObjects.Select((ProjectorObject x) => x.AppearanceObject.viewType).Distinct().Count() == 1)
        {
            ViewTypeSelectIndex = _projectorObjects[0].AppearanceObject.viewType;
        }
        else
        {
            ViewTypeValue?.Invoke();
        }
    }

    /// <summary>
    /// Converts the shared double brightness to decimal for the bound property.
    /// </summary>
    public void loadBrightnessValue()
    {
        if (_projectorObjects.Select((ProjectorObject x) => x.AppearanceObject.illuminance).Distinct().Count() == 1)
        {
            Illuminance = (decimal)_projectorObjects[0].AppearanceObject.illuminance;
        }
        else
        {
            BrightnessValue?.Invoke();
        }
    }

    /// <summary>
    /// Restores the default display flags, mesh 1, view type 0 and each projector's colorOri, and
    /// sends one update per projector. Brightness is left unchanged. The UI is then resynced under
    /// IsRefresh, so the property setters send no second round.
    /// </summary>
    public void Appearance_Reset()
    {
        IsRefresh = true;
        foreach (ProjectorObject projectorObject in _projectorObjects)
        {
            projectorObject.AppearanceObject.dispProjectionArea = true;
            projectorObject.AppearanceObject.color = projectorObject.AppearanceObject.colorOri;
            projectorObject.AppearanceObject.dispLine = false;
            projectorObject.AppearanceObject.mesh = 1;
            projectorObject.AppearanceObject.dispTriangle = true;
            projectorObject.AppearanceObject.dispLensShiftArea = false;
            projectorObject.AppearanceObject.viewType = 0;
            if (projectorObject != null)
            {
                CommunicationMsgManager.Default.GetMessage<UpdateProjectorMsg>().WpfCallUnityCommonSend(
                    UpdateProjectorMsgType.UpdateProjectorMsgType_Appearance, projectorObject.ObjId,
                    projectorObject);
            }
        }

        // colorOri can differ between projectors, so color is the field most likely to fall back
        // to the ColorValue callback after a reset.
        if (_projectorObjects.Select((ProjectorObject x) => x.AppearanceObject.color).Distinct().Count() == 1)
        {
            ColorSelectIndex = GetColorIndex(_projectorObjects[0].AppearanceObject.color);
        }
        else
        {
            ColorValue?.Invoke();
        }

        // After a reset these flags are equal on every projector, so they are set whenever at
        // least one projector exists, and no callback is needed.
        if (_projectorObjects.Select((ProjectorObject x) => x.AppearanceObject.dispProjectionArea).Distinct()
                .Count() == 1)
        {
            ProjectionArea = _projectorObjects[0].AppearanceObject.dispProjectionArea;
        }

        if (_projectorObjects.Select((ProjectorObject x) => x.AppearanceObject.dispLine).Distinct().Count() == 1)
        {
            Line = _projectorObjects[0].AppearanceObject.dispLine;
        }

        if (_projectorObjects.Select((ProjectorObject x) => x.AppearanceObject.dispTriangle).Distinct().Count() == 1)
        {
            Triangle = _projectorObjects[0].AppearanceObject.dispTriangle;
        }

        if (_projectorObjects.Select((ProjectorObject x) => x.AppearanceObject.dispLensShiftArea).Distinct().Count() ==
            1)
        {
            LensShiftArea = _projectorObjects[0].AppearanceObject.dispLensShiftArea;
        }

        if (_projectorObjects.Select((ProjectorObject x) => x.AppearanceObject.mesh).Distinct().Count() == 1)
        {
            MeshSelectIndex = _projectorObjects[0].AppearanceObject.mesh;
        }
        else
        {
            MeshValue?.Invoke();
        }

        if (_projectorObjects.Select((ProjectorObject x) => x.AppearanceObject.viewType).Distinct().Count() == 1)
        {
            ViewTypeSelectIndex = _projectorObjects[0].AppearanceObject.viewType;
        }
        else
        {
            ViewTypeValue?.Invoke();
        }

        IsRefresh = false;
    }

    /// <summary>
    /// Maps a color to a palette index. Opaque white is only searched for and gives -1 if absent.
    /// An existing swatch returns its index. Any other color is inserted as a new swatch at 0, for
    /// example (10,20,30,255), and 0 is returned.
    /// </summary>
    private int ColorController(Model.IIAColor ac, ObservableCollection<ColorkItem> ColorItemList)
    {
        int result = 0;
        System.Windows.Media.Color c = System.Windows.Media.Color.FromArgb((byte)ac.a, (byte)ac.r, (byte)ac.g, (byte)ac.b);
        if (c.A == byte.MaxValue && c.B == byte.MaxValue && c.G == byte.MaxValue && c.R == byte.MaxValue)
        {
            // Color equality compares alpha too. Only the fully opaque white swatch matches here,
            // at index 6 in the initial list, or 7 after a custom color is inserted.
            result = ColorItemList.ToList().FindIndex((ColorkItem person) => person.ItemColor?.Color == c);
            return result;
        }

        if (ColorItemList.Any((ColorkItem person) => person.ItemColor?.Color == c))
        {
            result = ColorItemList.ToList().FindIndex((ColorkItem person) => person.ItemColor?.Color == c);
            return result;
        }

        ColorItemList.Insert(0, new ColorkItem
        {
            ItemColor = new SolidColorBrush(c)
        });
        return result;
    }

    /// <summary>
    /// An empty palette returns 0 without calling ColorController, so no swatch is inserted.
    /// </summary>
    private int GetColorIndex(Model.IIAColor color)
    {
        int result = 0;
        if (ProjectorColorkItems.Count > 0)
        {
            result = ColorController(color, ProjectorColorkItems);
        }

        return result;
    }
}
