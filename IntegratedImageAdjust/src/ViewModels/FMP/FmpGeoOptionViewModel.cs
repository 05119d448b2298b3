using LorviZa.ViewModels.Common;

namespace LorviZa.ViewModels.FMP
{
    /// <summary>
    /// FMP 幾何補正のオプションページの ViewModel（ページの表示中だけ IsActive）
    /// </summary>
    public partial class FmpGeoOptionViewModel : BasePageViewModel
    {
    }
}
