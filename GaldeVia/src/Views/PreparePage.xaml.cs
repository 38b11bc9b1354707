using GaldeVia.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GaldeVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PreparePage : ContentPage
    {
        private PreparePageViewModel preparePageViewModel;

        public PreparePage()
        {
            // The XAML draws its own title and back arrow, so the bar is hidden.
            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();

            // A tapped row sets SelectedItem, and the view model opens the list for it.
            preparePageViewModel = new PreparePageViewModel();
            BindingContext = preparePageViewModel;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // As on MovingPage: when the recommended-company page opened this one, it is taken
            // out of the stack so Back returns to the dashboard.
            if (Navigation.NavigationStack.Count >= 2)
            {
                var pageBeneath = Navigation.NavigationStack[Navigation.NavigationStack.Count - 2];
                if (pageBeneath.GetType().Name == nameof(RecommendedCompanyPage))
                {
                    Navigation.RemovePage(pageBeneath);
                }
            }
        }
    }
}
