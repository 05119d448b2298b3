/*
 * Wraps an FmpObject as a checkable row in the schedule device list, exposing its name and IP
 * address and copying the checked state onto the object. Each IsChecked set also broadcasts the
 * new value as a string on the CheckOrUnCheckFmp token.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.Model;
using LorviZa.ViewModels.Messager;

namespace LorviZa.ViewModels.CMS.Schedule;

public partial class FmpItem:ObservableRecipient
{
    private bool _isChecked;
    private FmpObject _fmp;

    public string FmpName => Fmp.ObjName;
    public string Ip => Fmp.FmpInfo.IpAddress;
    public bool IsChecked
    {
        get => _isChecked; 
        set
        {
            // The next two lines run even when the value is unchanged, so setting the same value
            // again still updates Fmp and resends the message.
            SetProperty(ref _isChecked, value);
            Fmp.IsScheduleSelected = _isChecked;
            WeakReferenceMessenger.Default.Send(_isChecked.ToString(),MessageToken.CheckOrUnCheckFmp);
        }
    }

    public FmpObject Fmp
    {
        get => _fmp;
        set
        {
            SetProperty(ref _fmp, value);
            // Ip and FmpName are computed from Fmp, so their change notifications are raised by
            // hand.
            OnPropertyChanged("Ip");
            OnPropertyChanged("FmpName");
        }
    }

    public string ParentId { get; set; }

    [ObservableProperty] 
    private bool _isEditFmpName=false;

    [ObservableProperty]
    private bool _isConnectSuccess;
}
