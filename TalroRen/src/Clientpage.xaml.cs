using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TalroRen
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Clientpage : ContentPage
    {
        /// <summary>
        /// Bound as the page's BindingContext; the bottom bar gets it too, for the reload and the
        /// map.
        /// </summary>
        public Clientpage_viewModel viewModel;

        /// <summary>
        /// Homepage builds this page once and pushes the same instance on every tap, so the list
        /// is rebuilt in OnAppearing.
        /// </summary>
        public Clientpage()
        {
            InitializeComponent();

            // Set before the bars are built, since Bottombarview receives VELLENO.curPage.
            VELLENO.curPage = VELLENO.Page.Client;

            viewModel = new Clientpage_viewModel();
            BindingContext = viewModel;

            Topbarview topbar = new Topbarview();
            topbar.HorizontalOptions = LayoutOptions.FillAndExpand;
            Statusiconview statusicon = new Statusiconview(VELLENO.statusicon_viewModel);
            statusicon.HorizontalOptions = LayoutOptions.EndAndExpand;
            mainTop.Children.Add(topbar);
            mainTop.Children.Add(statusicon);

            Bottombarview bottombar = new Bottombarview(VELLENO.curPage, viewModel);
            bottom_bar.Children.Add(bottombar);
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            VELLENO.curPage = VELLENO.Page.Client;
            (bottom_bar.Children[0] as Bottombarview).ResetWhenAppearing();

            // The status timer asks for a refresh; with automatic sync on, pending outcomes are
            // sent and the list is downloaded again before it is shown.
            if (VELLENO.isTimeToRefresh && VELLENO.param != null && VELLENO.param.autoSync == 1 && !viewModel.IsBusy)
            {
                viewModel.Page_IsEnabled = false;
                viewModel.Page_Opacity = 0.5;
                viewModel.IsBusy = true;
                await VELLENO.RefreshList();
                viewModel.Page_IsEnabled = true;
                viewModel.Page_Opacity = 1;
                viewModel.IsBusy = false;
            }

            // The whole list is shown again, so the search field is emptied to match.
            search.Text = "";
            viewModel.GetClients(null);
        }

        private void search_TextChanged(object sender, TextChangedEventArgs e)
        {
            viewModel.GetClients(e.NewTextValue);
        }

        private void search_Completed(object sender, EventArgs e)
        {
            viewModel.GetClients(search.Text);
        }

        private async void clients_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            clients.SelectedItem = null;
            if (e.Item is Deliveries client)
            {
                // PushSingleAsync drops a second tap while the document page is already on top.
                await Navigation.PushSingleAsync(new Ddtpage(client));
            }
        }
    }
}
