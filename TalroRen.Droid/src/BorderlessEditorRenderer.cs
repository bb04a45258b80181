/*
 * Strips the native Editor's default look for BorderlessEditor: the background drawable is
 * removed, and margins and padding are set to zero on both the renderer view and the native
 * control.
 */
using Android.Views;
using Android.Graphics.Drawables;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(TalroRen.BorderlessEditor), typeof(TalroRen.Droid.BorderlessEditorRenderer))]
namespace TalroRen.Droid
{
  public class BorderlessEditorRenderer : EditorRenderer
  {
    public static void Init() { }

    protected override void OnElementChanged(ElementChangedEventArgs<Editor> e)
    {
      base.OnElementChanged(e);

      // Styling runs only on the first attachment, when no earlier element exists; a renderer that
      // is given a new element keeps the settings it already applied.
      if (e.OldElement != null)
        return;

      Control.Background = null;

      // The copy starts from the control's current layout parameters, so only the margins change;
      // the same object is then given to both views.
      var marginLayout = new ViewGroup.MarginLayoutParams(Control.LayoutParameters);
      marginLayout.SetMargins(0, 0, 0, 0);
      LayoutParameters = marginLayout;

      Control.LayoutParameters = marginLayout;

      Control.SetPadding(0, 0, 0, 0);

      SetPadding(0,0,0,0);
  
    }
  }

}
