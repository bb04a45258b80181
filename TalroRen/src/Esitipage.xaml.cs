using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TalroRen
{
    /// <summary>
    /// Choice of an outcome and then of its sub-outcome: the first page lists the outcomes, the
    /// second (with a parent) the parent's sub-outcomes, and a choice there fills the outcome
    /// panel and returns to the page below both.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Esitipage : ContentPage
    {
        Esitaview_viewModel viewModel;
        Esiti parentEsito;
        /// <summary>
        /// Set by the first sub-outcome chosen, so a second tap cannot pop the page below too.
        /// </summary>
        bool chosen;

        public Esitipage(Esitaview_viewModel vm, List<Esiti> esiti, Esiti parent)
        {
            InitializeComponent();

            // NULL keeps the outcome in progress when the document page appears again.
            VELLENO.curPage = VELLENO.Page.NULL;

            viewModel = vm;
            parentEsito = parent;

            Topbarview topbar = new Topbarview();
            topbar.HorizontalOptions = LayoutOptions.FillAndExpand;
            Statusiconview statusicon = new Statusiconview(VELLENO.statusicon_viewModel);
            statusicon.HorizontalOptions = LayoutOptions.EndAndExpand;
            mainTop.Children.Add(topbar);
            mainTop.Children.Add(statusicon);

            title.Text = parent == null ? "Esiti" : "Sottoesiti: " + parent.description;
            esiti_list.ItemsSource = (esiti ?? new List<Esiti>()).Select(e => new EsitoRow(e)).ToList();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            VELLENO.curPage = VELLENO.Page.NULL;
        }

        private async void esiti_list_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            esiti_list.SelectedItem = null;
            if (!(e.Item is EsitoRow row))
                return;
            Esiti item = row.esito;

            if (parentEsito == null)
            {
                await Navigation.PushAsync(new Esitipage(viewModel, item.resultsDef2, item));
                return;
            }

            if (chosen)
                return;
            chosen = true;

            viewModel.idEsito = parentEsito.id;
            viewModel.idSottoesito = item.id;
            viewModel.Esito_label = parentEsito.description + " - " + item.description;
            viewModel.coloreElemento = parentEsito.color;
            viewModel.ColoreElemento = parentEsito.color;
            viewModel.StackLayout_esito_IsVisible = true;

            // Back to the page that opened the outcomes: the outcome list below this page leaves
            // the stack, then this page is popped.
            var stack = Navigation.NavigationStack;
            if (stack.Count >= 2 && stack[stack.Count - 1] == this && stack[stack.Count - 2] is Esitipage first)
            {
                Navigation.RemovePage(first);
            }
            await Navigation.PopAsync();
        }

        /// <summary>
        /// One row of the list: the outcome with its hex colour as a Color for the row background.
        /// </summary>
        public class EsitoRow
        {
            public EsitoRow(Esiti esito)
            {
                this.esito = esito;
            }

            public Esiti esito { get; }

            public string description
            {
                get
                {
                    return esito.description;
                }
            }

            public Color colore
            {
                get
                {
                    if (string.IsNullOrEmpty(esito.color)) { return default(Color); }
                    return Color.FromHex(esito.color);
                }
            }
        }
    }
}
