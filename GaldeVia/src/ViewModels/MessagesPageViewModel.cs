/*
 * Lists messages newest first and opens a detail page when one is chosen. Constructing the view
 * model logs a Messages activity. UpdateViewAsync loads the messages, sorts
 * MessageManager.Messages by sent time in descending order and replaces the Messages collection.
 * Choosing an item logs a read, marks the message read, pushes the detail page and then clears the
 * selection.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using GaldeVia.Helpers;
using GaldeVia.Models;
using GaldeVia.Models.Enums;
using GaldeVia.Views;
using Xamarin.Forms;

namespace GaldeVia.ViewModels
{
    public class MessagesPageViewModel : BaseViewModel
    {
        public ObservableCollection<Message> Messages { get; set; }

        Message selectedItem;
        public Message SelectedItem
        {
            get
            {
                return selectedItem;
            }
            set
            {
                selectedItem = value;
                if (value != null)
                {
                    StartMessageDetailPage(value);
                }
                OnPropertyChanged(nameof(SelectedItem));
            }
        }

        public MessagesPageViewModel()
        {
            //save user activity 
            AppManager appManager = AppManager.GetInstance();
            appManager.SaveUserActivity("Messages", ActivityActionType.SectionSelected);

            Title = "Messages";
        }

        public async void UpdateViewAsync()
        {
            await LoadMessagesAsync();
            ObservableCollection<Message> messages = new ObservableCollection<Message>();
            // A new collection is built and swapped in. Messages has no notifying setter, so the
            // change is raised below.
            foreach (Message message in MessageManager.Messages.OrderByDescending(m => m.SentTime))
            {
                messages.Add(message);
            }
            Messages = messages;
            OnPropertyChanged(nameof(Messages));
        }

        async void StartMessageDetailPage(Message message)
        {
            //save user activity 
            AppManager appManager = AppManager.GetInstance();
            appManager.SaveUserActivity("Messages", ActivityActionType.MessageRead, message.Contents);

            MessageDetailPage messageDetailPage = new MessageDetailPage(message);
            MessageManager.UpdateAsRead(message);
            await Application.Current.MainPage.Navigation.PushAsync(messageDetailPage);
            // Re-enters the setter with null, which skips navigation and only clears the
            // highlighted row.
            SelectedItem = null;
        }
    }
}
