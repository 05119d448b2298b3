/*
 * Backs the left floating window: it shows or hides the window and chooses its page from string
 * messages on WeakReferenceMessenger, and forwards show/hide and position requests. Visibility and
 * position changes are announced through the ShowChange and PositionChange events, and the
 * show/hide request goes through the UpdateShowOrHide delegate.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using GarvoLio;
using Newtonsoft.Json;
using LorviZa.ViewModels.Messager;
using LorviZa.Views;
using LorviZa.Views.Pages;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace LorviZa.ViewModels
{
    public partial class LeftFloatingWindowViewModel : ObservableRecipient
    {
        [ObservableProperty]
        private Visibility _isShowStatus = Visibility.Collapsed;
        /// <summary>
        /// Starts on an empty page until a "1" or "2" message selects a real one.
        /// </summary>
        [ObservableProperty]
        private Uri _showPage = new Uri("../Pages/EmptyPage.xaml", UriKind.Relative);
        /// <summary>
        /// ShowOrHide calls this delegate directly. It has to be assigned before that command runs
        /// or a FloatingWinShowOrHide_Left message arrives.
        /// </summary>
        public System.Action<string> UpdateShowOrHide;
        /// <summary>
        /// Set to 50 for message "1" and 0 for "2"; other messages leave it unchanged.
        /// </summary>
        public double _menubarWidth;
        [ObservableProperty]
        double _currentScreenH = SystemParameters.PrimaryScreenHeight;
        /// <summary>
        /// Messages in this list make the window visible; any other message collapses it.
        /// </summary>
        List<string> showIndexs = new List<string>() { "1", "2"};
        public event EventHandler<Visibility>? ShowChange;

        protected virtual void OnShowChange(Visibility visibility)
        {
            ShowChange?.Invoke(this, visibility);
        }

        public event EventHandler? PositionChange;

        protected virtual void OnPositionChange(string objId = "")
        {
            PositionChange?.Invoke(this, EventArgs.Empty);
        }

        public LeftFloatingWindowViewModel()
        {
            // Setting IsActive on an ObservableRecipient calls OnActivated, which registers the
            // messenger handlers below.
            IsActive = true;
        }

        protected override void OnActivated()
        {
            // Each registration uses a string token, so only messages sent with that same token
            // reach these handlers.
            WeakReferenceMessenger.Default.Register<string,string>(this, MessageToken.FloatingWinShow, (o, m) =>
            {
                setVisibility(m);
            });
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.FloatingWinChangeSize, (o, m) =>
            {
                setFloatingWinPosition(m);
            });
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.FloatingWinShowOrHide_Left, (o, m) =>
            {
                ShowOrHide(m);
            });
        }

        [ObservableProperty]
        private bool _isContentsDeviceRightPanel;

        [RelayCommand]
        private void Save()
        {
            Utilities.Utilities.SaveVSSFile(null, false);
        }

        [RelayCommand]
        private void SaveAs()
        {
            Utilities.Utilities.SaveAsVSSFile(null);
        }

        [RelayCommand]
        private void ShowOrHide(string m)
        {
            UpdateShowOrHide.Invoke(m);
        }

        [RelayCommand]
        private void RightShowOrHide()
        {
            // The right panel only needs the signal, so an empty string is sent as the payload.
            WeakReferenceMessenger.Default.Send<string, string>("", MessageToken.FloatingWinShowOrHide_Right);
        }

        private void setVisibility(string message)
        {
            if (showIndexs.Contains(message))
            {
                IsShowStatus = Visibility.Visible;
                _menubarWidth = message == "1" ? 50 : 0;
            }
            else
            {
                IsShowStatus = Visibility.Collapsed;
            }
            // Only "1" and "2" change the page. A collapsing message keeps the last page loaded
            // while the window is hidden.
            switch (message)
            {

                case "1":
                    ShowPage = new Uri("../Pages/DeviceList3DSimulatorPage.xaml", UriKind.Relative);
                    break;
                case "2":
                    ShowPage = new Uri("../Pages/GeometryLeftPanel.xaml", UriKind.Relative);
                    break;
            }
            OnShowChange(IsShowStatus);
        }

        private void setFloatingWinPosition(string isContentsDeviceRightPanel = "")
        {
            // Because && binds tighter than ||, the argument "1" always gives true, and an empty
            // argument keeps the current value. Any other value, for example "0", gives false.
            if (isContentsDeviceRightPanel.Equals("1") || string.IsNullOrEmpty(isContentsDeviceRightPanel) && IsContentsDeviceRightPanel)
            {
                IsContentsDeviceRightPanel = true;
            }
            else
            {
                IsContentsDeviceRightPanel = false;
            }
            OnPositionChange("");
        }
    }
}
