// Stand-in for the Rg.Plugins.Popup package: the animation a popup page runs as it comes and goes.
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Interfaces.Animations
{
    /// <summary>
    /// Animates a popup's content. <c>content</c> is the page's Content; <c>background</c> is the
    /// dimmed layer behind it, which this model does not draw, so it is always null.
    /// </summary>
    public interface IPopupAnimation
    {
        /// <summary>Puts the content in its starting state, before it is shown.</summary>
        void Preparing(View content, View background);

        /// <summary>Puts the content back in its normal state, after the popup is gone.</summary>
        void Disposing(View content, View background);

        /// <summary>Runs as the popup comes on screen.</summary>
        Task Appearing(View content, View background);

        /// <summary>Runs as the popup leaves the screen.</summary>
        Task Disappearing(View content, View background);
    }
}
