// Stand-in for the Xamanimation package (not served by NuGet here): the heart-beat animation that
// CompanyGroupsPage plays on an element, done with Xamarin.Forms' own ScaleTo.
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Xamanimation
{
    public abstract class AnimationBase
    {
        /// <summary>
        /// Plays the animation on the target; completes when it ends.
        /// </summary>
        protected internal abstract Task Begin(VisualElement target);
    }

    /// <summary>
    /// Two beats: grows a fifth and shrinks back, twice.
    /// </summary>
    public class HeartAnimation : AnimationBase
    {
        protected internal override async Task Begin(VisualElement target)
        {
            for (int beat = 0; beat < 2; beat++)
            {
                await target.ScaleTo(1.2, 150, Easing.SinOut);
                await target.ScaleTo(1, 150, Easing.SinIn);
            }
        }
    }

    public static class AnimationExtensions
    {
        public static Task Animate(this VisualElement visualElement, AnimationBase animation)
        {
            return animation.Begin(visualElement);
        }
    }
}
