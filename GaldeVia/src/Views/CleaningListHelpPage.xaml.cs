/*
 * Shows a help page with its navigation bar hidden and a CleaningListHelpPageViewModel as binding
 * context; its OK handler opens a new CleaningListGroupPage.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Microsoft.AppCenter.Analytics;
using GaldeVia.ViewModels;
using Plugin.Settings;
using Plugin.Settings.Abstractions;



namespace GaldeVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CleaningListHelpPage : ContentPage
	{

		public CleaningListHelpPage ()
		{
			
			NavigationPage.SetHasNavigationBar(this, false);
			InitializeComponent();
			BindingContext = new CleaningListHelpPageViewModel();


		}

		async void OkClicked(object sender, EventArgs args)
		{
			// PushAsync adds the group page on top, so this help page stays on the stack beneath
			// it.
			await Navigation.PushAsync(new CleaningListGroupPage());
		}



	}


}
