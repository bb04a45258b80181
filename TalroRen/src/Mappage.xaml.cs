/*
 * Shows delivery stops as coloured pins on a map page and lets the user switch between pin
 * filters. The constructor records which deliveries to show: a given list, a single delivery, or
 * the shared delivery list. OnAppearing then builds the map once through getMapReady, centring it
 * on the first stop with non-zero coordinates, or pops the page if there is none. Each pin is
 * green when its delivery is esitato and red otherwise. The button handlers redraw pins through
 * esitate, nonEsitate, tutte_attivo and tutte_disattivo, each of which clears and refills the map,
 * and button opacity (1 active, 0.7 inactive) is the only record of which filter is on.
 */
namespace TalroRen
{
    using System;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    using System.Collections.Generic;
    using Xamarin.Forms.Maps;
    using Microsoft.AppCenter.Analytics;
    using System.Globalization;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Mappage : ContentPage
    {
        /// <summary>
        /// Shared delivery list, used by the all, esitate and nonEsitate filters whatever mode the
        /// page was opened in.
        /// </summary>
        private List<Deliveries> ListTutte;
        /// <summary>
        /// Subset given by the caller; when set it decides the opening pins and what
        /// tutte_disattivo restores.
        /// </summary>
        private List<Deliveries> ListMany;
        /// <summary>
        /// Single delivery given by the caller; used only when ListMany is null.
        /// </summary>
        private Deliveries OnlyOne;
        /// <summary>
        /// OnAppearing treats null as not yet built; once set, later appearances keep the existing
        /// map and its pins.
        /// </summary>
        private CustomMap map = null;
        /// <summary>
        /// When both arguments are passed, the list wins and the single stop is ignored. When
        /// neither is passed, every delivery in VELLENO.deliv.delivery is shown.
        /// </summary>
        public Mappage(List<Deliveries> many = null, Deliveries one = null)
        {
            InitializeComponent();

            VELLENO.curPage = VELLENO.Page.NULL;

            // The top bar fills the row and the status icon view, built on the shared
            // VELLENO.statusicon_viewModel, is pushed to its end; both go into mainTop in this
            // order.
            Topbarview top = new Topbarview() { HorizontalOptions = LayoutOptions.FillAndExpand };
            Statusiconview status = new Statusiconview(VELLENO.statusicon_viewModel) { HorizontalOptions = LayoutOptions.EndAndExpand };

            mainTop.Children.Add(top);
            mainTop.Children.Add(status);

            //GESTIONE DELLE VARIE POSIZIONI DA PASSARE ALLA MAPPA
            ListTutte = VELLENO.deliv.delivery;
            // ListTutte holds the same list object as VELLENO.deliv.delivery. The filters therefore
            // read its current contents each time they run.
            ListMany = many;
            OnlyOne = one;

        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();
            // Without this check a later appearance of the page would append a second map to
            // map_stackLayout with duplicate pins.
            if (map == null)
            {
                await getMapReady();
            }
        }

        /// <summary>
        /// Picks one of three modes from the constructor arguments: all deliveries when neither was
        /// given, ListMany when it is set (even if OnlyOne is also set), otherwise OnlyOne. Each
        /// mode builds the map, sets up the filter buttons, adds pins and appends the map to
        /// map_stackLayout. If no stop has usable coordinates it alerts the user and pops the page,
        /// leaving map null.
        /// </summary>
        private async System.Threading.Tasks.Task getMapReady()
        {
            
            if (ListMany == null && OnlyOne == null)
            {
                //Carica tutti i punti delle consegne.
                bool coordinatesFound = false;

                // Finds the first delivery whose latitude and longitude are both non-zero and
                // centres the map there with a 12-mile radius. For example, with stops at (0, 0)
                // and (45.46, 9.19) the map centres on the second. An empty list finds nothing and
                // leads to the alert below.
                for (int i = 0; i < ListTutte.Count; i++)
                {
                    // Coordinates are strings parsed with the invariant culture, so the decimal
                    // separator is a point whatever the device locale; double.Parse throws on null
                    // or non-numeric text. A stop with either coordinate exactly 0 counts as
                    // having no position.
                    if (double.Parse(ListTutte[i].lat, CultureInfo.InvariantCulture) != 0 && double.Parse(ListTutte[i].lon, CultureInfo.InvariantCulture) != 0)
                    {
                        // CustomPins starts empty here and is filled together with the built-in
                        // Pins collection below.
                        map = new CustomMap(
                                MapSpan.FromCenterAndRadius(
                                    new Position(double.Parse(ListTutte[i].lat, CultureInfo.InvariantCulture), double.Parse(ListTutte[i].lon, CultureInfo.InvariantCulture)), Distance.FromMiles(12)))
                        {
                            IsShowingUser = true,
                            VerticalOptions = LayoutOptions.FillAndExpand,
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            CustomPins = new List<CustomPin>()
                        };
                        coordinatesFound = true;
                        break;
                    }
                }
                if (coordinatesFound == false)
                {
                    await DisplayAlert("Attenzione", "Non ci sono elementi da visualizzare sulla mappa.", "OK");
                    // The return skips the button and pin setup, so map stays null.
                    await this.Navigation.PopAsync();
                    return;
                }
                //Nasconde il pulsante "Tutte"
                tutte_button.IsVisible = false;

                //Abilita il pulsante "Esitate"
                esitate_button.IsVisible = true;
                // Both outcome filters start inactive at 0.7; their handlers treat exactly 1 as
                // active.
                esitate_button.Opacity = 0.7;

                //Abilita il pulsante "Non esitate"
                nonEsitate_button.IsVisible = true;
                nonEsitate_button.Opacity = 0.7;

                //Draw dei pin
                foreach(Deliveries cliente in ListTutte)
                {
                    // Same non-zero test as the search above, so the centring stop always gets a
                    // pin and stops without coordinates are left off the map.
                    if (double.Parse(cliente.lat, CultureInfo.InvariantCulture) != 0 && double.Parse(cliente.lon, CultureInfo.InvariantCulture) != 0)
                    {
                        var position = new Position(double.Parse(cliente.lat, CultureInfo.InvariantCulture), double.Parse(cliente.lon, CultureInfo.InvariantCulture));
                        var pin = new CustomPin
                        {
                            Type = PinType.Place,
                            Position = position,
                            Label = cliente.description,
                            Address = cliente.FullAddress,
                            Color = cliente.esitato ? Color.Green : Color.Red
                        };

                        // Each pin goes into both CustomPins and the map's Pins; every redraw
                        // method below clears and refills both so they stay matched.
                        map.CustomPins.Add(pin);

                        map.Pins.Add(pin);


                    }

                }
                //Set della mappa
                map_stackLayout.Children.Add(map);
            }
            else if (ListMany != null)
            {
                // Same search as the all-deliveries branch, limited to the caller's list.
                bool coordinatesFound = false;

                //Verifica che le coordinate nelle liste siano != 0
                for (int i = 0; i < ListMany.Count; i++)
                {
                    if (double.Parse(ListMany[i].lat, CultureInfo.InvariantCulture) != 0 && double.Parse(ListMany[i].lon, CultureInfo.InvariantCulture) != 0)
                    {
                        map = new CustomMap(
                                MapSpan.FromCenterAndRadius(
                                    new Position(double.Parse(ListMany[i].lat, CultureInfo.InvariantCulture), double.Parse(ListMany[i].lon, CultureInfo.InvariantCulture)), Distance.FromMiles(12)))
                        {
                            IsShowingUser = true,
                            VerticalOptions = LayoutOptions.FillAndExpand,
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            CustomPins = new List<CustomPin>()
                        };
                        coordinatesFound = true;
                        break;

                    }
                }

                // An empty ListMany, or one whose stops all have a zero coordinate, ends here.
                if (coordinatesFound == false)
                {
                    await DisplayAlert("Attenzione", "Non ci sono elementi da visualizzare sulla mappa.", "OK");
                    await this.Navigation.PopAsync();
                    return;
                }

               
                //Abilita il pulsante "Tutte"
                tutte_button.Opacity = 0.7;
                // Here tutte starts inactive; pressing it widens the pins from the caller's subset
                // to every delivery in ListTutte.
                tutte_button.IsVisible = true;

                //Draw dei pin
                foreach (Deliveries cliente in ListMany)
                {
                    // Pins only the caller's stops; deliveries outside ListMany appear only after
                    // tutte is pressed.
                    if (double.Parse(cliente.lat, CultureInfo.InvariantCulture) != 0 && double.Parse(cliente.lon, CultureInfo.InvariantCulture) != 0)
                    {
                        var position = new Position(double.Parse(cliente.lat, CultureInfo.InvariantCulture), double.Parse(cliente.lon, CultureInfo.InvariantCulture));
                        var pin = new CustomPin
                        {
                            Type = PinType.Place,
                            Position = position,
                            Label = cliente.description,
                            Address = cliente.FullAddress,
                            Color = cliente.esitato ? Color.Green : Color.Red
                        };

                        map.CustomPins.Add(pin);

                        map.Pins.Add(pin);

                    }

                }
                //Set della mappa
                map_stackLayout.Children.Add(map);
            }
            else if (OnlyOne != null)
            {
                // A single stop is checked directly; if either coordinate is 0 the user is told
                // this client has no coordinates and the page is popped.
                if (double.Parse(OnlyOne.lat, CultureInfo.InvariantCulture) != 0 && double.Parse(OnlyOne.lon, CultureInfo.InvariantCulture) != 0) {
                    map = new CustomMap(
                                    MapSpan.FromCenterAndRadius(
                                        new Position(double.Parse(OnlyOne.lat, CultureInfo.InvariantCulture), double.Parse(OnlyOne.lon, CultureInfo.InvariantCulture)), Distance.FromMiles(12)))
                    {
                        IsShowingUser = true,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        CustomPins = new List<CustomPin>()
                    };
                } else
                {
                    await DisplayAlert("Attenzione", "Non sono state inserite coordinate per questo cliente.", "OK");
                    await this.Navigation.PopAsync();
                    return;
                }

                //Abilita il pulsante "Tutte"
                tutte_button.Opacity = 0.7;
                tutte_button.IsVisible = true;

                //Draw dei pin
                var position = new Position(double.Parse(OnlyOne.lat, CultureInfo.InvariantCulture), double.Parse(OnlyOne.lon, CultureInfo.InvariantCulture));
                // Reaching this point means both coordinates were non-zero, so this pin sits at
                // the map centre.
                var pin = new CustomPin
                {
                    Type = PinType.Place,
                    Position = position,
                    Label = OnlyOne.description,
                    Address = OnlyOne.FullAddress,
                    Color = OnlyOne.esitato ? Color.Green : Color.Red
                };

                map.CustomPins.Add(pin);

                map.Pins.Add(pin);

                //Set della mappa
                map_stackLayout.Children.Add(map);
            }
            else
            {
                await DisplayAlert("Errore sconosciuto", "Si è verificato un errore durante il caricamento della mappa. Riprovare", "OK");
                await this.Navigation.PopAsync();
            }
        }

        /// <summary>
        /// Toggles between every delivery (opacity 1) and the subset given to the constructor
        /// (opacity 0.7). Opacity is read back as state, so the values 1 and 0.7 set here must
        /// match the comparison exactly.
        /// </summary>
        private void button_tutte(object sender, EventArgs e)
        {
           //Controllo quale pulsante è attivo
                //Se pulsante tutte attivo
                if (tutte_button.Opacity == 1)
                {
                    // Was active, so go back to the ListMany or OnlyOne pins.
                    tutte_disattivo();
                    tutte_button.Opacity = 0.7;
                }
                //Se pulsante tutte disattivo
                else
                {
                    // Was inactive, so show every delivery with coordinates.
                    tutte_attivo();
                    tutte_button.Opacity = 1;
                }

        }
        /// <summary>
        /// Toggle for esitato deliveries. Turning it off shows every delivery again; turning it on
        /// also dims nonEsitate, so at most one of the two outcome filters is active at a time.
        /// </summary>
        private void button_esitate(object sender, EventArgs e)
        {
            //Controllo quale pulsante è attivo
            if (esitate_button.Opacity == 1)
            {
                // Switching off shows all of ListTutte, not ListMany or OnlyOne.
                tutte_attivo();
                esitate_button.Opacity = 0.7;
            }
            else
            {
                esitate();
                esitate_button.Opacity = 1;
                nonEsitate_button.Opacity = 0.7;
            }
        }
        /// <summary>
        /// Mirror of button_esitate for deliveries not yet esitato; turning it on dims
        /// esitate_button.
        /// </summary>
        private void button_nonEsitate(object sender, EventArgs e)
        {
            //Controllo quale pulsante è attivo
            if (nonEsitate_button.Opacity == 1)
            {
                tutte_attivo();
                nonEsitate_button.Opacity = 0.7;
            }
            else
            {
                // Dimming esitate_button here keeps the two outcome filters from both reading as
                // active.
                nonEsitate();
                esitate_button.Opacity = 0.7;
                nonEsitate_button.Opacity = 1;
            }
        }
        /// <summary>
        /// Redraws the map with only esitato deliveries that have non-zero coordinates, so every
        /// pin it adds is green. The map is reached as map_stackLayout.Children[0], so this method
        /// relies on the map getMapReady appended being that first child.
        /// </summary>
        private void esitate()
        {

            //Reset dei pin della mappa nello stack principale in 0
            (map_stackLayout.Children[0] as CustomMap).CustomPins.Clear();
            (map_stackLayout.Children[0] as CustomMap).Pins.Clear();

            // Filters ListTutte, the shared list, so a delivery whose esitato changed since the
            // map was built is placed by its current value.
            foreach (Deliveries cliente in ListTutte)
            {
                if (cliente.esitato && double.Parse(cliente.lat, CultureInfo.InvariantCulture) != 0 && double.Parse(cliente.lon, CultureInfo.InvariantCulture) != 0)
                {
                    var position = new Position(double.Parse(cliente.lat, CultureInfo.InvariantCulture), double.Parse(cliente.lon, CultureInfo.InvariantCulture));
                    var pin = new CustomPin
                    {
                        Type = PinType.Place,
                        Position = position,
                        Label = cliente.description,
                        Address = cliente.FullAddress,
                        Color = cliente.esitato ? Color.Green : Color.Red
                    };

                    (map_stackLayout.Children[0] as CustomMap).CustomPins.Add(pin);

                    (map_stackLayout.Children[0] as CustomMap).Pins.Add(pin);


                }

            }

        }

        /// <summary>
        /// Redraws with only deliveries not yet esitato, so every pin it adds is red; like esitate
        /// it works on the map at map_stackLayout.Children[0].
        /// </summary>
        private void nonEsitate()
        {

            //Reset dei pin della mappa nello stack principale in 0
            (map_stackLayout.Children[0] as CustomMap).CustomPins.Clear();
            (map_stackLayout.Children[0] as CustomMap).Pins.Clear();

            foreach (Deliveries cliente in ListTutte)
            {
                if (!cliente.esitato && double.Parse(cliente.lat, CultureInfo.InvariantCulture) != 0 && double.Parse(cliente.lon, CultureInfo.InvariantCulture) != 0)
                {
                    var position = new Position(double.Parse(cliente.lat, CultureInfo.InvariantCulture), double.Parse(cliente.lon, CultureInfo.InvariantCulture));
                    var pin = new CustomPin
                    {
                        Type = PinType.Place,
                        Position = position,
                        Label = cliente.description,
                        Address = cliente.FullAddress,
                        Color = cliente.esitato ? Color.Green : Color.Red
                    };

                    (map_stackLayout.Children[0] as CustomMap).CustomPins.Add(pin);

                    (map_stackLayout.Children[0] as CustomMap).Pins.Add(pin);


                }

            }
        }

        /// <summary>
        /// Redraws every delivery in ListTutte with non-zero coordinates, green or red by esitato;
        /// called to turn tutte on and to turn off either outcome filter.
        /// </summary>
        private void tutte_attivo()
        {
            //Reset dei pin della mappa nello stack principale in 0
            (map_stackLayout.Children[0] as CustomMap).CustomPins.Clear();
            (map_stackLayout.Children[0] as CustomMap).Pins.Clear();

            //Draw dei pin
            foreach (Deliveries cliente in ListTutte) {
                if(double.Parse(cliente.lat, CultureInfo.InvariantCulture) != 0 && double.Parse(cliente.lon, CultureInfo.InvariantCulture) != 0)
                {
                    var position = new Position(double.Parse(cliente.lat, CultureInfo.InvariantCulture), double.Parse(cliente.lon, CultureInfo.InvariantCulture));
                    var pin = new CustomPin
                    {
                        Type = PinType.Place,
                        Position = position,
                        Label = cliente.description,
                        Address = cliente.FullAddress,
                        Color = cliente.esitato ? Color.Green : Color.Red
                    };

                    (map_stackLayout.Children[0] as CustomMap).CustomPins.Add(pin);

                    (map_stackLayout.Children[0] as CustomMap).Pins.Add(pin);
                }
            }

        }

        /// <summary>
        /// Restores the pins the page opened with: ListMany if it was given, else OnlyOne. With
        /// neither set, only the clearing runs and the map is left empty.
        /// </summary>
        private void tutte_disattivo()
        {
            //Reset dei pin della mappa nello stack principale in 0
            (map_stackLayout.Children[0] as CustomMap).CustomPins.Clear();
            (map_stackLayout.Children[0] as CustomMap).Pins.Clear();

            // Checked in the same order as getMapReady, so ListMany wins when both were given.
            if (ListMany != null)
            {
                foreach (Deliveries cliente in ListMany) {
                    // Same non-zero rule as the opening draw, so the restored pins match the ones
                    // first shown.
                    if (double.Parse(cliente.lat, CultureInfo.InvariantCulture) != 0 && double.Parse(cliente.lon, CultureInfo.InvariantCulture) != 0)
                    {
                        var position = new Position(double.Parse(cliente.lat, CultureInfo.InvariantCulture), double.Parse(cliente.lon, CultureInfo.InvariantCulture));
                        var pin = new CustomPin
                        {
                            Type = PinType.Place,
                            Position = position,
                            Label = cliente.description,
                            Address = cliente.FullAddress,
                            Color = cliente.esitato ? Color.Green : Color.Red
                        };

                        (map_stackLayout.Children[0] as CustomMap).CustomPins.Add(pin);

                        (map_stackLayout.Children[0] as CustomMap).Pins.Add(pin);
                    }

                }
            }
            else if (OnlyOne != null)
            {
                // No coordinate check here: getMapReady already required non-zero coordinates for
                // OnlyOne before it built the map.
                var position = new Position(double.Parse(OnlyOne.lat, CultureInfo.InvariantCulture), double.Parse(OnlyOne.lon, CultureInfo.InvariantCulture));
                var pin = new CustomPin
                {
                    Type = PinType.Place,
                    Position = position,
                    Label = OnlyOne.description,
                    Address = OnlyOne.FullAddress,
                    Color = OnlyOne.esitato ? Color.Green : Color.Red
                };

                (map_stackLayout.Children[0] as CustomMap).CustomPins.Add(pin);

                (map_stackLayout.Children[0] as CustomMap).Pins.Add(pin);
            }

        }
    }
}
