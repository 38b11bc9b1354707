/*
 * Shows one cleaning list group on a page without a navigation bar, fills its gradient with the
 * group's background color, and binds the page to a view model built from that group.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GaldeVia.Views {

    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class CleaningListPage : global::Xamarin.Forms.ContentPage {

        private global::GaldeVia.ViewModels.CleaningListPageViewModel cleaningListPageViewModel;

        public CleaningListPage(GaldeVia.Models.CleaningListGroup cleaningListGroup) {
            NavigationPage.SetHasNavigationBar(this, false);
            // Must run before Gradient is touched, since it creates the elements defined in the
            // XAML markup.
            this.InitializeComponent();

            // Start and end get the same color, so the gradient draws as a solid fill.
            this.Gradient.StartColor = cleaningListGroup.BackgroundColor;
            this.Gradient.EndColor = cleaningListGroup.BackgroundColor;

            cleaningListPageViewModel = new ViewModels.CleaningListPageViewModel(cleaningListGroup);

            BindingContext = cleaningListPageViewModel;
        }
    }
}
