using System.Threading.Tasks;
using Rg.Plugins.Popup.Interfaces.Animations;
using Xamarin.Forms;

namespace TalroRen
{
    /// <summary>
    /// The popups' animation: the content fades in as the popup opens and out as it closes.
    /// </summary>
    public class UserAnimation : IPopupAnimation
    {
        const uint Durata = 250;

        public void Preparing(View content, View background)
        {
            if (content != null)
                content.Opacity = 0;
        }

        public void Disposing(View content, View background)
        {
            // The page may be shown again, so its content is left fully visible.
            if (content != null)
                content.Opacity = 1;
        }

        public async Task Appearing(View content, View background)
        {
            if (content != null)
                await content.FadeTo(1, Durata);
        }

        public async Task Disappearing(View content, View background)
        {
            if (content != null)
                await content.FadeTo(0, Durata);
        }
    }
}
