/*
 * Popup that captures a signature and the signer's name and writes them back into a shared
 * Esitaview_viewModel. The constructor sets the signature file name and loads any earlier name.
 * OnAppearing restores earlier stroke points so a reopened pad keeps its drawing. Close runs from
 * the button or the back key. It either stores the name, points and base64 PNG through Save, or
 * clears them if the pad is blank, then pops the popup. The button reads Chiudi while the pad is
 * empty and Salva after a stroke.
 */
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TalroRen
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Firmapopupview : PopupPage
    {
        Esitaview_viewModel viewModel;
        public Firmapopupview(Esitaview_viewModel viewmodel)
        {
            InitializeComponent();
            viewModel = viewmodel;
            // The name is set once per popup, so a later save reuses the timestamp from when the
            // popup opened.
            this.viewModel.nameSignatureFile = SetSignatureName();
            if (viewModel.chifirma != null)
                entry.Text = viewModel.chifirma;
        }

        private async void Close()
        {
            // A drawn signature needs a signer name; after the alert the method returns without
            // saving or closing.
            if (!thisPad.IsBlank && string.IsNullOrWhiteSpace(entry.Text))
            {
                await DisplayAlert("Attenzione", "Inserire il nome del firmatario.", "OK");
                return;
            }

            if (!thisPad.IsBlank)
            {
                viewModel.chifirma = entry.Text;
                viewModel.signaturePoints = thisPad.Points.ToArray();
                viewModel.StackLayout_firma_IsVisible = true;
                await Save();
            }
            else
            {
                // A blank pad discards any earlier signature, name and points and hides the
                // signature section.
                viewModel.chifirma = null;
                viewModel.signaturePoints = null;
                viewModel.StackLayout_firma_IsVisible = false;
            }

            // Any error from Unfocus is swallowed so the popup still closes.
            try
            {
                entry.Unfocus();
            }
            catch { }
            await PopupNavigation.PopAsync(false);
        }

        private void OnClose(object sender, EventArgs e)
        {
            Close();
        }

        private async Task Save()
        {

            if (Device.RuntimePlatform == Device.iOS)
            {
                using (Stream stream = await thisPad.GetImageStreamAsync(SignaturePad.Forms.SignatureImageFormat.Png))
                using (MemoryStream ms = new MemoryStream())
                {
                    stream.CopyTo(ms);
                    viewModel.signature = Convert.ToBase64String(ms.ToArray());
                }
            }
            else
            {
                // Outside iOS the stream is cast straight to MemoryStream and the PNG is also
                // written to VELLENO.Folder; on iOS it is only kept as base64.
                MemoryStream stream = (MemoryStream)await thisPad.GetImageStreamAsync(SignaturePad.Forms.SignatureImageFormat.Png);
                viewModel.signature = Convert.ToBase64String(stream.ToArray());

                //Salvo firma
                DependencyService.Get<IMethods>().SaveStream(stream.ToArray(), VELLENO.Folder, viewModel.nameSignatureFile);
            }

        }

        private string SetSignatureName()
        {
            string filename = "";

            // Only deliveries not yet marked esitato go into the name, joined by dots; the first
            // id taken has no dot.
            foreach (DDT ddt in viewModel.cliente.document)
            {
                if (!ddt.esitato)
                {
                    if (filename == "")
                        filename += ddt.id;
                    else
                        filename += "." + ddt.id;
                }
            }

            var date = DateTime.Now;

            // For example, pending ids 12 and 15 give "12.15_" followed by the date as yyyyMMdd,
            // "_", the time as HHmmss and ".png". With no pending document, the name starts with
            // the underscore.
            filename += "_" + date.ToString("yyyyMMdd") + "_" + date.ToString("HHmmss");
            filename += ".png";

            return filename;
        }

        protected override void OnAppearing()
        {
            if (viewModel.signaturePoints != null)
                thisPad.Points = viewModel.signaturePoints;

            entry.Focus();
            base.OnAppearing();
        }

        protected override bool OnBackButtonPressed()
        {
            Close();
            // Returning true stops the default back navigation. Close does its own popping, or
            // keeps the popup open when the name is missing.
            return true;
        }

        private void thisPad_StrokeCompleted(object sender, EventArgs e)
        {
            if (btn.Text == "Chiudi")
                btn.Text = "Salva";

        }

        private void thisPad_Cleared(object sender, EventArgs e)
        {
            // Clearing switches the button back to Chiudi, because closing with a blank pad now
            // discards the signature.
            btn.Text = "Chiudi";
        }
    }
}
