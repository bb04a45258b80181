using Xamarin.Forms;

namespace TalroRen.Renderer
{
    /// <summary>
    /// Underlined label used as a link; LineColor is the colour of the underline.
    /// </summary>
    public class UnderlinedClickableLabel : Label
    {
        public static readonly BindableProperty LineColorProperty =
            BindableProperty.Create("LineColor", typeof(Color), typeof(UnderlinedClickableLabel), Color.Default);

        public UnderlinedClickableLabel()
        {
            TextDecorations = TextDecorations.Underline;
        }

        public Color LineColor
        {
            get { return (Color)GetValue(LineColorProperty); }
            set { SetValue(LineColorProperty, value); }
        }
    }
}
