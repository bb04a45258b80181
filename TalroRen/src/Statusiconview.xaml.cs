/*
 * Binds the view to the given view model and, on a single tap of the alert area, flashes that
 * area, shows an alert dialog, then hides the alert image and shows the ok image through view
 * model flags.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TalroRen
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Statusiconview : ContentView
    {
        public Statusiconview_ViewModel viewModel;
        public Statusiconview(Statusiconview_ViewModel viewmodel)
        {
            InitializeComponent();
            viewModel = viewmodel;
            // The tap handler and the XAML bindings share this view model instance.
            BindingContext = viewModel;


            alert_stacklayout.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(async () =>
                {
                    alert_stacklayout.Opacity = 0.4;
                    await alert_stacklayout.FadeTo(1, 250);
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Attenzione", "Lista aggiornata.", "OK");
                    // These run only after the dialog is dismissed, because DisplayAlert is
                    // awaited.
                    viewModel.Imagealert_IsVisible = false;
                    viewModel.Imageok_IsVisible = true;
                }),
                NumberOfTapsRequired = 1
            });

        }
    }
}
