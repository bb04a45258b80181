/*
 * Scans a barcode with the camera and writes its number into the Entry passed to the constructor,
 * then closes the page. The constructor builds a scanner view and an overlay at run time and adds
 * them to the page's barcode_view layout. Each scan result goes to the UI thread, where the user
 * confirms it and the code checks that it is numeric. On success the number is written to the
 * Entry, both views are removed, and the page is popped from navigation.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing.Net.Mobile.Forms;
using ZXing;

namespace TalroRen
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Barcodepage : ContentPage
    {
        /// <summary>
        /// ent is written only after a scan has been confirmed and has passed the numeric check;
        /// otherwise it is left unchanged.
        /// </summary>
        public Barcodepage(Entry ent)
        {
            InitializeComponent();
            back.Source = ImageSource.FromResource("TalroRen.Images.back.png");
       
            back_stacklayout.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(async () =>
                {
                    back_stacklayout.Opacity = 0.4;
                    // FadeTo is not awaited, so the page starts popping while the fade back from
                    // 0.4 to 1 over 250 ms is still running.
                    back_stacklayout.FadeTo(1,250);
                    try
                    {
                        await Navigation.PopAsync();
                    }
                    catch
                    { }
                }),
                NumberOfTapsRequired = 1
            });

            ZXingScannerView zxing = new ZXingScannerView();
            ZXingDefaultOverlay overlay = new ZXingDefaultOverlay()
        {
            TopText = "Inquadra bene il codice a barre",
            BottomText = "La scansione avverrà automaticamente"
        };

         barcode_view.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    // zxing is set to null after a successful scan, so taps that arrive after that
                    // do nothing.
                    if(zxing != null) zxing.AutoFocus();
            }),
                NumberOfTapsRequired = 1
            });

        zxing.Options.AutoRotate = false;
            // TryHarder and TryInverted make each frame slower to decode, in exchange for reading
            // harder or light-on-dark codes; only QR and Code 128 are decoded.
            zxing.Options.TryHarder = true;
            zxing.Options.TryInverted = true;
            zxing.Options.PossibleFormats = new List<BarcodeFormat>
            {
               BarcodeFormat.QR_CODE, BarcodeFormat.CODE_128
            };

            zxing.IsScanning = true;
            zxing.IsAnalyzing = true;
            // With all flags proportional, a size of 1 by 1 makes the view fill the whole layout.
            AbsoluteLayout.SetLayoutBounds(zxing, new Rectangle(1f, 1f, 1f, 1f));
            AbsoluteLayout.SetLayoutFlags(zxing, AbsoluteLayoutFlags.All);

            AbsoluteLayout.SetLayoutBounds(overlay, new Rectangle(1f, 1f, 1f, 1f));
            AbsoluteLayout.SetLayoutFlags(overlay, AbsoluteLayoutFlags.All);

            zxing.OnScanResult += (result) =>
            Device.BeginInvokeOnMainThread(async () =>
         {
             // Stops analysis while the confirmation dialog is open, so further frames cannot fire
             // more results and stack dialogs; every branch that keeps the page open sets it back
             // to true. A result of a frame queued before that, or after the scanner was
             // removed, is dropped.
             if (zxing == null || !zxing.IsAnalyzing) return;
             zxing.IsAnalyzing = false;
             
             // True means "Procedi"; "Ripeti lettura" takes the else branch, which resumes
             // analysis.
             if (await Application.Current.MainPage.DisplayAlert("Scansione", "Tessera acquisita, procedi?\n"+result.Text, "Procedi", "Ripeti lettura"))
             {
                 if (!VELLENO.IMSLIB.isNumeric(result.Text))
                 {
                     await DisplayAlert("Attenzione", "Il codice deve essere numerico, non può contenere lettere.", "OK");
                     zxing.IsAnalyzing = true;
                 }
                 else
                 {
                    // The round trip through a number removes leading zeros, e.g. "000123" is
                    // written as "123", whatever the number of digits.
                    System.Numerics.BigInteger tessera = System.Numerics.BigInteger.Parse(result.Text);
                    ent.Text = tessera.ToString();
                    barcode_view.Children.Remove(zxing);
                    barcode_view.Children.Remove(overlay);
                    zxing = null;
                    overlay = null;
            
                    try
                    {
                        await Navigation.PopAsync();
                    }
                    catch
                    { }
                }
            }
             else
             {
                 zxing.IsAnalyzing = true;
             }
         });

            barcode_view.Children.Add(zxing);
            // The overlay is added after the scanner, so it is drawn on top of it.
            barcode_view.Children.Add(overlay);
        }

        }
}
