// Stand-in for the ZXing.Net.Mobile.Forms package: the overlay drawn over the scanner, with a
// text at the top and one at the bottom.
using Xamarin.Forms;

namespace ZXing.Net.Mobile.Forms
{
    /// <summary>
    /// A grid of three rows, the middle one twice as tall, whose top and bottom rows hold centred
    /// white labels showing TopText and BottomText; touches pass through it.
    /// </summary>
    public class ZXingDefaultOverlay : Grid
    {
        public static readonly BindableProperty TopTextProperty = BindableProperty.Create(
            nameof(TopText), typeof(string), typeof(ZXingDefaultOverlay), "",
            propertyChanged: (b, o, n) => ((ZXingDefaultOverlay)b).topLabel.Text = (string)n);

        public static readonly BindableProperty BottomTextProperty = BindableProperty.Create(
            nameof(BottomText), typeof(string), typeof(ZXingDefaultOverlay), "",
            propertyChanged: (b, o, n) => ((ZXingDefaultOverlay)b).bottomLabel.Text = (string)n);

        readonly Label topLabel = new Label { HorizontalTextAlignment = TextAlignment.Center, TextColor = Color.White };
        readonly Label bottomLabel = new Label { HorizontalTextAlignment = TextAlignment.Center, TextColor = Color.White };

        public ZXingDefaultOverlay()
        {
            InputTransparent = true;
            RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            RowDefinitions.Add(new RowDefinition { Height = new GridLength(2, GridUnitType.Star) });
            RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            Children.Add(topLabel, 0, 0);
            Children.Add(bottomLabel, 0, 2);
        }

        public string TopText
        {
            get => (string)GetValue(TopTextProperty);
            set => SetValue(TopTextProperty, value);
        }

        public string BottomText
        {
            get => (string)GetValue(BottomTextProperty);
            set => SetValue(BottomTextProperty, value);
        }
    }
}
