// Stand-in for the FFImageLoading.Transformations package (not served by NuGet here): the circle crop
// with a border that MessageDetailPage puts on its CachedImage; it carries its settings only, as
// nothing is drawn here.
using FFImageLoading.Work;

namespace FFImageLoading.Transformations
{
    public class CircleTransformation : ITransformation
    {
        public double BorderSize { get; set; }

        public string BorderHexColor { get; set; }
    }
}
