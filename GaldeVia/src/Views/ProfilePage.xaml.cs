/*
 * Shows a profile screen whose binding context is a ProfilePageViewModel built from the
 * constructor's flag. A search tap opens an address search page, and the address it reports is
 * copied into the view model's NewAddress. A clear tap resets NewAddress to an empty Address.
 */
using System;
using GaldeVia.Controls;
using GaldeVia.Extensions;
using GaldeVia.Helpers;
using GaldeVia.Models;
using GaldeVia.ViewModels;
using GaldeVia.Views.ContentViews;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FFImageLoading.Transformations;
using GaldeVia.CustomRenderers;
using Plugin.Calendars.Abstractions;

namespace GaldeVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProfilePage : ContentPage
    {
        ProfilePageViewModel profilePageViewModel;

        private AppManager appManager;

        public ProfilePage(bool isChangeOfAddress = false)
        {
            try
            {
                NavigationPage.SetHasNavigationBar(this, false);

                InitializeComponent();

                appManager = AppManager.GetInstance();

                // The field holds the view model because both tap handlers write to it after
                // construction.
                profilePageViewModel = new ProfilePageViewModel(isChangeOfAddress);
                BindingContext = profilePageViewModel;
            }
            catch (Exception)
            {
                throw;
            }
        }

        public async void OnSearchTappedAsync(object theSender, EventArgs theArgs)
        {
            AddressSearchPage page = new AddressSearchPage();

            page.AddressSelected += (sender, e) =>
            {
                try
                {
                    // The chosen Address arrives as the event sender, not in the event args, so a
                    // failed cast is logged instead of thrown.
                    Address address = (Address)sender;
                    profilePageViewModel.NewAddress = address;
                }
                catch (Exception ex)
                {
                    Debug.LogException(ex);
                }
            };

            page.AddressCancelled += (sender, e) =>
            {
            };

            // The page is pushed on the app's main page navigation stack, not this page's own.
            await Application.Current.MainPage.Navigation.PushAsync(page);
        }

        public void OnClearTapped(object theSender, EventArgs theArgs)
        {
            profilePageViewModel.NewAddress = new Address();
        }
    }
}
