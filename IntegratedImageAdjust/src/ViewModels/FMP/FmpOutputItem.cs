/*
 * One output row in the device property list, with id, name and show and enable flags raised as
 * observable properties for binding.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace LorviZa.ViewModels.FMP
{
    public partial class FmpOutputItem : ObservableRecipient
    {
        [ObservableProperty]
        private string _fmpOutputId = string.Empty;
        [ObservableProperty]
        private string _fmpOutputName = string.Empty;
        [ObservableProperty]
        private bool _isShow;
        [ObservableProperty]
        private bool _isEnable = true;
        public object Projction;
        public object LinkedDevice;
    }
}
