/*
 * Renders a bound list of hired-service records as a four-column grid of labels: provider name,
 * company type description, hire date and a tappable "Contact" label. Setting ItemsSource runs the
 * change callback, which clears the children and rebuilds every row. Tapping Contact pushes a
 * company detail page for that row's provider. On iOS the rebuild also resizes the enclosing view
 * cell to fit the row count, and any exception during a rebuild is logged instead of thrown.
 */
using System;
using System.Collections;
using GaldeVia.Extensions;
using GaldeVia.Helpers;
using GaldeVia.Models;
using Xamarin.Forms;

namespace GaldeVia.Controls
{
    public class BoundGrid : Grid
    {
        /// <summary>
        /// The grid never subscribes to the list's own changes, so items added to the same list
        /// instance are not drawn until ItemsSource is set again.
        /// </summary>
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create("ItemsSource", typeof(IList), typeof(BoundGrid), default(string), BindingMode.TwoWay, null, OnItemsSourceChanged);

        public IList ItemsSource
        {
            get { return (IList)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        /// <summary>
        /// Static because BindableProperty requires it; it forwards to the instance and logs any
        /// exception.
        /// </summary>
        static void OnItemsSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            try
            {
                ((BoundGrid)bindable).ItemsSourceChanged();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        void ItemsSourceChanged()
        {
            try
            {
                int rowIndex = 0;

                // Clearing first makes each call a full replacement, so a null ItemsSource leaves
                // the grid empty.
                Children.Clear();

                if (ItemsSource != null)
                {
                    // Every item is cast to ServiceHireModel; an item of any other type throws,
                    // the catch logs it, and the rows already added stay.
                    foreach (ServiceHireModel service in ItemsSource)
                    {
                        // These locals are captured by this row's tap handler, so each Contact
                        // label opens its own provider.
                        ServiceProvider serviceProvider = service.serviceProvider;
                        Models.Enums.ProgramSection programSection = service.programSection;
                        Children.Add(new Label
                        {
                            Text = serviceProvider.Name,
                            FontSize = 10,
                            LineBreakMode = LineBreakMode.TailTruncation,
                            VerticalTextAlignment = TextAlignment.Center
                        }, 0, rowIndex);

                        Children.Add(new Label
                        {
                            Text = serviceProvider.CompanyType.GetDescription(),
                            FontSize = 10,
                            LineBreakMode = LineBreakMode.TailTruncation,
                            VerticalTextAlignment = TextAlignment.Center
                        }, 1, rowIndex);

                        // The format gives a two-digit day, an abbreviated month name and a
                        // four-digit year.
                        Children.Add(new Label
                        {
                            Text = service.dateHired.ToString("dd MMM yyyy"),
                            FontSize = 10,
                            LineBreakMode = LineBreakMode.TailTruncation,
                            VerticalTextAlignment = TextAlignment.Center
                        }, 2, rowIndex);

                        // A Label rather than a Button; the tap recognizer below makes it respond
                        // to taps.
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
                            Debug.Log(serviceProvider.Name);
                            Debug.Log(programSection.ToString());
                            var model = new ViewModels.CompanyViewModel(serviceProvider, service.programSection);
                            // Navigation goes through the application's current main page, so that
                            // page must support a navigation stack.
                            await Application.Current.MainPage.Navigation.PushAsync(new Views.CompanyDetailPage(model, service.programSection));
                        };
                        button.GestureRecognizers.Add(btnContactTapGestureRecognizer);

                        Children.Add(button, 3, rowIndex);

                        // After the loop, rowIndex equals the number of rows drawn and sets the
                        // iOS height.
                        rowIndex++;
                    }
                }
                if (Device.RuntimePlatform == Device.iOS)
                {
                    // The grid is expected to sit exactly three parents below a ViewCell;
                    // otherwise the cast throws and is logged.
                    var cell = (ViewCell)Parent.Parent.Parent;
                    // For 3 rows: 100 + 3 * 20 = 160, with 20 per row matching the Contact label's
                    // HeightRequest.
                    var newHeight = 100 + rowIndex * 20;
                    if (newHeight != cell.Height)
                    {
                        cell.Height = newHeight;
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
