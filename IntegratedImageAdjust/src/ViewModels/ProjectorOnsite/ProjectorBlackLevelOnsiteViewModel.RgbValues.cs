using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using LorviZa.Services;
using LorviZa.ViewModels.Common;

namespace LorviZa.ViewModels.ProjectorOnsite
{
    public partial class ProjectorBlackLevelOnsiteViewModel : BasePageViewModel
    {
        /// <summary>
        /// The toolkit generates a public NonOverlappedRValue property from this field, raising
        /// change notification on set; bindings use that generated name, so renaming the field
        /// renames the property.
        /// </summary>
        [ObservableProperty] // R
        private int _nonOverlappedRValue;

        [ObservableProperty] // G
        private int _nonOverlappedGValue;

        [ObservableProperty] // B
        private int _nonOverlappedBValue;

        /// <summary>
        /// These three hold the overall border level, apart from the per-side sets below, which
        /// keep their own values.
        /// </summary>
        [ObservableProperty] // R
        private int _backBorderRValue;

        [ObservableProperty] // G
        private int _backBorderGValue;

        [ObservableProperty] // B
        private int _backBorderBValue;

        /// <summary>
        /// Each side keeps its own R, G and B set, so adjusting one side leaves the other sides
        /// unchanged.
        /// </summary>
        [ObservableProperty] // R
        private int _backBorderRValueLeft;

        [ObservableProperty] // G
        private int _backBorderGValueLeft;

        [ObservableProperty] // B
        private int _backBorderBValueLeft;

        [ObservableProperty] // R
        private int _backBorderRValueUpper;

        [ObservableProperty] // G
        private int _backBorderGValueUpper;

        [ObservableProperty] // B
        private int _backBorderBValueUpper;

        [ObservableProperty] // R
        private int _backBorderRValueRight;

        [ObservableProperty] // G
        private int _backBorderGValueRight;

        [ObservableProperty] // B
        private int _backBorderBValueRight;

        [ObservableProperty] // R
        private int _backBorderRValueLower;

        [ObservableProperty] // G
        private int _backBorderGValueLower;

        [ObservableProperty] // B
        private int _backBorderBValueLower;

        /// <summary>
        /// Border and keystone widths start at zero for every side until they are set.
        /// </summary>
        [ObservableProperty] // 左暗幕
        private int _leftBlackBorderValue = 0;

        [ObservableProperty] // 左小窗
        private int _leftKeystoneAreaValue = 0;

        [ObservableProperty] // 上暗幕
        private int _upperBlackBorderValue = 0;

        [ObservableProperty] // 上小窗
        private int _upperKeystoneAreaValue = 0;

        [ObservableProperty] // 右暗幕
        private int _rightBlackBorderValue = 0;

        [ObservableProperty] // 右小窗
        private int _rightKeystoneAreaValue = 0;

        [ObservableProperty] // 下暗幕
        private int _lowerBlackBorderValue = 0;

        [ObservableProperty] // 下小窗
        private int _lowerKeystoneAreaValue = 0;

        /// <summary>
        /// The non-overlapped channels start linked and move together by default.
        /// </summary>
        [ObservableProperty]
        private bool _isNonOverlappedRgbLinked = true;

        /// <summary>
        /// Every border link flag starts false, so border channels start independent of each other.
        /// </summary>
        [ObservableProperty]
        private bool _isBorderBlackRgbLinked = false;

        [ObservableProperty]
        private bool _isBorderBlackLeftRgbLinked = false;

        [ObservableProperty]
        private bool _isBorderBlackUpperRgbLinked = false;

        [ObservableProperty]
        private bool _isBorderBlackRightRgbLinked = false;

        [ObservableProperty]
        private bool _isBorderBlackLowerRgbLinked = false;

#if false // duplicate piece: the copy built is in ProjectorBlackLevelOnsiteViewModel.cs
        /// <summary>
        /// These flags have no initializer, so every side area starts hidden.
        /// </summary>
        [ObservableProperty]
        private bool _isShowLeftArea;

        [ObservableProperty]
        private bool _isShowUpperArea;

        [ObservableProperty]
        private bool _isShowRightArea;
#endif
    }
}
