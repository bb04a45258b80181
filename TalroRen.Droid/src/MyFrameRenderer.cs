/*
 * Draws MyFrame as a rectangular GradientDrawable built from its background colour, outline
 * colour, border width and corner radius. OnElementChanged paints when an element is attached.
 * Later changes to OutlineColor, CornerRadius or BorderWidth trigger a repaint, and each repaint
 * builds a new drawable. The drawable is set on the renderer view itself.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using TalroRen.Droid;
using Android.Graphics.Drawables;
using Android.Content.Res;
using Android.Views;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;

[assembly: ExportRenderer(typeof(TalroRen.MyFrame), typeof(TalroRen.Droid.MyFrameRenderer))]
namespace TalroRen.Droid
{
    public class MyFrameRenderer : FrameRenderer
    {
        GradientDrawable _gradientBackground;

        /// <summary>
        /// Same dp-to-pixel conversion as MyButtonRenderer.DpToPixels. At density 3.0, 10 dp
        /// becomes 30 px.
        /// </summary>
        public static float DpToPixels(Android.Content.Context context, float valueInDp)
        {
            var metrics = context.Resources.DisplayMetrics;
            return TypedValue.ApplyDimension(ComplexUnitType.Dip, valueInDp, metrics);
        }

        public MyFrameRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            if (e.PropertyName == Frame.OutlineColorProperty.PropertyName || e.PropertyName == Frame.CornerRadiusProperty.PropertyName || e.PropertyName == MyFrame.BorderWidthProperty.PropertyName)
            {
                if (Element != null)
                {
                    Paint((MyFrame)this.Element);
                }
            }
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Frame> e)
        {
            base.OnElementChanged(e);

            var view = (MyFrame)Element;

            if (view == null)
                return;

            Paint(view);
        }

        private void Paint(MyFrame view)
        {
            _gradientBackground = new GradientDrawable();
            _gradientBackground.SetShape(ShapeType.Rectangle);
            _gradientBackground.SetColor(view.BackgroundColor.ToAndroid());
            // Border width is truncated to whole pixels and not scaled by density, unlike the
            // corner radius on the next line.
            _gradientBackground.SetStroke((int)view.BorderWidth, view.OutlineColor.ToAndroid());
            _gradientBackground.SetCornerRadius(DpToPixels(Context, Convert.ToSingle(view.CornerRadius)));

            // The frame renderer is itself the native view, so the shape is assigned to its own
            // Background rather than to a child control.
            Background = _gradientBackground;
        }
    }
}
