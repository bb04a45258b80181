/*
 * Keeps three page-wide states that bindings read, and raises PropertyChanged with the property's
 * name on every set, even when the value is unchanged. A new model starts not busy, enabled and
 * fully opaque.
 */
using System.ComponentModel;

namespace TalroRen
{
    /// <summary>
    /// What the pages' view models share: IsBusy runs the activity indicator, Page_IsEnabled and
    /// Page_Opacity lock and dim the page while work runs.
    /// </summary>
    public class Page_viewModel : INotifyPropertyChanged
    {
        bool _isBusy;
        bool _page_IsEnabled = true;
        double _page_Opacity = 1;

        public bool IsBusy
        {
            get
            {
                return _isBusy;
            }
            set
            {
                _isBusy = value;
                // The string must match the property name exactly, or the bound views do not
                // refresh.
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

        protected void OnPropertyChanged(string propertyName)
        {
            // The event is null while nothing is bound, so the raise is skipped then.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
