/*
 * Shows one message through a view-model bound as the page's context, and opens an attachment when
 * it is tapped in the list. A tap logs the activity, then a background task asks the API for a
 * link to the file by its stored name. On success the link is opened with the device; on failure
 * an alert is shown, both marshalled back to the main thread.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Microsoft.AppCenter.Analytics;

using GaldeVia.Helpers;
using GaldeVia.Models;
using GaldeVia.Models.Enums;
using GaldeVia.ViewModels;
using System.Threading.Tasks;

namespace GaldeVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MessageDetailPage : ContentPage
    {
        private MessageDetailPageViewModel messageDetailPageViewModel;

        /// <summary>
        /// Binds no view-model and wires no attachment handler.
        /// </summary>
        public MessageDetailPage()
        {
            NavigationPage.SetHasNavigationBar(this, false);

            InitializeComponent();
        }

        public MessageDetailPage(Message message)
        {
            NavigationPage.SetHasNavigationBar(this, false);

            InitializeComponent();

            this.messageDetailPageViewModel = new MessageDetailPageViewModel(message);

            this.BindingContext = messageDetailPageViewModel;

            AttachmentsList.ItemSelected += (sender, e) =>
            {
                if (e.SelectedItem != null)
                {
                    var attachment = (VTAttachment)e.SelectedItem;

                    AppManager.GetInstance().SaveUserActivity("Messages", ActivityActionType.MessageAttachmentOpened, attachment.ReadableName);

                    // The request runs off the UI thread. Clearing the selection lets the same
                    // item fire again when re-tapped, and the null selection this raises is
                    // skipped by the check above.
                    Task.Run(() => OpenAttachment(attachment.PersistingFileName));

                    ((ListView)sender).SelectedItem = null;
                }
            };
        }

        private void OpenAttachment(string azureFilename)
        {
            AppManager.GetInstance().ApiManager.HttpPost(ApiManager.AccountApiEndpoint.GetAzureAttachmentFileLink, (result) => {
                // Double quotes are stripped from the raw result before it is reformatted into a
                // URI.
                var attachmentLink = StringHelpers.ReformatUrl(result.Replace("\"", ""));
                Device.BeginInvokeOnMainThread(() =>
                {
                    Device.OpenUri(new Uri(attachmentLink));
                });
            }, (error) => {
                Debug.Log("Could not open attachment: " + azureFilename);
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await DisplayAlert("Attachment", "Unable to open the attachment at this time", "OK");
                });
            }, azureFilename);
        }
    }
}
