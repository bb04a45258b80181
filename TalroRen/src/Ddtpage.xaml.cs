using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TalroRen
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Ddtpage : ContentPage
    {
        /// <summary>
        /// Bound as the page's BindingContext; the Esitaview and the bottom bar get it too.
        /// </summary>
        public Ddtpage_viewModel viewModel;

        public Ddtpage(Deliveries client)
        {
            InitializeComponent();

            // Set before the bars are built, since Bottombarview receives VELLENO.curPage.
            VELLENO.curPage = VELLENO.Page.DDT;

            viewModel = new Ddtpage_viewModel();
            viewModel.currDelivery = client;
            viewModel.bottom_bar_stackLayout = bottom_bar;
            BindingContext = viewModel;

            Topbarview topbar = new Topbarview();
            topbar.HorizontalOptions = LayoutOptions.FillAndExpand;
            Statusiconview statusicon = new Statusiconview(VELLENO.statusicon_viewModel);
            statusicon.HorizontalOptions = LayoutOptions.EndAndExpand;
            mainTop.Children.Add(topbar);
            mainTop.Children.Add(statusicon);

            // The outcome panel for the whole stop comes first: the bar's first cell reaches it as
            // bottom_bar.Children[0] to hide and show it.
            Esitaview esitaview = new Esitaview(client, viewModel);
            bottom_bar.Children.Add(esitaview);

            Bottombarview bottombar = new Bottombarview(VELLENO.curPage, viewModel);
            bottom_bar.Children.Add(bottombar);

            client_info.BindingContext = client;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            VELLENO.curPage = VELLENO.Page.DDT;
            (bottom_bar.Children[1] as Bottombarview).ResetWhenAppearing();

            // Documents sent meanwhile leave the list.
            viewModel.GetDDT(null, false);
        }

        private async void documents_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            documents.SelectedItem = null;
            if (e.Item is DDT doc)
            {
                viewModel.documento = doc;
                await Navigation.PushSingleAsync(new Detailpage(doc, viewModel.currDelivery));
            }
        }
    }
}
