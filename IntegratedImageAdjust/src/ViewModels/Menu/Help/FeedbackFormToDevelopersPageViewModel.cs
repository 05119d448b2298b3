/*
 * Backs the developer feedback form: observable properties hold the typed detail, image path,
 * name, mail address, location and privacy consent. One command fills the image path from a file
 * picker; the other opens the completion page once the form checks pass.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Win32;
using LorviZa.Utilities;
using LorviZa.Views.Pages.Menu.Help;

namespace LorviZa.ViewModels.Menu.Help;

/// <summary>
///Visual Software Suite 向開發者反饋信息
/// </summary>
partial class FeedbackFormToDevelopersPageViewModel : ObservableObject
{
    /// <summary>
    /// 打開檔案夾按鈕
    /// </summary>
    [RelayCommand]
    private void OpenFolder()
    {
        OpenFileDialog ofd = new OpenFileDialog();
        // The first entry limits the picker to bitmap, JPEG and PNG images; the second lets any
        // file be chosen.
        ofd.Filter = "Image files (*.bmp;*.jpg;*.jpeg;*.png)|*.bmp;*.jpg;*.jpeg;*.png|All files (*.*)|*.*";

        // ShowDialog returns a nullable bool, so a cancelled or closed picker leaves ImagePath
        // unchanged.
        if (ofd.ShowDialog() == true)
        {
            ImagePath = ofd.FileName;
        }
    }

    /// <summary>
    /// 發送按鈕
    /// </summary>
    [RelayCommand]
    private void SendInfo()
    {
        // Detail, name and mail address must each hold non-whitespace text and the privacy box
        // must be ticked; location and image path are not checked.
        if (string.IsNullOrWhiteSpace(Detail) || string.IsNullOrWhiteSpace(YourName) || string.IsNullOrWhiteSpace(MailAddress) || !IsSelectPrivacy)
        {
            return;
        }
        PopWindowHelper.ShowDialogWindow(new SendingCompletedPage());
    }

    /// <summary>
    /// 詳情
    /// </summary>
    [ObservableProperty]
    private string _detail = string.Empty;

    /// <summary>
    /// 打開圖檔路徑
    /// </summary>
    [ObservableProperty]
    private string _imagePath = string.Empty;

    /// <summary>
    /// 你的名字
    /// </summary>
    [ObservableProperty]
    private string _yourName = string.Empty;

    /// <summary>
    /// 郵件地址
    /// </summary>
    [ObservableProperty]
    private string _mailAddress = string.Empty;

    /// <summary>
    /// 地區
    /// </summary>
    [ObservableProperty]
    private string _location = string.Empty;

    /// <summary>
    /// 同意隱私權政策
    /// </summary>
    [ObservableProperty]
    private bool _isSelectPrivacy = true;
}
