/*
 * Drives the change-of-address lead-in page, whose button opens the company groups page for the
 * ChangeAddress section; IsBusy makes a second press during the push return without pushing again.
 */
using GaldeVia.Models.Enums;
using GaldeVia.Views;
using System.Windows.Input;
using Xamarin.Forms;

namespace GaldeVia.ViewModels
{
	class ChangeOfAddressLeadinPageViewModel : BaseViewModel
	{
		public ICommand ButtonPressedCommand { get; set; }

		public ChangeOfAddressLeadinPageViewModel()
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

			await Application.Current.MainPage.Navigation.PushAsync(new CompanyGroupsPage(ProgramSection.ChangeAddress));

			IsBusy = false;
		}
	}
}
