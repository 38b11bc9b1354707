using System;
using DurianCode.PlacesSearchBar;
using GaldeVia.Helpers;
using GaldeVia.Models;
using GaldeVia.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GaldeVia.Views
{
    /// <summary>
    /// Address search: typing in the places search bar lists the matching addresses. Choosing one
    /// raises AddressSelected with the chosen Address as the sender; Cancel raises
    /// AddressCancelled. Either way the page then pops itself.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddressSearchPage : ContentPage
    {
        public event EventHandler AddressSelected;
        public event EventHandler AddressCancelled;

        public AddressSearchPage()
        {
            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();
            BindingContext = new AddressSearchPageViewModel();

            // The bar searches as the text changes and hands back the predictions on the main
            // thread; an empty list clears the results.
            searchBar.PlacesRetrieved += (sender, predictions) => predictionList.ItemsSource = predictions;
            predictionList.ItemSelected += OnPredictionSelected;
        }

        private async void OnPredictionSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Clearing the selection below raises ItemSelected again with null.
            var prediction = e.SelectedItem as AutoCompletePrediction;
            if (prediction == null)
            {
                return;
            }

            predictionList.SelectedItem = null;

            try
            {
                // The place details give the address parts; a failed look-up is logged and the
                // page stays open so another address can be chosen.
                Place place = await PlacesSearchBar.GetPlace(prediction.Place_ID);
                AddressSelected?.Invoke(new Address(place), EventArgs.Empty);
                await Navigation.PopAsync();
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
            }
        }

        private async void OnCancelClicked(object sender, EventArgs e)
        {
            AddressCancelled?.Invoke(this, EventArgs.Empty);
            await Navigation.PopAsync();
        }
    }
}
