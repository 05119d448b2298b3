/*
 * A WPF dialog that lets the user pick among the options PC1, PC2 and PC3 for saving geometry
 * data, and reports the choice through SelectPcList and DialogResult. A caller can preselect one
 * option with SaveInIdx, which also hides the other two, or with SetSaveInChecked, which only
 * checks it. PCSelect_Click keeps the confirm button enabled while any option is checked.
 * confirmBtn_Click rebuilds the list from the checked states before closing with true.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace LorviZa.Views.Pages.AutoAdjust
{
    /// <summary>
    /// Interaction logic for SaveGeometryDataWindow.xaml
    /// </summary>
    public partial class SaveGeometryDataWindow : Window
    {
        /// <summary>
        /// The setter swaps in a caller's list, and confirmBtn_Click clears and refills whichever
        /// list is current, so a caller-supplied list is overwritten in place.
        /// </summary>
        private List<string> selectPcList = new List<string>();
        /// <summary>
        /// -1 means nothing is preselected; any value outside 0 to 2 leaves the controls and the
        /// confirm button as they were.
        /// </summary>
        private int _saveInIdx = -1;
        public SaveGeometryDataWindow()
        {
            InitializeComponent();
            // Starts disabled so the dialog cannot be confirmed before an option is checked or
            // preselected.
            this.confirmBtn.IsEnabled = false;
        }

        public List<string> SelectPcList
        {
            get { return selectPcList; }
            set { selectPcList = value; }
        }

        public int SaveInIdx
        {
            get { return _saveInIdx; }
            set {
                _saveInIdx = value;

                // For example, SaveInIdx = 1 checks and shows only PC2, so the user can keep or
                // uncheck that one option but cannot pick another.
                if(_saveInIdx == 0)
                {
                    this.PC1.IsChecked = true;
                    this.PC2.IsChecked = false;
                    this.PC3.IsChecked = false;
                    this.PC1.Visibility = Visibility.Visible;
                    this.PC2.Visibility = Visibility.Collapsed;
                    this.PC3.Visibility = Visibility.Collapsed;
                    this.confirmBtn.IsEnabled = true;
                }
                else if (_saveInIdx == 1)
                {
                    this.PC1.IsChecked = false;
                    this.PC2.IsChecked = true;
                    this.PC3.IsChecked = false;
                    this.PC1.Visibility = Visibility.Collapsed;
                    this.PC2.Visibility = Visibility.Visible;
                    this.PC3.Visibility = Visibility.Collapsed;
                    this.confirmBtn.IsEnabled = true;
                }
                else if (_saveInIdx == 2)
                {
                    this.PC1.IsChecked = false;
                    this.PC2.IsChecked = false;
                    this.PC3.IsChecked = true;
                    this.PC1.Visibility = Visibility.Collapsed;
                    this.PC2.Visibility = Visibility.Collapsed;
                    this.PC3.Visibility = Visibility.Visible;
                    this.confirmBtn.IsEnabled = true;
                }
            }
        }


        /// <summary>
        /// Unlike the SaveInIdx setter, this leaves every option's visibility untouched, so the
        /// user can still choose a different one.
        /// </summary>
        public void SetSaveInChecked(int idx)
        {
            _saveInIdx = idx;
            if (_saveInIdx == 0)
            {
                this.PC1.IsChecked = true;
                this.PC2.IsChecked = false;
                this.PC3.IsChecked = false;
                this.confirmBtn.IsEnabled = true;
            }
            else if (_saveInIdx == 1)
            {
                this.PC1.IsChecked = false;
                this.PC2.IsChecked = true;
                this.PC3.IsChecked = false;
                this.confirmBtn.IsEnabled = true;
            }
            else if (_saveInIdx == 2)
            {
                this.PC1.IsChecked = false;
                this.PC2.IsChecked = false;
                this.PC3.IsChecked = true;
                this.confirmBtn.IsEnabled = true;
            }
        }


        private void closeBtn_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        private void confirmBtn_Click(object sender, RoutedEventArgs e)
        {
            // Cleared first so confirming again does not duplicate names; entries are added in
            // PC1, PC2, PC3 order.
            SelectPcList.Clear();
            // IsChecked is a nullable bool, so comparing with true counts null as unchecked.
            if (this.PC1.IsChecked == true)
            {
                SelectPcList.Add("PC1");
            }
            if (this.PC2.IsChecked == true)
            {
                SelectPcList.Add("PC2");
            }
            if (this.PC3.IsChecked == true)
            {
                SelectPcList.Add("PC3");
            }

            this.DialogResult = true;
            this.Close();
        }

        /// <summary>
        /// Handles clicks on all three options and recomputes the button state from their current
        /// checks.
        /// </summary>
        private void PCSelect_Click(object sender, RoutedEventArgs e)
        {
            if ( this.PC1.IsChecked == true ||
                this.PC2.IsChecked == true ||
                this.PC3.IsChecked == true)
            {
                this.confirmBtn.IsEnabled = true;
            }
            else
            {
                this.confirmBtn.IsEnabled = false;
            }
        }
    }
}
