using GaldeVia.Models;
using GaldeVia.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GaldeVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CleaningListVideosPage : ContentPage
    {
        /// <summary>
        /// Shows the videos of the group's cleaning category, or all videos for a group with the
        /// Default category.
        /// </summary>
        public CleaningListVideosPage(CleaningListGroup cleaningListGroup)
        {
            // The XAML draws its own header with a back arrow and title.
            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();
            BindingContext = new CleaningListVideosPageViewModel(cleaningListGroup);
        }
    }
}
