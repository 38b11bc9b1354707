/*
 * Empty internal class, and unlike its neighbours not derived from BaseViewModel.
 */
namespace GaldeVia.ViewModels
{
    internal class EnterPinPageViewModel
    {
        public EnterPinPageViewModel()
        {
        }
    }
}
