/*
 * Navigation helpers that skip pushing a page whose kind is already on top of a stack, or that
 * return to an earlier page of that kind. Pages are compared by runtime type, and a NavigationPage
 * counts as the type of its RootPage, so a wrapped page matches an unwrapped page of the same
 * type. OpenExistingOrPushSingleAsync first asks StackFindIndex for a match and pops back to it,
 * and calls PushSingleAsync only when none is found.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace TalroRen
{
    public static class FormsExtensions
    {
        /// <summary>
        /// Pushes the page unless the top of the navigation stack has the same effective type; an
        /// empty stack always gets the push.
        /// </summary>
        public static async Task PushSingleAsync(this INavigation nav, Page page)
        {
            if (nav.NavigationStack.Count > 0)
            {
                Type currentScreen = nav.NavigationStack[nav.NavigationStack.Count - 1].GetType();
                Type currentPage = page.GetType();

                if (currentScreen == typeof(NavigationPage))
                {
                    // A NavigationPage whose RootPage is null resolves to a null type, and two
                    // null types compare as equal.
                    currentScreen = ((NavigationPage)nav.NavigationStack[nav.NavigationStack.Count - 1]).RootPage?.GetType();
                }
                if (currentPage == typeof(NavigationPage))
                {
                    currentPage = ((NavigationPage)page).RootPage?.GetType();
                }

                // Example: the top is a NavigationPage wrapping a LoginPage and the new page is a
                // LoginPage, so both resolve to LoginPage and nothing is pushed.
                if (currentPage == currentScreen)
                {
                    return;
                }
            }

            await nav.PushAsync(page);
        }

        /// <summary>
        /// Same rule as PushSingleAsync, on the modal stack: the push goes there, and so does the
        /// check of its top page.
        /// </summary>
        public static async Task PushModalSingleAsync(this INavigation nav, Page page)
        {
            if (nav.ModalStack.Count > 0)
            {
                Type currentScreen = nav.ModalStack[nav.ModalStack.Count - 1].GetType();
                Type currentPage = page.GetType();

                if (currentScreen == typeof(NavigationPage))
                {
                    currentScreen = ((NavigationPage)nav.ModalStack[nav.ModalStack.Count - 1]).RootPage?.GetType();
                }
                if (currentPage == typeof(NavigationPage))
                {
                    currentPage = ((NavigationPage)page).RootPage?.GetType();
                }

                if (currentPage == currentScreen)
                {
                    return;
                }
            }

            await nav.PushModalAsync(page);
        }

        /// <summary>
        /// Scans the whole navigation stack from the bottom without stopping, so the result is the
        /// highest index with a matching type, or null when nothing matches.
        /// </summary>
        public static int? StackFindIndex(this INavigation nav, Page page)
        {
            Type currentPage = page.GetType();
            
            int? existingPageIndex = null;
            for (int i = 0; i < nav.NavigationStack.Count; i++)
            {
                Type currentScreen = nav.NavigationStack[i].GetType();

                if (currentScreen == typeof(NavigationPage))
                {
                    currentScreen = ((NavigationPage)nav.NavigationStack[i]).RootPage?.GetType();
                }
                // The page's own type is unwrapped inside the loop; after the first pass
                // currentPage is no longer NavigationPage unless its RootPage is one.
                if (currentPage == typeof(NavigationPage))
                {
                    currentPage = ((NavigationPage)page).RootPage?.GetType();
                }

                if (currentPage == currentScreen)
                {
                    existingPageIndex = i;
                }
            }
            return existingPageIndex;
        }


        public static async Task OpenExistingOrPushSingleAsync(this INavigation nav, Page page)
        {
            var existingPageIndex = StackFindIndex(nav, page);

            if (existingPageIndex != null)
            {
                // Example: with 5 pages and a match at index 2, 5 - (2 + 1) = 2 pages are popped,
                // which leaves the match on top; a match already on top pops nothing.
                var pagesToRemove = nav.NavigationStack.Count - (existingPageIndex.Value + 1);
                for (int i = 0; i < pagesToRemove; i++)
                {
                    // Pops run one at a time, awaited and without animation.
                    await nav.PopAsync(false); //popping all pages in the stack greater than the required page index
                }
            }
            else
            {
                await nav.PushSingleAsync(page); //pushing the page if it doesnt exist in the nav stack
            }
        }

    }
}
