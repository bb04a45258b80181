/*
 * Defines a XAML content view that builds its layout when constructed, and a view model holding
 * visibility flags for an OK icon and an alert icon. Each flag setter stores its value and then
 * raises PropertyChanged with that property's name, so any view bound to the flags updates the
 * icons.
 */
using System.Runtime.CompilerServices;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Net.Http;
using System.Net.Security;

namespace TalroRen
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Infoboxview : ContentView
    {
        public Infoboxview ()
		{
			// Builds the view's children from its compiled XAML; without this call the view shows
			// nothing.
			InitializeComponent ();
		}

    }


    /// <summary>
    /// The two flags are independent. Setting one never changes the other, so switching icons needs
    /// both setters.
    /// </summary>
    public class Statusiconview_ViewModel : INotifyPropertyChanged
    {
        bool _imageok_IsVisible;
        bool _imagealert_IsVisible;
     

        /// <summary>
        /// Starts in the OK state, with the alert icon hidden.
        /// </summary>
        public Statusiconview_ViewModel()
        {
            Imageok_IsVisible = true;
            Imagealert_IsVisible = false;

        }
        


        public bool Imageok_IsVisible
        {
            get
            {
                return _imageok_IsVisible;
            }

            set
            {
                _imageok_IsVisible = value;
                // The event fires on every set, even when the value is unchanged; the string must
                // match the property name or bindings miss the update.
                OnPropertyChanged("Imageok_IsVisible");
            }
        }

        public bool Imagealert_IsVisible
        {
            get
            {
                return _imagealert_IsVisible;
            }

            set
            {
                _imagealert_IsVisible = value;
                OnPropertyChanged("Imagealert_IsVisible");
            }
        }

        private void OnPropertyChanged(string propertyName)
        {
            // With no subscriber the event is null, so this check avoids a NullReferenceException.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;



    }
}
