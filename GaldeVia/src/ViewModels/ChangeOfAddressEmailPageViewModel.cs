/*
 * Prepares and sends a change-of-address email to a chosen company for the user. The constructor
 * copies display details from the CompanyViewModel, ticks the send-copy box and requests the email
 * HTML preview, which arrives later through a callback into EmailHtml. Pressing the button logs
 * the action, records a booking for each service provider in the shared change-of-address data,
 * starts the send request and returns to CompanyListPage without waiting on the send callbacks.
 * Both requests take the same ordered arguments built from the company, the current user, the
 * current bond and the new address; the send also passes the copy flag.
 */
using System;
using System.Linq;
using System.Windows.Input;

using GaldeVia.Helpers;
using GaldeVia.Models;
using GaldeVia.Models.Enums;
using GaldeVia.Views;
using Xamarin.Forms;
using System.Threading.Tasks;

namespace GaldeVia.ViewModels
{
    public class ChangeOfAddressEmailPageViewModel : BaseViewModel
    {
        AppManager appManager;
        /// <summary>
        /// Kept for the lifetime of the page; both requests and the activity records read its name,
        /// type and service provider.
        /// </summary>
        CompanyViewModel companyViewModel;

        private bool sendCopy;
        public bool SendCopy
        {
            get
            {
                return sendCopy;
            }
            set
            {
                sendCopy = value;
                OnPropertyChanged("SendCopy");
                // The image property is notified alongside the flag so the tickbox redraws
                // whenever the flag changes.
                OnPropertyChanged("SendCopyTickboxImageSource");
            }
        }

        public Color SectionColor { get; set; }
        public string LogoUrl { get; set; }
        public string CompanyName { get; set; }
        public string HiredText { get; set; }

        public string SendCopyTickboxImageSource
        {
            get
            {
                if (!sendCopy)
                {
                    return "TickboxEmpty.png";
                }
                return "TickboxTicked.png";
            }
        }
        public ICommand SendCopyCommand { get; set; }
        private string emailHtml;

        public string EmailHtml
        {
            get
            {
                return emailHtml;
            }
            set
            {
                emailHtml = value;
                OnPropertyChanged("EmailHtml");
            }
        }

        public ICommand ButtonPressedCommand { get; set; }

        public ChangeOfAddressEmailPageViewModel(CompanyViewModel companyViewModel)
        {
            appManager = AppManager.GetInstance();

            // The command wraps an async lambda and does not wait for it; OnButtonPressed's own
            // IsBusy check blocks a second press once work has started.
            ButtonPressedCommand = new Command(async () =>
            {
                await OnButtonPressed();
            }, () =>
            {
                return !IsBusy;
            });

            SendCopyCommand = new Command(OnSendCopyPressed, (source) =>
            {
                return !IsBusy;
            });

            this.companyViewModel = companyViewModel;
            LogoUrl = companyViewModel.LogoUrl;
            CompanyName = companyViewModel.Name;
            // The section colour comes from the company type through the shared colour manager.
            SectionColor = appManager.ColorManager.GetCompanyTypeColor(companyViewModel.CompanyType);
            // Defaults to sending the user a copy; it is set through the property so the tickbox
            // image matches.
            SendCopy = true;
            
            // Started last, after the company fields it reads are set; its result arrives through
            // a callback.
            GetEmailHTML();
        }
        private void OnSendCopyPressed(object source)
        {
            // Toggles through the property so the tickbox image follows the flag.
            SendCopy = !SendCopy;
        }
        private async Task OnButtonPressed()
        {
            // Guards against repeated presses; IsBusy is set before any other work starts.
            if (IsBusy) { return; }
            IsBusy = true;
            appManager.LogAction("ChangeOfAddressEMailPage.SendEmail", "Click", "User clicked Send Email " 
                + companyViewModel.ServiceProvider.Name + " in section " + ProgramSection.ChangeAddress);
            // Bookings are written before the email request is made, so they stand whatever the
            // outcome of the send.
            CreateBookings();
            SendEmail();
            // SendEmail is not awaited; the page is popped as soon as it returns.
            await AppManager.PopToPageAsync(typeof(CompanyListPage));
        }

