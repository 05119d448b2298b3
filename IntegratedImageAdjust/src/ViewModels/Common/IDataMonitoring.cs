namespace LorviZa.ViewModels.Common
{
    /// <summary>
    /// A page view model whose shown data follows the selected object: it is filled once when the
    /// page opens and refreshed when that object changes (BasePageViewModel implements both).
    /// </summary>
    public interface IDataMonitoring
    {
        void InitShowData(object obj);

        void UpdateShowData(string strObjId);
    }
}
