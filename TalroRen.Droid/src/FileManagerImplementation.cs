/*
 * Supplies IAppFileManager through the Forms dependency service. It returns the app-specific
 * external files folder with Pictures and then Test appended, creating the folder if it does not
 * exist. Methods.SaveStream falls back to this same folder.
 */
using System.IO;
using Android.OS;

[assembly: Xamarin.Forms.Dependency(typeof(TalroRen.Droid.FileManagerImplementation))]
namespace TalroRen.Droid
{
    public class FileManagerImplementation : IAppFileManager
    {
        private string MediaPluginBaseFolder = "Pictures";
        private string MediaFolder = "Test";

        string IAppFileManager.GetMediaFolderPath()
        {
            var docsDir = Android.App.Application.Context.GetExternalFilesDir("");
            string mediaPluginFolder = Path.Combine(docsDir.AbsolutePath, MediaPluginBaseFolder, MediaFolder);

            if (!Directory.Exists(mediaPluginFolder))
            {
                Directory.CreateDirectory(mediaPluginFolder);
            }
            return mediaPluginFolder;
        }
    }


}
