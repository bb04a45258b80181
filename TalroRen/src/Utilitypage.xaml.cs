/*
 * Shows the utility page, where the user can check for and resend results and photos that were not
 * delivered. The constructor builds the top bar, the status icon and the bottom bar. It then reads
 * the shared VELLENO state to set each pending label and enable or disable its resend button. Each
 * click handler dims the page and awaits a VELLENO send call. It then checks the same shared
 * collections again to choose between a failure or success message.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TalroRen
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Utilitypage : ContentPage
    {
        /// <summary>
        /// Bound as BindingContext; the click handlers toggle IsBusy and Page_Opacity on it to show
        /// progress.
        /// </summary>
        public Utilitypage_viewModel viewModel;
        public Utilitypage()
        {
            InitializeComponent ();
            // Set before the bottom bar is built, since Bottombarview receives VELLENO.curPage.
            VELLENO.curPage = VELLENO.Page.Utility;

            viewModel = new Utilitypage_viewModel();
            this.BindingContext = viewModel;

            Topbarview topbar = new Topbarview();
            topbar.HorizontalOptions = LayoutOptions.FillAndExpand;

            Statusiconview statusicon = new Statusiconview(VELLENO.statusicon_viewModel);
            statusicon.HorizontalOptions = LayoutOptions.EndAndExpand;

            // The top bar fills the row, and EndAndExpand pushes the status icon to the far end.
            mainTop.Children.Add(topbar);
            mainTop.Children.Add(statusicon);
            
            //bottom bar
            Bottombarview bottombar = new Bottombarview(VELLENO.curPage, null);
            // OnAppearing reads Children[0] as a Bottombarview, so the bottom bar must stay the
            // first child of bottom_bar.
            bottom_bar.Children.Add(bottombar);
            
            // These labels are set only here and in the click handlers, so they reflect
            // VELLENO.package as it was when the page was built.
            if (VELLENO.package.Count > 0)
            {
                pending.Text = "Attenzione! Ci sono esiti non inviati";
                pending.TextColor = Color.Red;
                send_pending.IsEnabled = true;
            }
            else
            {
                pending.Text = "Tutti gli esiti sono stati inviati";
                pending.TextColor = Color.Green;
                send_pending.IsEnabled = false;
            }

            // Either list counts as pending, and a null list counts as empty; for example, a null
            // pathList with one signature still shows red and enables the button.
            if ((VELLENO.pathList != null && VELLENO.pathList.Count > 0) || (VELLENO.signatureList != null && VELLENO.signatureList.Count > 0))
            {
                pendingPic.Text = "Attenzione! Ci sono foto non inviate";
                pendingPic.TextColor = Color.Red;
                send_pendingPic.IsEnabled = true;
            }
            else
            {
                pendingPic.Text = "Tutte le foto sono state inviate";
                pendingPic.TextColor = Color.Green;
                send_pendingPic.IsEnabled = false;
            }
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            
            //bottom bar
            (bottom_bar.Children[0] as Bottombarview).ResetWhenAppearing();
        }
        private async void send_pending_Clicked(object sender, EventArgs e)
        {
            viewModel.IsBusy = true;
            viewModel.Page_Opacity = 0.5;

            // Success is judged afterwards by whether VELLENO.package is empty, so this call must
            // remove sent entries from it.
            await VELLENO.PreparePackagePost(VELLENO.IdUser, VELLENO.infoDeliv.info[0].idDeliveries, "sendResults", VELLENO.package);

            // On failure send_pending stays enabled, so the user can retry.
            if (VELLENO.package.Count > 0)
            {
                error_send_pending.Text = "Errore di invio. Riprovare più tardi!";
                error_send_pending.TextColor = Color.Red;
                error_send_pending.IsVisible = true;
            }
            else
            {
                error_send_pending.Text = "Richieste pendenti inviate con successo!";
                error_send_pending.TextColor = Color.Green;
                error_send_pending.IsVisible = true;

                pending.Text = "Non ci sono richieste di invio da inviare al server";
                pending.TextColor = Color.Green;
                send_pending.IsEnabled = false;
            }
            // Opacity and busy state are restored after either branch.
            viewModel.Page_Opacity = 1;
            viewModel.IsBusy = false;
        }
        /// <summary>
        /// Works like send_pending_Clicked. Success means both pathList and signatureList are null
        /// or empty afterwards, so SendPictures must remove what it sends.
        /// </summary>
        private async void send_pendingPic_Clicked(object sender, EventArgs e)
        {
            viewModel.IsBusy = true;
            viewModel.Page_Opacity = 0.5;

            await VELLENO.SendPictures();

            if ((VELLENO.pathList != null && VELLENO.pathList.Count > 0) || (VELLENO.signatureList != null && VELLENO.signatureList.Count > 0))
            {
                error_send_pendingPic.Text = "Errore di invio. Riprovare più tardi!";
                error_send_pendingPic.TextColor = Color.Red;
                error_send_pendingPic.IsVisible = true;
            }
            else
            {
                error_send_pendingPic.Text = "Richieste pendenti inviate con successo!";
                error_send_pendingPic.TextColor = Color.Green;
                error_send_pendingPic.IsVisible = true;

                // The button is disabled only on success, which mirrors the constructor's empty
                // case.
                pendingPic.Text = "Non ci sono richieste di invio da inviare al server";
                pendingPic.TextColor = Color.Green;
                send_pendingPic.IsEnabled = false;
            }
            viewModel.Page_Opacity = 1;
            viewModel.IsBusy = false;
        }
    }
}
