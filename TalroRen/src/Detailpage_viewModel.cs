using Xamarin.Forms;

namespace TalroRen
{
    /// <summary>
    /// State of the document detail page. IsBusy, Page_IsEnabled and Page_Opacity are bound by
    /// the page; Esitaview sets them while it saves.
    /// </summary>
    public class Detailpage_viewModel : Page_viewModel
    {
        /// <summary>
        /// These plain properties raise no PropertyChanged: the page sets them once and the bottom
        /// bar reads them when tapped.
        /// </summary>
        public Deliveries currDelivery { get; set; }
        public DDT documento { get; set; }
        /// <summary>
        /// The page's bottom StackLayout; its first child is the Esitaview the bar hides and
        /// shows.
        /// </summary>
        public StackLayout bottom_bar_stackLayout { get; set; }
    }
}
