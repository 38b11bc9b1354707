/*
 * Backs the profile form, used either for plain profile edits or as a step in the
 * change-of-address flow, as chosen by the constructor flag. Fields load from AppManager's current
 * user. Each required field has an error-text property whose setter also raises the matching
 * visibility property. The button command validates only in change-of-address mode. SaveProfile
 * writes the values back to the current user and saves preferences, then either pops back or moves
 * on to the change-of-address email page.
 */
using System;
using System.Windows.Input;
using GaldeVia.Helpers;
using GaldeVia.Models;
using GaldeVia.Models.Enums;
using GaldeVia.Views;
using Xamarin.Forms;

namespace GaldeVia.ViewModels
{
    public class ProfilePageViewModel : BaseViewModel
    {
        private AppManager appManager;
        private bool isChangeOfAddress;

        private DateTime? dateOfBirth;
        private string dateOfBirthErrorText;

        private Address newAddress;
        private string newAddressErrorText;

        private DateTime? moveInDate;
        private string moveInDateErrorText;

        private string emailErrorText;

        private string buttonLabel;

        public string FirstName { get; set; }
        public string LastName { get; set; }
        /// <summary>
        /// A non-null date clears the stored error text directly, without going through the
        /// DateOfBirthErrorText setter, and then raises the error-text change.
        /// </summary>
        public DateTime? DateOfBirth { 
            get => dateOfBirth;
            set
            {
                dateOfBirth = value;
                OnPropertyChanged(nameof(DateOfBirth));
                if (dateOfBirth != null )
                {
                    dateOfBirthErrorText = "";
                }
                OnPropertyChanged(nameof(DateOfBirthErrorText));
            }
        }
        public string DateOfBirthErrorText
        {
            get => dateOfBirthErrorText;
            set
            {
                dateOfBirthErrorText = value;
                OnPropertyChanged(nameof(DateOfBirthErrorText));
                OnPropertyChanged(nameof(DateOfBirthErrorTextVisible));
            }
        }

        /// <summary>
        /// True only when there is error text, so both null and "" hide the message.
        /// </summary>
        public bool DateOfBirthErrorTextVisible
        {
            get
            {
                return !string.IsNullOrEmpty(dateOfBirthErrorText);
            }
        }

        /// <summary>
        /// Any assignment, including null, clears the address error before raising both change
        /// notifications.
        /// </summary>
        public Address NewAddress
        {
            get => newAddress;
            set
            {
                newAddress = value;
                newAddressErrorText = "";
                OnPropertyChanged(nameof(NewAddress));
                OnPropertyChanged(nameof(NewAddressErrorText));
            }
        }

        public string NewAddressErrorText
        {
            get => newAddressErrorText;
            set
            {
                newAddressErrorText = value;
                OnPropertyChanged(nameof(NewAddressErrorText));
                OnPropertyChanged(nameof(NewAddressErrorTextVisible));
            }
        }

        public bool NewAddressErrorTextVisible
        {
            get
            {
                return !string.IsNullOrEmpty(newAddressErrorText);
            }
        }

        /// <summary>
        /// Follows the same pattern as DateOfBirth: a non-null date clears the stored error text.
        /// </summary>
        public DateTime? MoveInDate
        {
            get => moveInDate;
            set
            {
                moveInDate = value;
                OnPropertyChanged(nameof(MoveInDate));
                if (moveInDate != null)
                {
                    moveInDateErrorText = "";
                }
                OnPropertyChanged(nameof(MoveInDateErrorText));
            }
        }

        public string MoveInDateErrorText
        {
            get => moveInDateErrorText;
            set
            {
                moveInDateErrorText = value;
                OnPropertyChanged(nameof(MoveInDateErrorText));
                OnPropertyChanged(nameof(MoveInDateErrorTextVisible));
            }
        }

        public bool MoveInDateErrorTextVisible
        {
            get
            {
                return !string.IsNullOrEmpty(moveInDateErrorText);
            }
        }

        public string Phone { get; set; }
        public string Email { get; set; }
        public string EmailErrorText
        {
            get => emailErrorText;
            set
            {
                emailErrorText = value;
                OnPropertyChanged(nameof(EmailErrorText));
                OnPropertyChanged(nameof(EmailErrorTextVisible));
            }
        }

        public bool EmailErrorTextVisible
        {
            get
            {
                return !string.IsNullOrEmpty(EmailErrorText);
            }
        }

