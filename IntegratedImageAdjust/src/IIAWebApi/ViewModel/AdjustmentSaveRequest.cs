/*
 * Has no members, so a bound request body sets nothing on it.
 */
namespace IIAWebApi.ViewModel
{
    public class AdjustmentSaveRequest
    {
    }
}
