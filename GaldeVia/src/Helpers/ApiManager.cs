/*
 * Builds server request URLs from a fixed table of endpoints and runs the requests synchronously
 * with WebClient. Each call joins the base URL chosen by AppManager.GetInstance().serverAddress
 * with a path template, fills the template's {n} placeholders with string.Format, then passes the
 * response text to onFinish or the exception message to onError. GET requests carry no headers,
 * while POST requests send a JSON content type plus AuthKey and Token headers taken from the
 * current user.
 */
using System;
using System.Collections.Generic;
using System.Net;

namespace GaldeVia.Helpers {
	public class ApiManager {
		/// <summary>
		/// Every member needs a template in endpoints, otherwise HttpGet and HttpPost throw
		/// KeyNotFoundException before any request is made.
		/// </summary>
		public enum AccountApiEndpoint {
			RequestCode,
			ValidateCode,
			RequestBondInformation,
			GetAgentCompanies,
			UpdateUserDetails,
			GetDefaultVacatePackLink,
            GetDefaultCompanies,
			GetVacateLetter,
			GetAzureAttachmentFileLink,
			SendQuoteEmail,
			GetCleaningChecklist,
			GetCleaningVideos,
			SaveUserServices,
			SaveUserChecklist,
			SaveUserSettings,
			SaveUserActivity,
			SaveUserServiceProviders,
			GetMessages,
			GetCoAEmailHtml,
			SendCoAEmail,
        }

		/// <summary>
		/// Selects the serverURLs entry used as the base URL; it is read from AppManager on each
		/// call, so a change applies to the next request.
		/// </summary>
		public enum ServerAddress {
			LocalHost,
			Production,
			Preprod
		}

		/// <summary>
		/// Paths are relative to the server root, and placeholders are filled from {0} in the order
		/// of the urlParameters given to HttpGet or HttpPost.
		/// </summary>
		private readonly Dictionary<AccountApiEndpoint, string> endpoints;
		private readonly Dictionary<ServerAddress, string> serverURLs;

		public ApiManager() {
			// Extra parameters are ignored by string.Format, so templates without placeholders,
			// such as GetCleaningVideos, accept any number of them; the two change-of-address
			// email templates need 18 and 19 values.
			endpoints = new Dictionary<AccountApiEndpoint, string> {
				{
					AccountApiEndpoint.RequestCode,
					"api/Account/RequestCode?Mobile={0}" //parameters - mobile number
				},
				{
					AccountApiEndpoint.ValidateCode,
					"api/Account/ValidateCode?Mobile={0}&Code={1}" //parameters - mobile number, reference
				},
				{
					AccountApiEndpoint.RequestBondInformation,
					"api/Bond/GetBondInformation?Mobile={0}" //parameters - mobile number
				},
				{
					AccountApiEndpoint.GetAgentCompanies,
					"api/Company/GetAgentCompanies?AgentID={0}&VacateID={1}&State={2}"
				},
				{
					AccountApiEndpoint.GetDefaultCompanies,
					"api/Company/GetDefaultCompaniesWithoutExclusions?AgentID={0}&State={1}"
				},
				{
					AccountApiEndpoint.UpdateUserDetails,
					"api/User/Save?FirstName={0}&LastName={1}&Email={2}" //parameters - first name, last name, email
				},
				{
					AccountApiEndpoint.GetDefaultVacatePackLink,
					"api/Bond/GetDefaultVacatePackLink?AgentID={0}" //parameter - agentID
				},
				{
					AccountApiEndpoint.GetVacateLetter,
					"api/Bond/GetVacateLetter?Mobile={0}" //parameters - mobile number
				},
				{
					AccountApiEndpoint.GetMessages,
					"api/Bond/GetMessages?Mobile={0}&VacateID={1}" //parameters - mobile number, vacate id
				},
				{
					AccountApiEndpoint.GetAzureAttachmentFileLink,
					"api/Bond/GetAzureFileAttachmentLink?AzureFilename={0}"//parameter (URL Encoded) - azure filename
				},
				{
					AccountApiEndpoint.SendQuoteEmail,
					"api/Email/SendQuoteEmail?QuoteEmailModelJson={0}"
				},
				{
					AccountApiEndpoint.GetCleaningChecklist,
					"api/Checklist/GetChecklist?Mobile={0}"
				},
				{
					AccountApiEndpoint.GetCleaningVideos,
					"api/Checklist/GetCleaningVideos"
				},
				{
					AccountApiEndpoint.SaveUserServices,
					"api/User/SaveUserServices?vacateID={0}&prospectID={1}"
				},
				{
					AccountApiEndpoint.SaveUserChecklist,
					"api/User/SaveUserChecklist?vacateID={0}&prospectID={1}"
				},
				{
					AccountApiEndpoint.SaveUserSettings,
					"api/User/SaveUserSettings?vacateID={0}&prospectID={1}"
				},
				{
					AccountApiEndpoint.SaveUserActivity,
					"api/User/SaveUserActivity"
				},
				{
					AccountApiEndpoint.SaveUserServiceProviders,
					"api/User/SaveUserServiceProviders?vacateID={0}&prospectID={1}"
				},
				{
					AccountApiEndpoint.GetCoAEmailHtml,
					"api/Email/GetCOAEmailHtml?organisationName={0}&organisationEmail={1}&fullName={2}&oldAddress={3}&oldSuburb={4}&oldState={5}&oldPostcode={6}&newAddress={7}&newSuburb={8}&NewState={9}&newPostcode={10}&moveInDate={11}&services={12}&identificationLabel={13}&customerNumber={14}&dateOfBirth={15}&userEmail={16}&mobile={17}"
				},
				{
					AccountApiEndpoint.SendCoAEmail,
					"api/Email/SendCOAEmail?organisationName={0}&organisationEmail={1}&fullName={2}&oldAddress={3}&oldSuburb={4}&oldState={5}&oldPostcode={6}&newAddress={7}&newSuburb={8}&NewState={9}&newPostcode={10}&moveInDate={11}&services={12}&identificationLabel={13}&customerNumber={14}&dateOfBirth={15}&userEmail={16}&mobile={17}&sendCopy={18}"
				},

			};

			// GALDEVIA_SERVER is read only once, when the manager is constructed. Each base URL
			// ends with a slash because the templates start without one.
			serverURLs = new Dictionary<ServerAddress, string>() {
				{ServerAddress.LocalHost, Environment.GetEnvironmentVariable("GALDEVIA_SERVER") ?? "http://192.168.1.59:58732/"},
				{ServerAddress.Production, "https://service.example/"},
				{ServerAddress.Preprod, "https://service-preprod.example/"}
			};
		}

