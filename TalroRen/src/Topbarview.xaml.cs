/*
 * A top bar view that shows login details and a back button. The constructor reads shared state
 * from VELLENO. It hides the back button on the login page. It then fills stringa_login with the
 * driver, transporter, plate, zone and delivery id from the first infoDeliv entry, or with an
 * error text when init or its login is missing. Tapping the back button flashes it and pops the
 * navigation stack.
 */
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TalroRen
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Topbarview : ContentView
    {
        public Image back_p;
        public Topbarview()
        {
            
            InitializeComponent();
            // The visibility check runs once, at construction, so a later change of curPage does
            // not affect this instance.
            if (VELLENO.curPage == VELLENO.Page.Login)
            {
                back_button.IsVisible = false;
            }
            if (VELLENO.init == null || VELLENO.init.login == null)
            {
                
                stringa_login.Text = "Login invalido. Attenzione, contattare l'assistenza.";
            }
            else
            {
                
                stringa_login.Text = VELLENO.infoDeliv.info[0].driver + " - " + VELLENO.infoDeliv.info[0].transporter + "\n";
                stringa_login.Text += VELLENO.infoDeliv.info[0].plate + " - " + VELLENO.infoDeliv.info[0].zone + " - " + VELLENO.infoDeliv.info[0].idDeliveries;
            }

            var backGesture = new Xamarin.Forms.TapGestureRecognizer();
            backGesture.Tapped += (object sender, EventArgs e) =>
            {
                // Opacity drops to 0.4 and then fades back to 1 over 250 ms as tap feedback;
                // neither the fade nor the pop is awaited.
                back_button.Opacity = 0.4;
                back_button.FadeTo(1, 250);
                Navigation.PopAsync();
            };
            backGesture.NumberOfTapsRequired = 1;
            back_button.GestureRecognizers.Add(backGesture);
            // Exposes the XAML element named back through a public field, so code holding this
            // view can reach it.
            back_p = back;
        }
        
    }

    
}
