/*
 * Sets up a help page that shows no navigation bar, loads its compiled XAML layout, and binds the
 * page to a new view model.
 */
using GaldeVia.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GaldeVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChangeOfAddressHelpPage : ContentPage
    {
        public ChangeOfAddressHelpPage()
        {
            NavigationPage.SetHasNavigationBar(this, false);

            InitializeComponent();

            var vm = new ChangeOfAddressHelpPageViewModel();
            BindingContext = vm;
        }
    }
}
