// Stand-in for the FFImageLoading.Forms package (not served by NuGet here): CachedImage is Xamarin.Forms'
// own Image (Source, Aspect; Forms caches downloaded images itself) plus the list of transformations
// that XAML fills. No bitmaps are drawn here, so a transformation only carries its settings.
using System.Collections.Generic;
using FFImageLoading.Work;
using Xamarin.Forms;

namespace FFImageLoading.Work
{
    public interface ITransformation
    {
    }
}

namespace FFImageLoading.Forms
{
    public class CachedImage : Image
    {
        public static readonly BindableProperty TransformationsProperty =
            BindableProperty.Create(nameof(Transformations), typeof(List<ITransformation>), typeof(CachedImage), defaultValueCreator: bindable => new List<ITransformation>());

        public List<ITransformation> Transformations
        {
            get => (List<ITransformation>)GetValue(TransformationsProperty);
            set => SetValue(TransformationsProperty, value);
        }
    }
}
