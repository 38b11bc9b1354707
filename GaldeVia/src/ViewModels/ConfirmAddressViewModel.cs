/*
 * Holds a first name, an address and a next-button label as plain properties without change
 * notification.
 */
namespace GaldeVia.ViewModels {
    public class ConfirmAddressViewModel : BaseViewModel {
        public string FirstName { get; set; }
        public string Address { get; set; }
        public string NextButtonText { get; set; }

        public ConfirmAddressViewModel() {
        }
    }
}
