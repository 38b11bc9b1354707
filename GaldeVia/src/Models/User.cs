/*
 * Holds the signed-in user's profile and move dates, and converts it to and from JSON with
 * Json.NET. UpdateFromJson merges a server reply into an existing instance: some fields are always
 * replaced, a few keep their current value when the reply leaves them empty, and the rest are left
 * untouched.
 */
using System;
using GaldeVia.Helpers;
using Newtonsoft.Json;

namespace GaldeVia.Models
{
    public class User
    {
        public int ID { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string Mobile { get; set; }
        public string Suburb { get; set; }
        public string Postcode { get; set; }
        public DateTime MoveOutDate { get; set; }
        public DateTime VacateDate { get; set; }
        public DateTime InspectionDate { get; set; }
        public DateTime KeyDate { get; set; }
        /// <summary>
        /// ApiManager.HttpPost sends this value as the Token header.
        /// </summary>
        public Guid Token { get; set; }
        public int VacateID { get; set; }
        public int RecommendedCompanyHelpPageShownCount { get; set; }
        public int CleaningListHelpPageShownCount { get; set; }
        public DateTime? DateOfBirth { get; set; }
        public Address NewAddress { get; set; }
        public DateTime? MoveInDate { get; set; }
        public bool AddToCalendar { get; set; }
        public string CalendarID { get; set; }
        public int CoAHelpPageShownCount { get; set; }
        public int ChangeOfAddressLeadinPageShownCount { get; set; }
        public string LastWhatsNewVersionActioned { get; set; }

        public string Serialize()
        {
            return JsonConvert.SerializeObject(this);
        }

        public static User Deserialize(string json)
        {
            return JsonConvert.DeserializeObject<User>(json);
        }

        /// <summary>
        /// Fields missing from the JSON deserialize to null or their default, and they still
        /// replace ID, the names, Mobile, the four dates and Token. Example: a reply of
        /// {"ID":5,"Email":""} keeps the current Email but sets FirstName to null. VacateID, the
        /// counters, DateOfBirth, MoveInDate and the calendar settings are never changed here.
        /// </summary>
        public void UpdateFromJson(string json)
        {
            User newUser = JsonConvert.DeserializeObject<User>(json);
            ID = newUser.ID;
            FirstName = newUser.FirstName;
            LastName = newUser.LastName;
            Email = string.IsNullOrEmpty(newUser.Email) ? Email : newUser.Email;
            Mobile = newUser.Mobile;
            Suburb = string.IsNullOrEmpty(newUser.Suburb) ? Suburb : newUser.Suburb;
            Postcode = string.IsNullOrEmpty(newUser.Postcode) ? Postcode : newUser.Postcode;
            MoveOutDate = newUser.MoveOutDate;
            VacateDate = newUser.VacateDate;
            InspectionDate = newUser.InspectionDate;
            KeyDate = newUser.KeyDate;
            Token = newUser.Token;
            NewAddress = newUser.NewAddress == null ? NewAddress : newUser.NewAddress;
        }
    }
}
