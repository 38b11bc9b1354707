using System;
using GaldeVia.Helpers;
using Xamarin.Forms;

namespace GaldeVia.Controls
{
    /// <summary>
    /// The cell's rows of booked companies are a BoundGrid's: one row per ServiceHireModel with
    /// name, type, date and a Contact link, with the columns of the dashboard's companies grid.
    /// </summary>
    public partial class DashboardCategoryViewCell
    {
        void ItemsSourceChanged()
        {
            try
            {
                var grid = View as BoundGrid;
                if (grid == null)
                {
                    grid = new BoundGrid { Margin = new Thickness(10, 0, 10, 5), RowSpacing = 0 };
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = 50 });
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = 70 });
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = 50 });
                    View = grid;
                }
                grid.ItemsSource = ItemsSource;

                // iOS list rows have a fixed height, so the cell grows by 20 per row over its base
                // of 100, as BoundGrid sizes the cell it sits in.
                if (Device.RuntimePlatform == Device.iOS)
                {
                    var newHeight = 100 + ItemsSource.Count * 20;
                    if (newHeight != Height)
                    {
                        Height = newHeight;
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }
}
