/*
 * Wraps one service provider for display in company lists, together with its booking state for a
 * given program section. The constructor reads saved bookings through ServiceHireManager and turns
 * the section into a status label, a formatted date and a cost text. The description and colour
 * properties are computed on each read.
 */
using System;
using System.Text.RegularExpressions;
using GaldeVia.Extensions;
using GaldeVia.Helpers;
using GaldeVia.Models;
using GaldeVia.Models.Enums;
using Xamarin.Forms;

namespace GaldeVia.ViewModels {
    public class CompanyViewModel : BaseViewModel {

        public string Name { get; set; }
        public string LogoUrl { get; set; }
        public bool Recommended { get; set; }
        public string Comment { get; set; }
        public CompanyType CompanyType { get; set; }
        public string CompanyTypeDescription {
            get {
                return CompanyType.GetDescription();
            }
        }

        /// <summary>
        /// The pattern puts a space before every capital letter not followed by another capital, so
        /// HealthInsurance becomes " Health Insurance" with a leading space. PayTV would become "
        /// Pay T V", hence its fixed text.
        /// </summary>
        public string CompanyTypeDescriptionWords {
            get {
                if(CompanyType == CompanyType.PayTV) {
                    return "Pay TV";
                }
                return Regex.Replace(CompanyType.ToString(), "([A-Z])(?![A-Z])", " $1");
            }
        }

        string selectedComment;
        /// <summary>
        /// IsSelected derives from this value, so the setter raises both notifications.
        /// </summary>
        public string SelectedComment {
            get {
                return selectedComment;
            }
            set {
                selectedComment = value;
                OnPropertyChanged("SelectedComment");
                OnPropertyChanged("IsSelected");
            }
        }

        string selectedDate;
        public string SelectedDate {
            get {
                return selectedDate;
            }
            set {
                selectedDate = value;
                OnPropertyChanged("SelectedDate");
            }
        }

        string selectedCost;
        public string SelectedCost {
            get {
                return selectedCost;
            }
            set {
                selectedCost = value;
                OnPropertyChanged("SelectedCost");
            }
        }

        public ServiceProvider ServiceProvider { get; set; }

        public bool IsSelected {
            get {
                return !string.IsNullOrEmpty(SelectedComment);
            }
        }

        public Color CompanyTypeColor {
            get {
                return AppManager.GetInstance().ColorManager.GetCompanyTypeColor(CompanyType);
            }
        }

        public CompanyViewModel() {
        }

        /// <summary>
        /// A booking sets the label by section and the hire date. The booked cost shows only in
        /// Moving and Prepare, rounded to whole dollars, so 149.6 reads "$150". Without a booking,
        /// a nonzero minimum cost shows as an hourly rate, such as "$85p/hr", and a zero minimum
        /// shows nothing.
        /// </summary>
        public CompanyViewModel(ServiceProvider company, ProgramSection programSection) {
            var serviceHire = ServiceHireManager.Load();
            var booking = serviceHire.GetBookingInformation(company, programSection);



            Name = company.Name;
            LogoUrl = company.LogoUrl;
            Recommended = company.Recommended;
            if(booking != null) {
                if(programSection == ProgramSection.Disconnections) {
                    SelectedComment = "DISCONNECTION";
                } else if(programSection == ProgramSection.ChangeAddress) {
                    SelectedComment = "CONTACTED";
                } else {
                    SelectedComment = "BOOKED";
                }
                SelectedDate = booking.dateHired.ToString("dd MMMM yyyy");
                SelectedCost = programSection == ProgramSection.Moving || programSection == ProgramSection.Prepare ? booking.cost.ToString("$0") : "";
            } else if(company.MinimumServiceCost != 0) {
                SelectedCost = company.MinimumServiceCost.ToString("$0") + "p/hr";
            } else {
                SelectedCost = "";
            }

            this.CompanyType = company.CompanyType;
            this.ServiceProvider = company;
        }
    }
}
