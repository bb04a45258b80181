/*
 * Builds the home screen of the delivery list. It marks the current page as Home, creates the view
 * model, fills its totals from the shared delivery list when that list has entries, and adds the
 * top and bottom bars. Six tap recognizers, one on each tile image and one on each stats layout,
 * fade the tapped tile and push the pending, utility or completed delivery page, or show an alert
 * when no delivery list exists. All six share one tapCount, so only the first tap navigates until
 * OnAppearing or an alert resets it.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System;
using Xamarin.Forms.Internals;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using System.Reflection.Emit;
using Xamarin.Essentials;

namespace TalroRen
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Homepage : ContentPage
    {
        /// <summary>
        /// Shared tap guard for all six recognizers. The first tap raises it to 1 and proceeds, and
        /// any later tap sees a value above 1 and returns at once. For example, tapping the
        /// delivery tile and then the utility tile quickly gives 1, which pushes Clientpage, then
        /// 2, which is ignored.
        /// </summary>
        public int tapCount;
        /// <summary>
        /// Pending list page kept across taps, so each later push reuses the same instance instead
        /// of building a new one.
        /// </summary>
        public Clientpage clientPage;
        public Homepage_viewModel viewModel;
        public Homepage()
        {
            InitializeComponent();

            VELLENO.curPage = VELLENO.Page.Home;

            viewModel = new Homepage_viewModel();

            // Published globally before countTotals runs, because countTotals writes into
            // VELLENO.home_viewModel, not into the local variable.
            VELLENO.home_viewModel = viewModel;
            // Totals are counted only when the list has entries; with a null or empty list the
            // view model keeps its initial values.
            if (VELLENO.deliv != null && VELLENO.deliv.delivery != null && VELLENO.deliv.delivery.Count > 0)
            {
                VELLENO.IMSLIB.countTotals(VELLENO.deliv, VELLENO.home_viewModel);
            }
            // Set after countTotals, so the first binding pass already reads the counted totals.
            BindingContext = viewModel;

            // struttura barra superiore
            Topbarview topbar = new Topbarview();
            topbar.HorizontalOptions = LayoutOptions.FillAndExpand;
            // The status icon binds to the shared VELLENO.statusicon_viewModel rather than to this
            // page's view model.
            Statusiconview statusicon = new Statusiconview(VELLENO.statusicon_viewModel);
            statusicon.HorizontalOptions = LayoutOptions.EndAndExpand;
            mainTop.Children.Add(topbar);
            mainTop.Children.Add(statusicon);

            // struttura barra inferiore
            Bottombarview bottombar = new Bottombarview(VELLENO.curPage, null);
            // OnAppearing reaches this view as bottom_bar.Children[0], so it has to stay the first
            // child of bottom_bar.
            bottom_bar.Children.Add(bottombar);

            // tapGestureRecognizer consegne
            tapCount = 0;
            // The pending list page is built once here and reused on each tap. If no delivery list
            // exists yet, clientPage stays null until a tile finds one.
            if (VELLENO.deliv != null)
            {
                clientPage = new Clientpage();
            }

            delivery.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(async () =>
                {
                    tapCount++;
                    if (tapCount > 1)
                    {
                        return;
                    }

                    // Dropping the opacity to .4 and starting FadeTo(1) without awaiting it gives
                    // a quick flash while the navigation begins.
                    delivery.Opacity = .4;
                    delivery.FadeTo(1);
                    consegne_stat_stacklayout.Opacity = .4;
                    consegne_stat_stacklayout.FadeTo(1);
                    // This tile requires a non-empty list, while the other five tiles only test
                    // that the list object exists.
                    if (VELLENO.deliv != null && VELLENO.deliv.delivery != null && VELLENO.deliv.delivery.Count > 0)
                    {
                        // If the constructor found no list, the page is created here on the first
                        // successful tap and then cached in clientPage.
                        await Navigation.PushAsync(clientPage ?? (clientPage = new Clientpage()));
                    }
                    else
                    {
                        await DisplayAlert("Attenzione", "Lista consegne non disponibile.", "OK");
                        // Reset only on the alert path. After a successful push, tapCount stays at
                        // 1 until OnAppearing runs on return.
                        tapCount = 0;
                    }
                    return;
                }),
                NumberOfTapsRequired = 1,
            });
            consegne_stat_stacklayout.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(async () =>
                {
                    tapCount++;
                    if (tapCount > 1)
                    {
                        return;
                    }

                    delivery.Opacity = .4;
                    delivery.FadeTo(1);
                    consegne_stat_stacklayout.Opacity = .4;
                    consegne_stat_stacklayout.FadeTo(1);
                    // This check is looser than the one on the image tile: it does not test for a
                    // non-empty delivery list. A list loaded after this page was built gets its
                    // page here.
                    if (VELLENO.deliv != null)
                    {
                        await Navigation.PushAsync(clientPage ?? (clientPage = new Clientpage()));
                    }
                    else
                    {
                        await DisplayAlert("Attenzione", "Lista consegne non disponibile.", "OK");
                        tapCount = 0;
                    }
                    return;
                }),
                NumberOfTapsRequired = 1,
            });

            // tapGestureRecognizer servizi
            utility.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(async () =>
                {
                    tapCount++;
                    if (tapCount > 1)
                    {
                        return;
                    }

                    utility.Opacity = .4;
                    utility.FadeTo(1);
                    utility_stat_stacklayout.Opacity = .4;
                    utility_stat_stacklayout.FadeTo(1);
                    // A new Utilitypage is created on each successful tap, unlike the cached
                    // clientPage.
                    if (VELLENO.deliv != null)
                    {
                        await Navigation.PushAsync(new Utilitypage());
                    }
                    else
                    {
                        await DisplayAlert("Attenzione", "Lista consegne non disponibile.", "OK");
                        tapCount = 0;
                    }
                    return;
                }),
                NumberOfTapsRequired = 1,
            });
            utility_stat_stacklayout.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    tapCount++;
                    if (tapCount > 1)
                    {
                        return;
                    }

                    utility.Opacity = .4;
                    utility.FadeTo(1);
                    utility_stat_stacklayout.Opacity = .4;
                    utility_stat_stacklayout.FadeTo(1);
                    if (VELLENO.deliv != null)
                    {
                        Navigation.PushAsync(new Utilitypage());
                    }
                    else
                    {
                        // This command is synchronous, so PushAsync and DisplayAlert are started
                        // without being awaited. tapCount is set back to 0 as soon as the alert is
                        // started, not when it is closed.
                        DisplayAlert("Attenzione", "Lista consegne non disponibile.", "OK");
                        tapCount = 0;
                    }
                    return;
                }),
                NumberOfTapsRequired = 1,
            });

            // tapGestureRecognizer consegne esitate
            delivered.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    tapCount++;
                    if (tapCount > 1)
                    {
                        return;
                    }

                    delivered.Opacity = .4;
                    delivered.FadeTo(1);
                    consegne_esitate_stat_stacklayout.Opacity = .4;
                    consegne_esitate_stat_stacklayout.FadeTo(1);
                    if (VELLENO.deliv != null)
                    {
                        // A new Clientpage_esitate is built on each successful tap, and the push
                        // is not awaited.
                        Navigation.PushAsync(new Clientpage_esitate());
                    }
                    else
                    {
                        DisplayAlert("Attenzione", "Lista consegne non disponibile.", "OK");
                        tapCount = 0;
                    }
                    return;
                }),
                NumberOfTapsRequired = 1,
            });

            // The stats layout repeats the delivered tile's handler, so tapping either part of the
            // tile behaves the same.
            consegne_esitate_stat_stacklayout.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    tapCount++;
                    if (tapCount > 1)
                    {
                        return;
                    }

                    delivered.Opacity = .4;
                    delivered.FadeTo(1);
                    consegne_esitate_stat_stacklayout.Opacity = .4;
                    consegne_esitate_stat_stacklayout.FadeTo(1);
                    if (VELLENO.deliv != null)
                    {
                        Navigation.PushAsync(new Clientpage_esitate());
                    }
                    else
                    {
                        DisplayAlert("Attenzione", "Lista consegne non disponibile.", "OK");
                        tapCount = 0;
                    }
                    return;
                }),
                NumberOfTapsRequired = 1,
            });
        }

        protected override void OnAppearing()
        {
            // Runs each time the page comes back into view, so curPage is set to Home again and
            // not only when the page is first built.
            VELLENO.curPage = VELLENO.Page.Home;

            (bottom_bar.Children[0] as Bottombarview).ResetWhenAppearing();

            // Re-enables the tiles after the user returns from a pushed page, because a successful
            // tap leaves tapCount at 1.
            tapCount = 0;
        }
    }

}
