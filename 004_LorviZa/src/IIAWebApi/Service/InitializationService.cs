namespace IIAWebApi.Service
{
    using LorviZa.SingletonModel.Interface;
    using System.Windows;
    using LorviZa.SingletonModel;
    using LorviZa.Utilities;
    using LorviZa.Model;
    using LorviZa.Properties;
    using Wpf.Ui.Controls;
    using Microsoft.Win32;
    using LorviZa.Controller;
    using LorviZa.ViewModels.Contents;
    using LorviZa.Service;
    using IIAService;
    using static LorviZa.Utilities.OSHelper;
    using IIAController.Controller.Network;
    using LorviZa.ViewModels.MAP;

    /// <summary>
    /// Holds no state and takes no dependencies; the constructor is empty, so creating an instance
    /// has no side effects.
    /// </summary>
    public class InitializationService
    {
        public InitializationService()
        {

        }
    }
}
