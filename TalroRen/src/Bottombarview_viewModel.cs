using Xamarin.Forms;

namespace TalroRen
{
    /// <summary>
    /// Fills the bottom bar's grid with the cells of the given page, one per column. The order of
    /// each page's cells is the order of the Children indexes Bottombarview's handlers use, so the
    /// two must change together.
    /// </summary>
    public class Bottombarview_viewModel
    {
        public Bottombarview_viewModel(VELLENO.Page page, Grid grid)
        {
            switch (page)
            {
                case VELLENO.Page.Login:
                    AddCell(grid, "info.png", "Info");
                    AddCell(grid, "close.png", "Chiudi");
                    break;
                case VELLENO.Page.Info:
                case VELLENO.Page.Utility:
                    AddCell(grid, "back.png", "Indietro");
                    AddCell(grid, "close.png", "Chiudi");
                    break;
                case VELLENO.Page.Home:
                    AddCell(grid, "info.png", "Info");
                    AddCell(grid, "map.png", "Mappa");
                    AddCell(grid, "logout.png", "Logout");
                    AddCell(grid, "close.png", "Chiudi");
                    break;
                case VELLENO.Page.Client:
                    AddCell(grid, "refresh.png", "Aggiorna");
                    AddCell(grid, "map.png", "Mappa");
                    AddCell(grid, "back.png", "Indietro");
                    AddCell(grid, "close.png", "Chiudi");
                    break;
                case VELLENO.Page.DDT:
                    AddCell(grid, "shipped.png", "Esita");
                    AddCell(grid, "refresh.png", "Aggiorna");
                    AddCell(grid, "back.png", "Indietro");
                    AddCell(grid, "close.png", "Chiudi");
                    break;
                case VELLENO.Page.DetailDDT:
                    AddCell(grid, "shipped.png", "Esita");
                    AddCell(grid, "map.png", "Mappa");
                    AddCell(grid, "back.png", "Indietro");
                    AddCell(grid, "close.png", "Chiudi");
                    break;
                case VELLENO.Page.Client_esitati:
                case VELLENO.Page.DDT_esitati:
                case VELLENO.Page.DetailDDT_esitati:
                    // The first cell stays empty, so Mappa, Indietro and Chiudi keep the places
                    // they have on the other pages.
                    AddCell(grid, null, null);
                    AddCell(grid, "map.png", "Mappa");
                    AddCell(grid, "back.png", "Indietro");
                    AddCell(grid, "close.png", "Chiudi");
                    break;
                // Barcode and NULL have no cells.
                default:
                    break;
            }
        }

        /// <summary>
        /// Adds a column of equal width holding an icon above its caption; with no caption the
        /// cell is left empty.
        /// </summary>
        private static void AddCell(Grid grid, string image, string text)
        {
            var cell = new StackLayout { Spacing = 0, VerticalOptions = LayoutOptions.Center };
            if (text != null)
            {
                cell.Children.Add(new Image { Source = image, Aspect = Aspect.AspectFit, HeightRequest = 30 });
                cell.Children.Add(new Label { Text = text, FontSize = 12, TextColor = Color.White, HorizontalOptions = LayoutOptions.Center });
            }

            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            Grid.SetColumn(cell, grid.ColumnDefinitions.Count - 1);
            grid.Children.Add(cell);
        }
    }
}
