using System;
using GaldeVia.Helpers;
using GaldeVia.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GaldeVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContactsPage : ContentPage
    {
        private ContactsPageViewModel contactsPageViewModel;

        public ContactsPage()
        {
            // The XAML draws its own header with a back arrow, title and search bar.
            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();

            // A tapped contact sets SelectedItem, and the view model opens its detail page.
            contactsPageViewModel = new ContactsPageViewModel();
            BindingContext = contactsPageViewModel;
        }

        protected override async void OnAppearing()
        {
            try
            {
                base.OnAppearing();

                // Fills the unread badge of the bottom bar.
                await contactsPageViewModel.LoadMessagesAsync();
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
            }
        }
    }
}
