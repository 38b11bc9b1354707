using GaldeVia.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GaldeVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChangeOfAddressLeadinPage : ContentPage
    {
        public ChangeOfAddressLeadinPage()
        {
            // The XAML draws its own header with a back arrow and title.
            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();

            // Continue opens the change-of-address company groups, which take this page out of
            // the stack.
            BindingContext = new ChangeOfAddressLeadinPageViewModel();
        }
    }
}
