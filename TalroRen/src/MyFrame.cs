using Xamarin.Forms;

namespace TalroRen
{
    public class MyFrame : Frame
    {
        //For some reason Xamarin Forms' Frame doesn't have a border, so we need to remedy this
        public static readonly BindableProperty BorderWidthProperty = BindableProperty.Create(
            propertyName: "BorderWidth", 
            returnType: typeof(double), 
            declaringType: typeof(MyFrame), 
            defaultValue: 4.0);

        /// <summary>
        /// The default must stay a double literal (4.0, not 4), because it has to match returnType.
        /// </summary>
        public double BorderWidth
        {
            set { SetValue(BorderWidthProperty, value); }
            get { return (double)GetValue(BorderWidthProperty); }
        }
    }
}
