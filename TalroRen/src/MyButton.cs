/*
 * Adds four bindable styling values to a Forms Button: fill colour, border colour, corner radius
 * and border width. Each one is a static BindableProperty paired with a CLR property that reads
 * and writes it through GetValue and SetValue.
 */
using Xamarin.Forms;

namespace TalroRen
{
    /// <summary>
    /// Button whose fill, border and corners the platform renderer draws from these properties,
    /// in place of the native background.
    /// </summary>
    public class MyButton : Button
    {
        /// <summary>
        /// The default is Transparent, so a button with no value set shows no fill.
        /// </summary>
        public static readonly BindableProperty CustomBackgroundColorProperty =
            BindableProperty.Create("CustomBackgroundColor", typeof(Color), typeof(MyButton), Color.Transparent);

        /// <summary>
        /// With the Transparent default, no border is visible even when a width is set.
        /// </summary>
        public static readonly BindableProperty CustomBorderColorProperty =
            BindableProperty.Create("CustomBorderColor", typeof(Color), typeof(MyButton), Color.Transparent);

        /// <summary>
        /// In dp.
        /// </summary>
        public static readonly BindableProperty CustomBorderRadiusProperty =
            BindableProperty.Create("CustomBorderRadius", typeof(double), typeof(MyButton), 0.0);

        /// <summary>
        /// In pixels; the renderer drops the fraction.
        /// </summary>
        public static readonly BindableProperty CustomBorderWidthProperty =
            BindableProperty.Create("CustomBorderWidth", typeof(double), typeof(MyButton), 0.0);

        /// <summary>
        /// The getter and setter go through the bindable property, so XAML, styles, bindings and
        /// this setter all share one stored value.
        /// </summary>
        public Color CustomBackgroundColor
        {
            get { return (Color)GetValue(CustomBackgroundColorProperty); }
            set { SetValue(CustomBackgroundColorProperty, value); }
        }

        public Color CustomBorderColor
        {
            get { return (Color)GetValue(CustomBorderColorProperty); }
            set { SetValue(CustomBorderColorProperty, value); }
        }

        public double CustomBorderRadius
        {
            get { return (double)GetValue(CustomBorderRadiusProperty); }
            set { SetValue(CustomBorderRadiusProperty, value); }
        }

        public double CustomBorderWidth
        {
            get { return (double)GetValue(CustomBorderWidthProperty); }
            set { SetValue(CustomBorderWidthProperty, value); }
        }
    }
}
