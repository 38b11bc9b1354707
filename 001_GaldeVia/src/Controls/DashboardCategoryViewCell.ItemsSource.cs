using System;
using GaldeVia.Extensions;
using GaldeVia.Helpers;
using GaldeVia.Models;
using Xamarin.Forms;

namespace GaldeVia.Controls
{
    /// <summary>
    /// The cell's rows of booked companies, rebuilt from ItemsSource as BoundGrid builds them: one
    /// row per ServiceHireModel with name, type, date and a Contact link.
    /// </summary>
    public partial class DashboardCategoryViewCell
    {
        void ItemsSourceChanged()
        {
            try
            {
                int rowIndex = 0;

                // The grid is made on the first rebuild, with the columns of the dashboard's
                // companies grid; later rebuilds clear it so a new list replaces the old one.
                var grid = View as Grid;
                if (grid == null)
                {
                    grid = new Grid { Margin = new Thickness(10, 0, 10, 5), RowSpacing = 0 };
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = 50 });
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = 70 });
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = 50 });
                    View = grid;
                }
                grid.Children.Clear();

                foreach (ServiceHireModel service in ItemsSource)
                {
                    ServiceProvider serviceProvider = service.serviceProvider;

                    grid.Children.Add(new Label { Text = serviceProvider.Name, FontSize = 10, LineBreakMode = LineBreakMode.TailTruncation, VerticalTextAlignment = TextAlignment.Center }, 0, rowIndex);
                    grid.Children.Add(new Label { Text = serviceProvider.CompanyType.GetDescription(), FontSize = 10, LineBreakMode = LineBreakMode.TailTruncation, VerticalTextAlignment = TextAlignment.Center }, 1, rowIndex);
                    grid.Children.Add(new Label { Text = service.dateHired.ToString("dd MMM yyyy"), FontSize = 10, LineBreakMode = LineBreakMode.TailTruncation, VerticalTextAlignment = TextAlignment.Center }, 2, rowIndex);

                    var button = new Label
                    {
                        Text = "Contact",
                        TextColor = Color.FromHex("#13B5AF"),
                        FontSize = 10,
                        FontAttributes = FontAttributes.Bold,
                        HorizontalTextAlignment = TextAlignment.Center,
                        VerticalTextAlignment = TextAlignment.Center,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        HeightRequest = 20
                    };

                    var btnContactTapGestureRecognizer = new TapGestureRecognizer();
                    btnContactTapGestureRecognizer.Tapped += async (s, e) =>
                    {
                        var model = new ViewModels.CompanyViewModel(serviceProvider, service.programSection);
                        await Application.Current.MainPage.Navigation.PushAsync(new Views.CompanyDetailPage(model, service.programSection));
                    };
                    button.GestureRecognizers.Add(btnContactTapGestureRecognizer);

                    grid.Children.Add(button, 3, rowIndex);

                    rowIndex++;
                }

                // iOS list rows have a fixed height, so the cell grows by 20 per row over its base
                // of 100, as BoundGrid sizes its cell.
                if (Device.RuntimePlatform == Device.iOS)
                {
                    var newHeight = 100 + rowIndex * 20;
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
