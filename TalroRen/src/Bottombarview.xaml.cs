/*
 * Attaches tap commands to the children of the grid griglia, so one bottom bar control can serve
 * every screen listed in VELLENO.Page. The constructor switches on the page it is hosted in and
 * binds each command by child index, so those indices must match the order in which the XAML lays
 * out the buttons for that page. The public counter tapCount is shared by the guarded info and
 * back handlers of one instance: the first such tap acts, and later ones return early until
 * ResetWhenAppearing sets it back to zero. On Home, the logout button calls Logout, which sends
 * any pending data, clears VELLENO session fields and installs a fresh login navigation root.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TalroRen.Views.Login;

namespace TalroRen
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Bottombarview : ContentView
    {
        /// <summary>
        /// Created once in the constructor from the host page value and the grid; none of the tap
        /// handlers below read it again.
        /// </summary>
        public Bottombarview_viewModel viewModel;
        /// <summary>
        /// Shared by every guarded info and back handler of this instance. Example: the first tap
        /// takes it from 0 to 1 and acts, a second tap takes it from 1 to 2 and returns, and so
        /// does any tap after that, until ResetWhenAppearing sets it to 0. The close, map, reload,
        /// search and logout handlers never read or change it.
        /// </summary>
        public int tapCount;
        /// <summary>
        /// viewModelpage is cast with as in the Client, DDT, DetailDDT and the three esitati cases.
        /// Login, Info, Utility, Home and Barcode ignore it, so those pages can omit it and leave
        /// it null.
        /// </summary>
        public Bottombarview(VELLENO.Page curPage, object viewModelpage = null)
        {
            // Must run before griglia is touched, because this generated call builds the grid and
            // its children from the XAML.
            InitializeComponent();

            // The view model receives the same grid whose children get their handlers below.
            viewModel = new Bottombarview_viewModel(curPage,griglia);
            tapCount = 0;

            // Each case adds one TapGestureRecognizer per child index it uses. The Barcode case
            // adds none, and a page value with no case here also gets none.
            switch (curPage)
            {
                // Login layout: child 0 opens the info page and child 1 closes the app.
                case VELLENO.Page.Login:
                    //info
                    griglia.Children[0].GestureRecognizers.Add(new TapGestureRecognizer
                    {
                        Command = new Command(() =>
                        {
                            // The counter is incremented before the check, so only the tap that
                            // brings it to 1 gets past the return. The counter is not reset on the
                            // way back from Infopage, so tapping again depends on
                            // ResetWhenAppearing.
                            tapCount++;
                            if (tapCount > 1)
                                return;
                            // Dims the tapped child and starts a 250 ms fade back to full opacity.
                            // FadeTo is not awaited, so the navigation below starts while the
                            // animation is still running. The other handlers use the same pattern.
                            griglia.Children[0].Opacity = 0.4;
                            griglia.Children[0].FadeTo(1, 250, null);
                            // This command is synchronous, so PushAsync is not awaited. Infopage
                            // is pushed on top of the current navigation stack.
                            Navigation.PushAsync(new Infopage());
                        }),
                        NumberOfTapsRequired = 1
                    });
                    //close
                    griglia.Children[1].GestureRecognizers.Add(new TapGestureRecognizer
                    {
                        Command = new Command(() =>
                        {
                            griglia.Children[1].Opacity = 0.4;
                            griglia.Children[1].FadeTo(1, 250, null);
                            // CloseApp is called right after the fade starts, without waiting for
                            // the fade to finish.
                            App.CloseApp();
                        }),
                        NumberOfTapsRequired = 1
                    });
                    break;
                // Info layout: child 0 goes back and child 1 closes the app.
                case VELLENO.Page.Info:
                    //back
                    griglia.Children[0].GestureRecognizers.Add(new TapGestureRecognizer
                    {
                        Command = new Command(() =>
                        {
                            tapCount++;
                            if (tapCount > 1)
                                return;
                            griglia.Children[0].Opacity = 0.4;
                            griglia.Children[0].FadeTo(1, 250, null);
                            // PopToRootAsync removes every page above the root, so back from any
                            // depth lands on the first page of the stack, not on the previous one.
                            // The count check skips the call when the stack is empty.
                            if (this.Navigation.NavigationStack.Count > 0)
                                this.Navigation.PopToRootAsync();
                        }),
                        NumberOfTapsRequired = 1
                    });
                    //close
                    griglia.Children[1].GestureRecognizers.Add(new TapGestureRecognizer
                    {
                        Command = new Command(() =>
                        {
                            griglia.Children[1].Opacity = 0.4;
                            griglia.Children[1].FadeTo(1, 250, null);
                            App.CloseApp();
                        }),
                        NumberOfTapsRequired = 1
                    });
                    break;
                // Utility binds the same two buttons with the same behaviour as Info.
                case VELLENO.Page.Utility:
                    //back
                    griglia.Children[0].GestureRecognizers.Add(new TapGestureRecognizer
                    {
                        Command = new Command(() =>
                        {
                            tapCount++;
                            if (tapCount > 1)
                                return;
                            griglia.Children[0].Opacity = 0.4;
                            griglia.Children[0].FadeTo(1, 250, null);
                            if (this.Navigation.NavigationStack.Count > 0)
                                this.Navigation.PopToRootAsync();
                        }),
                        NumberOfTapsRequired = 1
                    });
                    //close
                    griglia.Children[1].GestureRecognizers.Add(new TapGestureRecognizer
                    {
                        Command = new Command(() =>
                        {
                            griglia.Children[1].Opacity = 0.4;
                            griglia.Children[1].FadeTo(1, 250, null);
                            App.CloseApp();
                        }),
                        NumberOfTapsRequired = 1
                    });
                    break;
                // The Home layout has four children, in this order: info, map, logout and close.
                case VELLENO.Page.Home:
                    //info
                    griglia.Children[0].GestureRecognizers.Add(new TapGestureRecognizer
                    {
                        Command = new Command(async () =>
                        {
                            // The same guard as the Login info button, but this command is async
                            // and awaits the push.
                            tapCount++;
                            if (tapCount > 1)
                                return;
                            griglia.Children[0].Opacity = 0.4;
                            griglia.Children[0].FadeTo(1, 250, null);
                            await Navigation.PushAsync(new Infopage());
                        }),
                        NumberOfTapsRequired = 1
                    });
                    //map
                    griglia.Children[1].GestureRecognizers.Add(new TapGestureRecognizer
                    {
                        Command = new Command(async () =>
                        {
                            griglia.Children[1].Opacity = 0.4;
                            griglia.Children[1].FadeTo(1, 250, null);
                            // The checks run in order. If no deliveries are loaded, an error alert
                            // is shown and nothing else happens. Otherwise location-when-in-use
                            // permission is checked, and the map opens only when it is granted.
                            // The || chain short-circuits, so deliv.delivery is read only when
                            // deliv is not null.
                            if (VELLENO.deliv == null || VELLENO.deliv.delivery == null || VELLENO.deliv.delivery.Count == 0)
                                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Errore", "Non ci sono elementi da visualizzare", "OK");
                            else if (!(await VELLENO.CheckPermission<Permissions.LocationWhenInUse>(new Permissions.LocationWhenInUse())))
                                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Permesso GPS", "Controllare i permessi GPS per aprire la mappa.", "OK");
                            else
                            {
                                // Both arguments are null, so this call passes the map neither a
                                // list nor a single delivery.
                                await Navigation.PushAsync(new Mappage(null, null));
                            }
                        }),
                        NumberOfTapsRequired = 1
                    });
                    //logout
                    griglia.Children[2].GestureRecognizers.Add(new TapGestureRecognizer
                    {
                        Command = new Command(async () =>
                        {
                            griglia.Children[2].Opacity = 0.4;
                            griglia.Children[2].FadeTo(1, 250, null);
                            // DisplayAlert with accept and cancel buttons returns true only for
                            // "Si", so logout runs only after confirmation.
                            if (await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Logout", "Sei sicuro di voler effettuare il logout?", "Si", "No"))
                            {
                                // The home page is disabled, dimmed and marked busy for as long as
                                // Logout runs, which may include waiting on a send.
                                VELLENO.home_viewModel.IsBusy = true;
                                VELLENO.home_viewModel.Page_IsEnabled = false;
                                VELLENO.home_viewModel.Page_Opacity = 0.4;
                                await Logout();
                                // These values are restored after Logout returns. By then MainPage
                                // has already been replaced by the login page.
                                VELLENO.home_viewModel.Page_Opacity = 1;
                                VELLENO.home_viewModel.Page_IsEnabled = true;
                                VELLENO.home_viewModel.IsBusy = false;
                            }
                        }),
                        NumberOfTapsRequired = 1
                    });
                    //close
                    griglia.Children[3].GestureRecognizers.Add(new TapGestureRecognizer
                    {
                        Command = new Command(() =>
                        {
                            griglia.Children[3].Opacity = 0.4;
                            griglia.Children[3].FadeTo(1, 250, null);
                            App.CloseApp();
                        }),
                        NumberOfTapsRequired = 1
                    });
                    break;
                // Client layout: reload, map, back and close.
                case VELLENO.Page.Client:
                    // This cast runs once, when the bar is built, and the reload closure captures
                    // its result. The map handler casts viewModelpage again on its own.
                    var viewModelPage = viewModelpage as Clientpage_viewModel;
                    //reload
                    griglia.Children[0].GestureRecognizers.Add(new TapGestureRecognizer
                    {
                        Command = new Command(async () =>
                        {
                            griglia.Children[0].Opacity = 0.4;
                            griglia.Children[0].FadeTo(1, 250, null);
                            // IsBusy works as a reentry guard. It is checked after the fade
                            // starts, so a tap during a running reload still dims the button but
                            // then returns.
                            if (viewModelPage.IsBusy)
                                return;
                            // The page is disabled and dimmed before the await, so the user cannot
                            // interact with the list while it refreshes.
                            viewModelPage.Page_IsEnabled = false;
                            viewModelPage.Page_Opacity = 0.5;
                            viewModelPage.IsBusy = true;
                            // GetClients(null) runs only after RefreshList has finished, so it
                            // works on the refreshed shared data.
                            await VELLENO.RefreshList();
                            viewModelPage.GetClients(null);
                            viewModelPage.Page_IsEnabled = true;
                            viewModelPage.Page_Opacity = 1;
                            viewModelPage.IsBusy = false;
                        }),
                        NumberOfTapsRequired = 1
                    });
                    //map
                    griglia.Children[1].GestureRecognizers.Add(new TapGestureRecognizer
                    {
                        Command = new Command(async () =>
                        {
                            griglia.Children[1].Opacity = 0.4;
                            griglia.Children[1].FadeTo(1, 250, null);
                            var vmPage = viewModelpage as Clientpage_viewModel;
                            // A null or empty List shows an error. Otherwise permission is
                            // checked, and the map receives the whole list.
                            if (vmPage.List == null || vmPage.List.Count == 0)
                                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Errore", "Non ci sono elementi da visualizzare", "OK");
                            else if (!(await VELLENO.CheckPermission<Permissions.LocationWhenInUse>(new Permissions.LocationWhenInUse())))
                                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Permesso GPS", "Controllare i permessi GPS per aprire la mappa.", "OK");
                            else
                                await Navigation.PushAsync(new Mappage(vmPage.List, null));
                        }),
                        NumberOfTapsRequired = 1
                    });
                    //back
                    griglia.Children[2].GestureRecognizers.Add(new TapGestureRecognizer
                    {
                        Command = new Command(() =>
                        {
                            // Client has no info button, so on this layout only this back handler
                            // uses the counter.
                            tapCount++;
                            if (tapCount > 1)
                                return;
                            griglia.Children[2].Opacity = 0.4;
                            griglia.Children[2].FadeTo(1, 250, null);
                            if (this.Navigation.NavigationStack.Count > 0)
                                this.Navigation.PopToRootAsync();
                        }),
                        NumberOfTapsRequired = 1
                    });
                    //close
                    griglia.Children[3].GestureRecognizers.Add(new TapGestureRecognizer
                    {
                        Command = new Command(() =>
                        {
                            griglia.Children[3].Opacity = 0.4;
                            griglia.Children[3].FadeTo(1, 250, null);
                            App.CloseApp();
                        }),
                        NumberOfTapsRequired = 1
                    });
                    break;
                // DDT layout: search toggle, reload, back and close.
                case VELLENO.Page.DDT:
                    //search
                    griglia.Children[0].GestureRecognizers.Add(new TapGestureRecognizer
                    {
                        Command = new Command(() =>
                        {
                            griglia.Children[0].Opacity = 0.4;
                            griglia.Children[0].FadeTo(1, 250, null);
                            var vmPage = viewModelpage as Ddtpage_viewModel;
                            // Toggles the Esitaview that is the first child of the page's
                            // bottom_bar_stackLayout. If it is visible it is hidden; in every
                            // other case the else branch sets it visible.
                            if (vmPage.bottom_bar_stackLayout.Children[0] as Esitaview != null && (vmPage.bottom_bar_stackLayout.Children[0] as Esitaview).IsVisible == true)
                                (vmPage.bottom_bar_stackLayout.Children[0] as Esitaview).IsVisible = false;
                            else
                                (vmPage.bottom_bar_stackLayout.Children[0] as Esitaview).IsVisible = true;
                        }),
                        NumberOfTapsRequired = 1
                    });
                    //reload
                    griglia.Children[1].GestureRecognizers.Add(new TapGestureRecognizer
                    {
                        Command = new Command(async () =>
                        {
                            griglia.Children[1].Opacity = 0.4;
                            griglia.Children[1].FadeTo(1, 250, null);
                            var vmPage = viewModelpage as Ddtpage_viewModel;
                            // This is the same busy guard and disable sequence as the Client
                            // reload. Here GetDDT(null, false) runs after RefreshList completes.
                            if (vmPage.IsBusy)
                                return;
                            vmPage.Page_IsEnabled = false;
                            vmPage.Page_Opacity = 0.5;
                            vmPage.IsBusy = true;
                            await VELLENO.RefreshList();
                            vmPage.GetDDT(null, false);
                            vmPage.Page_IsEnabled = true;
                            vmPage.Page_Opacity = 1;
                            vmPage.IsBusy = false;
                        }),
                        NumberOfTapsRequired = 1
                    });
                    //back
                    griglia.Children[2].GestureRecognizers.Add(new TapGestureRecognizer
                    {
                        Command = new Command(() =>
                        {
                            tapCount++;
                            if (tapCount > 1)
                                return;
                            griglia.Children[2].Opacity = 0.4;
                            griglia.Children[2].FadeTo(1, 250, null);
                            if (this.Navigation.NavigationStack.Count > 0)
                                this.Navigation.PopToRootAsync();
                        }),
                        NumberOfTapsRequired = 1
                    });
                    //close
                    griglia.Children[3].GestureRecognizers.Add(new TapGestureRecognizer
                    {
                        Command = new Command(() =>
                        {
                            griglia.Children[3].Opacity = 0.4;
                            griglia.Children[3].FadeTo(1, 250, null);
                            App.CloseApp();
                        }),
                        NumberOfTapsRequired = 1
                    });
                    break;
                // DetailDDT layout: search toggle, map for a single delivery, back and close.
                case VELLENO.Page.DetailDDT:
                    //search
                    griglia.Children[0].GestureRecognizers.Add(new TapGestureRecognizer
                    {
                        Command = new Command(() =>
                        {
                            griglia.Children[0].Opacity = 0.4;
                            griglia.Children[0].FadeTo(1, 250, null);
                            var vmPage = viewModelpage as Detailpage_viewModel;
                            // This is the same Esitaview toggle as on the DDT page, reading
                            // Detailpage_viewModel's bottom_bar_stackLayout.
                            if (vmPage.bottom_bar_stackLayout.Children[0] as Esitaview != null && (vmPage.bottom_bar_stackLayout.Children[0] as Esitaview).IsVisible == true)
                                (vmPage.bottom_bar_stackLayout.Children[0] as Esitaview).IsVisible = false;
                            else
                                (vmPage.bottom_bar_stackLayout.Children[0] as Esitaview).IsVisible = true;
                        }),
                        NumberOfTapsRequired = 1
                    });
                    //map
                    griglia.Children[1].GestureRecognizers.Add(new TapGestureRecognizer
                    {
                        Command = new Command(async () =>
                        {
                            griglia.Children[1].Opacity = 0.4;
                            griglia.Children[1].FadeTo(1, 250, null);
                            var vmPage = viewModelpage as Detailpage_viewModel;
                            // Coordinates are strings. A null or "0" value for either lat or lon
                            // counts as missing. Example: lat "45.1" with lon "0" shows the
                            // warning and opens no map.
                            if (vmPage.currDelivery == null || vmPage.currDelivery.lat == null || vmPage.currDelivery.lon == null || vmPage.currDelivery.lat == "0" || vmPage.currDelivery.lon == "0")
                                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Attenzione", "Non sono state inserite coordinate per questo cliente.", "OK");
                            else if (!(await VELLENO.CheckPermission<Permissions.LocationWhenInUse>(new Permissions.LocationWhenInUse())))
                                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Permesso GPS", "Controllare i permessi GPS per aprire la mappa.", "OK");
                            else
                                await Navigation.PushAsync(new Mappage(null, vmPage.currDelivery));
                        }),
                        NumberOfTapsRequired = 1
                    });
                    //back
                    griglia.Children[2].GestureRecognizers.Add(new TapGestureRecognizer
                    {
                        Command = new Command(() =>
                        {
                            tapCount++;
                            if (tapCount > 1)
                                return;
                            griglia.Children[2].Opacity = 0.4;
                            griglia.Children[2].FadeTo(1, 250, null);
                            if (this.Navigation.NavigationStack.Count > 0)
                                this.Navigation.PopToRootAsync();
                        }),
                        NumberOfTapsRequired = 1
                    });
                    //close
                    griglia.Children[3].GestureRecognizers.Add(new TapGestureRecognizer
                    {
                        Command = new Command(() =>
                        {
                            griglia.Children[3].Opacity = 0.4;
                            griglia.Children[3].FadeTo(1, 250, null);
                            App.CloseApp();
                        }),
                        NumberOfTapsRequired = 1
                    });
                    break;
                // Client_esitati adds no handler to child 0. Only map, back and close are bound.
                case VELLENO.Page.Client_esitati:
                    //map
                    griglia.Children[1].GestureRecognizers.Add(new TapGestureRecognizer
                    {
                        Command = new Command(async () =>
                        {
                            griglia.Children[1].Opacity = 0.4;
                            griglia.Children[1].FadeTo(1, 250, null);
                            var vmPage = viewModelpage as Clientpage_esitate_viewModel;
                            // This collection is the lowercase list field, not the List property
                            // used on the Client page.
                            if (vmPage.list == null || vmPage.list.Count == 0)
                                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Errore", "Non ci sono elementi da visualizzare", "OK");
                            else if (!(await VELLENO.CheckPermission<Permissions.LocationWhenInUse>(new Permissions.LocationWhenInUse())))
                                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Permesso GPS", "Controllare i permessi GPS per aprire la mappa.", "OK");
                            else
                            {
                                // The map is pushed with the whole list as soon as one delivery
                                // has both coordinates set and different from "0". The break stops
                                // after that first push. If no delivery qualifies, the loop ends
                                // and nothing is shown, with no alert.
                                foreach (var del in vmPage.list)
                                    if (del.lat != null && del.lon != null && del.lat != "0" && del.lon != "0")
                                    {
                                        await Navigation.PushAsync(new Mappage(vmPage.list, one: null));
                                        break;
                                    }
                            }
                                
                        }),
                        NumberOfTapsRequired = 1
                    });
                    //back
                    griglia.Children[2].GestureRecognizers.Add(new TapGestureRecognizer
                    {
                        Command = new Command(() =>
                        {
                            tapCount++;
                            if (tapCount > 1)
                                return;
                            griglia.Children[2].Opacity = 0.4;
                            griglia.Children[2].FadeTo(1, 250, null);
                            if (this.Navigation.NavigationStack.Count > 0)
                                this.Navigation.PopToRootAsync();
                        }),
                        NumberOfTapsRequired = 1
                    });
                    //close
                    griglia.Children[3].GestureRecognizers.Add(new TapGestureRecognizer
                    {
                        Command = new Command(() =>
                        {
                            griglia.Children[3].Opacity = 0.4;
                            griglia.Children[3].FadeTo(1, 250, null);
                            App.CloseApp();
                        }),
                        NumberOfTapsRequired = 1
                    });
                    break;
                // DDT_esitati binds the same three buttons as Client_esitati, reading
                // Ddtpage_esitate_viewModel.list.
                case VELLENO.Page.DDT_esitati:
                    //map
                    griglia.Children[1].GestureRecognizers.Add(new TapGestureRecognizer
                    {
                        Command = new Command(async () =>
                        {
                            griglia.Children[1].Opacity = 0.4;
                            griglia.Children[1].FadeTo(1, 250, null);
                            var vmPage = viewModelpage as Ddtpage_esitate_viewModel;
                            if (vmPage.list == null || vmPage.list.Count == 0)
                                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Errore", "Non ci sono elementi da visualizzare", "OK");
                            else if (!(await VELLENO.CheckPermission<Permissions.LocationWhenInUse>(new Permissions.LocationWhenInUse())))
                                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Permesso GPS", "Controllare i permessi GPS per aprire la mappa.", "OK");
                            else
                            {
                                // As on Client_esitati, one delivery with usable coordinates is
                                // enough to open the map with the full list, and the map is pushed
                                // at most once.
                                foreach (var del in vmPage.list)
                                    if (del.lat != null && del.lon != null && del.lat != "0" && del.lon != "0")
                                    {
                                        await Navigation.PushAsync(new Mappage(vmPage.list,one:null));
                                        break;
                                    }
                            }
                        }),
                        NumberOfTapsRequired = 1
                    });
                    //back
                    griglia.Children[2].GestureRecognizers.Add(new TapGestureRecognizer
                    {
                        Command = new Command(() =>
                        {
                            tapCount++;
                            if (tapCount > 1)
                                return;
                            griglia.Children[2].Opacity = 0.4;
                            griglia.Children[2].FadeTo(1, 250, null);
                            if (this.Navigation.NavigationStack.Count > 0)
                                this.Navigation.PopToRootAsync();
                        }),
                        NumberOfTapsRequired = 1
                    });
                    //close
                    griglia.Children[3].GestureRecognizers.Add(new TapGestureRecognizer
                    {
                        Command = new Command(() =>
                        {
                            griglia.Children[3].Opacity = 0.4;
                            griglia.Children[3].FadeTo(1, 250, null);
                            App.CloseApp();
                        }),
                        NumberOfTapsRequired = 1
                    });
                    break;
                // DetailDDT_esitati repeats the DetailDDT map, back and close buttons, but adds no
                // search handler on child 0.
                case VELLENO.Page.DetailDDT_esitati:
                    //map
                    griglia.Children[1].GestureRecognizers.Add(new TapGestureRecognizer
                    {
                        Command = new Command(async () =>
                        {
                            griglia.Children[1].Opacity = 0.4;
                            griglia.Children[1].FadeTo(1, 250, null);
                            var vmPage = viewModelpage as Detailpage_esitate_viewModel;
                            // This is the same missing-coordinate rule as DetailDDT: a null or "0"
                            // value in either lat or lon blocks the map.
                            if (vmPage.currDelivery == null || vmPage.currDelivery.lat == null || vmPage.currDelivery.lon == null || vmPage.currDelivery.lat == "0" || vmPage.currDelivery.lon == "0")
                                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Attenzione", "Non sono state inserite coordinate per questo cliente.", "OK");
                            else if (!(await VELLENO.CheckPermission<Permissions.LocationWhenInUse>(new Permissions.LocationWhenInUse())))
                                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Permesso GPS", "Controllare i permessi GPS per aprire la mappa.", "OK");
                            else
                                await Navigation.PushAsync(new Mappage(null, vmPage.currDelivery));
                        }),
                        NumberOfTapsRequired = 1
                    });
                    //back
                    griglia.Children[2].GestureRecognizers.Add(new TapGestureRecognizer
                    {
                        Command = new Command(() =>
                        {
                            tapCount++;
                            if (tapCount > 1)
                                return;
                            griglia.Children[2].Opacity = 0.4;
                            griglia.Children[2].FadeTo(1, 250, null);
                            if (this.Navigation.NavigationStack.Count > 0)
                                this.Navigation.PopToRootAsync();
                        }),
                        NumberOfTapsRequired = 1
                    });
                    //close
                    griglia.Children[3].GestureRecognizers.Add(new TapGestureRecognizer
                    {
                        Command = new Command(() =>
                        {
                            griglia.Children[3].Opacity = 0.4;
                            griglia.Children[3].FadeTo(1, 250, null);
                            App.CloseApp();
                        }),
                        NumberOfTapsRequired = 1
                    });
                    break;
                // Barcode gets no handlers, so taps on its bar do nothing.
                case VELLENO.Page.Barcode:
                    break;

            }
        }

        /// <summary>
        /// Zeroing the counter makes the guarded info and back handlers respond again. Without this
        /// call they stay blocked after their first tap.
        /// </summary>
        public void ResetWhenAppearing()
        {
            tapCount = 0;
        }
        /// <summary>
        /// Pending outcomes, photo paths and signatures are sent before the session state is
        /// cleared. The send reads the user id and borderaux from VELLENO, so it has to finish first.
        /// If all three collections are null or empty, nothing is sent.
        /// </summary>
        private async Task Logout()
        {
            //eventuale invio esiti
            if ((VELLENO.package != null && VELLENO.package.Count > 0) || (VELLENO.pathList != null && VELLENO.pathList.Count > 0) || (VELLENO.signatureList != null && VELLENO.signatureList.Count > 0))
                await VELLENO.SendEsitiAndPictures(VELLENO.iduser_loginValidation, VELLENO.borderaux_loginValidation, true);
            // These fields are cleared only after the send has completed, because
            // VELLENO.SendEsitiAndPictures uses the login values.
            VELLENO.IMSWEB = null;
            VELLENO.init = null;
            VELLENO.param = null;
            VELLENO.infoDeliv = null;
            VELLENO.deliv = null;
            // The user id is set to 0 here, while the other session fields are set to null.
            VELLENO.IdUser = 0;
            VELLENO.Borderaux = null;
            // A new NavigationPage with Loginpage as its root replaces MainPage. This drops the
            // old navigation stack, Home included, so back cannot return to it.
            NavigationPage navigation = new NavigationPage(new Loginpage());
            Application.Current.MainPage = navigation;
        }
    }
}
