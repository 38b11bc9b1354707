/*
 * Copies the fields of one Message into properties when constructed; nothing updates them
 * afterwards. Title goes to the base Title, and visibility of the title and attachments is exposed
 * as flags for the page.
 */
using System;
using System.Collections.Generic;
using GaldeVia.Models;
using GaldeVia.Views;
using Xamarin.Forms;

namespace GaldeVia.ViewModels
{
    public class MessageDetailPageViewModel : BaseViewModel
    {
        #region Properties
        //Header
        public String ImageSource { get; private set; }

        public Color MessageTypeColor { get; private set; }

        public String MessageType { get; private set; }

        public DateTime SentTime { get; private set; }

        public Contact Contact { get; private set; }

        /// <summary>
        /// Getter-only, so it can be set only in the constructor.
        /// </summary>
        public String TimeAgo { get; }

        public List<VTAttachment> Attachments { get; private set; }

        /// <summary>
        /// False when Attachments is null, because the lifted comparison of null with 0 is false.
        /// </summary>
        public Boolean AttachmentsIsVisible => (Attachments?.Count > 0);

        public Boolean TitleIsVisible { get; private set; }
    
        public String Contents { get; private set; }
        #endregion

        public MessageDetailPageViewModel(Message message)
        {
            Title = message.Title;
            TitleIsVisible = message.TitleVisible;
            ImageSource = message.ImageSource;
            MessageTypeColor = message.MessageTypeColor;
            MessageType = message.MessageType;
            SentTime = message.SentTime;
            Contact = message.Contact;
            TimeAgo = message.TimeAgo;
            Attachments = message.Attachments;
            Contents = message.Contents;      
        }
    }
}
