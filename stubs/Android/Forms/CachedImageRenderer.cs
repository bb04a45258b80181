// Stands in for FFImageLoading.Forms.Platform.CachedImageRenderer: the image cache's start-up call.
namespace FFImageLoading.Forms.Platform
{
    public static class CachedImageRenderer
    {
        /// <summary>Called once by the activity; images are not drawn, so there is nothing to set up.</summary>
        public static void Init(bool? enableFastRenderer)
        {
        }
    }
}
