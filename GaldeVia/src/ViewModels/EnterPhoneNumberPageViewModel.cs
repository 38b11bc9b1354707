/*
 * Page view model with no state or behaviour beyond BaseViewModel.
 */
namespace GaldeVia.ViewModels
{
    public class EnterPhoneNumberPageViewModel : BaseViewModel
    {
        public EnterPhoneNumberPageViewModel()
        {
        }
    }
}