        public string ButtonLabel
        {
            get => buttonLabel;
            set
            {
                buttonLabel = value;
                OnPropertyChanged(nameof(ButtonLabel));
            }
        }

        public ICommand ButtonPressedCommand { get; set; }

        public ProfilePageViewModel(bool isChangeOfAddress = false)
        {
            this.isChangeOfAddress = isChangeOfAddress;
            InitialiseViewModel(isChangeOfAddress: isChangeOfAddress);       
        }

        private void InitialiseViewModel(bool isChangeOfAddress)
        {
            Title = "Profile";

            ButtonLabel = isChangeOfAddress == true ? "Continue" : "Save";
            appManager = AppManager.GetInstance();
            FirstName = appManager.CurrentUser.FirstName;
            LastName = appManager.CurrentUser.LastName;
            // A missing or MinValue birth date on the user record is replaced by today's date.
            // This means the change-of-address check on DateOfBirth passes for a user who never
            // set one.
            DateOfBirth = appManager.CurrentUser.DateOfBirth == null || appManager.CurrentUser.DateOfBirth == DateTime.MinValue ? 
                          DateTime.Now : appManager.CurrentUser.DateOfBirth;
            // These assignments go through the property setters, which raise change notifications.
            // They also clear the address error and, for non-null dates, the date error.
            NewAddress = appManager.CurrentUser.NewAddress;
            MoveInDate = appManager.CurrentUser.MoveInDate;
            Phone = appManager.CurrentUser.Mobile;
            Email = appManager.CurrentUser.Email;
            
            ButtonPressedCommand = new Command(OnButtonPressed);
        }

        /// <summary>
        /// Acts only when the command parameter is the string "Save".
        /// </summary>
        public async void OnButtonPressed(object source)
        {
            // In change-of-address mode all four checks run, so every missing field gets its
            // message at once rather than stopping at the first. Plain profile edits save without
            // validation.
            if ((string)source == "Save")
            {
                bool validationSuccess = true;

                if (isChangeOfAddress)
                {
                    // MinValue counts as missing, since it is the value a DateTime holds when it
                    // was never set.
                    if (DateOfBirth == null || DateOfBirth == DateTime.MinValue)
                    {
                        DateOfBirthErrorText = "Date of Birth is required for change of address";
                        validationSuccess = false;
                    }

                    // The null-conditional covers both a null address and one with no FullAddress.
                    if (string.IsNullOrEmpty(newAddress?.FullAddress))
                    {
                        NewAddressErrorText = "New address is required for change of address";
                        validationSuccess = false;
                    }

                    if (MoveInDate == null || MoveInDate == DateTime.MinValue)
                    {
                        MoveInDateErrorText = "Move In Date is required for change of address";
                        validationSuccess = false;
                    }

                    if (string.IsNullOrEmpty(Email))
                    {
                        EmailErrorText = "Email is required for change of address";
                        validationSuccess = false;
                    }
                }

                if (validationSuccess)
                {
                    await SaveProfile();
                }
            }
        }

        /// <summary>
        /// Only date of birth, new address, move-in date and email are written back; name and phone
        /// are loaded but not saved here.
        /// </summary>
        public async System.Threading.Tasks.Task SaveProfile()
        {
            appManager.SaveUserActivity(ProgramSection.Settings.ToString(), ActivityActionType.Miscellaneous, "Profile Saved");

            appManager.CurrentUser.DateOfBirth = DateOfBirth;
            appManager.CurrentUser.NewAddress = NewAddress;
            appManager.CurrentUser.MoveInDate = MoveInDate;
            appManager.CurrentUser.Email = Email;
            await appManager.SaveUserPrefsAsync();

            // Plain edits return to the previous page. Change-of-address mode instead bumps
            // CoAHelpPageShownCount and saves preferences a second time. It then pushes the email
            // page with the company view model held in AppManager's change-of-address data.
            if (!isChangeOfAddress)
            {
                await Application.Current.MainPage.Navigation.PopAsync();
            }
            else
            {
                appManager.CurrentUser.CoAHelpPageShownCount += 1;
                await appManager.SaveUserPrefsAsync();

                await Application.Current.MainPage.Navigation.PushAsync(new ChangeOfAddressEmailPage(appManager.ChangeOfAddressEmailData.CompanyViewModel));
            }
        }
    }
}
