/*
 * Base for the app's view models; it adds bottom-navigation state, page navigation and an
 * unread-message count to the MvvmHelpers base class. Constructing any subclass records an
 * analytics event named after its runtime type. The navbar icon and label getters compare the page
 * Title with NavigationBarItem names, so a tab is highlighted only when Title exactly matches one
 * of them. NavigateCommand pushes, pops or resets the navigation stack based on a string
 * parameter. LoadMessagesAsync fetches messages, loads the MessageManager and updates the counts;
 * UpdateReadCount needs messageManager to be set first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using System.Reflection;
using Xamarin.Forms;
using System.Threading.Tasks;

using GaldeVia.Helpers;
using Microsoft.AppCenter.Analytics;
using GaldeVia.Models.Enums;
using GaldeVia.Views;
using Debug = GaldeVia.Helpers.Debug;
using GaldeVia.Models;

namespace GaldeVia.ViewModels
{
    public class BaseViewModel : MvvmHelpers.BaseViewModel
    {
        private bool unreadMessagesExist;
        private int unreadMessagesCount;
        private MessageManager messageManager;

        public INavigation Navigation;

        /// <summary>
        /// Raised only after a Dashboard navigation, with an empty-string sender.
        /// </summary>
        public event EventHandler NavigationChanged;

        public MessageManager MessageManager
        {
            get
            {
                return messageManager;
            }
            set
            {
                // Plain setter without change notification; UpdateReadCount works from whatever
                // manager this holds.
                messageManager = value;
            }
        }

        public bool UnreadMessagesExist
        {
            get
            {
                return unreadMessagesExist;
            }
            set
            {
                unreadMessagesExist = value;
                OnPropertyChanged("UnreadMessagesExist");
            }
        }

        public int UnreadMessageCount
        {
            get
            {
                return unreadMessagesCount;
            }
            set
            {
                unreadMessagesCount = value;
                OnPropertyChanged("UnreadMessageCount");
            }
        }

        public ICommand NavigateCommand { get; set; }

        public string DashboardIconSource
        {
            get
            {
                return GetNavbarIconSource(NavigationBarItem.Dashboard);
            }
        }

        public string DashboardLabelColor
        {
            get
            {
                return GetNavbarLabelColor(NavigationBarItem.Dashboard);
            }
        }

        public string MessagesIconSource
        {
            get
            {
                return GetNavbarIconSource(NavigationBarItem.Messages);
            }
        }

        public string MessagesLabelColor
        {
            get
            {
                return GetNavbarLabelColor(NavigationBarItem.Messages);
            }
        }

        public string ContactsIconSource
        {
            get
            {
                return GetNavbarIconSource(NavigationBarItem.Contacts);
            }
        }

        public string ContactsLabelColor
        {
            get
            {
                return GetNavbarLabelColor(NavigationBarItem.Contacts);
            }
        }

        public string SettingsIconSource
        {
            get
            {
                return GetNavbarIconSource(NavigationBarItem.Settings);
            }
        }

        public string SettingsLabelColor
        {
            get
            {
                return GetNavbarLabelColor(NavigationBarItem.Settings);
            }
        }

        public BaseViewModel()
        {
            NavigateCommand = new Command(OnNavigationPressed);

            try
            {
                // Each subclass construction sends one event named after the concrete type, for
                // example BondRefundPageViewModel. The user value is null when no manager or user
                // exists yet, and any analytics failure is logged so construction still completes.
                Analytics.TrackEvent(this.GetType().Name, new Dictionary<string, string>
                {
                    {"User", AppManager.GetInstance()?.CurrentUser?.Mobile }
                });
            }
            catch (Exception exe)
            {
                Debug.LogException(exe);
            }
        }

        private string GetNavbarIconSource(NavigationBarItem item)
        {
            // Enum.IsDefined with a string checks for an exact member name, so titles such as
            // "Bond Refund" or "Application Settings" leave every item unselected.
            if (!Enum.IsDefined(typeof(NavigationBarItem), Title))
            {
                return item.ToString() + "Icon.png";
            }
            // For example, with Title "Messages", item Messages gives "MessagesSelectedIcon.png",
            // while item Dashboard on the same page gives "DashboardIcon.png".
            if ((NavigationBarItem)Enum.Parse(typeof(NavigationBarItem), Title) == item)
            {
                return item.ToString() + "SelectedIcon.png";
            }
            return item.ToString() + "Icon.png";
        }

        private string GetNavbarLabelColor(NavigationBarItem item)
        {
            // Uses the same Title test as the icon getter; the second colour goes only to the item
            // whose name equals Title.
            if (!Enum.IsDefined(typeof(NavigationBarItem), Title))
            {
                return "#B5C1CD";
            }
            else if ((NavigationBarItem)Enum.Parse(typeof(NavigationBarItem), Title) == item)
            {
                return "#CE1863";
            }
            return "#B5C1CD";
        }

        public async void OnNavigationPressed(object source)
        {
            try
            {
                // Pressing the tab for the page already shown does nothing; this relies on Title
                // equalling the tab name, such as "Contacts".
                if ((string)source == Title) 
                { 
                    return; 
                }

                string buttonPressed = (string)source;
                switch (buttonPressed)
                {
                    case "Dashboard":
                        // Dashboard returns to the root without animation instead of pushing a
                        // page, then notifies listeners through NavigationChanged.
                        if (Application.Current.MainPage.Navigation.NavigationStack.Count > 0)
                        {
                            await Application.Current.MainPage.Navigation.PopToRootAsync(false);
                        }
                        NavigationChanged?.Invoke("", EventArgs.Empty);
                        break;
                    case "Contacts":
                        // Each tab press pushes a fresh page instance without animation.
                        await Application.Current.MainPage.Navigation.PushAsync(new ContactsPage(), false);
                        break;
                    case "Messages":
                        await Application.Current.MainPage.Navigation.PushAsync(new MessagesPage(), false);
                        break;
                    case "Settings":
                        await Application.Current.MainPage.Navigation.PushAsync(new SettingsPage(), false);
                        break;
                    case "Back":
                        // Back is the only animated transition in this switch.
                        await Application.Current.MainPage.Navigation.PopAsync();
                        break;
                }
            }
            catch (Exception exe)
            {
                // Navigation errors, including a non-string parameter failing the cast, are logged
                // and go no further.
                Debug.LogException(exe);
            }
        }

        

        public async Task LoadMessagesAsync()
        {
            // Get messages from server.
            await Task.Run(() => AppManager.GetInstance().GetMessagesAsync());
            // The awaited Task.Run completes only after GetMessagesAsync does, so Load runs after
            // the fetch has finished.
            messageManager = MessageManager.Load();
            UpdateReadCount();
        }

        public void UpdateReadCount()
        {
            // For example, 3 unread sets the flag and the count to 3; 0 or any negative result
            // clears the flag and forces the count to 0.
            var count = messageManager.UnreadMessages();
            if (count > 0)
            {
                UnreadMessagesExist = true;
                UnreadMessageCount = count;
            }
            else
            {
                UnreadMessagesExist = false;
                UnreadMessageCount = 0;
            }
        }

        public void OnItemSelected(object item)
        {
        }
    }
}
