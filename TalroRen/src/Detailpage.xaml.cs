/*
 * Shows the details of one DDT for a customer and builds its top bar, status icon, Esitaview panel
 * and bottom bar around one shared Detailpage_viewModel. The constructor and OnAppearing set the
 * global VELLENO.curPage marker. Both back paths (the top-bar tap and the hardware button) first
 * check whether the Esitaview outcome, photo or note panel is open and, if so, ask whether to save
 * or leave. They only pop while the marker still reads DetailDDT. Later code finds the bottom-bar
 * children by position, so their insertion order matters.
 */
using System;
using System.Net.Http;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace TalroRen
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Detailpage : ContentPage
    {
        DDT selectedDDT;
        Deliveries Cliente;

        public Detailpage_viewModel viewModel;

        
        
        public Detailpage(DDT selectedDdt, Deliveries cliente)
        {
            InitializeComponent();

            // The back handlers pop only while this marker still reads DetailDDT, so another page
            // changing it stops this one from popping.
            VELLENO.curPage = VELLENO.Page.DetailDDT;
            VELLENO.package_temp = null;

            viewModel = new Detailpage_viewModel();
            BindingContext = viewModel;

            selectedDDT = selectedDdt;
            Cliente = cliente;


            viewModel.currDelivery = Cliente;
            viewModel.documento = selectedDDT;
            // Gives the view model direct access to the bottom bar's StackLayout.
            viewModel.bottom_bar_stackLayout = bottom_bar;

            //TOPBAR-------------------------
            Topbarview topbar = new Topbarview();
            topbar.HorizontalOptions = LayoutOptions.FillAndExpand;

            //TOPBAR-------------------------------
            Statusiconview statusicon = new Statusiconview(VELLENO.statusicon_viewModel);
            statusicon.HorizontalOptions = LayoutOptions.EndAndExpand;
            mainTop.Children.Add(topbar);
            mainTop.Children.Add(statusicon);

            //BOTTOM BAR BUTTONS

            Esitaview esitaview = new Esitaview(cliente, null, viewModel);
            // Esitaview must be child 0 and Bottombarview child 1, because OnBackButtonPressed and
            // OnAppearing look them up by index.
            bottom_bar.Children.Add(esitaview);

            Bottombarview bottom_bar_view = new Bottombarview(VELLENO.curPage, viewModel);

            bottom_bar.Children.Add(bottom_bar_view);

            // Removes the top bar's existing tap handlers so that only the save-aware handler
            // below runs.
            topbar.back_p.GestureRecognizers.Clear();
            topbar.back_p.GestureRecognizers.Add(new TapGestureRecognizer
                                     {
                                         Command = new Command(async () =>
                                         {
                                             topbar.back_p.Opacity = 0.4;
                                             // FadeTo is not awaited, so the 0.4 to 1 feedback
                                             // animation runs while the check continues.
                                             topbar.back_p.FadeTo(1, 250);
                                             if (esitaview.viewModel.StackLayout_esito_IsVisible || esitaview.viewModel.StackLayout_foto_IsVisible || esitaview.viewModel.StackLayout_note_IsVisible)
                                             {
                                                 // Disables the page while the alert is open so
                                                 // repeated taps can't stack more alerts.
                                                 IsEnabled = false;
                                                 
                                                 // DisplayAlert returns true for the accept button
                                                 // "Salva". Saving keeps the page open, while "Esci"
                                                 // discards the input and pops.
                                                 if (await DisplayAlert("Attenzione", "Uscire senza salvare? I dati inseriti verranno cancellati", "Salva", "Esci"))
                                                 {
                                                     esitaview.Salva();
                                                 }
                                                 else
                                                 {
                                                     if (VELLENO.curPage  == VELLENO.Page.DetailDDT)
                                                        await Navigation.PopAsync();
                                                 }
                                                 IsEnabled = true;
                                             }
                                             else
                                             {
                                                 if (VELLENO.curPage == VELLENO.Page.DetailDDT)
                                                    await Navigation.PopAsync();
                                             }
                                         }),
                                         NumberOfTapsRequired = 1
                                     });
            client_info.BindingContext = Cliente;
            Details.BindingContext = selectedDDT;
        
        }

        protected override bool OnBackButtonPressed()
        {
            Esitaview _view;
            try
            {
                // An empty bottom_bar throws here, and the catch then falls back to the default
                // back behaviour.
                _view = (bottom_bar.Children[0] as Esitaview);
                Device.BeginInvokeOnMainThread(async () =>
                {
                    if (_view.viewModel.StackLayout_esito_IsVisible || _view.viewModel.StackLayout_foto_IsVisible || _view.viewModel.StackLayout_note_IsVisible)
                    {
                        // Saving also requires the marker to be DetailDDT. If the marker has
                        // changed, both branches are skipped and nothing happens.
                        if (await DisplayAlert("Attenzione", "Uscire senza salvare? I dati inseriti verranno cancellati", "Salva", "Esci") && VELLENO.curPage == VELLENO.Page.DetailDDT)
                        {
                            _view.Salva();
                        }
                        else if (VELLENO.curPage == VELLENO.Page.DetailDDT)
                            await Navigation.PopAsync();
                    }
                    else if (VELLENO.curPage == VELLENO.Page.DetailDDT)
                        await Navigation.PopAsync();
                });

                // Returning true marks the press as handled, so navigation happens only through
                // the async block above.
                return true;
            }
            catch
            {
                return  base.OnBackButtonPressed();
            }
        }

        protected override void OnAppearing()
        {
            // Clears the temporary package only when the previous page was a different, non-NULL
            // page. This check must run before the marker is reset below.
            if (VELLENO.curPage != VELLENO.Page.NULL && VELLENO.curPage != VELLENO.Page.DetailDDT)
            {
                VELLENO.package_temp = null;
            }
            (bottom_bar.Children[1] as Bottombarview).ResetWhenAppearing();
            VELLENO.curPage = VELLENO.Page.DetailDDT;
            base.OnAppearing();
        }

    }
}
