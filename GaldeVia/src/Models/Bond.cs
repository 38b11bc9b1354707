/*
 * Carries a tenant's vacate and bond details, plus the listing agent's and office's contact data.
 * It also works out reminder dates from the move-out date, and is filled from JSON through
 * Deserialize.
 */
using Newtonsoft.Json;
using System;

namespace GaldeVia.Models
{
    public class Bond
    {
        public Guid AgentID { get; set; }
        public int VacateID { get; set; }
        public int ProspectID { get; set; }
        public DateTime MoveOutDate { get; set; }
        public DateTime LeaseEndDate { get; set; }
        public DateTime VacateDate { get; set; }
        public DateTime StatusDate { get; set; }
        public DateTime KeyReturnDate { get; set; }
        public bool KeyReturned { get; set; }
        public DateTime InspectionDate { get; set; }
        public double BondAmount { get; set; }
        public double BondRefund { get; set; }
        public String ListingAgentFullName { get; set; }
        public String ListingAgentMobile { get; set; }
        public String ListingAgentEmail{ get; set; }
        public String ListingAgentImageURL { get; set; }
        public String AgentImageURL{ get; set; }
        public String AgentName { get; set; }
        public String AgentOfficePhone { get; set; }
        public string PropertyAddress { get; set; }
        /// <summary>
        /// Takes the text before the first comma, so "5 High St, Town" gives "5 High St". With no
        /// comma, the whole address is returned.
        /// </summary>
        public string PropertyAddressShort { get => PropertyAddress.Split(',')[0]; }
        public string PropertySuburb { get; set; }
        public string PropertyState { get; set; }
        public string PropertyPostcode { get; set; }
        public string AgentOfficeAddress { get; set; }
        public string Website { get; set; }
        public string State { get; set; }

        public bool ShareInspectionDate { get; set; }
        public string NoInspectionDateMessage { get; set; }

        /// <summary>
        /// Reminder dates count back from MoveOutDate: moving and cleaning services come 14 days
        /// before, utilities 7 days and change of address 5 days, and keys are returned on the day
        /// itself. A move-out of 30 June gives 16 June for the services.
        /// </summary>
        public DateTime MovingServicesDate { get => MoveOutDate.AddDays(-14); }
        public DateTime CleaningServicesDate { get => MoveOutDate.AddDays(-14); }
        public DateTime UtilitiesDate { get => MoveOutDate.AddDays(-7); }
        public DateTime ChangeAddressDate { get => MoveOutDate.AddDays(-5); }
        public DateTime ReturnKeys { get => MoveOutDate; }

        public static Bond Deserialize(string json)
        {
            // Get-only members such as the derived dates have no setter, so any JSON values for
            // them are not applied.
            return JsonConvert.DeserializeObject<Bond>(json);
        }
    }
}
