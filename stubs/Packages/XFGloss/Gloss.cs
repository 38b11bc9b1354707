// Stand-in for the XFGloss package (not served by NuGet here): the page background gradient. Nothing
// is drawn here, so a page with a gradient takes its start colour as BackgroundColor, and follows
// later changes of the gradient's colours.
using System.Collections.Generic;
using Xamarin.Forms;

namespace XFGloss
{
    public class Gradient : BindableObject
    {
        public static readonly BindableProperty StartColorProperty =
            BindableProperty.Create(nameof(StartColor), typeof(Color), typeof(Gradient), Color.Default, propertyChanged: OnColorChanged);

        public static readonly BindableProperty EndColorProperty =
            BindableProperty.Create(nameof(EndColor), typeof(Color), typeof(Gradient), Color.Default, propertyChanged: OnColorChanged);

        // The pages that show this gradient.
        internal readonly List<ContentPage> Pages = new List<ContentPage>();

        public Gradient()
        {
        }

        public Gradient(Color startColor, Color endColor)
        {
            StartColor = startColor;
            EndColor = endColor;
        }

        public Color StartColor
        {
            get => (Color)GetValue(StartColorProperty);
            set => SetValue(StartColorProperty, value);
        }

        public Color EndColor
        {
            get => (Color)GetValue(EndColorProperty);
            set => SetValue(EndColorProperty, value);
        }

        /// <summary>
        /// EndColor is never used in this stub, while XFGloss draws the blend from StartColor to
        /// EndColor on the page.
        /// </summary>
        internal void ApplyTo(ContentPage page)
        {
            page.BackgroundColor = StartColor;
        }

        static void OnColorChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var gradient = (Gradient)bindable;
            foreach (ContentPage page in gradient.Pages)
                gradient.ApplyTo(page);
        }
    }

    public static class ContentPageGloss
    {
        public static readonly BindableProperty BackgroundGradientProperty =
            BindableProperty.CreateAttached("BackgroundGradient", typeof(Gradient), typeof(ContentPageGloss), null, propertyChanged: OnBackgroundGradientChanged);

        public static Gradient GetBackgroundGradient(BindableObject bindable) => (Gradient)bindable.GetValue(BackgroundGradientProperty);

        public static void SetBackgroundGradient(BindableObject bindable, Gradient value) => bindable.SetValue(BackgroundGradientProperty, value);

        static void OnBackgroundGradientChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var page = (ContentPage)bindable;
            (oldValue as Gradient)?.Pages.Remove(page);
            if (newValue is Gradient gradient)
            {
                gradient.Pages.Add(page);
                gradient.ApplyTo(page);
            }
        }
    }
}
