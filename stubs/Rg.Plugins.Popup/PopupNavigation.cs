// Stand-in for the Rg.Plugins.Popup package: the stack of popups shown above the app's pages.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Services
{
    public static class PopupNavigation
    {
        static readonly List<PopupPage> stack = new List<PopupPage>();
        static readonly HashSet<PopupPage> closing = new HashSet<PopupPage>();

        /// <summary>The popups on screen in the order they were pushed: the last one is on top.</summary>
        public static IReadOnlyList<PopupPage> PopupStack => stack.AsReadOnly();

        /// <summary>
        /// Shows the page above everything else: it joins the app (bindings and resources resolve
        /// as on a shown page), is made platform-enabled, runs its animation and gets Appearing.
        /// </summary>
        public static async Task PushAsync(PopupPage page, bool animate = true)
        {
            if (page == null)
                throw new ArgumentNullException(nameof(page));
            if (stack.Contains(page))
                throw new InvalidOperationException("The page is already in the popup stack.");

            page.Parent = Application.Current;
            ((IVisualElementController)page).IsPlatformEnabled = true;
            stack.Add(page);

            var animation = page.Animation;
            if (animate && animation != null)
            {
                animation.Preparing(page.Content, null);
                await animation.Appearing(page.Content, null);
            }

            page.SendAppearing();
        }

        /// <summary>
        /// Removes the top popup: it gets Disappearing, runs its animation, leaves the stack and
        /// the app.
        /// </summary>
        public static async Task PopAsync(bool animate = true)
        {
            PopupPage page = null;
            for (int i = stack.Count - 1; i >= 0; i--)
            {
                if (!closing.Contains(stack[i]))
                {
                    page = stack[i];
                    break;
                }
            }
            if (page == null)
                throw new InvalidOperationException("There is no popup to pop.");

            closing.Add(page);
            try
            {
                page.SendDisappearing();

                var animation = page.Animation;
                if (animate && animation != null)
                    await animation.Disappearing(page.Content, null);

                stack.Remove(page);
                animation?.Disposing(page.Content, null);
                ((IVisualElementController)page).IsPlatformEnabled = false;
                page.Parent = null;
            }
            finally
            {
                closing.Remove(page);
            }
        }
    }
}
