/*
 * Drives the change-of-address help page, whose button opens the profile page with true passed in;
 * IsBusy makes a second press during that push return early.
 */
using GaldeVia.Views;
using System.Windows.Input;
using Xamarin.Forms;

namespace GaldeVia.ViewModels
{
	class ChangeOfAddressHelpPageViewModel : BaseViewModel
	{
		public ICommand ButtonPressedCommand { get; set; }

		public ChangeOfAddressHelpPageViewModel()
		{
			ButtonPressedCommand = new Command(async () => await OnButtonPressedAsync(), () => !IsBusy);
		}

		async System.Threading.Tasks.Task OnButtonPressedAsync()
		{
			if (IsBusy)
			{
				return;
			}

			IsBusy = true;

			await Application.Current.MainPage.Navigation.PushAsync(new ProfilePage(true));

			IsBusy = false;
		}
	}
}
