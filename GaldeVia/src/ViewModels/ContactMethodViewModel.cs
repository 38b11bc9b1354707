/*
 * A plain data holder that pairs a contact method with its detail, label, information and image.
 * It has no base class and raises no notifications.
 */
using GaldeVia.Models.Enums;
namespace GaldeVia.ViewModels {
    public class ContactMethodViewModel {
        public ContactMethod ContactMethod { get; set; }
        public string ContactDetail { get; set; }
        public string ContactLabel { get; set; }
        public string ContactInformation { get; set; }
        public string ImageSource { get; set; }

        public ContactMethodViewModel() {
        }
    }
}
