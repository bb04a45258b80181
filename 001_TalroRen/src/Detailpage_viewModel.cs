using System.ComponentModel;
using Xamarin.Forms;

namespace TalroRen
{
    /// <summary>
    /// State of the document detail page. IsBusy, Page_IsEnabled and Page_Opacity are bound by
    /// the page; Esitaview sets them while it saves.
    /// </summary>
    public class Detailpage_viewModel : INotifyPropertyChanged
    {
        bool _isBusy;
        bool _page_IsEnabled;
        double _page_Opacity;

        public Detailpage_viewModel()
        {
            Page_IsEnabled = true;
            Page_Opacity = 1;
        }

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
