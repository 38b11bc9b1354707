using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GaldeVia.Views.ContentViews
{
    /// <summary>
    /// The bottom bar: Dashboard, Messages (with the unread count), Contacts and Settings. It has
    /// no view model of its own and binds to the page's, which derives from BaseViewModel.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NavigationBar : ContentView
    {
        public NavigationBar()
        {
            InitializeComponent();
        }
    }
}
