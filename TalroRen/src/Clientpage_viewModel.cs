using System;
using System.Collections.Generic;
using System.Linq;

namespace TalroRen
{
    /// <summary>
    /// State of the client list: List holds the clients still to deliver as GetClients last built
    /// it; the bottom bar reads it for the map and calls GetClients after a reload.
    /// </summary>
    public class Clientpage_viewModel : Page_viewModel
    {
        List<Deliveries> _list;

        public Clientpage_viewModel()
        {
            List = new List<Deliveries>();
        }

        public List<Deliveries> List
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
        /// Rebuilds List from VELLENO.deliv: the clients not yet esitato, and with a search text
        /// only those whose description or address (street and city) contains it, ignoring case.
        /// A new list is assigned each time, so the ListView redraws its rows.
        /// </summary>
        public void GetClients(string search)
        {
            IEnumerable<Deliveries> clients = VELLENO.deliv?.delivery ?? new List<Deliveries>();
            clients = clients.Where(c => !c.esitato);

            if (!string.IsNullOrWhiteSpace(search))
            {
                string text = search.Trim();
                clients = clients.Where(c =>
                    (c.description != null && c.description.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0) ||
                    c.FullAddress.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0);
            }

            List = clients.ToList();
        }
    }
}
