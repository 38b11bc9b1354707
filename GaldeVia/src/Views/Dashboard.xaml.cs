/*
 * Runs the dashboard page: the constructor builds and binds a view model, wires the what's-new
 * buttons, and subscribes to a "RefreshDashboard" message that rebuilds the view model on the main
 * thread and asks for stacked pages to be popped. Each time the page appears, messages load and
 * ShowWhatsNew runs, sliding in a panel and dimming the page when the user's last actioned version
 * differs from VersionName. Either button hides the panel, restores the page and saves the current
 * version, so the panel stays away until the version changes.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using GaldeVia.Controls;
using GaldeVia.Helpers;
using Debug = GaldeVia.Helpers.Debug;
using GaldeVia.ViewModels;

namespace GaldeVia.Views
{

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Dashboard : ContentPage
    {

        /// <summary>
        /// Shared singleton that supplies CurrentUser, VersionName and saving of user prefs, and is
        /// the sender for page-popping messages.
        /// </summary>
        AppManager appManager;

        /// <summary>
        /// Replaced on every refresh message, so OnAppearing works with whichever instance is
        /// current.
        /// </summary>
        DashboardViewModel dashboardViewModel;



        public Dashboard()
        {
            try
            {
                NavigationPage.SetHasNavigationBar(this, false);

                InitializeComponent();


                appManager = AppManager.GetInstance();

                // Registered with appManager as the subscriber object; the handler only reacts to
                // this message when it is sent by an AppManager.
                MessagingCenter.Subscribe<AppManager>(appManager, "RefreshDashboard", (sender) =>
                {
                    // The rebuild touches bindings and the page stack, so it is marshalled onto
                    // the UI thread.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                                                                
                        Debug.Log("Dashboard - initialise categories start");
                        dashboardViewModel = new DashboardViewModel();
                        dashboardViewModel.InitialiseCategories();
                        // Each new view model needs the handler again, or its navigation changes
                        // would no longer bring up the panel.
                        dashboardViewModel.NavigationChanged += async (source, args) =>
                        {
                            await ShowWhatsNew(source, args);
                        };

                        BindingContext = dashboardViewModel;

                        Debug.Log("Dashboard - initialise categories finish");

                        // Pop any pages on top of Dashboard
                        if (!AppManager.PageExists(typeof(ChangeOfAddressEmailPage)))
                        {
                            // Nothing is popped while ChangeOfAddressEmailPage is on the stack;
                            // otherwise one page is popped if CompanyAddPage exists, two if not.
                            if (AppManager.PageExists(typeof(CompanyAddPage)))
                            {
                                MessagingCenter.Send(appManager, "PopPages", 1);
                            }
                            else
                            {
                                System.Threading.Thread.Sleep(100); // Add a delay to prevent 'pop' being called before 'push' completed
                                MessagingCenter.Send(appManager, "PopPages", 2);
                            }
                        }
                    });
                });


                // Show Move Me Out Dashboard for the current user
                dashboardViewModel = new DashboardViewModel();
                dashboardViewModel.InitialiseCategories();


                // Show whats new popup


                dashboardViewModel.NavigationChanged += async (sender, args) =>
                {
                    await ShowWhatsNew(sender, args);
                };

                tellMeMoreButton.Pressed += async (sender, args) =>
                {
                    try
                    {
                        whatsNew.IsVisible = false;
                        pageStackLayout.IsEnabled = true;

                        // A zero duration snaps opacity back from the 0.5 that ShowWhatsNew faded
                        // to.
                        await pageStackLayout.FadeTo(1, 0);

                        // Storing VersionName makes the check in ShowWhatsNew fail until the app's
                        // version changes.
                        appManager.CurrentUser.LastWhatsNewVersionActioned = appManager.VersionName;
                        await appManager.SaveUserPrefsAsync();

                        Device.OpenUri(new Uri("https://youtu.be/j_4DYkBKgQU"));
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                };

                dismissButton.Pressed += async (sender, args) =>
                {
                    try
                    {
                        whatsNew.IsVisible = false;
                        pageStackLayout.IsEnabled = true;

                        await pageStackLayout.FadeTo(1, 0);

                        appManager.CurrentUser.LastWhatsNewVersionActioned = appManager.VersionName;
                        await appManager.SaveUserPrefsAsync();
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                };


                BindingContext = dashboardViewModel;
            }
            catch (Exception e)
            {
                // A failure is logged, not thrown, so any setup after the failing step is skipped.
                Debug.LogException(e);
            }
        }



        /// <summary>
        /// Being async void, nothing can await this, so failures are caught and logged here.
        /// </summary>
        async protected override void OnAppearing()
        {

            try
            {
                base.OnAppearing();

                await dashboardViewModel.LoadMessagesAsync();

                await ShowWhatsNew(null, null);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        private async Task ShowWhatsNew(object sender, EventArgs eventArgs)
        {
            // Any mismatch shows the panel, including a stored value that was never set.
            if (appManager.CurrentUser.LastWhatsNewVersionActioned != appManager.VersionName)
            {
                whatsNew.IsVisible = false;
                // Moves the hidden panel 500 units down over 250 ms, so it starts offscreen.
                await whatsNew.TranslateTo(0, 500, 250);

                whatsNew.IsVisible = true;

                // Dims the page to half opacity and springs the panel back to its resting
                // position, both over one second in parallel.
                await Task.WhenAll(pageStackLayout.FadeTo(0.5, 1000), whatsNew.TranslateTo(0, 0, 1000, Easing.SpringOut));

                // The page stays disabled until one of the two buttons enables it again.
                pageStackLayout.IsEnabled = false;

            }
        }
    }
}
