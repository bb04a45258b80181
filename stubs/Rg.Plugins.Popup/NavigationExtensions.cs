// Stand-in for the Rg.Plugins.Popup package: pushing a popup from a page's Navigation.
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Extensions
{
    public static class NavigationExtensions
    {
        /// <summary>Shows the popup above the app's pages, as PopupNavigation.PushAsync does.</summary>
        public static Task PushPopupAsync(this INavigation sender, PopupPage page, bool animate = true)
        {
            return PopupNavigation.PushAsync(page, animate);
        }
    }
}