		/// <summary>
		/// Blocks the calling thread until the download finishes and runs the callback on that same
		/// thread. Example: GetMessages with "m" and "42" requests the base URL plus
		/// "api/Bond/GetMessages?Mobile=m&amp;VacateID=42".
		/// </summary>
		public void HttpGet(AccountApiEndpoint endpointType, Action<string> onFinish, Action<string> onError, params string[] urlParameters) {
			string url = serverURLs[AppManager.GetInstance().serverAddress] + endpoints[endpointType];
			// This runs outside the try block, so an unmapped endpoint or too few parameters
			// throws to the caller instead of reaching onError. Values are inserted as given, with
			// no URL encoding.
			url = string.Format(url, urlParameters);

			try {
				using (WebClient wc = new WebClient()) {
					string output = wc.DownloadString(url);
					// Either callback may be null, in which case the result is dropped.
					if (onFinish != null) {
						onFinish(output);
					}
				}
			}
			catch (Exception ex) {
				// The full exception is logged here, but onError receives only its message.
				Debug.LogException(ex);
				if (onError != null) {
					onError(ex.Message);
				}
			}
		}

		/// <summary>
		/// Posts an empty body, for endpoints that carry all their data in the query string.
		/// </summary>
		public void HttpPost(AccountApiEndpoint endpointType, Action<string> onFinish, Action<string> onError, params string[] urlParameters) {
			HttpPost(endpointType, "", onFinish, onError, urlParameters);
		}

		/// <summary>
		/// Uses the same URL building and error handling as HttpGet, but uploads the body with
		/// authentication headers.
		/// </summary>
		public void HttpPost(AccountApiEndpoint endpointType, string body, Action<string> onFinish, Action<string> onError, params string[] urlParameters) {
			string url = serverURLs[AppManager.GetInstance().serverAddress] + endpoints[endpointType];
			url = string.Format(url, urlParameters);
			Debug.Log(url);
			try {
				using (WebClient wc = new WebClient()) {
					wc.Headers.Add("Content-Type", "application/json");
					wc.Headers.Add("AuthKey", "YOUR_AUTH_KEY");
					// If CurrentUser is null, the NullReferenceException is caught and passed to
					// onError. A never-set Token is sent as the all-zero Guid string.
					wc.Headers.Add("Token", AppManager.GetInstance().CurrentUser.Token.ToString()); //For authorisation
					string output = wc.UploadString(url, "POST", body);
					if (onFinish != null) {
						onFinish(output);
					}
				}
			}
			catch (Exception ex) {
				Debug.LogException(ex);
				if (onError != null) {
					onError(ex.Message);
				}
			}
		}
	}
}
