/*
 * Loads an embedded RTF license into the given WPF RichTextBox during construction.
 */
using System;
using System.Reflection;
using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using Wpf.Ui.Controls;

namespace LorviZa.ViewModels.Menu.Help
{
    public class SoftwareLicensePageViewModel : ObservableObject
    {
        public SoftwareLicensePageViewModel(System.Windows.Controls.RichTextBox richText)
        {
            string resourcePath = String.Empty;
            // Manifest resource names carry a namespace prefix, so a substring test locates the
            // license; the first match wins.
            foreach (string info in Assembly.GetExecutingAssembly().GetManifestResourceNames())
            { 
                if (info.Contains("Resources.License.rtf"))
                {
                    resourcePath = info;
                    break;
                }
            }

            using (System.IO.Stream stream =Assembly.GetExecutingAssembly().GetManifestResourceStream(resourcePath)) 
            {
                // Loading through Selection replaces the selected content with the parsed RTF.
                richText.Selection.Load(stream, DataFormats.Rtf);
            }
        }

    }
}
