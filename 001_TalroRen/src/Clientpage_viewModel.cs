using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace TalroRen
{
    /// <summary>
    /// State of the client list: List holds the clients still to deliver as GetClients last built
    /// it; the bottom bar reads it for the map and calls GetClients after a reload.
    /// </summary>
    public class Clientpage_viewModel : INotifyPropertyChanged
    {
        List<Deliveries> _list;
        bool _isBusy;
        bool _page_IsEnabled;
        double _page_Opacity;

        public Clientpage_viewModel()
        {
            List = new List<Deliveries>();
            IsBusy = false;
            Page_IsEnabled = true;
            Page_Opacity = 1;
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

        public bool IsBusy
        {
            get
            {
                return _isBusy;
            }
            set
            {
                _isBusy = value;
                OnPropertyChanged("IsBusy");
            }
        }

        public bool Page_IsEnabled
        {
            get
            {
                return _page_IsEnabled;
            }
            set
            {
                _page_IsEnabled = value;
                OnPropertyChanged("Page_IsEnabled");
            }
        }

        public double Page_Opacity
        {
            get
            {
                return _page_Opacity;
            }
            set
            {
                _page_Opacity = value;
                OnPropertyChanged("Page_Opacity");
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

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
