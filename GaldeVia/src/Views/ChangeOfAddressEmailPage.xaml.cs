/*
 * Shows a page, with its navigation bar hidden, whose XAML bindings draw on a view model built
 * from the supplied company view model.
 */
using GaldeVia.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GaldeVia.Views
{
    /// <summary> 
    /// Displays the generated change of address email
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChangeOfAddressEmailPage : ContentPage
    {
        public ChangeOfAddressEmailPage(CompanyViewModel companyViewModel)
        {
            NavigationPage.SetHasNavigationBar(this, false);

            InitializeComponent();

            // Each page instance wraps the given company view model in a new page view model,
            // which becomes the binding source.
            ChangeOfAddressEmailPageViewModel vm = new ChangeOfAddressEmailPageViewModel(companyViewModel);

            BindingContext = vm;
        }

        public void WebViewOnNavigating(object sender, WebNavigatingEventArgs e)
        {
        }
    }
}
