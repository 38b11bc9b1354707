/*
 * ViewCell exposing a two-way bindable IList ItemsSource; each non-null assignment reaches the
 * instance's ItemsSourceChanged through the static property callback, and each binding-context
 * change is logged before the base handling runs.
 */
using System;
using System.Collections;
using GaldeVia.Helpers;
using Xamarin.Forms;

namespace GaldeVia.Controls
{
    public partial class DashboardCategoryViewCell : ViewCell
    {
        /// <summary>
        /// default(string) is null, so the property starts out null and no rebuild runs until a
        /// list is assigned.
        /// </summary>
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create("ItemsSource", typeof(IList), typeof(DashboardCategoryViewCell), default(string), BindingMode.TwoWay, null, OnItemsSourceChanged);

        public IList ItemsSource
        {
            get { return (IList)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        /// <summary>
        /// A null source never reaches ItemsSourceChanged, so clearing the source does not touch
        /// the cell. Exceptions from the rebuild are logged, not rethrown.
        /// </summary>
        static void OnItemsSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (newValue != null)
            {
                try
                {
                    ((DashboardCategoryViewCell)bindable).ItemsSourceChanged();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        protected override void OnBindingContextChanged()
        {
            Debug.Log("DashboardCategoryViewCell: binding changed");
            // The base call still runs after logging, so the cell keeps the normal binding-context
            // handling of ViewCell.
            base.OnBindingContextChanged();
        }
    }
}
