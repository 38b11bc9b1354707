/*
 * Code-behind for a PIN entry page: the flag constructor hides the navigation bar, binds a view
 * model built with the same flag and, for sign-up only, paints a gradient background.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using GaldeVia.ViewModels;
using XFGloss;

namespace GaldeVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EnterNewPinPage : ContentPage
    {
        /// <summary>
        /// Stays false when the parameterless constructor is used.
        /// </summary>
        private bool isSignupFlow;
        /// <summary>
        /// Only loads the controls; unlike the flag constructor, it neither binds a view model nor
        /// hides the navigation bar.
        /// </summary>
        public EnterNewPinPage()
        {
            InitializeComponent();
           
        }

        public EnterNewPinPage(bool isSignupFlow)
        {
            this.isSignupFlow = isSignupFlow;
            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();

            var vm = new EnterNewPinPageViewModel(isSignupFlow);
            BindingContext = vm;

            // Outside sign-up, the page keeps its default background.
            if (isSignupFlow)
            {
                // Set Gradient
                var gradient = new Gradient
                {
                    StartColor = Color.FromHex("#24B096"),
                    EndColor = Color.FromHex("#515997")

                };

                // Set background gradient to self
                ContentPageGloss.SetBackgroundGradient(this, gradient);
            }
        }

       

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }
    }
}
