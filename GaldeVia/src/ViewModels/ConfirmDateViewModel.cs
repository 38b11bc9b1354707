/*
 * Holds one string property that raises no change notification.
 */
namespace GaldeVia.ViewModels {
    public class ConfirmDateViewModel: BaseViewModel {
        public string KeyReturnDateString { get; set; }
        public ConfirmDateViewModel()
        {
        }
    }
}
