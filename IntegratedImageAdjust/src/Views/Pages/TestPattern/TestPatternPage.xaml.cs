/*
 * Chooses a 2D or 3D-simulation view model for a test pattern page, and shows custom patterns only
 * when custom upload is enabled. The private constructor always builds a 2D view model and runs
 * InitializeComponent. The public constructor then replaces that view model and the DataContext.
 * In Projector mode, left clicks in the list are swallowed unless they land on an image, a
 * rectangle or a thumb's border. Object ids reach whichever view model is active, but PJ device
 * ids reach only the 2D one.
 */
using System.Collections.Generic;
using log4net;
using System.Windows.Controls;
using System.Windows.Shapes;
using LorviZa.Utilities;
using LorviZa.ViewModels;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.TestPattern;
using System.Windows;
using System.Windows.Input;


namespace LorviZa.Views.Pages.TestPattern
{
    /// <summary>
    /// TestPatternPage.xaml の相互作用ロジック
    /// </summary>
    public partial class TestPatternPage : Page
    {
        /// <summary>
        /// Holds either TestPatternPageViewModel or TestPatternPage3DSimViewModel, so members check
        /// the runtime type and cast.
        /// </summary>
        public BasePageViewModel viewModel;

        private TestPatternPage()
        {
            viewModel = new TestPatternPageViewModel();
            DataContext = viewModel;
            InitializeComponent();
        }

        /// <summary>
        /// For example, is3d true and customUploadEnable false gives the 3D model with every custom
        /// pattern hidden. Model is used only on the 2D branch.
        /// </summary>
        public TestPatternPage(bool customUploadEnable, bool is3d, string Model = "") : this()
        {
            if (is3d)
            {
                viewModel = new TestPatternPage3DSimViewModel();
                DataContext = viewModel;

                // Only entries with CustomFlag are changed; the rest keep their own Display value.
                foreach (TestPatternModel tp in ((TestPatternPage3DSimViewModel)viewModel).TestPatternModelCollection)
                {
                    if (tp.CustomFlag)
                    {
                        tp.Display = customUploadEnable;
                    }
                }
            }
            else
            {
                // This is a fresh instance that replaces the one built by the private constructor,
                // so SetModel and the panel flag apply to the new one.
                viewModel = new TestPatternPageViewModel();
                DataContext = viewModel;
                ((TestPatternPageViewModel)viewModel).SetModel(Model);
                ((TestPatternPageViewModel)viewModel).GeometryLeftPanelSource = customUploadEnable;

                foreach (TestPatternModel tp in ((TestPatternPageViewModel)viewModel).TestPatternModelCollection)
                {
                    if (tp.CustomFlag)
                    {
                        tp.Display = customUploadEnable;
                    }
                }
            }
        }

        /// <summary>
        /// This is a preview (tunnelling) handler, so setting Handled stops the ListView from
        /// acting on the click. With the 3D model, or with any model other than "Projector",
        /// nothing is blocked.
        /// </summary>
        private void ListView_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (viewModel is TestPatternPageViewModel && ((TestPatternPageViewModel)viewModel).TestPModel.Equals("Projector"))
            {
                var elementSrc = e.OriginalSource as FrameworkElement;
                if (elementSrc != null)
                {
                    if (elementSrc is Image || elementSrc is Rectangle)
                    {
                        return;
                    }
                    else if (elementSrc is Border element 
                        && element.TemplatedParent is  System.Windows.Controls.Primitives.Thumb)
                    {
                        // A Border templated by a Thumb is let through, so dragging a thumb inside
                        // an item still works.
                        return;
                    }
                }
                // This is also reached when the source is not a FrameworkElement.
                e.Handled = true;
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Utilities.Utilities.CloseWindow(this);
        }

        /// <summary>
        /// If the view model is neither type, the ids are dropped.
        /// </summary>
        public void SetObjectIds(List<string> objectIds)
        {
            if (viewModel is TestPatternPageViewModel)
            {
                ((TestPatternPageViewModel)viewModel).ObjectIds = objectIds;
            }
            else if (viewModel is TestPatternPage3DSimViewModel)
            {
                ((TestPatternPage3DSimViewModel)viewModel).ObjectIds = objectIds;
            }
        }

        /// <summary>
        /// The 3D view model has no place for PJ device ids, so they are ignored there.
        /// </summary>
        public void SetPJDeviceIds(List<string> pjDevicetIds)
        {
            if (viewModel is TestPatternPageViewModel)
            {
                ((TestPatternPageViewModel)viewModel).PJDevicetIds = pjDevicetIds;
            }
        }
    }
}
