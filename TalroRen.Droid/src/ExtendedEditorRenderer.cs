/*
 * Renders ExtendedEditor with an optional rounded black border and a coloured placeholder hint.
 * The control's first background is saved before any border is applied, so that switching
 * HasRoundedCorner off can restore it. OnElementChanged applies the starting state.
 * OnElementPropertyChanged updates the hint text, hint colour or border when the matching bindable
 * property changes.
 */
using Android.Content;
using Android.Graphics.Drawables;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(TalroRen.ExtendedEditor), typeof(TalroRen.Droid.ExtendedEditorRenderer))]
namespace TalroRen.Droid
{
    public class ExtendedEditorRenderer : EditorRenderer
    {
        private Drawable originalBackground;
        /// <summary>
        /// The flag lets the original background be captured exactly once, even if OnElementChanged
        /// runs again after the border has replaced it.
        /// </summary>
        bool initial = true;

        public ExtendedEditorRenderer(Context context) : base(context)
        {

        }

        protected override void OnElementChanged(ElementChangedEventArgs<Editor> e)
        {

            base.OnElementChanged(e);

            if (Control != null && initial)
            {
                // This must happen before ApplyBorder further down. Otherwise the saved value
                // would be the border shape, and restoring it would not bring back the native
                // look.
                originalBackground = Control.Background;
                initial = false;
            }
            if (e.NewElement != null)
            {
                var editor = (ExtendedEditor)Element;

                if (editor.HasRoundedCorner)
                {
                    ApplyBorder(editor.CornerRadius);
                }

                // An empty placeholder leaves the hint unset, and the hint colour is applied only
                // together with hint text.
                if (!string.IsNullOrEmpty(editor.Placeholder))
                {
                    Control.Hint = editor.Placeholder;
                    Control.SetHintTextColor(editor.PlaceholderColor.ToAndroid());
                }
            }
        }

        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            var editor = (ExtendedEditor)Element;

            if (ExtendedEditor.PlaceholderProperty.PropertyName == e.PropertyName)
            {
                Control.Hint = editor.Placeholder;
            }
            else if (ExtendedEditor.PlaceholderColorProperty.PropertyName == e.PropertyName)
            {
                Control.SetHintTextColor(editor.PlaceholderColor.ToAndroid());
            }
            else if (ExtendedEditor.HasRoundedCornerProperty.PropertyName == e.PropertyName)
            {
                if (editor.HasRoundedCorner)
                {
                    ApplyBorder(editor.CornerRadius);
                }
                else
                {
                    // This restores the drawable saved on first attachment, undoing the shape
                    // ApplyBorder installed.
                    Control.Background = originalBackground;
                }
            }
        }

        /// <summary>
        /// Replaces the whole background with a black outline 2 pixels wide. The corner radius is
        /// passed as raw pixels without density scaling, so a CornerRadius of 10 gives 10 px on
        /// every screen.
        /// </summary>
        private void ApplyBorder(double cornerRadius)
        {
            GradientDrawable shape = new GradientDrawable();
            shape.SetCornerRadius((float)cornerRadius);
            shape.SetStroke(2, Xamarin.Forms.Color.Black.ToAndroid());
            Control.Background = shape;
        }
    }
}
