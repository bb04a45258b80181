using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TalroRen
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Ddtpage_esitate : ContentPage
    {
        /// <summary>
        /// Kept for the detail page, which opens with the tapped document and this client.
        /// </summary>
        Deliveries Cliente;
        public Ddtpage_esitate_viewModel viewModel;

        public Ddtpage_esitate(Deliveries client)
        {
            InitializeComponent();

            // Set before the bars are built, since Bottombarview receives VELLENO.curPage.
            VELLENO.curPage = VELLENO.Page.DDT_esitati;

            Cliente = client;

            // The bar's map shows this one client.
            viewModel = new Ddtpage_esitate_viewModel();
            viewModel.currDelivery = client;
            viewModel.list = new List<Deliveries> { client };

            Topbarview topbar = new Topbarview();
            topbar.HorizontalOptions = LayoutOptions.FillAndExpand;
            Statusiconview statusicon = new Statusiconview(VELLENO.statusicon_viewModel);
            statusicon.HorizontalOptions = LayoutOptions.EndAndExpand;
            mainTop.Children.Add(topbar);
            mainTop.Children.Add(statusicon);

            Bottombarview bottombar = new Bottombarview(VELLENO.curPage, viewModel);
            bottom_bar.Children.Add(bottombar);

            client_info.BindingContext = client;
            // Only documents with esitato set are listed; a client whose document list is null
            // gets an empty list instead of an exception.
            documents.ItemsSource = (client.document ?? new List<DDT>()).Where(d => d.esitato).ToList();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Set again on every appearance, not only in the constructor, so coming back to this
            // page restores it.
            VELLENO.curPage = VELLENO.Page.DDT_esitati;
            (bottom_bar.Children[0] as Bottombarview).ResetWhenAppearing();
        }

        private async void documents_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Cleared so that no row stays selected once the detail page is closed.
            documents.SelectedItem = null;
            if (e.Item is DDT doc)
            {
                await Navigation.PushSingleAsync(new Detailpage_esitate(doc, Cliente));
            }
        }
    }
}
