using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TalroRen
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Clientpage_esitate : ContentPage
    {
        /// <summary>
        /// Bound as the page's BindingContext; the bottom bar hands its list to the map.
        /// </summary>
        public Clientpage_esitate_viewModel viewModel;

        public Clientpage_esitate()
        {
            InitializeComponent();

            // Set before the bars are built, since Bottombarview receives VELLENO.curPage.
            VELLENO.curPage = VELLENO.Page.Client_esitati;

            viewModel = new Clientpage_esitate_viewModel();
            BindingContext = viewModel;

            Topbarview topbar = new Topbarview();
            topbar.HorizontalOptions = LayoutOptions.FillAndExpand;
            Statusiconview statusicon = new Statusiconview(VELLENO.statusicon_viewModel);
            statusicon.HorizontalOptions = LayoutOptions.EndAndExpand;
            mainTop.Children.Add(topbar);
            mainTop.Children.Add(statusicon);

            Bottombarview bottombar = new Bottombarview(VELLENO.curPage, viewModel);
            bottom_bar.Children.Add(bottombar);

            // Clients with at least one document already esitato, delivered or not in full.
            IEnumerable<Deliveries> all = VELLENO.deliv?.delivery ?? new List<Deliveries>();
            viewModel.list = all.Where(c => c.document != null && c.document.Any(d => d.esitato)).ToList();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            VELLENO.curPage = VELLENO.Page.Client_esitati;
            (bottom_bar.Children[0] as Bottombarview).ResetWhenAppearing();
        }

        private async void clients_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            clients.SelectedItem = null;
            if (e.Item is Deliveries client)
            {
                await Navigation.PushSingleAsync(new Ddtpage_esitate(client));
            }
        }
    }
}
