using System.Collections.Generic;

namespace TalroRen
{
    /// <summary>
    /// State of the completed clients page: list holds the clients with at least one esitato
    /// document; the bottom bar hands it to the map.
    /// </summary>
    public class Clientpage_esitate_viewModel : Page_viewModel
    {
        List<Deliveries> _list;

        public Clientpage_esitate_viewModel()
        {
            list = new List<Deliveries>();
        }

        public List<Deliveries> list
        {
            get
            {
                return _list;
            }
            set
            {
                _list = value;
                OnPropertyChanged("list");
            }
        }
    }
}
