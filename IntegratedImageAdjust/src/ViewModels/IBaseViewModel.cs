namespace LorviZa.ViewModels
{
    /// <summary>
    /// A view model that a popup window initialises with the window's parameter before it opens
    /// (PopupWindowService).
    /// </summary>
    public interface IBaseViewModel
    {
        void Initialize(object? parameter);
    }
}
