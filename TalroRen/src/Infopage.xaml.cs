/*
 * Info page that shows the top bar and status icon only for a valid login, and always shows a
 * bottom bar for the current page. It also handles buttons that open the help or web address or
 * start a support mail through the shared VELLENO.IMSLIB object. The constructor must run before
 * OnAppearing, which reads the bottom bar it adds.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TalroRen
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Infopage : ContentPage
    {
        public Infopage ()
		{
            InitializeComponent();
            // Set before the bottom bar is built, because the bar receives VELLENO.curPage and would
            // otherwise get the previous page.
            VELLENO.curPage = VELLENO.Page.Info;

            // VELLENO.init may be null before login data exists, which counts as not logged in.
            if (VELLENO.init != null && VELLENO.init.login == "valid")
            {
                Topbarview topbar = new Topbarview();
                // The top bar takes the spare width, while EndAndExpand pushes the status icon to
                // the right end of the same row.
                topbar.HorizontalOptions = LayoutOptions.FillAndExpand;
                Statusiconview statusicon = new Statusiconview(VELLENO.statusicon_viewModel);
                statusicon.HorizontalOptions = LayoutOptions.EndAndExpand;
                mainTop.Children.Add(topbar);
                mainTop.Children.Add(statusicon);
            }
            else
            {
                // Hiding the whole row leaves a logged-out user with no empty space above the
                // content.
                mainTop.IsVisible = false;
            }

            Bottombarview bottombar = new Bottombarview(VELLENO.curPage, null);
            bottom_bar.Children.Add(bottombar);

            // Support_Clicked calls VELLENO.IMSLIB, so it is created here if no earlier page has done
            // so.
            if (VELLENO.IMSLIB == null) VELLENO.IMSLIB = new TalroRenLib();
            version.Text = "Versione: 1.0.6";
        }
        private void Help_Clicked(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty("https://help.vendor.example/manual"))
            {
                DisplayAlert("Error", "TalroRen manual will be published soon. Sorry for the inconvenience.", "OK");
            }
            else
            {
                // This relies on the constructor having created VELLENO.IMSLIB.
                VELLENO.IMSLIB.OpenUrl("https://help.vendor.example/manual");
            }
        }

        private void Support_Clicked(object sender, EventArgs e)
        {
            // Any exception from SendMail is caught and shown as an alert instead of leaving the
            // handler.
            try
            {
                VELLENO.IMSLIB.SendMail("support@vendor.example");
            }
            catch
            {
                DisplayAlert("Attenzione", "Si è verificato un problema con la generazione della mail. Verificare di avere un client di posta correttamente configurato nel dispositivo.", "OK");
            }
        }

        private void Web_Clicked(object sender, EventArgs e)
        {
            VELLENO.IMSLIB.OpenUrl("https://www.vendor.example");
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            (bottom_bar.Children[0] as Bottombarview).ResetWhenAppearing();
        }
    }
}
