/*
 * View model for a masking adjust panel: holds a zoom scale and per-axis flip factors and combines
 * them into the bindable ScaleX and ScaleY. A change to Scale is also pushed to the panel page and
 * to the project manager. It also exposes localized context-menu captions.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System.ComponentModel;
using System.Windows;
using LorviZa.IntegratedImageAdjust;
using LorviZa.Utilities;
using LorviZa.Controller;
using LorviZa.Views.Pages;

namespace LorviZa.ViewModels;

public partial class FmpMaskingAdjustPanelViewModel : ObservableObject
{
    /// <summary>
    /// Keys handed to LanguageUtils.GetLanguageText to look up the menu captions.
    /// </summary>
    const string O_FMP_AddPoint = "O_FMP_AddPoint";
    const string O_FMP_DeletePoint = "O_FMP_DeletePoint";
    const string O_FMP_CM_BC_Enable = "O_FMP_CM_BC_Enable";
    const string O_FMP_CM_BC_Disable = "O_FMP_CM_BC_Disable";
    const string GL_Reset = "GL_Reset";
    const string GL_FlipVertical = "GL_FlipVertical";
    const string GL_FlipHorizontal = "GL_FlipHorizontal";

    /// <summary>
    /// ScaleX is kept equal to FlipX times Scale by the setters below. For example, FlipX -1 with
    /// Scale 2 gives ScaleX -2.
    /// </summary>
    [ObservableProperty]
    private double scaleX = 1.0;

    [ObservableProperty]
    private double scaleY = 1.0;

    [ObservableProperty]
    private int _flipAngle = 0;

    [ObservableProperty]
    private double _flipCenterX = 0;

    [ObservableProperty]
    private double _flipCenterY = 0;

    public string _menuItem_AddPoint = LanguageUtils.GetLanguageText(O_FMP_AddPoint);
    public string _menuItem_DeletePoint = LanguageUtils.GetLanguageText(O_FMP_DeletePoint);
    public string _menuItem_Enable = LanguageUtils.GetLanguageText(O_FMP_CM_BC_Enable);
    public string _menuItem_Disable = LanguageUtils.GetLanguageText(O_FMP_CM_BC_Disable);
    public string _menuItem_Reset = LanguageUtils.GetLanguageText(GL_Reset);
    public string _menuItem_FlipVertical = LanguageUtils.GetLanguageText(GL_FlipVertical);
    public string _menuItem_FlipHorizontal = LanguageUtils.GetLanguageText(GL_FlipHorizontal);

    /// <summary>
    /// Backing multipliers for FlipX, FlipY and Scale, all starting at 1 so ScaleX and ScaleY start
    /// at 1.
    /// </summary>
    private double flipX = 1.0;
    private double flipY = 1.0;
    private double scale = 1.0;

    public FmpMaskingAdjustPanelViewModel()
    {
        InitializeData();
    }

    private void InitializeData()
    {
    }


    /// <summary>
    /// The setter stores the value first, then recomputes ScaleX from the new FlipX and the current
    /// Scale. The recompute runs even when SetProperty finds the value unchanged.
    /// </summary>
    public double FlipX
    {
        get => flipX;
        set
        {
            SetProperty(ref flipX, value);
            ScaleX = FlipX * Scale;
        }
    }

    /// <summary>
    /// Same pattern as FlipX, but for the vertical axis and ScaleY.
    /// </summary>
    public double FlipY
    {
        get => flipY;
        set
        {
            SetProperty(ref flipY, value);
            ScaleY = FlipY * Scale;
        }
    }

    /// <summary>
    /// A new scale affects both axes, so both ScaleX and ScaleY are recomputed after storing it.
    /// </summary>
    public double Scale
    {
        get => scale;
        set
        {
            SetProperty(ref scale, value);
            ScaleX = FlipX * Scale;
            ScaleY = FlipY * Scale;
        }
    }

    /// <summary>
    /// SetProperty raises this only when Scale actually changes. The panel then redraws at the new
    /// scale and the project manager records it. If the panel service is null, only the project
    /// manager is updated.
    /// </summary>
    protected override void OnPropertyChanged(PropertyChangedEventArgs e)
    {
        base.OnPropertyChanged(e);
        if (e.PropertyName == nameof(Scale))
        {
            Views.Pages.FmpMaskingAdjustPanel? panel = App.GetService<FmpMaskingAdjustPanel>();
            if (panel != null)
            {
                panel.ResetScale(Scale);
            }
            ProjectManager.GetInstance().ManualAdjustScale = Scale;
        }
    }

    /// <summary>
    /// The getter reads the localized text on every call, so the caption follows the current
    /// language.
    /// </summary>
    public string MenuItem_AddPoint
    {
        get => LanguageUtils.GetLanguageText(O_FMP_AddPoint);
        set => _menuItem_AddPoint = value;
    }

    public string MenuItem_DeletePoint
    {
        get => LanguageUtils.GetLanguageText(O_FMP_DeletePoint);
        set => _menuItem_DeletePoint = value;
    }

    public string MenuItem_Enable
    {
        get => LanguageUtils.GetLanguageText(O_FMP_CM_BC_Enable);
        set => _menuItem_Enable = value;
    }

    public string MenuItem_Disable
    {
        get => LanguageUtils.GetLanguageText(O_FMP_CM_BC_Disable);
        set => _menuItem_Disable = value;
    }

    public string MenuItem_Reset
    {
        get => LanguageUtils.GetLanguageText(GL_Reset);
        set => _menuItem_Reset = value;
    }

    public string MenuItem_FlipVertical
    {
        get => LanguageUtils.GetLanguageText(GL_FlipVertical);
        set => _menuItem_FlipVertical = value;
    }

    public string MenuItem_FlipHorizontal
    {
        get => LanguageUtils.GetLanguageText(GL_FlipHorizontal);
        set => _menuItem_FlipHorizontal = value;
    }

}
