/*
 * Observable row for one edge blending curve choice, holding its shown text, enabled flag and
 * position index.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using LorviZa.Model;

namespace LorviZa.Models
{
    public partial class EdgeBlendingCurveModel : ObservableObject
    {
        [ObservableProperty]
        private string _displayValue = string.Empty;

        [ObservableProperty]
        private bool _isEnable;

        [ObservableProperty]
        private int _itemIndex;
    }
}
