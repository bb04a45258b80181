// Stand-in for the Rg.Plugins.Popup package: a page shown above the current one.
using Rg.Plugins.Popup.Interfaces.Animations;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    /// <summary>
    /// A content page that PopupNavigation shows on top of the app's pages.
    /// </summary>
    public class PopupPage : ContentPage
    {
        /// <summary>The animation run when the popup is pushed and popped; none when null.</summary>
        public IPopupAnimation Animation { get; set; }
    }
}
