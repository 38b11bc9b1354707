/*
 * Plain record of one user action, tagged with a section, an action, a company and details. UserID
 * is a Guid, the same type as User.Token.
 */
using System;

namespace GaldeVia.Models
{
    public class UserActivity
    {
        public int ID { get; set; }
        public Guid UserID { get; set; }
        public DateTime DateAddedUTC { get; set; }
        public string Section { get; set; }
        public string Action { get; set; }
        public int CompanyTypeID { get; set; }
        public int CompanyID { get; set; }
        public string CompanyName { get; set; }
        public string Details { get; set; }
    }
}
