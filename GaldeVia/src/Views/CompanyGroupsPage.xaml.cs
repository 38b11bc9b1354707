/*
 * Shows a page whose view model is built from a ProgramSection. Each time it appears, it loads
 * messages, plays a heart animation on an icon, removes a ChangeOfAddressLeadinPage sitting just
 * below it in the navigation stack, then refreshes contacted services.
 */
using System;
using GaldeVia.Models.Enums;
using GaldeVia.ViewModels;
using Xamanimation;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GaldeVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CompanyGroupsPage : ContentPage
    {
        private CompanyGroupsPageViewModel companyGroupsPageViewModel;

        public CompanyGroupsPage()
        {
            InitializeComponent();
        }

        public CompanyGroupsPage(ProgramSection programSection)
        {
            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();

            companyGroupsPageViewModel = new CompanyGroupsPageViewModel(programSection);
            BindingContext = companyGroupsPageViewModel;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            await companyGroupsPageViewModel.LoadMessagesAsync();
            await contactedIcon.Animate(new HeartAnimation());

            // At least two pages are needed for index Count - 2; with three pages, index 1 is the
            // page directly beneath this one.
            if (Navigation.NavigationStack.Count >= 2)
            {
                var nextToLastPage = Navigation.NavigationStack[Navigation.NavigationStack.Count - 2];

                if (nextToLastPage.GetType().Name == nameof(ChangeOfAddressLeadinPage))
                {
                    // Back navigation from here then skips the lead-in page.
                    Navigation.RemovePage(nextToLastPage);
                }
            }

            // Runs only after the message load and the animation have both finished.
            companyGroupsPageViewModel.UpdateContactedServices();
        }
    }
}
