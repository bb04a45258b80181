// Stand-in for the Xamarin.Controls.SignaturePad.Forms package: the image formats a signature can be exported in.
namespace SignaturePad.Forms
{
    public enum SignatureImageFormat
    {
        Png,
        Jpeg
    }
}
