/*
 * Shows a page for one program section with its navigation bar hidden, binds it to a view model
 * built for that section, and tints its gradient by section. Tapping OK pushes the section's own
 * page.
 */
using System;
using GaldeVia.Models.Enums;
using GaldeVia.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GaldeVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RecommendedCompanyPage : ContentPage
    {
        /// <summary>
        /// Kept from the constructor so OkClicked can pick the next page from it.
        /// </summary>
        private ProgramSection programSection;

        public RecommendedCompanyPage(ProgramSection programSection)
        {
            this.programSection = programSection;
            NavigationPage.SetHasNavigationBar(this, false);
            // Must run before the switch below, because Gradient comes from the XAML and is only
            // set once InitializeComponent has run.
            InitializeComponent();
            var viewModel = new RecommendedCompanyPageViewModel(programSection);
            BindingContext = viewModel;

            // Any other section keeps the gradient colors set in the XAML.
            switch (programSection)
            {
                case ProgramSection.Moving:
                    Gradient.StartColor = Color.FromHex("#BB5E60");
                    Gradient.EndColor = Color.FromHex("#B95E5F");
                    break;
                case ProgramSection.Prepare:
                    Gradient.StartColor = Color.FromHex("#85C8D0");
                    Gradient.EndColor = Color.FromHex("#90A3C2");
                    break;
            }

        }

        /// <summary>
        /// For any section besides Moving and Prepare, OK does nothing.
        /// </summary>
        private async void OkClicked(object sender, EventArgs args)
        {
            switch (programSection)
            {
                case ProgramSection.Moving:
                    await Navigation.PushAsync(new MovingPage());
                    break;
                case ProgramSection.Prepare:
                    await Navigation.PushAsync(new PreparePage());
                    break;
            }
        }
    }
}
