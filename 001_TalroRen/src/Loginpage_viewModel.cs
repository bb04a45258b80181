using System.ComponentModel;

namespace TalroRen
{
    /// <summary>
    /// State of the login page: IsBusy runs the activity indicator while a login is in progress,
    /// Page_IsEnabled and Page_Opacity lock and dim the page meanwhile.
    /// </summary>
    public class Loginpage_viewModel : INotifyPropertyChanged
    {
        bool _isBusy;
        bool _page_IsEnabled;
        double _page_Opacity;

        public Loginpage_viewModel()
        {
            IsBusy = false;
            Page_IsEnabled = true;
            Page_Opacity = 1;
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
