/*
 * Lets the user confirm or remove a booking of a company within a program section. The
 * two-argument constructor builds the view model, binds the page to it and attaches both button
 * handlers. Confirm first settles which calendar to use when calendar adding is on, then always
 * creates the booking. Remove may ask whether to delete the company too, then removes the booking.
 */
using System;
using GaldeVia.Models.Enums;
using GaldeVia.ViewModels;
using Plugin.Calendars;
using Plugin.Calendars.Abstractions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GaldeVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CompanyBookPage : ContentPage
    {
        /// <summary>
        /// Set only by the two-argument constructor. Both handlers read it.
        /// </summary>
        CompanyBookPageViewModel companyBookPageViewModel;

        /// <summary>
        /// Sets no binding context and attaches no button handlers.
        /// </summary>
        public CompanyBookPage()
        {
            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();
        }

        public CompanyBookPage(CompanyViewModel companyViewModel, ProgramSection programSection)
        {
            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();

            companyBookPageViewModel = new CompanyBookPageViewModel(companyViewModel, programSection);
            BindingContext = companyBookPageViewModel;

            ConfirmButton.Pressed += ConfirmButton_PressedAsync;
            RemoveButton.Pressed += RemoveButton_PressedAsync;
        }

        async void ConfirmButton_PressedAsync(object sender, EventArgs e)
        {
            if (companyBookPageViewModel.AddToCalendar)
            {
                // With no calendars, the alert is shown and the booking is still created below.
                if(companyBookPageViewModel.CalendarNames.Length == 0)
                {
                    await DisplayAlert("Calendar", "No calendars are currently available", "OK");
                }
                else if(companyBookPageViewModel.CalendarNames.Length == 1)
                {
                    companyBookPageViewModel.SelectedCalendarName = companyBookPageViewModel.CalendarNames[0];
                }
                else
                {
                    // On Cancel or dismissal, SelectedCalendarName keeps its earlier value, yet
                    // the booking still goes ahead.
                    var selectedCalendarAction = await DisplayActionSheet("Select Calendar to add to:", "Cancel", null, companyBookPageViewModel.CalendarNames);
                    if (!string.IsNullOrEmpty(selectedCalendarAction) && selectedCalendarAction != "Cancel")
                    {
                        companyBookPageViewModel.SelectedCalendarName = selectedCalendarAction;
                    }
                }
            }
            await companyBookPageViewModel.CreateBookingAsync();
        }

		async void RemoveButton_PressedAsync(object sender, EventArgs e)
        {
			bool deleteCompany = false;

            // Deletion is offered only for user-created providers. Otherwise false is passed.
            if (companyBookPageViewModel.ServiceProvider.IsUserCreated)
            {
                deleteCompany = await DisplayAlert("Delete Company ?", $"Would you like to delete\n'{companyBookPageViewModel.CompanyName}'\nfrom your company list ?", "Yes", "No");
            }

            await companyBookPageViewModel.RemoveBookingAsync(deleteCompany);
		}
	}
}
