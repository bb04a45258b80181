/*
 * Lets the user edit the note held by a shared Esitaview_viewModel inside a popup page. When the
 * page appears it copies any non-blank note into the editor and focuses it. Closing by the button
 * or the back key writes the editor text back, sets whether the view model's note layout is
 * visible, and pops the popup without animation. While the user types, the button label switches
 * between "Chiudi" for blank text and "Salva" otherwise.
 */
using Rg.Plugins.Popup.Pages;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TalroRen
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Notepopupview : PopupPage
	{
         
        Esitaview_viewModel viewModel;
        
        public Notepopupview (Esitaview_viewModel viewmodel)
		{
			InitializeComponent ();
            viewModel = viewmodel;
        }

        protected override void OnAppearing()
        {
            
            // A blank or whitespace-only note is not copied, so the editor keeps its XAML text.
            if (!string.IsNullOrWhiteSpace(viewModel.note))
            {
                note_editor.Text = viewModel.note;
             
            }
            base.OnAppearing();

            note_editor.Focus();

        }
        
            private void OnClose(object sender, EventArgs e)
        {
            Close();

        }

      
        void Close() {
            // Whitespace-only text counts as empty, so "   " sets the note to null and hides the
            // note layout.
            if (!string.IsNullOrWhiteSpace(note_editor.Text))
            {
                viewModel.note = note_editor.Text;
                viewModel.StackLayout_note_IsVisible = true;
            }
            else
            {
                viewModel.note = null;
                viewModel.StackLayout_note_IsVisible = false;


            }

            try 
            {
                note_editor.Unfocus();
            }
            catch { };

            Rg.Plugins.Popup.Services.PopupNavigation.PopAsync(false);

        }

        protected override bool OnBackButtonPressed()
        {
            Close();
            // Returning true consumes the back press, so the popup closes only through Close,
            // which stores the note before popping.
            return true;
        }

       
    
        private void note_editor_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(e.NewTextValue))
            {
                btn.Text = "Chiudi";
                return;

            }

            if (btn.Text != "Salva")
            {
                btn.Text = "Salva";
            }
            
        }

  
    }
}
