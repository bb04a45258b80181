/*
 * Draws MyButton's background as a rectangular GradientDrawable built from its four custom colour
 * and border properties. OnElementChanged paints once for the attached element.
 * OnElementPropertyChanged repaints whenever one of those four properties changes. Each paint
 * builds a fresh drawable and replaces the native button's background.
 */
using System.ComponentModel;
using Android.Content;
using Android.Content.Res;
using Android.Graphics.Drawables;

using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(TalroRen.MyButton), typeof(TalroRen.Droid.MyButtonRenderer))]
namespace TalroRen.Droid
{
    public class MyButtonRenderer : ButtonRenderer
    {
        private GradientDrawable _gradientBackground;
        protected override void OnElementChanged(ElementChangedEventArgs<Button> e)
        {
            base.OnElementChanged(e);

            MyButton button = (MyButton)Element;
            // The element is null when the renderer is being detached, and there is nothing to
            // paint then.
            if (button == null) return;

            Paint(button);
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            // Each of the custom properties Paint reads triggers a repaint.
            if (e.PropertyName == MyButton.CustomBackgroundColorProperty.PropertyName
                || e.PropertyName == MyButton.CustomBorderColorProperty.PropertyName
                || e.PropertyName == MyButton.CustomBorderRadiusProperty.PropertyName
                || e.PropertyName == MyButton.CustomBorderWidthProperty.PropertyName)
            {
                if (Element != null)
                {
                    Paint((MyButton)this.Element);
                }
            }
        }

        void Paint(MyButton view)
        {
            _gradientBackground = new GradientDrawable();
            _gradientBackground.SetShape(ShapeType.Rectangle);
            _gradientBackground.SetColor(view.CustomBackgroundColor.ToAndroid());
            // Border width is cast to whole pixels with no density scaling, so 1.8 becomes 1 px.
            // The corner radius, by contrast, is converted from dp.
            _gradientBackground.SetStroke((int)view.CustomBorderWidth, view.CustomBorderColor.ToAndroid());
            _gradientBackground.SetCornerRadius(DpToPixels(Context, System.Convert.ToSingle(view.CustomBorderRadius)));

            Control.SetBackground(_gradientBackground);
        }

        /// <summary>
        /// Scales dp by the display density. At density 2.0, 8 dp becomes 16 px.
        /// </summary>
        public static float DpToPixels(Android.Content.Context context, float valueInDp)
        {
            var metrics = context.Resources.DisplayMetrics;
            return Android.Util.TypedValue.ApplyDimension(Android.Util.ComplexUnitType.Dip, valueInDp, metrics);
        }
    }
}
