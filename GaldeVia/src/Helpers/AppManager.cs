/*
 * Coordinates the app as a whole: the constructor sets up the API, colour and settings helpers,
 * builds the company-type lookup and starts InitialiseApplication, which shows a splash page,
 * restores the saved user and bond and routes to a PIN or phone-number page. For a signed-in user,
 * LoadData fills CompanyData, service providers, cleaning data and calendar entries on a
 * background thread, and StartDashboardPage blocks on the flag LoadData sets, restarting the flow
 * when the load failed. Most save methods write JSON to local Settings and post it through
 * ApiManager with the current bond's ids, so they need CurrentBond set. Static helpers edit the
 * navigation stack and store the PIN.
 */
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using GaldeVia.Data;
using GaldeVia.DependencyServices;
using GaldeVia.Models;
using GaldeVia.Models.Enums;
using GaldeVia.Views;
using Xamarin.Forms;
using Newtonsoft.Json;
using MvvmHelpers;
using Microsoft.AppCenter.Analytics;
using Plugin.Permissions.Abstractions;
using Plugin.Permissions;

namespace GaldeVia.Helpers
{
    /// <summary>
    /// Keeps one static reference to the most recently constructed instance, reachable through
    /// GetInstance. State such as CurrentUser, CurrentBond and CompanyData lives on that instance
    /// and is read both by UI code and by the background loading tasks.
    /// </summary>
    public class AppManager : IAppManager
    {
        #region Fields

        /// <summary>
        /// The running Xamarin.Forms application; every Start...Page method replaces its MainPage.
        /// </summary>
        private Application app;
        /// <summary>
        /// Set by the constructor, so a second construction replaces the first instance.
        /// </summary>
        private static AppManager instance;
        /// <summary>
        /// Set false at the start of LoadData and true at its end, whether or not a task failed.
        /// StartDashboardPage polls it from another thread.
        /// </summary>
        private bool isDataLoadFinished;
        /// <summary>
        /// Set only when Task.WaitAll in LoadData throws. StartDashboardPage reads it to choose
        /// between showing the dashboard and running InitialiseApplication again.
        /// </summary>
        private bool dataLoadFailed;
        /// <summary>
        /// Time of the last GetMessagesAsync request, used to allow at most one request per 60
        /// seconds. DateTime.MinValue means no request yet, and InitialiseApplication restores that
        /// value.
        /// </summary>
        private DateTime lastGetMessagesRun;
        /// <summary>
        /// Created by LoadData and stopped in StartDashboardPage. The elapsed time runs from the
        /// start of loading until StartDashboardPage gets past its wait.
        /// </summary>
        private Stopwatch dataLoadStopwatch;
        private const bool useCache = false;

        public bool IsBusy;
        public bool bondMode;
        /// <summary>
        /// Chosen in the constructor from whether the GALDEVIA_SERVER environment variable exists.
        /// </summary>
        public ApiManager.ServerAddress serverAddress;

        public const string GOOGLE_API_KEY = "YOUR_GOOGLE_API_KEY";
        public const string APP_RESUMED = "AppResumed";

        #endregion

        #region Properties

        public IColorManager ColorManager { get; set; }

        public IMMOSettings MMOSettings { get; set; }

        public VideoEmbedMethod VideoEmbedMethod { get; set; }

        public ApiManager ApiManager { get; set; }

        public User CurrentUser { get; set; }

        public Bond CurrentBond { get; set; }

        /// <summary>
        /// Providers the user added on the device. They are kept in Settings as JSON and get
        /// negative ids from GetNextUserServiceProviderID.
        /// </summary>
        public List<ServiceProvider> UserServiceProviders { get; set; }

        public List<CleaningVideo> CleaningVideos { get; set; }

        public CalendarEntries CalendarEntries { get; set; }

        /// <summary>
        /// Maps each CompanyType to its icon and background colour; filled by SetupCompanyTypes.
        /// </summary>
        public Dictionary<CompanyType, CompanyTypeItem> CompanyTypes { get; set; }

        /// <summary>
        /// Replaced with a new instance at the start of each LoadData, then filled concurrently by
        /// the loading tasks.
        /// </summary>
        public CompanyData CompanyData { get; set; }

        public ChangeOfAddressEmailData ChangeOfAddressEmailData { get; set; }

