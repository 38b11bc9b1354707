/*
 * Builds this page from its compiled XAML with the navigation bar hidden, then binds it to a newly
 * created KeyReturnPageViewModel.
 */
using GaldeVia.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GaldeVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class KeyReturnPage
    {
        public KeyReturnPage()
        {
            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();
            BindingContext = new KeyReturnPageViewModel();
        }
    }
}
