/*
 * Lists company type items for the Moving section; choosing one logs the choice and opens a
 * company list. Items must be assigned before any selection is made, since ProcessItem reads every
 * item to build the list of types it passes to the next page along with the chosen type. The
 * selection is cleared after the page is pushed.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using GaldeVia.Helpers;
using GaldeVia.Models;
using GaldeVia.Models.Enums;
using Xamarin.Forms;

namespace GaldeVia.ViewModels
{
    public class MovingPageViewModel : BaseViewModel
    {
        public ObservableCollection<CompanyTypeItem> Items { get; set; }

        CompanyTypeItem selectedItem;
        public CompanyTypeItem SelectedItem
        {
            get
            {
                return selectedItem;
            }
            set
            {
                selectedItem = value;
                if (value != null)
                    ProcessItem(value);
                OnPropertyChanged(nameof(SelectedItem));
            }
        }

        public MovingPageViewModel()
        {
            Title = "Moving";
        }

        /// <summary>
        /// Collects every item's company type in list order and passes it, with the chosen type and
        /// the Moving section, to the company list page.
        /// </summary>
        async void ProcessItem(CompanyTypeItem selectedItem)
        {
            List<CompanyType> companyTypes = new List<CompanyType>();
            foreach (CompanyTypeItem item in Items)
            {
                companyTypes.Add(item.CompanyType);
            }

            //save user activity 
            AppManager appManager = AppManager.GetInstance();
            appManager.SaveUserActivity(ProgramSection.Moving.ToString(), ActivityActionType.SubsectionSelected, selectedItem.Description);
            await Application.Current.MainPage.Navigation.PushAsync(new Views.CompanyListPage(companyTypes, selectedItem.CompanyType, ProgramSection.Moving, "Moving"));
            
            // Setting null re-enters the setter without navigating and clears the highlighted row.
            SelectedItem = null;
        }
    }
}
