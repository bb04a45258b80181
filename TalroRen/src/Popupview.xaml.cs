/*
 * Edits the note of a shared Esitaview_viewModel in a popup page, filling the editor in the
 * constructor rather than on appearing. Closing by the button or the back key stores non-blank
 * text in the view model and sets Note_label to a confirmation text. Blank text clears both to
 * null. The popup is then removed without animation, and the button label tracks whether the
 * editor holds non-blank text.
 */
using Rg.Plugins.Popup.Pages;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TalroRen
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Popupview : PopupPage
	{
        public Popupview(Esitaview_viewModel viewmodel)
        {
            InitializeComponent();
            viewModel = viewmodel;
            if (!string.IsNullOrWhiteSpace(viewModel.note))
            {
                note_editor.Text = viewModel.note;
            }

        }
        Esitaview_viewModel viewModel;
        

        protected override void OnAppearing()
        {

            base.OnAppearing();
            note_editor.Focus();                        

        }

        /// <summary>
        /// Because this is async void, OnClose and OnBackButtonPressed cannot await it, so
        /// OnBackButtonPressed returns before the pop completes.
        /// </summary>
        async void Close()
        {
            
            if (!string.IsNullOrWhiteSpace(note_editor.Text))
            {
                viewModel.note = note_editor.Text;
                viewModel.Note_label = "Note: note inserite con successo.";
            }
            else
            {
                viewModel.note = null;
                viewModel.Note_label = null;
            }

            try
            {
                note_editor.Unfocus();
            }
            catch { };

            await Rg.Plugins.Popup.Services.PopupNavigation.PopAsync(false);

        }

        private void OnClose(object sender, EventArgs e)
        {
            Close();            

        }
        protected override bool OnBackButtonPressed()
        {
            Close();
            return true;
        }

        private void note_editor_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(e.NewTextValue))
            {
                btn.Text = "Chiudi";
                return;

            }

            // Checking first avoids re-assigning the label on every keystroke once it already
            // reads "Salva".
            if (btn.Text != "Salva")
            {
                btn.Text = "Salva";
            }
            
        }
    }
}
