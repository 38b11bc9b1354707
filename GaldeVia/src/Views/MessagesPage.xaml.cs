using GaldeVia.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GaldeVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MessagesPage : ContentPage
    {
        private MessagesPageViewModel messagesPageViewModel;

        public MessagesPage()
        {
            // The XAML draws its own header with a back arrow and title.
            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();

            messagesPageViewModel = new MessagesPageViewModel();
            BindingContext = messagesPageViewModel;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Fetches the messages each time the page shows, so a message read on the detail page
            // loses its unread dot and the badge its count on return.
            messagesPageViewModel.UpdateViewAsync();
        }
    }
}
