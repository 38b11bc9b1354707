/*
 * Turns taps on the settings menu list into actions: opening sub-pages, opening legal documents in
 * the browser, replaying the what's-new flow, and signing out with or without deleting settings.
 * Most actions first log a user activity through the AppManager singleton. The page's view model
 * is created once in the constructor, bound as its context, and asked to load messages each time
 * the page appears.
 */
using System;
using GaldeVia.Helpers;
using GaldeVia.Models;
using GaldeVia.Models.Enums;
using GaldeVia.ViewModels;
using GaldeVia.Views.ContentViews;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GaldeVia.Views
{    
	[XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsPage : ContentPage
    {
        /// <summary>
        /// Shared by the constructor, which binds it, and OnAppearing, which reloads its messages
        /// on every appearance.
        /// </summary>
        SettingsPageViewModel settingsViewModel;
        
        public SettingsPage ()
		{            
            // Called before InitializeComponent, so the navigation bar is already hidden when the
            // XAML content is built.
            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();                                     
            settingsViewModel = new SettingsPageViewModel();
            BindingContext = settingsViewModel; 

            // Clearing SelectedItem below raises ItemSelected again with null, so the null check
            // stops that second event from running a command; the clearing also lets the same row
            // be tapped again.
            MenuItemList.ItemSelected += (sender, e) =>
            {
                if (e.SelectedItem != null)
                {
                    // Get the selected item and execute the command.
                    var itemSelected = (string)e.SelectedItem;
                    // ExecuteMenuItem is async void and not awaited, so deselection runs as soon
                    // as the method reaches its first await.
                    ExecuteMenuItem(itemSelected);

                    // Deselect the element
                    ((ListView)sender).SelectedItem = null;
                }
            };
        }

        /// <summary>
        /// Executes a command from a menu option.
        /// </summary>
        /// <param name="itemSelected">The menu item to execute.</param>
        private async void ExecuteMenuItem(string itemSelected)
        {
            AppManager appManager = AppManager.GetInstance();

            // Matching ignores case: "Sign Out" becomes "SIGN OUT" and hits that case, while text
            // that matches no case does nothing.
            switch (itemSelected.ToUpper())
            {
                case "SETTINGS":
                    // Each logged action uses "Settings" as the section and the item's label as
                    // the detail.
                    AppManager.GetInstance().SaveUserActivity("Settings", ActivityActionType.SubsectionSelected, "Settings");
                    await Application.Current.MainPage.Navigation.PushAsync(new ApplicationSettingsPage());
                    
                    break;
                case "PROFILE":
                    AppManager.GetInstance().SaveUserActivity("Settings", ActivityActionType.SubsectionSelected, "Profile");
                    await Application.Current.MainPage.Navigation.PushAsync(new ProfilePage(false));                                        
                    break;
                case "TERMS OF USE":
                    AppManager.GetInstance().SaveUserActivity("Settings", ActivityActionType.SubsectionSelected, "Terms Of Use");
                    // Opens the document in the device's browser instead of pushing an in-app
                    // page.
                    Xamarin.Forms.Device.OpenUri(new Uri("https://legal.example/Legal/Legal.aspx?type=userinterfaceterms&logo=true&title=true"));                    
                    break;
                case "PRIVACY POLICY":
                    AppManager.GetInstance().SaveUserActivity("Settings", ActivityActionType.SubsectionSelected, "Privacy Policy");
                    Xamarin.Forms.Device.OpenUri(new Uri("https://legal.example/Legal/Legal.aspx?type=privacy&logo=true&title=true"));
                    break;
                case "CLEANING VIDEOS":
                    AppManager.GetInstance().SaveUserActivity("Settings", ActivityActionType.SubsectionSelected, "Cleaning Videos");
                    // Only the background colour is set, taken from the app's colour manager.
                    var cleaningGroup = new CleaningListGroup()
                    {
                        BackgroundColor = AppManager.GetInstance().ColorManager.CleaningColor
                    };
                    await Application.Current.MainPage.Navigation.PushAsync(new CleaningListVideosPage(cleaningGroup));
                    break;
                case "WHAT'S NEW":
                    // The preferences are saved and awaited before popping to root, so the reset
                    // value is stored before the page is left.
                    appManager.CurrentUser.LastWhatsNewVersionActioned = "";
                    await appManager.SaveUserPrefsAsync();
                    await this.Navigation.PopToRootAsync();
                    break;
                case "SIGN OUT":
					Debug.Log("Before save user");
                    AppManager.GetInstance().SaveUserActivity("Settings", ActivityActionType.SubsectionSelected, "Sign Out");
					Debug.Log("After save user");
                    Debug.Log("before signoutasync");
                    // Passing false signs out and keeps settings. InitialiseApplication runs only
                    // after sign-out has finished.
                    await appManager.SignOutAsync(false);
                    Debug.Log("before init app");
					appManager.InitialiseApplication();                    
                    break;
                case "SIGN OUT AND DELETE SETTINGS":
                    // Activity is logged and sign-out runs only on "Yes"; "No" leaves everything
                    // unchanged.
                    bool isYes = await DisplayAlert("WARNING", "Deleting your settings will remove selected companies, added companies, selected checklist items, and your profile.\n\nARE YOU SURE ?", "Yes", "No");
                    if(isYes)
                    {
                        AppManager.GetInstance().SaveUserActivity("Settings", ActivityActionType.SubsectionSelected, "Sign Out and Delete Settings");
                        await appManager.SignOutAsync(true);
					    appManager.InitialiseApplication();
                    }
                    break;
            }
        }

        /// <summary>
        /// The try/catch keeps a failing LoadMessagesAsync from throwing out of this async void
        /// override, and logs the exception instead.
        /// </summary>
        protected override async void OnAppearing()
        {
            try
            {
                base.OnAppearing();
                await settingsViewModel.LoadMessagesAsync();
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
            }
        }
    }
}
