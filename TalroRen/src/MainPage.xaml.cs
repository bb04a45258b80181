/*
 * Defines a Xamarin.Forms page whose constructor only builds its XAML-declared layout.
 */
using System.Net.Http;
using Newtonsoft.Json;
using Plugin.Geolocator;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace TalroRen
{
    public partial class MainPage : ContentPage
    {
        
        public MainPage()
        {
           
            // Creates the XAML controls; named elements stay null until this runs.
            this.InitializeComponent();         
        }          
    }
}
