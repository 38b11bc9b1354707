/*
 * Sets up a page with no navigation bar that lists four kinds of moving help, each pairing a label
 * with a company type, and binds it to a MovingPageViewModel. Each time the page appears it loads
 * messages, then removes a RecommendedCompanyPage sitting directly beneath it in the navigation
 * stack.
 */
using System;
using System.Collections.ObjectModel;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using XFGloss;

using GaldeVia.Models;
using GaldeVia.ViewModels;
using GaldeVia.Helpers;

namespace GaldeVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MovingPage : ContentPage
    {
        private MovingPageViewModel movingPageViewModel;
        private AppManager appManager;

        public MovingPage()
        {
            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();
            appManager = AppManager.GetInstance();
            movingPageViewModel = new MovingPageViewModel();
            // Items is filled before BindingContext is set, so bindings first read a populated
            // collection.
            SetupViewModel();
            BindingContext = movingPageViewModel;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            await movingPageViewModel.LoadMessagesAsync();

            // The count guard keeps index Count - 2 valid: with three pages, index 1 is the page
            // just below this one.
            if (Navigation.NavigationStack.Count >= 2)
            {
                var possibleRecommendedCompanyPage = Navigation.NavigationStack[Navigation.NavigationStack.Count - 2];
                // The match is by type name string, so renaming that class silently stops its
                // removal.
                if (possibleRecommendedCompanyPage.GetType().Name == "RecommendedCompanyPage")
                {
                    Navigation.RemovePage(possibleRecommendedCompanyPage);
                }
            }
        }

        private void SetupViewModel()
        {
            // Each call replaces Items with a new collection of four entries, added in display
            // order.
            movingPageViewModel.Items = new ObservableCollection<CompanyTypeItem>();

            movingPageViewModel.Items.Add(new CompanyTypeItem()
            {
                Description = "Find a removalist",
                CompanyType = Models.Enums.CompanyType.Removalist
            });

            movingPageViewModel.Items.Add(new CompanyTypeItem()
            {
                Description = "Find some boxes and packaging",
                CompanyType = Models.Enums.CompanyType.Boxes
            });

            movingPageViewModel.Items.Add(new CompanyTypeItem()
            {
                Description = "Hire a vehicle",
                CompanyType = Models.Enums.CompanyType.Vehicle
            });

            movingPageViewModel.Items.Add(new CompanyTypeItem()
            {
                Description = "Hire a trailer",
                CompanyType = Models.Enums.CompanyType.Trailer
            });
        }
    }
}
