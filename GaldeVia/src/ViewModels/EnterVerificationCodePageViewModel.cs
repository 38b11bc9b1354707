/*
 * Page view model that adds nothing to BaseViewModel; its constructor is empty.
 */
namespace GaldeVia.ViewModels
{
    public class EnterVerificationCodePageViewModel : BaseViewModel
    {
        public EnterVerificationCodePageViewModel()
        {
        }
    }
}
