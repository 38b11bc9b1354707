using Xamarin.Forms;

namespace GaldeVia.CustomRenderers
{
    /// <summary>
    /// List whose rows hold their own controls: a selection is cleared as soon as it is made, so
    /// no row stays highlighted.
    /// </summary>
    public class NonSelectableListView : ListView
    {
        public NonSelectableListView()
        {
            // Clearing raises ItemSelected again with null, which the check lets through.
            ItemSelected += (sender, e) =>
            {
                if (e.SelectedItem != null)
                {
                    SelectedItem = null;
                }
            };
        }
    }
}