        /// <summary>
        /// Asks the platform's IDeviceInformation service for the version, and returns an empty
        /// string when no implementation is registered.
        /// </summary>
        public string VersionName
        {
            get
            {
                var deviceInformation = DependencyService.Get<IDeviceInformation>();

                if (deviceInformation != null)
                    return deviceInformation.GetDeviceVersion();

                return "";
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// The order matters here. ColorManager must exist before SetupCompanyTypes, which reads
        /// its colours. InitialiseApplication is an async void method started last, so the
        /// constructor returns as soon as that method reaches its first await.
        /// </summary>
        public AppManager(Application app)
        {
            this.app = app;
            // Published first, so GetInstance returns this object to any code that runs during the
            // rest of construction.
            instance = this;

            //  Setup the Api Manager
            ApiManager = new ApiManager();

            //  Setup the color theme manager
            ColorManager = new ColorManager();

            //  Setup the settings manager
            MMOSettings = new MMOSettings();

            //  Setup the company and service types
            SetupCompanyTypes();

            //  Default server address
            serverAddress = Environment.GetEnvironmentVariable("GALDEVIA_SERVER") != null ? ApiManager.ServerAddress.LocalHost : ApiManager.ServerAddress.Production;

            //  Default cleaning videos embed method
            VideoEmbedMethod = VideoEmbedMethod.Html5Video;

            //  Set the api server address
            Debug.Log($"Starting ApiManager. Server address is: {serverAddress.ToString()}");

            //  Start the app initialisation process
            InitialiseApplication();
        }

        #endregion

        #region Methods - Singleton

        /// <summary>
        /// Returns null until an AppManager has been constructed.
        /// </summary>
        public static AppManager GetInstance()
        {
            return instance;
        }

        #endregion

        #region Methods - Application Navigation

        /// <summary>
        /// Runs the start-up flow, and runs again from StartDashboardPage after a failed load.
        /// Because it is async void, callers can't await it. A saved user with a token, a bond and
        /// a stored PIN goes to EnterPinPage(false); the same user without a PIN goes to
        /// EnterNewPinPage(false). A saved user who fails the check has the token blanked and, if a
        /// PIN is stored, goes to EnterPinPage(true). Everyone else goes to the phone-number page.
        /// </summary>
        public async void InitialiseApplication()
        {
            try
            {
                //  Clear the current bond
                CurrentBond = null;

                //  Clear the lastGetMessaged date:
                lastGetMessagesRun = DateTime.MinValue;

                //  Start the splash screen
                StartSplashPage();
                // Holds the splash page for two seconds before any saved data is read.
                await Task.Delay(2000);

                //  Load the saved data
                LoadUserPrefs();

                //  Load the users bond
                if (CurrentUser != null && CurrentUser.Mobile != null)
                    GetBondInformation(CurrentUser.Mobile);

                //  If we have user information then start the enter pin page
                if (CurrentUser != null && CurrentUser.Token != Guid.Empty && CurrentBond != null)
                {
                    // Reached only when the saved user has a non-empty token and CurrentBond holds
                    // a bond from GetBondInformation. The bond was cleared at the start of this
                    // method, so it can't be one left over from an earlier run.
                    LogAction("AppManager.Update", "Startup", "App started with already signed in user");

                    //  Load the data from the API so it will be ready if the user logs in
                    Task.Run(() =>
                    {
                        // Runs on a thread-pool thread and is not awaited, so PIN entry can begin
                        // while data loads; StartDashboardPage waits for it later.
                        LoadData(CurrentUser.Mobile);
                    });

                    //  Go to either the enter pin or enter new pin page to authenticate the user
                    if (string.IsNullOrEmpty(GetPIN()))
                        StartEnterNewPinPage(false);
                    else
                        StartEnterPinPage(false);
                }
                else
                {
                    // Covers three cases: no saved user, an empty token, or no bond for the saved
                    // mobile number.
                    LogAction("AppManager.Update", "Startup", "App started for new user or invalid token");

                    // A saved user who failed the check keeps the profile but has to sign in
                    // again.
                    if (CurrentUser != null)
                    {
                        //  Blank the token so the user has to authenticate again
                        CurrentUser.Token = Guid.Empty;

                        //  Save the users data
                        await SaveUserPrefsAsync();

                        if (!string.IsNullOrEmpty(GetPIN()))
                        {
                            // With a PIN already set, the PIN page opens with requiresLogin true
                            // instead of the phone-number page, and the return stops the flow from
                            // reaching StartLoginPage.
                            StartEnterPinPage(true);
                            return;
                        }
                    }

                    //  Go to the login page
                    StartLoginPage();
                }
            }
            catch (Exception ex)
            {
                // Failures are only logged and no page change follows, so the app stays on
                // whichever page was last set.
                Debug.LogException(ex);
            }
        }

        /// <summary>
        /// Each Start...Page method replaces MainPage outright on the main thread, so the previous
        /// page stack is thrown away rather than pushed onto.
        /// </summary>
        public void StartSplashPage()
        {
            ThreadHelper.RunOnMainThread(() =>
            {
                app.MainPage = new SplashPage();
            });
        }
  
        /// <summary>
        /// isSignupFlow is passed straight to EnterNewPinPage. Wrapping the page in a
        /// NavigationPage gives later pages a stack to push onto.
        /// </summary>
        public void StartEnterNewPinPage(bool isSignupFlow)
        {
            ThreadHelper.RunOnMainThread(() =>
            {
                app.MainPage = new NavigationPage(new EnterNewPinPage(isSignupFlow));
            });
        }
        
        /// <summary>
        /// In this class, true comes from the branch where the saved token was just blanked, and
        /// false from the branch where the user passed the token and bond check.
        /// </summary>
        public void StartEnterPinPage(bool requiresLogin)
        {
            ThreadHelper.RunOnMainThread(() =>
            {
                app.MainPage = new NavigationPage(new EnterPinPage(requiresLogin));
            });
        }

        /// <summary>
        /// The start of sign-in, used when there is no usable saved user and no stored PIN.
        /// </summary>
        public void StartLoginPage()
        {
            ThreadHelper.RunOnMainThread(() =>
            {
                app.MainPage = new NavigationPage(new EnterPhoneNumberPage());
            });
        }

        /// <summary>
        /// Blocks the calling thread until LoadData finishes, reports the load time, and then
        /// either restarts start-up on failure or subscribes to "PopPages" and shows the dashboard.
        /// LoadData must have run first, because dataLoadStopwatch is only created there.
        /// </summary>
        public void StartDashboardPage()
        {
            //  Check if the data load has finished
            if (!isDataLoadFinished)
            {
                var counter = 0;

                // Polls every 100 ms, so the log line written every 50 rounds appears about every
                // five seconds.
                while (!isDataLoadFinished)
                {
                    counter++;

                    if (counter % 50 == 0)
                        Debug.Log("***** Waiting for data load ...");

                    System.Threading.Thread.Sleep(100);
                }
            }

            Debug.Log("***** IsDataLoaded: " + isDataLoadFinished);

            //  Track the load stopwatch
            dataLoadStopwatch.Stop();
            // If the dashboard is requested long after loading ended, the reported time includes
            // that gap as well.
            Analytics.TrackEvent("Data Load Time (ms)", new Dictionary<string, string>
            {
                {  "Time",  dataLoadStopwatch.ElapsedMilliseconds.ToString() }
            });

            Debug.Log("Data Load Time (ms): " + dataLoadStopwatch.ElapsedMilliseconds.ToString());

            //  If we fail to get the basic information from the server, redirect back to
            //  the beginning to try again until we succeed.
            if (dataLoadFailed)
            {
                // Goes back through the splash page and the saved-data checks. On this path no
                // dashboard is shown and no subscription is made.
                InitialiseApplication();
                return;
            }

            //  Subscribe to the global messaging event
            MessagingCenter.Subscribe<AppManager, int>(this, "PopPages", (AppManager sender, int pages) =>
            {
                // Messages can arrive on any thread, but navigation must change on the main
                // thread. If no CompanyListPage is on the stack yet, the handler waits 100 ms once
                // before popping.
                Device.BeginInvokeOnMainThread(() =>
                {
                    //  Ensure the page we want to pop to exists
                    if (!PageExists(typeof(CompanyListPage)))
                        System.Threading.Thread.Sleep(100);

                    // Pops the requested number of pages, following the rules in PopPages.
                    PopPages(pages);
                });
            });

            //  Go to the dashboard page
            ThreadHelper.RunOnMainThread(() =>
            {
                // Replacing MainPage throws away the PIN page stack, so the dashboard becomes the
                // new root.
                app.MainPage = new NavigationPage(new Dashboard());
            });
        }

        #endregion

        #region Methods - User Saving and Loading

        /// <summary>
        /// Only with deleteSettings true does it delete the calendar events and call
        /// Settings.DeleteAll. Either way, this instance stops receiving the "PopPages" and
        /// "RefreshDashboard" messages. CurrentUser and CurrentBond are left as they are.
        /// </summary>
        public async Task SignOutAsync(bool deleteSettings = false)
        {
            Debug.Log("Sign out async start");

            //  Delete the calendar entries
            if (deleteSettings)
            {
                // Needs CalendarEntries to be set, which GetCalendarEntries does inside LoadData.
                await CalendarEntries.DeleteAllEventsAsync();
                Settings.DeleteAll();
            }

            //  Remove popup events
            MessagingCenter.Unsubscribe<AppManager, int>(this, "PopPages");
            //  Remove the refresh event messages
            MessagingCenter.Unsubscribe<AppManager>(this, "RefreshDashboard");

            Debug.Log("Sign out async finish");
        }

        #endregion
        
        #region Methods - Data Load
        /// <summary>
        /// Runs on its caller's thread until all task groups end. It resets the completion flags,
        /// records a Logon analytics event, aligns the user's VacateID with the bond's, replaces
        /// CompanyData and starts three task groups in parallel. CurrentUser and CurrentBond must
        /// both be set before it is called.
        /// </summary>
        public void LoadData(string phoneNumber)
        {
            //  Load all the separate data modules using a stopwatch to track the total load time.
            dataLoadStopwatch = Stopwatch.StartNew();

            // Reset before any work starts, so a poll in StartDashboardPage can't see the previous
            // run's result.
            isDataLoadFinished = false;
            dataLoadFailed = false;

            //  Track the start of loading:
            string eventName = "Logon";
            Dictionary<string, string> eventProperties = new Dictionary<string, string>();
            // One property combines the name, mobile number, app version and build, and the device
            // maker and model.
            eventProperties.Add("User", (CurrentUser.FirstName + " " + CurrentUser.LastName + ", " + CurrentUser.Mobile + ", " + Plugin.DeviceInfo.CrossDeviceInfo.Current.AppVersion + "(" + Plugin.DeviceInfo.CrossDeviceInfo.Current.AppBuild + "), " +  Plugin.DeviceInfo.CrossDeviceInfo.Current.Manufacturer + ":" + Plugin.DeviceInfo.CrossDeviceInfo.Current.Model));
            Analytics.TrackEvent(eventName, eventProperties);

            // After these two checks the user's VacateID always equals the bond's. For example,
            // user 0 with bond 42 gives 42, and user 7 with bond 42 also gives 42.
            if (CurrentUser.VacateID == 0)
                CurrentUser.VacateID = CurrentBond.VacateID;

            if (CurrentUser.VacateID != CurrentBond.VacateID)
            {
                CurrentUser.VacateID = CurrentBond.VacateID;
            }

            // A fresh CompanyData for each load, so companies from an earlier load or user don't
            // carry over.
            CompanyData = new CompanyData();

            //  Kick off all the background tasks for loading the MoveMeOut data
            List<Task> tasks = new List<Task>();
            // The steps in this group run in order. GetUserServiceProviders fills
            // UserServiceProviders before GetAgentCompanies passes that list to
            // CompanyData.InitializeData.
            tasks.Add(Task.Factory.StartNew(() =>
            {
                //  Get the default companies
                GetDefaultCompanies();
                
                //  Get user service providers
                GetUserServiceProviders();
                
                //  Get the agent's service provider information
                GetAgentCompanies();
            }));
            
            // The checklist and the videos load one after the other on this group's thread, in
            // parallel with the other groups.
            tasks.Add(Task.Factory.StartNew(() =>
            {
                //  Get the cleaning checklist information
                GetCleaningChecklist();
                GetCleaningVideos();
            }));
            
            // Calendar entries are read from Settings first. Standard events are added only when
            // calendar permission is granted and the user's AddToCalendar flag is set.
            tasks.Add(Task.Factory.StartNew(async () =>
            {
                //  Get the calendar entries from the database
                GetCalendarEntries();

                //  Add the estimated dates if required
                if (await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Calendar) == PermissionStatus.Granted
                    && CurrentUser.AddToCalendar)
                    await CalendarEntries.AddStandardEventsAsync();
            }));

            //  Wait for all the tasks to complete
            try
            {
                // Blocks until the groups end; an exception from any group surfaces here wrapped
                // in an AggregateException.
                Task.WaitAll(tasks.ToArray());
            }
            catch (Exception ex)
            {
                // A task that throws marks the load failed, so StartDashboardPage starts again
                // instead of waiting for ever.
                Debug.LogException(ex);
                dataLoadFailed = true;
            }

            // Set in every case, after the failure flag, so StartDashboardPage stops polling and
            // then finds dataLoadFailed already decided.
            isDataLoadFinished = true;
        }

        /// <summary>
        /// Posts the phone number to the bond endpoint and sets CurrentBond from the reply. A
        /// literal "null" reply is recorded in analytics and leaves CurrentBond unchanged. A reply
        /// that Bond.Deserialize turns into null, or a request error, sets CurrentBond to null.
        /// </summary>
        public void GetBondInformation(string phoneNumber)
        {
            Debug.Log("GetBondInformation - started");

            try
            {
                Debug.Log("Http Request GetBondInformation - started");

                ApiManager.HttpPost(ApiManager.AccountApiEndpoint.RequestBondInformation,
                    (result) =>
                    {
                        Debug.Log("Http Request GetBondInformation - finished");

                        // The literal null reply is recorded with the phone number, and
                        // CurrentBond keeps the value it had before.
                        if (result == "null")
                        {
                            Analytics.TrackEvent("Bond Information is null", new Dictionary<string, string>
                            {
                                { "Phone", phoneNumber }
                            });

                            return;
                        }

                        var bond = Bond.Deserialize(result);

                        if (bond != null)
                        {
                            // The raw reply text is sent as the activity details.
                            SaveUserActivity("Startup", ActivityActionType.GetBondInformation, result);
                            // When the reply has no ShareInspectionDate key, the flag defaults to
                            // true; if the key is present with false, false is kept.
                            if (result.IndexOf("\"ShareInspectionDate\"") < 0)
                                bond.ShareInspectionDate = true;
                            CurrentBond = bond;
                        }
                        else
                            CurrentBond = null;

                        Debug.Log("GetBondInformation - finished");

                    }, (error) =>
                    {
                        Debug.LogError("GaldeVia.Helpers.AppManager.GetBondInformation: " + error);

                        // A failed request clears the bond, which sends InitialiseApplication down
                        // the sign-in branch.
                        CurrentBond = null;

                    }, phoneNumber);
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
                // Rethrown so a failure to start the request reaches InitialiseApplication's
                // catch.
                throw;
            }
        }

        /// <summary>
        /// Requests the default companies for the bond's agent id and state and passes them to
        /// CompanyData.LoadDefaultCompanies. Request errors are only logged. Exceptions raised
        /// while starting the request, including a missing bond, are rethrown, so Task.WaitAll in
        /// LoadData marks the load failed.
        /// </summary>
        private void GetDefaultCompanies()
        {
            Debug.Log("GetDefaultCompanies - started");

            try
            {
                ApiManager.HttpPost(ApiManager.AccountApiEndpoint.GetDefaultCompanies,
                    (serviceProvidersJSON) =>
                {
                    Debug.Log("Http Request GetDefaultCompanies - finished");
                    
                    // The reply is read as a JSON array of providers.
                    var serviceProviders = JsonConvert.DeserializeObject<List<ServiceProvider>>(serviceProvidersJSON);

                    CompanyData.LoadDefaultCompanies(serviceProviders);
                    
                    Debug.Log("GetDefaultCompanies - finished");
                }, (error) =>
                {
                    Debug.LogError("GaldeVia.Helpers.AppManager.GetDefaultCompanies: " + error);
                }, CurrentBond.AgentID.ToString(), CurrentBond.State);
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
                throw;
            }
        }

        /// <summary>
        /// Restores the user's own providers from Settings. With nothing saved, the list becomes
        /// empty rather than null, so later Add, Min and RemoveAll calls work.
        /// </summary>
        public void GetUserServiceProviders()
        {
            //  Get the settings data
            var userServiceProviders = Settings.GetString(SettingsKey.UserServiceProviders, "");

            if (string.IsNullOrEmpty(userServiceProviders))
                UserServiceProviders = new List<ServiceProvider>();
            else
                UserServiceProviders = JsonConvert.DeserializeObject<List<ServiceProvider>>(userServiceProviders);
        }

        /// <summary>
        /// Local ids count downward. An empty list gives -1, and a list with ids -1 and -3 gives
        /// -4, so each new id is below every id already in the list.
        /// </summary>
        public int GetNextUserServiceProviderID()
        {
            if (UserServiceProviders.Count == 0)
                return -1;
            else
                return UserServiceProviders.Min(s => s.ID) - 1;
        }

        /// <summary>
        /// Overwrites any ID the caller set, adds the provider to both the local list and
        /// CompanyData, then saves it locally and to the server.
        /// </summary>
        public void AddUserServiceProvider(ServiceProvider serviceProvider)
        {
            //  Update the id
            serviceProvider.ID = GetNextUserServiceProviderID();

            //  Add the template to the list
            UserServiceProviders.Add(serviceProvider);
            CompanyData.AddCompany(serviceProvider);

            //  Save the company list
            SaveUserServiceProviders();
        }

        /// <summary>
        /// Only CompanyData is updated directly; SaveUserServiceProviders then serialises
        /// UserServiceProviders as it stands.
        /// </summary>
        public void UpdateUserServiceProvider(ServiceProvider serviceProvider)
        {
            //  Update the template to the list
            CompanyData.UpdateCompany(serviceProvider);

            //  Save the company list
            SaveUserServiceProviders();
        }

        /// <summary>
        /// Removes by ID, so every entry with that ID is removed; the count is logged before and
        /// after.
        /// </summary>
        public void DeleteUserServiceProvider(ServiceProvider serviceProvider)
        {
            Debug.Log("User Service Providers: " + UserServiceProviders.Count());

            //  Delete the service provider
            CompanyData.RemoveCompany(serviceProvider);
            UserServiceProviders.RemoveAll(s => s.ID == serviceProvider.ID);

            //  Save the company list
            SaveUserServiceProviders();

            Debug.Log("User Service Providers: " + UserServiceProviders.Count());
        }

        /// <summary>
        /// The local Settings copy is written before the post, so it survives a missing bond or a
        /// failed request. Both of those failures are only logged.
        /// </summary>
        public void SaveUserServiceProviders()
        {
            try
            {
                //  Serialize the array
                var userServiceProviders = JsonConvert.SerializeObject(UserServiceProviders);

                //  Save the company information
                Settings.SetString(SettingsKey.UserServiceProviders, userServiceProviders);

                Debug.Log("Http Request SaveUserServiceProviders - started");

                ApiManager.HttpPost(ApiManager.AccountApiEndpoint.SaveUserServiceProviders,
                    userServiceProviders, (result) =>
                {
                    Debug.Log("Http Request SaveUserServiceProviders - finished");
                }, (error) =>
                {
                    Debug.LogError("GaldeVia.Helpers.AppManager.SaveUserServiceProviders: " + error);
                }, CurrentBond.VacateID.ToString(), CurrentBond.ProspectID.ToString());
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
            }
        }
        
        /// <summary>
        /// Restores entries from Settings. Both an empty setting and JSON that throws while parsing
        /// give an empty CalendarEntries.
        /// </summary>
        public void GetCalendarEntries()
        {
            try
            {
                //  Get the settings data
                var settingsData = Settings.GetString(SettingsKey.CalendarEntries, "");

                if (string.IsNullOrEmpty(settingsData))
                    CalendarEntries = new CalendarEntries();
                else
                    CalendarEntries = JsonConvert.DeserializeObject<CalendarEntries>(settingsData);
            }
            catch (Exception ex)
            {
                CalendarEntries = new CalendarEntries();
                Debug.LogException(ex);
            }
        }

        /// <summary>
        /// Writes the entries back for GetCalendarEntries. On an error it only logs, and the
        /// previously saved copy stays.
        /// </summary>
        public void SaveCalendarEntries()
        {
            try
            {
                //  Serialize the array
                var entriesJson = JsonConvert.SerializeObject(CalendarEntries);

                //  Save the calendar entries
                Settings.SetString(SettingsKey.CalendarEntries, entriesJson);
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
            }
        }

        /// <summary>
        /// Stores CompanyData under its own key for GetCompanyData; serialisation errors are only
        /// logged.
        /// </summary>
        public void SaveCompanyData()
        {
            try
            {
                //  Serialize the array
                var companyDataJSON = JsonConvert.SerializeObject(CompanyData);

                //  Save the company data
                Settings.SetString(SettingsKey.CompanyData, companyDataJSON);
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
            }
        }

        /// <summary>
        /// Unlike GetCalendarEntries, a parse failure leaves CompanyData as it was instead of
        /// resetting it.
        /// </summary>
        public void GetCompanyData()
        {
            try
            {
                //  Get the settings data
                var companyDataJSON = Settings.GetString(SettingsKey.CompanyData, "");

                if (string.IsNullOrEmpty(companyDataJSON))
                    CompanyData = new CompanyData();
                else
                    CompanyData = JsonConvert.DeserializeObject<CompanyData>(companyDataJSON);
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
            }
        }

        /// <summary>
        /// Requests the agent's companies by agent id, vacate id and state, and initialises
        /// CompanyData with them together with UserServiceProviders. On a request error CompanyData
        /// is still initialised, with null for the agent list, so the user's own providers appear
        /// either way.
        /// </summary>
        private void GetAgentCompanies()
        {
            Debug.Log("GetAgentCompanies - started");

            try
            {
                Debug.Log("Http Request GetAgentCompanies - started");

                ApiManager.HttpPost(ApiManager.AccountApiEndpoint.GetAgentCompanies,
                    (serviceProvidersJSON) =>
                    {
                        Debug.Log("Http Request GetAgentCompanies - finished");

                        var serviceProviders = JsonConvert.DeserializeObject<List<ServiceProvider>>(serviceProvidersJSON);
                        
                        CompanyData.InitializeData(serviceProviders, UserServiceProviders);

                        Debug.Log("GetAgentCompanies - finished");
                    }, (serviceProvidersError) =>
                    {
                        Debug.LogError("GaldeVia.Helpers.AppManager.GetAgentCompanies: " + serviceProvidersError);

                        // Passes null for the agent list while keeping the user's own providers.
                        CompanyData.InitializeData(null, UserServiceProviders);
                    }, CurrentBond.AgentID.ToString(), CurrentBond.VacateID.ToString(), CurrentBond.State);
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
                // Rethrown so Task.WaitAll in LoadData marks the load failed.
                throw;
            }
        }

        /// <summary>
        /// Returns at once when there is no bond or when the previous run was less than 60 seconds
        /// ago. A call 45 seconds after the last run returns; a call 65 seconds after goes ahead.
        /// Fetched messages are merged into the MessageManager store, which is then saved.
        /// </summary>
        public async Task GetMessagesAsync()
        {
            try
            {
                if (CurrentBond == null)
                    return;

                if (lastGetMessagesRun != DateTime.MinValue)
                {
                    if ((DateTime.Now - lastGetMessagesRun).TotalSeconds < 60)
                        return;
                }

                // Recorded before the request is made, so a failed request also counts toward the
                // 60 seconds.
                lastGetMessagesRun = DateTime.Now;

                Debug.Log("GetMessages - started");
                
                // Loaded before the request, so the callback merges into the stored messages.
                var messageManager = MessageManager.Load();

                ApiManager.HttpPost(ApiManager.AccountApiEndpoint.GetMessages,
                    (result) =>
                    {
                        // Dates in the reply are read as UTC.
                        JsonSerializerSettings serializerSettings = new JsonSerializerSettings
                        {
                            DateTimeZoneHandling = DateTimeZoneHandling.Utc
                        };
                        var messages = JsonConvert.DeserializeObject<List<Message>>(result, serializerSettings);

                        // A null reply body leaves the stored messages unchanged.
                        if (messages == null)
                            return;

                        foreach (var message in messages)
                        {
                            // Each fetched message is tagged as coming from the agent and coloured
                            // with the phone colour. It uses the listing agent's image when one is
                            // set, and the agent's image otherwise.
                            message.MessageType = "AGENT";
                            message.MessageTypeColor = ColorManager.PhoneColor;
                            message.ImageSource = (!string.IsNullOrEmpty(CurrentBond.ListingAgentImageURL) ? CurrentBond.ListingAgentImageURL : CurrentBond.AgentImageURL);
                            messageManager.UpsertMessage(message);
                        }

                        // Saved once, after all messages have been passed to UpsertMessage.
                        messageManager.Save();

                        Debug.Log("GetMessages - finished");

                    }, (error) =>
                    {
                        Debug.LogError("GaldeVia.Helpers.AppManager.GetMessages: " + error);

                    }, CurrentUser.Mobile, CurrentBond.VacateID.ToString());
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
                throw;
            }
        }
        
        /// <summary>
        /// Prefers the category list cached in Settings. Only when nothing is cached, or the cache
        /// parses to null, does it fetch the checklist, build categories through CompanyData and
        /// save them with SaveCleaningList, so later loads use the cache. Exceptions are logged
        /// here and not rethrown, so they don't mark LoadData as failed.
        /// </summary>
        private void GetCleaningChecklist()
        {
            Debug.Log("GetCleaningChecklist - started");

            try
            {
                List<CleaningCategoryData> cleaningData = null;

                //  Try to load the order and list from the settings
                var cleaningCategoryListJson = Settings.GetString(SettingsKey.CleaningCategories, "");

                // An empty setting means nothing is cached, and the server is asked instead.
                if (cleaningCategoryListJson != "")
                    cleaningData = JsonConvert.DeserializeObject<List<CleaningCategoryData>>(cleaningCategoryListJson);

                if (cleaningData == null)
                {
                    Debug.Log("Http Request GetCleaningChecklist - started");

                    ApiManager.HttpPost(ApiManager.AccountApiEndpoint.GetCleaningChecklist,
                        (result) =>
                        {
                            Debug.Log("Http Request GetCleaningChecklist - finished");
                            
                            //  Get the checklist data from the server
                            List<ChecklistModel> checklist = JsonConvert.DeserializeObject<List<ChecklistModel>>(result);
                            
                            //  Turn it into a cleaning check list
                            CompanyData.GenerateCleaningListData(checklist);
                            
                            //  Save the checklist to the api server
                            SaveCleaningList();
                            
                            Debug.Log("GetCleaningChecklist - finished");

                        }, (error) =>
                        {
                            Debug.LogError("GaldeVia.Helpers.AppManager.GetCleaningChecklist: " + error);

                        }, CurrentUser.Mobile);
                }
                else
                {
                    // Cached categories skip the server; themes are applied after the assignment
                    // so they act on this list.
                    CompanyData.cleaningCategories = cleaningData;
                    CompanyData.SetCleaningCategoryThemes();
                }
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
            }
        }

        /// <summary>
        /// Fetches the video list with a GET. A request error or an exception falls back to
        /// GetCleaningVideosDefault, so CleaningVideos gets filled in every one of those cases.
        /// </summary>
        private void GetCleaningVideos()
        {
            Debug.Log("GetCleaningVideos - started");

            try
            {
                Debug.Log("Http Request GetCleaningVideos - started");

                ApiManager.HttpGet(ApiManager.AccountApiEndpoint.GetCleaningVideos,
                    (result) =>
                    {
                        Debug.Log("Http Request GetCleaningVideos - finished");

                        // Replaces the whole list with the server's reply.
                        CleaningVideos = JsonConvert.DeserializeObject<List<CleaningVideo>>(result);
                        
                        Debug.Log("GetCleaningVideos - finished");

                    }, (error) =>
                    {
                        Debug.LogError("GaldeVia.Helpers.AppManager.GetCleaningVideos: " + error);
                        GetCleaningVideosDefault();
                    });
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
                GetCleaningVideosDefault();
            }
        }

        /// <summary>
        /// Builds five videos across the bathroom, kitchen and general categories. Each source is a
        /// YouTube embed when VideoEmbedMethod is IFrameYoutube, and a direct video file otherwise,
        /// as with the constructor's Html5Video default.
        /// </summary>
        private void GetCleaningVideosDefault()
        {
            CleaningVideos = new List<CleaningVideo>();

            CleaningVideos.Add(new CleaningVideo
            {
                Category = CleaningCategory.Bathrooms,
                Description = "How to clean the shower",
                Source = (VideoEmbedMethod == VideoEmbedMethod.IFrameYoutube ? "http://www.youtube.com/embed/3rE6aPsGqSI" : "https://media.example/mmovideos/Shower.mp4")
            });

            CleaningVideos.Add(new CleaningVideo
            {
                Category = CleaningCategory.Kitchen,
                Description = "How to clean the oven & stove",
                Source = (VideoEmbedMethod == VideoEmbedMethod.IFrameYoutube ? "http://www.youtube.com/embed/SVnYMXgktiI" : "https://media.example/mmovideos/Stove%20and%20Oven.mp4")
            });

            CleaningVideos.Add(new CleaningVideo
            {
                Category = CleaningCategory.Kitchen,
                Description = "How to clean the rangehood",
                Source = (VideoEmbedMethod == VideoEmbedMethod.IFrameYoutube ? "http://www.youtube.com/embed/1Q1ZdGmT0YI" : "https://media.example/mmovideos/Rangehood.mp4")
            });

            CleaningVideos.Add(new CleaningVideo
            {
                Category = CleaningCategory.General,
                Description = "How to clean the windows",
                Source = (VideoEmbedMethod == VideoEmbedMethod.IFrameYoutube ? "http://www.youtube.com/embed/55xZsgpvehQ" : "https://media.example/mmovideos/Windows.mp4")
            });

            CleaningVideos.Add(new CleaningVideo
            {
                Category = CleaningCategory.General,
                Description = "How to clean the window sills & skirting boards",
                Source = (VideoEmbedMethod == VideoEmbedMethod.IFrameYoutube ? "http://www.youtube.com/embed/LfkzMrqntdA" : "https://media.example/mmovideos/Skirting%20Boards.mp4")
            });
        }

        /// <summary>
        /// Always writes the user to Settings. It posts to the server only when a bond exists,
        /// because SaveUserSettings sends the bond's vacate and prospect ids.
        /// </summary>
        public async Task SaveUserPrefsAsync()
        {
            //  Serialize the data
            var userJSON = JsonConvert.SerializeObject(CurrentUser);

            //  Save the settings data
            Settings.SetString(SettingsKey.LoggedInUser, userJSON);

            if (CurrentBond != null)
            {
                await Task.Run(() =>
                {
                    SaveUserSettings();
                });
            }
        }

        /// <summary>
        /// Reads the saved user back for InitialiseApplication.
        /// </summary>
        public void LoadUserPrefs()
        {
            //  Get the settings data
            var userJSON = Settings.GetString(SettingsKey.LoggedInUser, "");

            // Cleared first, so an empty setting leaves CurrentUser null and InitialiseApplication
            // routes to sign-in.
            CurrentUser = null;

            if (!string.IsNullOrEmpty(userJSON))
                CurrentUser = User.Deserialize(userJSON);
        }

        /// <summary>
        /// Writes the categories to Settings before posting, so GetCleaningChecklist finds them at
        /// the next load even if the post fails or no bond is set.
        /// </summary>
        public void SaveCleaningList()
        {
            try
            {
                //  Serialize the data
                var cleaningCategoryListJson = JsonConvert.SerializeObject(CompanyData.cleaningCategories);

                //  Save the settings data
                Settings.SetString(SettingsKey.CleaningCategories, cleaningCategoryListJson);

                Debug.Log("Http Request SaveUserChecklist - started");

                ApiManager.HttpPost(ApiManager.AccountApiEndpoint.SaveUserChecklist,
                    cleaningCategoryListJson, (result) =>
                    {
                        Debug.Log("Http Request SaveUserChecklist - finished");
                    }, (error) =>
                    {
                        Debug.LogError("GaldeVia.Helpers.AppManager.SaveCleaningChecklist: " + error);
                    }, CurrentBond.VacateID.ToString(), CurrentBond.ProspectID.ToString());
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
            }
        }

        /// <summary>
        /// Posts the caller's JSON unchanged with the bond's ids; nothing is stored locally.
        /// </summary>
        public void SaveServicesList(string json)
        {
            try
            {
                Debug.Log("Http Request SaveUserServices - started");

                ApiManager.HttpPost(ApiManager.AccountApiEndpoint.SaveUserServices,
                    json, (result) =>
                    {
                        Debug.Log("Http Request SaveUserServices - finished");
                    }, (error) =>
                    {
                        Debug.LogError("GaldeVia.Helpers.AppManager.SaveServicesList: " + error);
                    }, CurrentBond.VacateID.ToString(), CurrentBond.ProspectID.ToString());
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
            }
        }

        /// <summary>
        /// Sends the whole serialised CurrentUser with the bond's vacate and prospect ids.
        /// SaveUserPrefsAsync calls it on a thread-pool thread.
        /// </summary>
        public void SaveUserSettings()
        {
            try
            {
                //  Serialize the data
                var settingsJSON = JsonConvert.SerializeObject(CurrentUser);

                Debug.Log("Http Request SaveUserSettings - started");

                ApiManager.HttpPost(ApiManager.AccountApiEndpoint.SaveUserSettings,
                    settingsJSON, (result) =>
                    {
                        Debug.Log("Http Request SaveUserSettings - finished");
                    }, (error) =>
                    {
                        Debug.LogError("GaldeVia.Helpers.AppManager.SaveUserSettings: " + error);
                    }, CurrentBond.VacateID.ToString(), CurrentBond.ProspectID.ToString());
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
            }
        }

        /// <summary>
        /// Fills the company fields with 0 and empty strings and calls the full overload.
        /// </summary>
        public async void SaveUserActivity(string section, ActivityActionType action)
        {
            SaveUserActivity(section, action, 0, 0, "", "");
        }
        
        /// <summary>
        /// Same as the short overload, but passes the caller's details through.
        /// </summary>
        public async void SaveUserActivity(string section, ActivityActionType action, string details)
        {
            SaveUserActivity(section, action, 0, 0, "", details);
        }

        /// <summary>
        /// Fire-and-forget: it is async void, so callers can't wait for it. It builds a
        /// UserActivity and posts it on a thread-pool thread, and exceptions from that work are
        /// caught at the await and only logged. It does not read CurrentBond, so it needs no bond
        /// ids.
        /// </summary>
        public async void SaveUserActivity(string section, ActivityActionType action, int companyTypeID, int companyID, string companyName, string details)
        {
            try
            {
                Debug.Log("Http Request SaveUserActivity - started");
                
                await Task.Run(() =>
                {
                    var activity = new UserActivity {
                        Section = section,
                        Action = action.ToString(),
                        CompanyTypeID = companyTypeID,
                        CompanyID = companyID,
                        CompanyName = companyName,
                        Details = details
                    };

                    var json = JsonConvert.SerializeObject(activity);

                    ApiManager.HttpPost(ApiManager.AccountApiEndpoint.SaveUserActivity,
                        json, (result) =>
                        {
                            Debug.Log("Http Request SaveUserActivity - finished");
                        }, (error) =>
                        {
                            Debug.LogError("GaldeVia.Helpers.AppManager.SaveUserActivity: " + error);
                        });
                });
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        #endregion

        #region Methods - Miscellaneous

        /// <summary>
        /// Writes only to the debug log. The label is the user's mobile number when a user is
        /// loaded, and empty otherwise.
        /// </summary>
        public void LogAction(string actionLocation, string action, string actionDetail)
        {
            string category = "MoveMeOut";
            string label = "";

            if (CurrentUser != null)
                label = CurrentUser.Mobile;

            Debug.Log("****** " + category + " - " + label + " - " + actionLocation + ", " + action + ", " + actionDetail);
        }

        /// <summary>
        /// Opens the platform map app with a search for the company. iOS and UWP search by name
        /// with "&amp;" replaced by "and", and iOS also turns spaces into "+". Android searches by
        /// the URI-escaped address. For example, "Tiles &amp; Grout" becomes "Tiles+and+Grout" on
        /// iOS.
        /// </summary>
        public static void LaunchMapApp(string companyName, string companyAddress)
        {
            try
            {
                var mapName = companyName.Replace("&", "and");
                var mapAddress = Uri.EscapeUriString(companyAddress);

                //  Determin the app to launch based on the platform
                var mapUri = "";

                // On any other platform mapUri stays empty, so new Uri throws and the exception is
                // only logged.
                switch (Device.RuntimePlatform)
                {
                    case Device.iOS:
                        mapUri = string.Format("http://maps.apple.com/maps?q={0}", mapName.Replace(' ', '+'));
                        break;
                    case Device.Android:
                        mapUri = string.Format("geo:0,0?q={0}", mapAddress);
                        break;
                    case Device.UWP:
                        mapUri = string.Format("bingmaps:?q={0}", mapName);
                        break;
                }

                //  Launch the app
                Device.OpenUri(new Uri(mapUri));
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
            }
        }
        
        /// <summary>
        /// Removes the page just below the top pagesToPop - 1 times, then awaits a pop of the top
        /// page. With stack A,B,C,D,E and 3, D and C are removed and E is popped, leaving A,B.
        /// There is no stack-size check here, unlike PopPages.
        /// </summary>
        public static async Task PopPagesAsync(int pagesToPop)
        {
            Debug.Log("PopPages - start");

            // Always removes the page second from the top; after each removal a lower page moves
            // into that spot.
            for (var i = 1; i < pagesToPop; i++)
                Application.Current.MainPage.Navigation.RemovePage(Application.Current.MainPage.Navigation.NavigationStack[Application.Current.MainPage.Navigation.NavigationStack.Count - 2]);

            await Application.Current.MainPage.Navigation.PopAsync();

            Debug.Log("PopPages - finish");
        }

        /// <summary>
        /// Uses the same removal pattern as PopPagesAsync: with stack A,B,C,D,E and 3, D and C are
        /// removed and E is popped, leaving A,B. A count of 1 or less only pops the top page.
        /// Errors are logged, not thrown, so the "PopPages" message handler never sees them.
        /// </summary>
        public static void PopPages(int pagesToPop)
        {
            try
            {
                Debug.Log("PopPages - start");
                Debug.Log("PopPages - current stack count: " + Application.Current.MainPage.Navigation.NavigationStack.Count);

                // Runs only when the stack holds more than pagesToPop pages, so the root page
                // stays; otherwise nothing is popped. The final PopAsync is not awaited.
                if (Application.Current.MainPage.Navigation.NavigationStack.Count > pagesToPop)
                {
                    for (var i = 1; i < pagesToPop; i++)
                        Application.Current.MainPage.Navigation.RemovePage(Application.Current.MainPage.Navigation.NavigationStack[Application.Current.MainPage.Navigation.NavigationStack.Count - 2]);

                    Application.Current.MainPage.Navigation.PopAsync();
                }

                Debug.Log("PopPages - finish");
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
            }
        }

        /// <summary>
        /// Pops back to the nearest page of type DestinationPage, searching down from the second
        /// page from the top and stopping before index 0. Nothing happens when no page of that type
        /// is on the stack.
        /// </summary>
        public static async Task PopToPageAsync(Type DestinationPage)
        {
            var PageIndex = 0;
            var PagesToPop = 0;

            if (PageExists(DestinationPage))
            {
                // With stack A,B,C,D,E and destination B, the search counts D and C before
                // stopping at B, so PagesToPop is 2 and PageIndex is 2.
                for (var i = Application.Current.MainPage.Navigation.NavigationStack.Count - 2; i > 0; i--)
                {
                    if (Application.Current.MainPage.Navigation.NavigationStack[i].GetType().Equals(DestinationPage))
                        break;

                    PageIndex = i;
                    PagesToPop++;
                }

                // Removing at the same index works because each removal shifts the pages above it
                // down by one. In the example, C goes and then D, and PopAsync then takes E,
                // leaving A,B.
                for (var i = 0; i < PagesToPop; i++)
                    Application.Current.MainPage.Navigation.RemovePage(Application.Current.MainPage.Navigation.NavigationStack[PageIndex]);

                await Application.Current.MainPage.Navigation.PopAsync();
            }
        }

        /// <summary>
        /// Logs each page's type, from the root upwards.
        /// </summary>
        public static void ShowPages()
        {
            foreach (var page in Application.Current.MainPage.Navigation.NavigationStack)
                Debug.Log(page.GetType().ToString());
        }

        /// <summary>
        /// Matches the exact runtime type, so a subclass of pageType doesn't count. Any exception
        /// while reading the stack is logged and gives false.
        /// </summary>
        public static bool PageExists(Type pageType)
        {
            try
            {
                for (var pageCounter = 1; pageCounter <= Application.Current.MainPage.Navigation.NavigationStack.Count; pageCounter++)
                {
                    if (Application.Current.MainPage.Navigation.NavigationStack[pageCounter - 1].GetType() == pageType)
                        return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
            }
            return false;
        }

        #region Methods -  PIN Storage

        /// <summary>
        /// The PIN is kept in Settings. An empty result means no PIN is set, which sends
        /// InitialiseApplication to EnterNewPinPage or the phone-number page.
        /// </summary>
        public static string GetPIN()
        {
            return Settings.GetString(SettingsKey.PIN, "");
        }

        /// <summary>
        /// Overwrites any stored PIN; GetPIN reads it back at the next start-up.
        /// </summary>
        public static void SavePIN(string pin)
        {
            Settings.SetString(SettingsKey.PIN, pin);
        }

        #endregion

        #region Methods - Company Setup

        /// <summary>
        /// Builds the CompanyType lookup. Dictionary.Add throws on a repeated key, so each type can
        /// be listed only once. Trade and cleaning types share the cleaning icon and colour, and
        /// moving types share the removalist ones. Utility, government, financial, insurance,
        /// health and membership types get their own icons and colours. It reads ColorManager, so
        /// it must run after that is set.
        /// </summary>
        public void SetupCompanyTypes()
        {
            // A new dictionary on every call, so calling again doesn't hit duplicate keys.
            CompanyTypes = new Dictionary<CompanyType, CompanyTypeItem>();

            //  Carpet Cleaning
            CompanyTypes.Add(CompanyType.CarpetCleaning, new CompanyTypeItem
            {
                CompanyType = CompanyType.CarpetCleaning,
                ImageSource = "CleaningIcon.png",
                BackgroundColor = ColorManager.CleaningColor
            });

            //  Pest Control
            CompanyTypes.Add(CompanyType.PestControl, new CompanyTypeItem
            {
                CompanyType = CompanyType.PestControl,
                ImageSource = "CleaningIcon.png",
                BackgroundColor = ColorManager.CleaningColor
            });

            //  Cleaning
            CompanyTypes.Add(CompanyType.CleaningCompany, new CompanyTypeItem
            {
                CompanyType = CompanyType.CleaningCompany,
                ImageSource = "CleaningIcon.png",
                BackgroundColor = ColorManager.CleaningColor
            });

            //  Gardening
            CompanyTypes.Add(CompanyType.Gardening, new CompanyTypeItem
            {
                CompanyType = CompanyType.Gardening,
                ImageSource = "CleaningIcon.png",
                BackgroundColor = ColorManager.CleaningColor
            });

            //  Handyman
            CompanyTypes.Add(CompanyType.Handyman, new CompanyTypeItem
            {
                CompanyType = CompanyType.Handyman,
                ImageSource = "CleaningIcon.png",
                BackgroundColor = ColorManager.CleaningColor
            });

            //  Boxes
            CompanyTypes.Add(CompanyType.Boxes, new CompanyTypeItem
            {
                CompanyType = CompanyType.Boxes,
                ImageSource = "MovingIcon.png",
                BackgroundColor = ColorManager.RemovalistColor
            });

            //  Trailer
            CompanyTypes.Add(CompanyType.Trailer, new CompanyTypeItem
            {
                CompanyType = CompanyType.Trailer,
                ImageSource = "MovingIcon.png",
                BackgroundColor = ColorManager.RemovalistColor
            });

            //  Removalist
            CompanyTypes.Add(CompanyType.Removalist, new CompanyTypeItem
            {
                CompanyType = CompanyType.Removalist,
                ImageSource = "MovingIcon.png",
                BackgroundColor = ColorManager.RemovalistColor
            });

            //  Plasterer
            CompanyTypes.Add(CompanyType.Plasterer, new CompanyTypeItem
            {
                CompanyType = CompanyType.Plasterer,
                ImageSource = "CleaningIcon.png",
                BackgroundColor = ColorManager.CleaningColor
            });
            
            //  Rubbish Removal
            CompanyTypes.Add(CompanyType.RubbishRemoval, new CompanyTypeItem
            {
                CompanyType = CompanyType.RubbishRemoval,
                ImageSource = "CleaningIcon.png",
                BackgroundColor = ColorManager.CleaningColor
            });
            
            //  Painter
            CompanyTypes.Add(CompanyType.Painter, new CompanyTypeItem
            {
                CompanyType = CompanyType.Painter,
                ImageSource = "CleaningIcon.png",
                BackgroundColor = ColorManager.CleaningColor
            });

            //  Electrician
            CompanyTypes.Add(CompanyType.Electrician, new CompanyTypeItem
            {
                CompanyType = CompanyType.Electrician,
                ImageSource = "CleaningIcon.png",
                BackgroundColor = ColorManager.CleaningColor
            });

            //  Plumber
            CompanyTypes.Add(CompanyType.Plumber, new CompanyTypeItem
            {
                CompanyType = CompanyType.Plumber,
                ImageSource = "CleaningIcon.png",
                BackgroundColor = ColorManager.CleaningColor
            });

            //  Glazier
            CompanyTypes.Add(CompanyType.Glazier, new CompanyTypeItem
            {
                CompanyType = CompanyType.Glazier,
                ImageSource = "CleaningIcon.png",
                BackgroundColor = ColorManager.CleaningColor
            });

            //  Pool Service
            CompanyTypes.Add(CompanyType.PoolService, new CompanyTypeItem
            {
                CompanyType = CompanyType.PoolService,
                ImageSource = "CleaningIcon.png",
                BackgroundColor = ColorManager.CleaningColor
            });

            //  Gas Bottle
            CompanyTypes.Add(CompanyType.GasBottle, new CompanyTypeItem
            {
                CompanyType = CompanyType.GasBottle,
                ImageSource = "CleaningIcon.png",
                BackgroundColor = ColorManager.CleaningColor
            });

            //  Tile Cleaner
            CompanyTypes.Add(CompanyType.TileCleaner, new CompanyTypeItem
            {
                CompanyType = CompanyType.TileCleaner,
                ImageSource = "CleaningIcon.png",
                BackgroundColor = ColorManager.CleaningColor
            });

            //  Oven Cleaner
            CompanyTypes.Add(CompanyType.OvenCleaner, new CompanyTypeItem
            {
                CompanyType = CompanyType.OvenCleaner,
                ImageSource = "CleaningIcon.png",
                BackgroundColor = ColorManager.CleaningColor
            });

            //  Window Cleaner
            CompanyTypes.Add(CompanyType.WindowCleaner, new CompanyTypeItem
            {
                CompanyType = CompanyType.WindowCleaner,
                ImageSource = "CleaningIcon.png",
                BackgroundColor = ColorManager.CleaningColor
            });

            //  Vehicle
            CompanyTypes.Add(CompanyType.Vehicle, new CompanyTypeItem
            {
                CompanyType = CompanyType.Vehicle,
                ImageSource = "MovingIcon.png",
                BackgroundColor = ColorManager.RemovalistColor
            });

            //  Power
            CompanyTypes.Add(CompanyType.Power, new CompanyTypeItem
            {
                CompanyType = CompanyType.Power,
                ImageSource = "PowerGroupIcon.png",
                BackgroundColor = ColorManager.ElectricityColor
            });

            //  Phone
            CompanyTypes.Add(CompanyType.Phone, new CompanyTypeItem
            {
                CompanyType = CompanyType.Phone,
                ImageSource = "PhoneGroupIcon.png",
                BackgroundColor = ColorManager.PhoneColor
            });

            //  Internet
            CompanyTypes.Add(CompanyType.Internet, new CompanyTypeItem
            {
                CompanyType = CompanyType.Internet,
                ImageSource = "InternetGroupIcon.png",
                BackgroundColor = ColorManager.InternetColor
            });

            //  Gas
            CompanyTypes.Add(CompanyType.Gas, new CompanyTypeItem
            {
                CompanyType = CompanyType.Gas,
                ImageSource = "GasGroupIcon.png",
                BackgroundColor = ColorManager.GasColor
            });

            //  Pay TV
            CompanyTypes.Add(CompanyType.PayTV, new CompanyTypeItem
            {
                CompanyType = CompanyType.PayTV,
                ImageSource = "PayTvGroupIcon.png",
                BackgroundColor = ColorManager.InternetColor
            });

            //  Water
            CompanyTypes.Add(CompanyType.Water, new CompanyTypeItem
            {
                CompanyType = CompanyType.Water,
                ImageSource = "WaterGroupIcon.png",
                BackgroundColor = ColorManager.WaterColor
            });

            //  Mail
            CompanyTypes.Add(CompanyType.Mail, new CompanyTypeItem
            {
                CompanyType = CompanyType.Mail,
                ImageSource = "MailIcon.png",
                BackgroundColor = ColorManager.MailColor
            });
            
            //  Government  Service
            CompanyTypes.Add(CompanyType.GovernmentService, new CompanyTypeItem
            {
                CompanyType = CompanyType.GovernmentService,
                ImageSource = "GovernmentIcon.png",
                BackgroundColor = ColorManager.GovernmentColor
            });
            
            //  Local Council
            CompanyTypes.Add(CompanyType.LocalCouncil, new CompanyTypeItem
            {
                CompanyType = CompanyType.LocalCouncil,
                ImageSource = "GovernmentIcon.png",
                BackgroundColor = ColorManager.GovernmentColor
            });

            //  Bank
            CompanyTypes.Add(CompanyType.Bank, new CompanyTypeItem
            {
                CompanyType = CompanyType.Bank,
                ImageSource = "FinancialIcon.png",
                BackgroundColor = ColorManager.FinancialColor
            });

            //  Superannuation
            CompanyTypes.Add(CompanyType.Superannuation, new CompanyTypeItem
            {
                CompanyType = CompanyType.Superannuation,
                ImageSource = "FinancialIcon.png",
                BackgroundColor = ColorManager.FinancialColor
            });

            //  Health Insurance
            CompanyTypes.Add(CompanyType.HealthInsurance, new CompanyTypeItem
            {
                CompanyType = CompanyType.HealthInsurance,
                ImageSource = "InsuranceIcon.png",
                BackgroundColor = ColorManager.InsuranceColor
            });

            //  Life Insurance
            CompanyTypes.Add(CompanyType.LifeInsurance, new CompanyTypeItem
            {
                CompanyType = CompanyType.LifeInsurance,
                ImageSource = "InsuranceIcon.png",
                BackgroundColor = ColorManager.InsuranceColor
            });

            //  Vehicle Insurance
            CompanyTypes.Add(CompanyType.VehicleInsurance, new CompanyTypeItem
            {
                CompanyType = CompanyType.VehicleInsurance,
                ImageSource = "InsuranceIcon.png",
                BackgroundColor = ColorManager.InsuranceColor
            });

            //  House Insurance
            CompanyTypes.Add(CompanyType.HouseInsurance, new CompanyTypeItem
            {
                CompanyType = CompanyType.HouseInsurance,
                ImageSource = "InsuranceIcon.png",
                BackgroundColor = ColorManager.InsuranceColor
            });

            //  Pet Insurance
            CompanyTypes.Add(CompanyType.PetInsurance, new CompanyTypeItem
            {
                CompanyType = CompanyType.PetInsurance,
                ImageSource = "InsuranceIcon.png",
                BackgroundColor = ColorManager.InsuranceColor
            });

            //  Health Provider
            CompanyTypes.Add(CompanyType.HealthProviders, new CompanyTypeItem
            {
                CompanyType = CompanyType.HealthProviders,
                ImageSource = "HealthIcon.png",
                BackgroundColor = ColorManager.HealthColor
            });

            //  Roadside Assist
            CompanyTypes.Add(CompanyType.RoadsideAssist, new CompanyTypeItem
            {
                CompanyType = CompanyType.RoadsideAssist,
                ImageSource = "MembershipsIcon.png",
                BackgroundColor = ColorManager.MembershipsColor
            });
            
            //  Ambulance
            CompanyTypes.Add(CompanyType.Ambulance, new CompanyTypeItem
            {
                CompanyType = CompanyType.Ambulance,
                ImageSource = "MembershipsIcon.png",
                BackgroundColor = ColorManager.MembershipsColor
            });
            
            //  Other Membership
            CompanyTypes.Add(CompanyType.OtherMembership, new CompanyTypeItem
            {
                CompanyType = CompanyType.OtherMembership,
                ImageSource = "MembershipsIcon.png",
                BackgroundColor = ColorManager.MembershipsColor
            });
        }

        #endregion

        #endregion

    }
}
