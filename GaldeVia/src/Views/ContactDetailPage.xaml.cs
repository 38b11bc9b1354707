#pragma warning disable 1591

namespace GaldeVia.Views {
    using System.Runtime.CompilerServices;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    using Xamarin.Forms.Internals;
    
    
    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class ContactDetailPage : global::Xamarin.Forms.ContentPage {
        GaldeVia.Models.Contact contact;
        GaldeVia.ViewModels.ContactViewModel contactViewModel;
        public ContactDetailPage(GaldeVia.Models.Contact contact) {
            // code-behind parameter initialization.
            // store this value for later use.
            this.contact = contact;
            NavigationPage.SetHasNavigationBar(this, false);
            
            // initialize xaml.
            this.InitializeComponent();
            
            SetupViewModel(contact);
            
            this.BindingContext = contactViewModel;
        }
        
        private void SetupViewModel(GaldeVia.Models.Contact contact) {
            contactViewModel = new GaldeVia.ViewModels.ContactViewModel();
            contactViewModel.ImageSource = contact.ImageUrl;
            contactViewModel.FullName = contact.FullName;
            contactViewModel.CompanyName = contact.CompanyName;
            contactViewModel.ContactMethods = new System.Collections.ObjectModel.ObservableCollection<GaldeVia.ViewModels.ContactMethodViewModel>();
            
            if (!string.IsNullOrEmpty(contact.MobilePhone)) {
                contactViewModel.ContactMethods.Add(new GaldeVia.ViewModels.ContactMethodViewModel() {
                    ContactMethod = Models.Enums.ContactMethod.Mobile,
                    ContactDetail = contact.MobilePhone,
                    ContactLabel = "Mobile",
                    ImageSource = "ContactPhoneIcon.png"
                });
            }
            
            if (!string.IsNullOrEmpty(contact.WorkPhone)) {
                contactViewModel.ContactMethods.Add(new GaldeVia.ViewModels.ContactMethodViewModel() {
                    ContactMethod = Models.Enums.ContactMethod.Work,
                    ContactDetail = contact.WorkPhone,
                    ContactLabel = "Work",
                    ImageSource = "ContactPhoneIcon.png"
                });
            }
            
            if (!string.IsNullOrEmpty(contact.Email)) {
                contactViewModel.ContactMethods.Add(new GaldeVia.ViewModels.ContactMethodViewModel() {
                    ContactMethod = Models.Enums.ContactMethod.Email,
                    ContactDetail = contact.Email,
                    ContactLabel = "",
                    ImageSource = "ContactMailIcon.png"
                });
            }
            
            if (!string.IsNullOrEmpty(contact.Website)) {
                contactViewModel.ContactMethods.Add(new GaldeVia.ViewModels.ContactMethodViewModel() {
                    ContactMethod = Models.Enums.ContactMethod.Website,
                    ContactDetail = contact.Website,
                    ContactLabel = "",
                    ImageSource = "ContactWebsiteIcon.png"
                });
            }
            
            if (!string.IsNullOrEmpty(contact.Address)) {
                contactViewModel.ContactMethods.Add(new GaldeVia.ViewModels.ContactMethodViewModel() {
                    ContactMethod = Models.Enums.ContactMethod.Address,
                    ContactDetail = contact.Address,
                    ContactLabel = "",
                    ImageSource = "ContactLocationIcon.png"
                });
            }
        }
    }
}
