/*
 * Keeps the app's messages in memory and persists the whole manager as JSON under one settings
 * key. The constructor is private, so an instance comes from Load, which either rebuilds it from
 * that JSON or starts empty. Callers then add or upsert messages, mark them read and count unread
 * ones. UpdateAsRead saves by itself, while adding and upserting only change memory until Save is
 * called.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using GaldeVia.Models;
using Newtonsoft.Json;

namespace GaldeVia.Helpers
{
    //Client side message storing
    public class MessageManager
    {
        /// <summary>
        /// Public, so JSON serialization stores it; Save writes this list and AddedVacateLetter
        /// together.
        /// </summary>
        public List<Message> Messages;
        public bool AddedVacateLetter;

        private MessageManager()
        {
            Messages = new List<Message>();
            AddedVacateLetter = false;
        }

        public void AddNewMessage(Message message, bool isVacateLetter)
        {
            // Within this class the flag is only ever set to true, and Save stores it.
            if (isVacateLetter) {
                AddedVacateLetter = true;
            }
            // No check by ID is made here, unlike UpsertMessage.
            Messages.Add(message);

        }

        //Either add a new message to the list, or alter the existing one (with same ID) to be up to date
        public void UpsertMessage(Message message)
        {
            Message existing = Messages.Where(m => m.ID == message.ID).FirstOrDefault();

            if (existing == null)
            {
               //Add the message, doesn't already exist.
               Messages.Add(message);
            }
            else
            {
                //Message has already arrived, 
                existing.MessageType = message.MessageType;
                // Read is not copied, so a message already marked read stays read when a newer
                // copy arrives.
                existing.Title = message.Title;
                existing.Contents = message.Contents;
                existing.SentTime = message.SentTime;
                existing.MessageTypeColor = message.MessageTypeColor;

                // A missing image falls back to the current bond's listing agent image, or to its
                // agent image if that is empty, so AppManager must have a current bond here.
                if (string.IsNullOrEmpty(existing.ImageSource)) {
                    existing.ImageSource = !string.IsNullOrEmpty(AppManager.GetInstance().CurrentBond.ListingAgentImageURL) ? AppManager.GetInstance().CurrentBond.ListingAgentImageURL : AppManager.GetInstance().CurrentBond.AgentImageURL;
                }
            }
        }

        public void UpdateAsRead(Message message) {
            Message existing = Messages.Where(m => m.ID == message.ID).FirstOrDefault();
            if (existing != null) {
                existing.Read = true;
                Save();
            }
        }

        public List<Message> GetMessages()
        {
            return Messages;
        }

        public int UnreadMessages()
        {
            // Counts the messages whose Read flag is false.
            return Messages.FindAll(a => a.Read == false).Count;
        }

        public void Save()
        {
            // Serializes the manager itself, so its public fields Messages and AddedVacateLetter
            // are what get stored.
            string messagesSerialized = JsonConvert.SerializeObject(this);

            Settings.SetString(SettingsKey.MessageManager, messagesSerialized);
        }

        public static MessageManager Load()
        {
            string messages = Settings.GetString(SettingsKey.MessageManager, "");

            if (string.IsNullOrEmpty(messages))
            {
                return new MessageManager();
            }
            else
            {
                // A stored JSON null yields null here and is handled below by logging and starting
                // empty.
                MessageManager manager = JsonConvert.DeserializeObject<MessageManager>(messages);
                if (manager == null)
                {
                    Debug.LogError("Deserialisation failed on MessageManager");
                    return new MessageManager();
                }
                return manager;
            }
        }
    }
}
