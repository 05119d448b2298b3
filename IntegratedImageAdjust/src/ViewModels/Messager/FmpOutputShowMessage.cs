/*
 * Tells whether the FmpOutput with the given ID should be shown.
 */
namespace LorviZa.ViewModels.Messager
{
    public class FmpOutputShowMessage
    {
        public string FmpOutputId { get; set; }

        public bool IsShow;
    }
}
