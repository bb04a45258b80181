namespace TalroRen
{
    /// <summary>
    /// IsBusy shows the activity indicator and Page_Opacity dims the page while a send runs.
    /// </summary>
    public class Utilitypage_viewModel : Page_viewModel
    {
    }
}
