using System;
using Xamarin.Forms;
using TalroRen;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Maps;
using Xamarin.Essentials;
using TalroRen.Renderer;
using Microsoft.AppCenter.Crashes;

namespace TalroRen
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Detailpage_esitate : ContentPage
    {
        /// <summary>
        /// Set once in the constructor and used by the photo tap handler.
        /// </summary>
        DDT selectedDDT;
        Deliveries Cliente;
        int tapCount;

        public Detailpage_esitate(DDT selectedDdt, Deliveries cliente)
        {
            InitializeComponent();

            // This is set before the Bottombarview is built, because that view reads VELLENO.curPage.
            VELLENO.curPage = VELLENO.Page.DetailDDT_esitati;

            selectedDDT = selectedDdt;
            Cliente = cliente;
            // One counter is shared by the photo and signature tap handlers, so only the first tap
            // on either label navigates until OnAppearing resets it.
            tapCount = 0;

            // The customer header and the DDT details bind to separate objects.
            client_info.BindingContext = Cliente;
            Details.BindingContext = selectedDDT;

            //Storage Permissions
            CheckPermissionStorage();

            Detailpage_esitate_viewModel detailpage_Esitate_ViewModel = new Detailpage_esitate_viewModel();

            //Top Bar view
            var topbarView = new Topbarview();
            topbarView.HorizontalOptions = LayoutOptions.FillAndExpand;
            var statusIcon_View = new Statusiconview(VELLENO.statusicon_viewModel);
            statusIcon_View.HorizontalOptions = LayoutOptions.EndAndExpand;
            mainTop.Children.Add(topbarView);
            mainTop.Children.Add(statusIcon_View);

            //Bottom Bar
            detailpage_Esitate_ViewModel.currDelivery = Cliente;
            // The view model has its currDelivery set just before this line, so the bottom bar is
            // built with it already filled in.
            var bottombarView = new Bottombarview(VELLENO.curPage, detailpage_Esitate_ViewModel);
            bottom_bar.Children.Add(bottombarView);

            //Load Image
            if (string.IsNullOrWhiteSpace(selectedDDT.foto))
            {
                pic.Text = "Foto non caricata.";
            } else
            {
                pic.Text = "Clicca per visualizzare la foto.";
                pic.TextColor = Color.FromHex("#1967d4");
                pic.LineColor = Color.FromHex("#1967d4");

                pic.GestureRecognizers.Add(new TapGestureRecognizer
                {
                    Command = new Command(() => {

                        tapCount++;
                        // For example, a quick double tap makes tapCount 1 (navigate) and then 2
                        // (ignored).
                        if (tapCount > 1)
                        { return; }

                        pic.Opacity = 0.4;
                        // FadeTo is not awaited, so the page push starts while the label fades
                        // back from 0.4 opacity.
                        pic.FadeTo(1);

                        Navigation.PushAsync(new Camerapage(null, selectedDDT.fotoPath));
                    }),
                    NumberOfTapsRequired = 1
                });
            }

            //Load Signature
            if (string.IsNullOrWhiteSpace(selectedDdt.signature))
            {
                sig.Text = "Firma non caricata.";
                // Returning here skips only the signature handler, because nothing else follows in
                // the constructor.
                return;
            }

            sig.Text = "Clicca per visualizzare la firma.";
            sig.TextColor = Color.FromHex("#1967d4");
            sig.LineColor = Color.FromHex("#1967d4");

            sig.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() => {

                    tapCount++;
                    if (tapCount > 1)
                    { return; }

                    sig.Opacity = 0.4;
                    sig.FadeTo(1);

                    // The signature string itself is passed to the page, not a file path.
                    Navigation.PushAsync(new Firmaesitatepage(selectedDdt.signature));
                }),
                NumberOfTapsRequired = 1
            });
        }

        async void CheckPermissionStorage()
        {
            bool showAlert = false;
            // Write permission is checked only if read permission was granted, so at most one
            // alert is shown.
            var granted = await VELLENO.CheckPermission(new Xamarin.Essentials.Permissions.StorageRead());
            if (!granted) showAlert = true;

            if (!showAlert)
            {
                granted = await VELLENO.CheckPermission(new Xamarin.Essentials.Permissions.StorageWrite());
                if (!granted) showAlert = true;
            }

            if (showAlert)
            {
                await DisplayAlert("Permesso negato", "Hai negato a questa app di accedere alla memoria interna del telefono. Controllare i permessi e riprovare", "OK");
            }
        }

        /// <summary>
        /// Pushes the same camera page as the photo tap, but without the tapCount guard.
        /// </summary>
        void OnTapped(object sender, EventArgs e)
        {
            Navigation.PushAsync(new Camerapage(null, selectedDDT.fotoPath));
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Coming back from a pushed photo or signature page makes the labels tappable again.
            tapCount = 0;

            //resetta programma degli esitati
            (bottom_bar.Children[0] as Bottombarview).ResetWhenAppearing();
        }

    }
}
