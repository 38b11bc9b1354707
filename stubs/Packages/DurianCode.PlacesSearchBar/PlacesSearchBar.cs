// Stand-in for the DurianCode.PlacesSearchBar package (not served by NuGet here): a SearchBar that
// asks the places search of the backend (GALDEVIA_SERVER, stubs/Server) as the user types and
// reports the predictions; GetPlace fetches one place's details JSON.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace DurianCode.PlacesSearchBar
{
    public class Place
    {
        /// <summary>
        /// The place-details JSON text.
        /// </summary>
        public string Raw { get; set; }
    }

    public class AutoCompletePrediction
    {
        public string Description { get; set; }
        public string Place_ID { get; set; }
    }

    public class PlacesSearchBar : SearchBar
    {
        static readonly HttpClient client = new HttpClient();

        public PlacesSearchBar()
        {
            TextChanged += async (sender, e) =>
            {
                if (e.NewTextValue != null && e.NewTextValue.Length >= MinimumSearchText)
                    await SearchAsync(e.NewTextValue);
            };
        }

        /// <summary>
        /// The shortest text that starts a search.
        /// </summary>
        public int MinimumSearchText { get; set; } = 2;

        /// <summary>
        /// Raised on the main thread after each search; an empty list when nothing was found or
        /// the server could not be reached.
        /// </summary>
        public event EventHandler<IList<AutoCompletePrediction>> PlacesRetrieved;

        static string Server
        {
            get
            {
                string server = Environment.GetEnvironmentVariable("GALDEVIA_SERVER");
                return server.EndsWith("/") ? server : server + "/";
            }
        }

        /// <summary>
        /// Searches the places matching the text; completes once PlacesRetrieved has been raised.
        /// </summary>
        public async Task SearchAsync(string text)
        {
            IList<AutoCompletePrediction> predictions;
            try
            {
                string json = await client.GetStringAsync(Server + "api/Places/Autocomplete?input=" + Uri.EscapeDataString(text));
                predictions = JsonConvert.DeserializeObject<AutoCompleteResult>(json)?.Predictions ?? new List<AutoCompletePrediction>();
            }
            catch (Exception)
            {
                predictions = new List<AutoCompletePrediction>();
            }

            var raised = new TaskCompletionSource<bool>();
            Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    PlacesRetrieved?.Invoke(this, predictions);
                    raised.SetResult(true);
                }
                catch (Exception x)
                {
                    raised.SetException(x);
                }
            });
            await raised.Task;
        }

        public static async Task<Place> GetPlace(string placeId)
        {
            return new Place { Raw = await client.GetStringAsync(Server + "api/Places/Details?placeid=" + Uri.EscapeDataString(placeId)) };
        }

        class AutoCompleteResult
        {
            public List<AutoCompletePrediction> Predictions { get; set; }
        }
    }
}
