using LorviZa.Common;
using LorviZa.Utilities;
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;


namespace LorviZa.Views.Pages.Menu.Help;

public partial class VersionInfoPage : Page
{
    public VersionInfoPage()
    {
        // The page is its own binding source, and setting it before InitializeComponent lets the
        // XAML bindings find these properties as soon as they are created.
        this.DataContext = this;
        InitializeComponent();
    }

    public string ApplicationName
    {
        get => "Visual Software Suite";
    }



    public string Version
    {
        get
        {
            Version? version = Assembly.GetExecutingAssembly().GetName().Version;

            if (version is not null)
            {
                return version.ToString();
            }

            // The exception is thrown and caught at once so the message passes through
            // LogUtils.Error, and nothing escapes the getter, which then returns an empty string.
            try
            {
                DebugInfo.GetLocation();
                throw new InvalidOperationException(DebugInfo.FormatMessage("version is null"));
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
            }

            //エラーがあったらせめてこれを表示する
            return "";
        }
    }


    public string CopyrightName => "(C) Example Vendor Ltd.";

    public string Copyright_Date_Start => "2024";

    public string Copyright_Date_End => "2026";

    public string Special_Version_Name => "VSS";

    public string Special_Version => "1.00";

    /// <summary>
    /// 閉じるボタン押下時、ウィンドウを閉じる
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void btnClose_Click(object sender, RoutedEventArgs e)
    {
        Utilities.Utilities.CloseWindow(this);
    }
    private void Page_Loaded(object sender, RoutedEventArgs e)
    {
        CommonGlobal.IsMenuWith3D = false;
    }

    private void Page_Unloaded(object sender, RoutedEventArgs e)
    {
        CommonGlobal.IsMenuWith3D = true;
    }
}
