using System.ComponentModel;

namespace TalroRen
{
    /// <summary>
    /// IsBusy shows the activity indicator and Page_Opacity dims the page while a send runs.
    /// </summary>
    public class Utilitypage_viewModel : INotifyPropertyChanged
    {
        bool _isBusy;
        double _page_Opacity;

        public Utilitypage_viewModel()
        {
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
