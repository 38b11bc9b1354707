/*
 * Holds the state of one extra service row on the change-of-address identification page: whether
 * it is ticked, the number typed for it, and the error shown under it. The identification page
 * creates these rows, reads Ticked and MembershipNumber when its button is pressed, and writes
 * ErrorText on a ticked row whose number is missing.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace GaldeVia.ViewModels
{
	public class ChangeOfAddressGroupViewModel : BaseViewModel
	{
		public string membershipNumber;

		private bool ticked;
		/// <summary>
		/// Changing the tick clears this row's error, so a validation message disappears as soon as
		/// the user edits the row; TickboxImageSource is raised too because it is derived from
		/// ticked.
		/// </summary>
		public bool Ticked
		{
			get
			{
				return ticked;
			}
			set
			{
				ticked = value;

				ErrorText = "";

				OnPropertyChanged("Ticked");
				OnPropertyChanged("TickboxImageSource");
			}
		}

		public string TickboxImageSource
		{
			get
			{
				if (!ticked)
				{
					return "TickboxEmpty.png";
				}
				return "TickboxTicked.png";
			}
		}

		private string errorText;
		public string ErrorText
		{
			get
			{
				return errorText;
			}
			set
			{
				errorText = value;

				OnPropertyChanged("ErrorText");
				OnPropertyChanged("ErrorTextVisible");
			}
		}
		public bool ErrorTextVisible
		{
			get
			{
				return !string.IsNullOrEmpty(errorText);
			}
		}

		public string CompanyType { get; set; }
		public Models.ServiceProvider ServiceProvider { get; set; }

		public string MembershipNumberLabel { get; set; }

		public string MembershipNumber
		{
			get
			{
				return membershipNumber;
			}
			set
			{
				membershipNumber = value;

				ErrorText = "";

				OnPropertyChanged("MembershipNumber");
			}
		}

		public ICommand TickboxCommand { get; set; }

		public ChangeOfAddressGroupViewModel()
		{
			// The command only flips Ticked, so the setter's side effects run on every press.
			TickboxCommand = new Command(OnTickboxPressed, source => !IsBusy);
		}

		void OnTickboxPressed(object source)
		{
			Ticked = !Ticked;
		}
	}
}
