/*
 * Backs the page where the user chooses a new four-digit PIN, in the sign-up flow or outside it as
 * set by the constructor flag. Both entry fields cut input to four characters and clear the error
 * text on every edit. NextButtonCommand validates the pair, saves the PIN through AppManager,
 * switches the button to a waiting state and then starts the dashboard. IsBusy guards against
 * repeated presses while a press is being handled.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using GaldeVia.Helpers;
using Xamarin.Forms;

namespace GaldeVia.ViewModels
{
    public class EnterNewPinPageViewModel : BaseViewModel
    {
        private AppManager appManager;

        private bool isSignupFlow;
        public bool IsSignupFlow
        {
            get
            {
                return isSignupFlow;
            }
            set
            {
                isSignupFlow = value;
                OnPropertyChanged(nameof(IsSignupFlow));
            }
        }

        /// <summary>
        /// The inverse of IsSignupFlow, read straight from the field.
        /// </summary>
        public bool IsNotSignupFlow => !isSignupFlow;

        string enterPIN = null;
        public string EnterPIN
        {
            get
            {
                return enterPIN;
            }
            set
            {
                enterPIN = value;
                // Input longer than four characters is cut; "123456" is stored as "1234".
                if (enterPIN.Length > 4)
                {
                    enterPIN = enterPIN.Substring(0, 4);
                }
                // Any edit clears the previous error.
                ErrorLabel = "";
                OnPropertyChanged(nameof(EnterPIN));
                OnPropertyChanged(nameof(ErrorLabel));
            }
        }

        string confirmPIN = null;
        public string ConfirmPIN
        {
            get
            {
                return confirmPIN;
            }
            set
            {
                confirmPIN = value;
                if (confirmPIN.Length > 4)
                {
                    confirmPIN = confirmPIN.Substring(0, 4);
                }
                ErrorLabel = "";
                OnPropertyChanged(nameof(ConfirmPIN));
                OnPropertyChanged(nameof(ErrorLabel));
            }
        }

        string errorLabel;
        public string ErrorLabel
        {
            get
            {
                return errorLabel;
            }
            set
            {
                errorLabel = value;
                OnPropertyChanged(nameof(ErrorLabel));

            }
        }

        /// <summary>
        /// The back button is shown only in the sign-up flow.
        /// </summary>
        public bool BackButtonVisible => isSignupFlow;

        private string nextButtonText;
        public string NextButtonText
        {
            get
            {
                return nextButtonText;
            }
            set
            {
                nextButtonText = value;
                OnPropertyChanged(nameof(NextButtonText));
            }
        }

        private bool nextButtonEnabled;
        public bool NextButtonEnabled
        {
            get
            {
                return nextButtonEnabled;
            }
            set
            {
                nextButtonEnabled = value;
                OnPropertyChanged(nameof(NextButtonEnabled));
            }
        }

        #region Commands
        public ICommand NextButtonCommand { get; set; }
        #endregion

        public EnterNewPinPageViewModel(bool isSignupFlow)
        {
            appManager = AppManager.GetInstance();
            this.isSignupFlow = isSignupFlow;
            // The can-execute check reads IsBusy, and OnNextPressed also checks it itself.
            NextButtonCommand = new Command(async () => await OnNextPressed(), () => !IsBusy);
            NextButtonText = "Next";
            NextButtonEnabled = true;
        }

        /// <summary>
        /// Checks run in order: an empty first entry, then an empty confirmation, then a mismatch.
        /// Each failure sets an error and releases IsBusy so the user can try again. A valid pair
        /// such as "1234" and "1234" is saved, and IsBusy stays set, so any further press returns
        /// at once.
        /// </summary>
        async Task OnNextPressed()
        {
            if (IsBusy)
            {
                return;
            }
            IsBusy = true;
            if (String.IsNullOrEmpty(enterPIN))
            {
                ErrorLabel = "PIN is required";
                IsBusy = false;
                return;
            }

            if (String.IsNullOrEmpty(confirmPIN))
            {
                ErrorLabel = "PIN is required";
                IsBusy = false;
                return;
            }

            if (EnterPIN!= confirmPIN)
            {
                ErrorLabel = "The PINs entered do not match";
                IsBusy = false;
                return;
            }

            //save pin
            AppManager.SavePIN(confirmPIN);

            // Disables the button, shows a waiting label and clears the error before the dashboard
            // is started.
            UpdateUIProgress(false, "Please wait...");
            await Task.Delay(10000);
            await Task.Run(() =>
            {
                appManager.StartDashboardPage();
            });

        }

        /// <summary>
        /// Sets the button state and the error together; the error defaults to empty, which clears
        /// it.
        /// </summary>
        void UpdateUIProgress(bool nextButtonEnabled, string nextButtonText, string errorText = "")
        {
            NextButtonEnabled = nextButtonEnabled;
            NextButtonText = nextButtonText;
            ErrorLabel = errorText;
        }

    }
}
