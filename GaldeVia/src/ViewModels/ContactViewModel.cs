/*
 * Holds one contact's display details and its list of contact methods. Selecting a method opens
 * the matching handler: the phone dialer, the mail client, the browser or a map app. The selection
 * is then cleared, so the list ends up with nothing selected.
 */
using GaldeVia.Helpers;
using System;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using GaldeVia.Models.Enums;

namespace GaldeVia.ViewModels
{
    public class ContactViewModel : BaseViewModel
    {
        /// <summary>
        /// Backing field for SelectedItem, which is left null after every open.
        /// </summary>
        ContactMethodViewModel selectedItem;

        public String ImageSource { get; set; }

        public String FullName { get; set; }

        public String CompanyName { get; set; }

        public ObservableCollection<ContactMethodViewModel> ContactMethods { get; set; }

        public ContactMethodViewModel SelectedItem
        {
            get
            {
                return selectedItem;
            }
            set
            {
                selectedItem = value;
                // The null check keeps the reset at the end of OpenContactMethod from opening
                // anything again, so that reset does not recurse.
                if (value != null)
                {
                    OpenContactMethod(value);
                }
                OnPropertyChanged("SelectedItem");
            }
        }      

        public ContactViewModel()
        {
            Title = "Contact Detail";
        }

        private void OpenContactMethod(ContactMethodViewModel contactMethod)
        {
			try
			{
				// Mobile and Work both dial the reformatted number. Any enum value without a case
				// does nothing but still clears the selection.
				switch (contactMethod.ContactMethod)
				{
					case ContactMethod.Mobile:
						Device.OpenUri(new Uri("tel:" + StringHelpers.ReformatPhone(contactMethod.ContactDetail)));
						break;
					case ContactMethod.Work:
						Device.OpenUri(new Uri("tel:" + StringHelpers.ReformatPhone(contactMethod.ContactDetail)));
						break;
					case ContactMethod.Email:
						Device.OpenUri(new Uri("mailto:" + contactMethod.ContactDetail));
						break;
					case ContactMethod.Website:
						Device.OpenUri(new Uri(StringHelpers.ReformatUrl(contactMethod.ContactDetail)));
						break;
					case ContactMethod.Address:
						AppManager.LaunchMapApp(CompanyName, contactMethod.ContactDetail);
						break;
				}
			}
			catch(Exception ex)
			{
				// A failure from building the Uri or from launching the app is logged and
				// swallowed, so the reset below still runs.
				Helpers.Debug.LogException(ex);
			}

            // This re-enters the setter with null, which raises SelectedItem changed. The outer
            // setter raises it again after this returns, with the field already null.
            SelectedItem = null;
        }
    }
}
