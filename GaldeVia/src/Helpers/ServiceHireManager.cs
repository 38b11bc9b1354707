/*
 * Tracks which service providers the user has booked for each program section and persists the
 * list as JSON. Each booking, cancellation or edit first changes the in-memory list. Save then
 * writes it to settings, sends a RefreshDashboard message and hands the same JSON to
 * AppManager.SaveServicesList. Each change is also logged as user activity through AppManager. A
 * booking is identified by provider ID plus program section, so one provider can be booked once
 * per section. The constructor is private, so an instance comes from Load.
 */
using GaldeVia.Models;
using GaldeVia.Models.Enums;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace GaldeVia.Helpers
{
    public class ServiceHireManager
    {
        /// <summary>
        /// Public, so it is serialized; entries are matched on serviceProvider.ID together with
        /// programSection.
        /// </summary>
        public List<ServiceHireModel> servicesHired;

        private ServiceHireManager()
        {
            servicesHired = new List<ServiceHireModel>();
        }

        public void BookCompany(ServiceProvider company, ProgramSection programSection, DateTime date, int cost, string notes)
        {
            // With no contact method given, ContactMethod.NotAvailable is stored.
            BookCompany(company, programSection, ContactMethod.NotAvailable, date, cost, notes);
        }

        public void BookCompany(ServiceProvider company, ProgramSection programSection, ContactMethod contactMethod, DateTime date, int cost, string notes)
        {
            // A duplicate booking for the same provider and section returns early, so nothing is
            // saved or logged.
            if (BookingExists(company, programSection))
            {
                return;
            }
            else
            {

                ServiceHireModel item = new ServiceHireModel()
                {
                    serviceProvider = company,
                    programSection = programSection,
                    contactMethod = contactMethod,
                    dateHired = date,
                    cost = cost,
                    notes = notes
                };

                servicesHired.Add(item);
            }

            Save();
            // The activity records the section name, the action, the company type as a number, the
            // provider and the booking details.
            SaveActivity(programSection.ToString(), ActivityActionType.CompanyAdded, (int)company.CompanyType, company.ID, company.Name, date, cost, notes);
        }


        public void CancelBooking(ServiceProvider company, ProgramSection programSection, DateTime date, int cost, string notes)
        {
            if (BookingExists(company, programSection))
            {
                // The activity is logged before removal, using the caller's date, cost and notes
                // rather than the stored ones; Save below runs even when nothing matched.
                SaveActivity(programSection.ToString(), ActivityActionType.CompanyRemoved, (int)company.CompanyType, company.ID, company.Name, date, cost, notes);
                servicesHired.RemoveAll(a => (a.serviceProvider.ID == company.ID) && (a.programSection == programSection));
            }

            Save();
        }

        public void UpdateBooking(ServiceProvider company, ProgramSection programSection, DateTime date, int cost, string notes)
        {
            UpdateBooking(company, programSection, ContactMethod.NotAvailable, date, cost, notes);
        }

        public void UpdateBooking(ServiceProvider company, ProgramSection programSection, ContactMethod contactMethod, DateTime date, int cost, string notes)
        {
            // Precondition: the booking must already exist, because a missing one comes back as
            // null.
            ServiceHireModel item = GetBookingInformation(company, programSection);

            //default pass value is 0 - do not update
            if (contactMethod != ContactMethod.NotAvailable) {
                item.contactMethod = contactMethod;
            }
            item.dateHired = date;
            item.cost = cost;
            item.notes = notes;

            // Only user-created providers have their name, phone and website copied into the
            // stored provider; other providers keep the details they were booked with.
            if (company.IsUserCreated) {
                item.serviceProvider.Name = company.Name;
                item.serviceProvider.Phone = company.Phone;
                item.serviceProvider.Website = company.Website;
            }
            Save();
            SaveActivity(programSection.ToString(), ActivityActionType.CompanyEdited, (int)company.CompanyType, company.ID, company.Name, date, cost, notes);
        }

        private void SaveActivity(string section, ActivityActionType activityActionType, int companyTypeID, int companyID, string companyName, DateTime date, int cost, string notes) {
            // Builds text such as "Date: dd MMM yyyy  Cost: 250  Notes: ..."; the month
            // abbreviation follows the current culture.
            string details = "Date: "+date.ToString("dd MMM yyyy")+String.Format("  Cost: {0}  Notes: {1}", cost, notes);
            AppManager.GetInstance().SaveUserActivity(section, activityActionType, companyTypeID, companyID, companyName, details);
        }

        public bool BookingExists(ServiceProvider company, ProgramSection programSection)
        {
            return (servicesHired.Exists(a => (a.serviceProvider.ID == company.ID) && (a.programSection == programSection)));
        }

        public bool BookingExists(CompanyType companyType, ProgramSection programSection)
        {
            // Matches by company type, so a booking of any provider of that type in the section
            // counts.
            return (servicesHired.Exists(a => (a.serviceProvider.CompanyType == companyType) && (a.programSection == programSection)));
        }

        public bool BookingExists(ProgramSection programSection)
        {
            return (servicesHired.Exists(s => s.programSection == programSection));
        }


        public List<ServiceHireModel> GetBookingInformation(ProgramSection programSection)
        {
            return servicesHired.FindAll(s => s.programSection == programSection);
        }
 
        public ServiceHireModel GetBookingInformation(CompanyType companyType, ProgramSection programSection)
        {
            if (!BookingExists(companyType, programSection))
            {
                return null;
            }
            // When several providers of one type are booked in the section, the first in list
            // order is returned.
            return (servicesHired.Find(a => (a.serviceProvider.CompanyType == companyType) && ((a.programSection == programSection))));
        }

        public ServiceHireModel GetBookingInformation(ServiceProvider company, ProgramSection programSection)
        {
            if (!BookingExists(company, programSection))
            {
                return null;
            }
            return (servicesHired.Find(a => (a.serviceProvider.ID == company.ID) && (a.programSection == programSection)));
        }
     

        public int CountServicesHired(CompanyType companyType, ProgramSection programSection)
        {
            // Counts the bookings in the section whose provider has the given company type.
            return (servicesHired.FindAll(a => (a.serviceProvider.CompanyType == companyType) && (a.programSection == programSection)).Count);
        }

        //Save, Load
        private void Save()
        {
            string serviceHireInfo = JsonConvert.SerializeObject(this);

            Settings.SetString(SettingsKey.ServiceHireManager, serviceHireInfo);

            // The dashboard is told to refresh after every save, including a cancellation that
            // removed nothing.
            MessagingCenter.Send<AppManager>(AppManager.GetInstance(), "RefreshDashboard");

            // AppManager receives exactly the JSON stored under the settings key.
            AppManager.GetInstance().SaveServicesList(serviceHireInfo);
        }

        public static ServiceHireManager Load()
        {
            string servicesHired = Settings.GetString(SettingsKey.ServiceHireManager, "");
            if (string.IsNullOrEmpty(servicesHired))
            {
                return new ServiceHireManager();
            }
            else
            {
                // Rebuilds the manager, with its servicesHired list, from the stored JSON.
                return JsonConvert.DeserializeObject<ServiceHireManager>(servicesHired);
            }
        }

    }

    /// <summary>
    /// One booking: the provider, the program section it is for, the contact method, the hire date,
    /// the cost and the notes, kept in public fields so JSON stores them.
    /// </summary>
    public class ServiceHireModel
    {
        public ProgramSection programSection;
        public ServiceProvider serviceProvider;
        public ContactMethod contactMethod;
        public DateTime dateHired;
        public int cost;
        public string notes;
    }
}
