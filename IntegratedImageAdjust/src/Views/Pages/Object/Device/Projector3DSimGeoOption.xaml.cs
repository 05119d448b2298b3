/*
 * Page that binds the shared option view model after telling it to switch to the object id read
 * from a separately constructed instance of the same type.
 */
using System.Windows.Controls;
using LorviZa.ViewModels;
using LorviZa.ViewModels.Pages.Object.Device;

namespace LorviZa.Views.Pages.Object.Device
{
    /// <summary>
    /// Projector3DSimGeoOption.xaml の相互作用ロジック
    /// </summary>
    public partial class Projector3DSimGeoOption : Page
    {
        public Projector3DSimGeoOption()
        {
            InitializeComponent();

            Projector3DSimGeoOptionViewModel? viewModel = IntegratedImageAdjust.App.GetService<Projector3DSimGeoOptionViewModel>();
            // This fresh instance is used only to read StrObjId and is never bound.
            Projector3DSimGeoOptionViewModel dataInfo = new Projector3DSimGeoOptionViewModel();

            if (viewModel != null)
            {
                viewModel.ProjectSelectChange(dataInfo.StrObjId);
                DataContext = viewModel;
            }
        }

    }
}
