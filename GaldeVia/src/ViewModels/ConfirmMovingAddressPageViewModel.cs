/*
 * Holds one new address for binding. Assigning NewAddress raises a change notification, and it
 * fires only when the property itself is reassigned.
 */
using GaldeVia.Models;
namespace GaldeVia.ViewModels {
    public class ConfirmMovingAddressPageViewModel : BaseViewModel {
        private Address newAddress;
        public Address NewAddress {
            get {
                return newAddress;
            }
            set {
                newAddress = value;
                OnPropertyChanged("NewAddress");
            }
        }

        public ConfirmMovingAddressPageViewModel() {

        }
    }
}
