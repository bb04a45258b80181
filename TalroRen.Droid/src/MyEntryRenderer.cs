/*
 * Renders MyEntry with a transparent background and no padding. It sets the keyboard's action key
 * and label from the entry's ReturnType. When the action key is pressed, a handler unfocuses the
 * entry as needed and calls InvokeCompleted.
 */
using Android.Views;
using Android.Graphics.Drawables;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Android.Views.InputMethods;
using Rg.Plugins.Popup.Services;

[assembly: ExportRenderer(typeof(TalroRen.MyEntry), typeof(TalroRen.Droid.MyEntryRenderer))]
namespace TalroRen.Droid
{
    public class MyEntryRenderer : EntryRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);

            if (Control != null)
            {
                // The transparent drawable replaces the native background, which also removes its
                // underline.
                var background = new GradientDrawable();
                background.SetColor(Xamarin.Forms.Color.Transparent.ToAndroid());

                Control.SetBackground(background);

                Control.SetPadding(0, 0, 0, 0);


                var entry = Element as MyEntry;

                if (entry != null)
                {
                    // This runs on every element change, so a new element's ReturnType is applied
                    // even though the handler below is attached only once.
                    SetReturnType(entry);
                    
                    // Added once per native control, which a reused renderer keeps; it acts on the
                    // element the renderer shows at the time.
                    if (e.OldElement == null)
                    Control.EditorAction += (object sender, global::Android.Widget.TextView.EditorActionEventArgs args) =>
                    {
                        if (!(Element is MyEntry current)) return;
                        // Focus stays for Avanti so it can move to the following field; every other
                        // action drops focus. Completed fires in both cases.
                        if (current.ReturnType != ReturnType.Avanti)
                            current.Unfocus();

                        current.InvokeCompleted();
                    };
                }

            }
        }

        public MyEntryRenderer(Android.Content.Context context) : base(context)
        {

        }

        /// <summary>
        /// Login and Invia both use Go, Avanti uses Next, and Cerca uses Search, each with its own
        /// label. Any other value uses Done and keeps the keyboard's default label.
        /// </summary>
        private void SetReturnType(MyEntry entry)
        {
            switch (entry.ReturnType)
            {
                case ReturnType.Login:
                    Control.ImeOptions = ImeAction.Go;
                    Control.SetImeActionLabel("Login", ImeAction.Go);
                    break;
                case ReturnType.Avanti:
                    Control.ImeOptions = ImeAction.Next;
                    Control.SetImeActionLabel("Avanti", ImeAction.Next);
                    break;
                case ReturnType.Invia:
                    Control.ImeOptions = ImeAction.Go;
                    Control.SetImeActionLabel("Invia", ImeAction.Go);
                    break;
                case ReturnType.Cerca:
                    Control.ImeOptions = ImeAction.Search;
                    Control.SetImeActionLabel("Cerca", ImeAction.Search);
                    break;
                default:
                    Control.ImeOptions = ImeAction.Done;
                    break;
            }
        }
    }
}
