/*
 * Shows a stored signature PNG as a full page. The constructor adds the top bar and status icon to
 * mainTop, then getPicture asks the platform IMethods service for the file's bytes from
 * VELLENO.Folder and gives them to the image view. OnClose pops the page without animation.
 */
using Xamarin.Essentials;
using System.IO;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TalroRen
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Firmaesitatepage : ContentPage
    {
        /// <summary>
        /// Shows a saved signature image, read by file name from VELLENO.Folder, under the app's top
        /// bar.
        /// </summary>
        public Firmaesitatepage(string sourceFile)
        {
            InitializeComponent();

            var topbar = new Topbarview
            {
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            var statusicon = new Statusiconview(VELLENO.statusicon_viewModel)
            {
                HorizontalOptions = LayoutOptions.EndAndExpand
            };

            mainTop.Children.Add(topbar);
            mainTop.Children.Add(statusicon);

            getPicture(sourceFile);
        }

        private void getPicture(string path)
        {
            byte[] bytearray = DependencyService.Get<IMethods>().GetStream(path, VELLENO.Folder);
            // The factory lambda builds a new MemoryStream over a copy of the bytes each time the
            // image asks for a stream.
            view.Source = ImageSource.FromStream(() => new MemoryStream(bytearray.ToArray()));
        }

        public void OnClose()
        {
            Navigation.PopAsync(false);
        }
    }
}
