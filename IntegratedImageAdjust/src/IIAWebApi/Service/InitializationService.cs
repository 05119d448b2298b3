/*
 * Declares an empty service class in this namespace; its only member is a constructor that does
 * nothing, so it holds no state.
 */
namespace IIAWebApi.Service
{
    using System.Windows;
    using LorviZa.SingletonModel;
    using LorviZa.Utilities;
    using LorviZa.Model;
    using Wpf.Ui.Controls;
    using Microsoft.Win32;
    using LorviZa.Controller;
    using LorviZa.ViewModels.Contents;
    using LorviZa.Service;
    using IIAService;

    public class InitializationService
    {
        public InitializationService()
        {

        }
    }
}
