using System.Collections.Generic;
using GaldeVia.Models;
using GaldeVia.ViewModels;

namespace GaldeVia.Data
{
	/// <summary>
	/// What the change-of-address steps collect for the email. The four lists run in parallel for
	/// a company with account numbers; for a council only CompanyTypes holds the services.
	/// </summary>
	public class ChangeOfAddressEmailData
	{
		public CompanyViewModel CompanyViewModel { get; set; }
		public List<string> CompanyTypes { get; set; }
		public List<string> MembershipNumberLabels { get; set; }
		public List<string> MembershipNumbers { get; set; }
		public List<ServiceProvider> ServiceProviders { get; set; }
	}
}