        private void GetEmailHTML()
        {
            try
            {
                var apiManager = appManager.ApiManager;

                // Dates are formatted as day, full month name and year, and a missing date is
                // passed as null. Each list is joined with commas, so labels "A" and "B" become
                // "A,B". On success EmailHtml is set, and its change notification lets the view
                // show the preview; errors are only logged and EmailHtml is left unchanged.
                apiManager.HttpGet(ApiManager.AccountApiEndpoint.GetCoAEmailHtml, (result) =>
                {
                    EmailHtml = result;
                    // Records an action naming the provider's email address as soon as the preview
                    // HTML arrives.
                    appManager.LogAction("ChangeOfAddressEMailPage.GetEmailHTML", "Email", "Change of address email sent to: " + companyViewModel.ServiceProvider.Email);
                }, (error) =>
                {
                    Debug.LogError("GaldeVia.ViewModels.ChangeOfAddressEmailPageViewModel.GetEmailHTML: " + error);
                },
                companyViewModel.Name,
                companyViewModel.ServiceProvider.Email,
                appManager.CurrentUser.FirstName + " " + appManager.CurrentUser.LastName,
                appManager.CurrentBond.PropertyAddressShort,
                appManager.CurrentBond.PropertySuburb,
                appManager.CurrentBond.PropertyState,
                appManager.CurrentBond.PropertyPostcode,
                appManager.CurrentUser.NewAddress.ShortAddress,
                appManager.CurrentUser.NewAddress.Suburb,
                appManager.CurrentUser.NewAddress.State,
                appManager.CurrentUser.NewAddress.PostCode,
                appManager.CurrentUser.MoveInDate?.ToString("d MMMM yyyy"),
                string.Join(",", appManager.ChangeOfAddressEmailData.CompanyTypes.ToArray()),
                string.Join(",", appManager.ChangeOfAddressEmailData.MembershipNumberLabels.ToArray()),
                string.Join(",", appManager.ChangeOfAddressEmailData.MembershipNumbers.ToArray()),
                appManager.CurrentUser.DateOfBirth?.ToString("d MMMM yyyy"),
                appManager.CurrentUser.Email,
                appManager.CurrentUser.Mobile);
            }
            catch (Exception exe)
            {
                // An exception while building the arguments, such as a missing new address or
                // bond, is logged and no preview is requested.
                Debug.LogException(exe);
            }
        }
        private void SendEmail()
        {
            try
            {
                var apiManager = appManager.ApiManager;

                // Arguments match GetEmailHTML's in order, with sendCopy appended as "True" or
                // "False".
                apiManager.HttpPost(ApiManager.AccountApiEndpoint.SendCoAEmail, (result) =>
                {
                    // A local council gets one activity record for itself, whose note lists every
                    // requested service; other company types get one record per service provider
                    // in the shared data.
                    if (companyViewModel.CompanyType == CompanyType.LocalCouncil)
                    {
                        appManager.SaveUserActivity(
                            ProgramSection.ChangeAddress.ToString(),
                            ActivityActionType.CompanyContacted,
                            (int)companyViewModel.CompanyType,
                            companyViewModel.ServiceProvider.ID,
                            companyViewModel.ServiceProvider.Name,
                            "Email: " + companyViewModel.ServiceProvider.Email + " Services: " + string.Join(", ", appManager.ChangeOfAddressEmailData.CompanyTypes.ToArray()));
                    }
                    else
                    {
                        foreach (ServiceProvider serviceProvider in appManager.ChangeOfAddressEmailData.ServiceProviders)
                        {
                            appManager.SaveUserActivity(
                                ProgramSection.ChangeAddress.ToString(),
                                ActivityActionType.CompanyContacted,
                                (int)serviceProvider.CompanyType,
                                serviceProvider.ID,
                                serviceProvider.Name,
                                "Email: " + serviceProvider.Email + " Service: " + serviceProvider.CompanyType.ToString());
                        }
                    }
                }, (error) =>
                {
                    Debug.LogError("GaldeVia.ViewModels.ChangeOfAddressEmailPageViewModel.SendEmail: " + error);
                },
                companyViewModel.Name,
                companyViewModel.ServiceProvider.Email,
                appManager.CurrentUser.FirstName + " " + appManager.CurrentUser.LastName,
                appManager.CurrentBond.PropertyAddressShort,
                appManager.CurrentBond.PropertySuburb,
                appManager.CurrentBond.PropertyState,
                appManager.CurrentBond.PropertyPostcode,
                appManager.CurrentUser.NewAddress.ShortAddress,
                appManager.CurrentUser.NewAddress.Suburb,
                appManager.CurrentUser.NewAddress.State,
                appManager.CurrentUser.NewAddress.PostCode,
                appManager.CurrentUser.MoveInDate?.ToString("d MMMM yyyy"),
                string.Join(",", appManager.ChangeOfAddressEmailData.CompanyTypes.ToArray()),
                string.Join(",", appManager.ChangeOfAddressEmailData.MembershipNumberLabels.ToArray()),
                string.Join(",", appManager.ChangeOfAddressEmailData.MembershipNumbers.ToArray()),
                appManager.CurrentUser.DateOfBirth?.ToString("d MMMM yyyy"),
                appManager.CurrentUser.Email,
                appManager.CurrentUser.Mobile,
                sendCopy.ToString());
            }
            catch (Exception exe)
            {
                // As with the preview, an exception while building the arguments is logged and no
                // send is attempted.
                Debug.LogException(exe);
            }
        }
        public void CreateBookings()
        {
            try
            {
                // Each provider in the shared change-of-address data gets one booking under the
                // ChangeAddress section: an existing booking is updated, otherwise a new one is
                // created.
                ServiceHireManager serviceHireManager = ServiceHireManager.Load();
                foreach (ServiceProvider serviceProvider in appManager.ChangeOfAddressEmailData.ServiceProviders)
                {
                    if (serviceHireManager.BookingExists(serviceProvider, ProgramSection.ChangeAddress))
                    {
                        // Both paths record the email contact method, the current time, a zero
                        // value and an empty string.
                        serviceHireManager.UpdateBooking(
                            serviceProvider,
                            ProgramSection.ChangeAddress,
                            ContactMethod.ChangeOfAddressEmail,
                            DateTime.Now,
                            0,
                            "");
                    }
                    else
                    {
                        serviceHireManager.BookCompany(
                            serviceProvider,
                            ProgramSection.ChangeAddress,
                            ContactMethod.ChangeOfAddressEmail,
                            DateTime.Now,
                            0,
                            "");
                    }
                }
            }
            catch (Exception exe)
            {
                // A failure stops the loop, so providers after the failing one get no booking; the
                // error is logged and the caller goes on to SendEmail.
                Debug.LogException(exe);
            }
        }
    }
}
