using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace TalroRen
{
    /// <summary>
    /// State of a client's document list. bottom_bar_stackLayout is the page's bottom stack, whose
    /// first child is the Esitaview the bar's first cell hides and shows; Esitaview locks the page
    /// through IsBusy, Page_IsEnabled and Page_Opacity while it sends.
    /// </summary>
    public class Ddtpage_viewModel : Page_viewModel
    {
        List<DDT> _list;

        public Ddtpage_viewModel()
        {
            List = new List<DDT>();
        }

        public Deliveries currDelivery { get; set; }
        /// <summary>
        /// The document last opened from the list.
        /// </summary>
        public DDT documento { get; set; }
        public StackLayout bottom_bar_stackLayout { get; set; }

        public List<DDT> List
        {
            get
            {
                return _list;
            }
            set
            {
                _list = value;
                OnPropertyChanged("List");
            }
        }

        /// <summary>
        /// Rebuilds List from currDelivery's documents whose esitato equals esitati; with a search
        /// text only the documents whose number contains it.
        /// </summary>
        public void GetDDT(string search, bool esitati)
        {
            IEnumerable<DDT> docs = currDelivery?.document ?? new List<DDT>();
            docs = docs.Where(d => d.esitato == esitati);

            if (!string.IsNullOrWhiteSpace(search))
            {
                string text = search.Trim();
                docs = docs.Where(d => d.number != null && d.number.Contains(text));
            }

            List = docs.ToList();
        }
    }
}
