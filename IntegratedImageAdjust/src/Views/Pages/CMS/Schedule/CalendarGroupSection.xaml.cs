/*
 * Code-behind for a user control: releasing the mouse on one of its combo box items asks the
 * CalendarGroupSectionViewModel to check for an unplayable-content error, but only when that item
 * differs from the current Schedule.
 */
using LorviZa.ViewModels.CMS.Schedule;
using System.Windows.Controls;
using System.Windows.Input;

namespace LorviZa.Views.Pages.CMS.Schedule
{
    /// <summary>
    /// CalendarGroupSection.xaml 的交互逻辑
    /// </summary>
    public partial class CalendarGroupSection : UserControl
    {
        public CalendarGroupSection()
        {
            InitializeComponent();
        }

        private void comboboxItem_MouseUp(object sender , MouseButtonEventArgs e)
        {
            CalendarGroupSectionViewModel vm = this.DataContext as CalendarGroupSectionViewModel;
            if (vm != null)
            {
                // Releasing on the item that already equals vm.Schedule leaves the flag untouched.
                if (!((ComboBoxItem)sender).Content.Equals(vm.Schedule))
                {
                    vm.IsCheckCannotPlayHAPError = true;
                }
            }
        }


    }
}
