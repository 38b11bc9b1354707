using System;
using Xamarin.Forms;

namespace GaldeVia.Controls
{
    /// <summary>
    /// Date picker that can hold no date. While NullableDate is null the picker shows PlaceHolder
    /// in place of the date; picking a date sets NullableDate, which is two-way by default so the
    /// view model gets it.
    /// </summary>
    public class NullableDatePicker : DatePicker
    {
        public static readonly BindableProperty NullableDateProperty = BindableProperty.Create(nameof(NullableDate), typeof(DateTime?), typeof(NullableDatePicker), null, BindingMode.TwoWay, propertyChanged: OnNullableDateChanged);

        public static readonly BindableProperty PlaceHolderProperty = BindableProperty.Create(nameof(PlaceHolder), typeof(string), typeof(NullableDatePicker), string.Empty, propertyChanged: (bindable, oldValue, newValue) => ((NullableDatePicker)bindable).UpdateFormat());

        // The Format given in XAML, shown while there is a date; Format itself holds the
        // placeholder while there is none.
        private string dateFormat;

        public DateTime? NullableDate
        {
            get { return (DateTime?)GetValue(NullableDateProperty); }
            set { SetValue(NullableDateProperty, value); }
        }

        public string PlaceHolder
        {
            get { return (string)GetValue(PlaceHolderProperty); }
            set { SetValue(PlaceHolderProperty, value); }
        }

        public NullableDatePicker()
        {
            dateFormat = Format;

            DateSelected += (sender, e) => NullableDate = e.NewDate;

            // DateSelected only fires on a change, so closing the picker on the date it already
            // showed (today, when there was none) sets that date too.
            Unfocused += (sender, e) =>
            {
                if (!NullableDate.HasValue)
                {
                    NullableDate = Date;
                }
            };

            UpdateFormat();
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            // A Format equal to PlaceHolder while there is no date is the one UpdateFormat set (a
            // set made inside this handler arrives after it returns), so only other values are
            // taken as the date format.
            if (propertyName == FormatProperty.PropertyName && !(NullableDate == null && Format == PlaceHolder))
            {
                dateFormat = Format;
                UpdateFormat();
            }
        }

        static void OnNullableDateChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var picker = (NullableDatePicker)bindable;
            var date = (DateTime?)newValue;

            if (date.HasValue)
            {
                picker.Date = date.Value;
            }

            picker.UpdateFormat();
        }

        void UpdateFormat()
        {
            Format = NullableDate.HasValue ? dateFormat : PlaceHolder;
        }
    }
}
