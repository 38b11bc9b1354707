/*
 * Gives an address search page its title and nothing else.
 */
namespace GaldeVia.ViewModels
{
    public class AddressSearchPageViewModel : BaseViewModel
    {
        public AddressSearchPageViewModel()
        {
            Title = "Address Search";
        }
    }
}
