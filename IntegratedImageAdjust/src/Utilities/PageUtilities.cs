/*
 * Helpers for the WPF windows. One routes a selected object to a settings page in the right
 * floating window and passes its id to the center floating window, and the other tells whether any
 * application window is currently shown as a modal dialog.
 */
using LorviZa.Model;
using LorviZa.Views.Windows;
using System;
using System.Linq;
using System.Reflection;
using System.Windows;

namespace LorviZa.Utilities
{
    class PageUtilities
    {
        /// <summary>
        /// A known 2D object gets objectType plus "2D". A 3D object gets its own page, unless two
        /// or more elements are selected and the type is not "Scene", in which case MultiSetting is
        /// shown. With no known object, collection and dimension-view types go to MultiSetting and
        /// the rest use objectType as given. Returns false when the right window or its content is
        /// missing.
        /// </summary>
        public static bool RightPanelNavigatePage(string objectType, string objectId, bool b = true)
        {
            var result = false;
            var rightwindow = IntegratedImageAdjust.App.GetService<RightFloatingWindow>();
            if (rightwindow != null && rightwindow.Content != null)
            {
                var multiobject = IIAController.Controller.MasterDataManager.Default.GetMultiControlObject();
                var controlobject = IIAController.Controller.MasterDataManager.Default.GetObject(objectId);
                if (controlobject != null && !controlobject.Is3DObject)
                {
                    objectType += "2D";
                    result = rightwindow.NavigateRequestPage(objectType, objectId, b);
                }
                else if (controlobject != null)
                {
                    if (multiobject.SelectElement.Count < 2 || objectType.Equals("Scene"))
                    {
                        result = rightwindow.NavigateRequestPage(objectType, objectId, b);
                    }
                    else
                    {
                        result = rightwindow.NavigateRequestPage("MultiSetting", string.Empty, b);
                    }
                }
                else if (objectType.Equals("Collection")
                      || objectType.Equals("Dimension3DView")
                      || objectType.Equals("DimensionTopView")
                      || objectType.Equals("DimensionFrontView")
                      || objectType.Equals("DimensionSideView"))
                {
                    result = rightwindow.NavigateRequestPage("MultiSetting", string.Empty, b);
                }
                else
                {
                    result = rightwindow.NavigateRequestPage(objectType, objectId, b);
                }
            }
            // Runs whether or not the right window navigated.
            var leftwindow = IntegratedImageAdjust.App.GetService<CenterFloatingWindow>();
            if (leftwindow != null)
            {
                leftwindow.viewModel_SetObjectID(objectId);
            }
            return result;
        }

        public static bool HasModalDialog()
        {
            bool found = false;

            foreach (Window win in Application.Current.Windows)
            {
                // Reads the private WPF Window field by reflection; if the field cannot be found,
                // no window counts as modal and the result is false.
                var t = typeof(Window).GetField("_showingAsDialog", BindingFlags.NonPublic | BindingFlags.Instance);
                found = t != null && (bool)t.GetValue(win);

                if (found)
                    break;
            }

            return found;
        }
    }
}
