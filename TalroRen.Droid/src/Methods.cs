/*
 * Android side of IMethods, registered with the Forms dependency service. It covers four areas:
 * comparing the installed version with the one on the store page, opening the store listing, FTP
 * upload, and file and folder helpers. Most helpers catch every exception and report failure as
 * null, false or nothing, so callers never see a throw from them. The file helpers work on plain
 * paths. SaveStream falls back to the same Pictures/Test folder that FileManagerImplementation
 * returns. Close_App first tries to finish the current activity and only kills the process if that
 * fails.
 */
using System;
using System.Threading.Tasks;
using Android;
using Android.Content;
using Android.Content.PM;
using Android.Net;
using Java.IO;
using System.Net.Http;
using System.Net;
using Android.App;
using System.IO;
using System.Text.RegularExpressions;
using Xamarin.Forms;

[assembly: Dependency(typeof(TalroRen.Droid.Methods))]
namespace TalroRen.Droid
{
    public class Methods : IMethods
    {
        string _packageName => Android.App.Application.Context.PackageName;
        /// <summary>
        /// Both properties are evaluated on every access, so the installed version name is read
        /// fresh from the package manager each time.
        /// </summary>
        string _versionName => Android.App.Application.Context.PackageManager.GetPackageInfo(Android.App.Application.Context.PackageName, 0).VersionName;

        async Task<bool> IMethods.IsUsingLastVersion()
        {
            string latestVersion = string.Empty;

            // The base of the store URL can be replaced through the TALROREN_STORE_URL environment
            // variable, and the package name is always appended to it.
            string storeUrl = (Environment.GetEnvironmentVariable("TALROREN_STORE_URL") ?? "https://play.google.com/store/apps/details?id=") + _packageName;

            using (HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, storeUrl))
            {
                using (HttpClientHandler handler = new HttpClientHandler())
                {
                    using (HttpClient client = new HttpClient(handler))
                    {
                        using (HttpResponseMessage responseMsg = await client.SendAsync(request, HttpCompletionOption.ResponseContentRead))
                        {
                            // A failed request counts as "up to date", so a lookup error never
                            // leads to an update prompt.
                            if (!responseMsg.IsSuccessStatusCode)
                            {
                                return true;
                            }

                            var doc = responseMsg.Content == null ? null : await responseMsg.Content.ReadAsStringAsync();

                            // Group 1 lazily captures the text that follows the "Current Version"
                            // label, up to the next '<'. If nothing matches, latestVersion stays
                            // empty.
                            var versionElements = new Regex(@"<div[^>]*>Current Version</div><span[^>]*><div><span[^>]*>(.*?)<").Match(doc).Groups[1];

                            if (versionElements.Success)
                            {
                                latestVersion = versionElements.Value.Trim();
                            }
                        }
                    }
                }
            }

            // A page that shows no version cannot tell of a newer one.
            if (string.IsNullOrEmpty(latestVersion))
            {
                return true;
            }


            // A newer store version yields false. For example, store "1.4" against installed "1.3"
            // compares as positive, giving false. Store "1.2.0" against installed "1.3.0" compares
            // as negative, giving true.
            return Version.Parse(latestVersion).CompareTo(Version.Parse(_versionName)) <= 0;
        }

        Task IMethods.CheckOnStore()
        {
            // The market URI opens the listing for this package, and SetPackage limits the intent
            // to the store app. NewTask is needed because the activity is started from the
            // application context rather than from an activity. The returned task is already
            // complete and does not wait for the store.
            var storeIntent = new Intent(Intent.ActionView, Android.Net.Uri.Parse("market://details?id=" + _packageName));

            storeIntent.SetPackage("com.android.vending");
            storeIntent.SetFlags(ActivityFlags.NewTask);
            Android.App.Application.Context.StartActivity(storeIntent);

            return Task.FromResult(true);
        }

        string IMethods.GetFolderFromPath(string filePath)
        {
            try
            {
                // Returns the full path of the parent directory. A null, empty or malformed path
                // throws inside the try, and the method returns null.
                return new FileInfo(filePath).Directory.FullName;
            }
            catch
            {
                return null;
            }
        }

        async Task<bool> IMethods.SendFileViaFtp(string username, string password, byte[] file, string server, string serverFolder, string port, string fileName)
        {
            // The blocking FTP upload runs on the thread pool. Success means the server returned a
            // non-empty status description. Any exception becomes null, which yields false.
            return !string.IsNullOrEmpty(await Task.Run(() =>
            {
                try
                {
                    // A port string that is not numeric throws here and ends in false.
                    int portNumber = Convert.ToInt32(port);
                    if (!server.StartsWith("ftp://"))
                    {
                        server = "ftp://" + server;
                    }
                    // The target URI joins the server, port, folder and file name as
                    // server:port/folder/name.
                    var request = (FtpWebRequest)WebRequest.Create($"{server}:{portNumber}/{serverFolder}/{fileName}");

                    // With no proxy the request goes straight to the server. The transfer is
                    // binary, in passive mode, and its declared length is the whole array.
                    request.Proxy = null;
                    request.Method = WebRequestMethods.Ftp.UploadFile;
                    request.Credentials = new NetworkCredential(username, password);
                    request.UseBinary = true;
                    request.UsePassive = true;
                    request.ContentLength = file.Length;
                    using (var requestStream = request.GetRequestStream())
                    {
                        requestStream.Write(file, 0, file.Length);
                    }
                    using (var response = (FtpWebResponse)request.GetResponse())
                    {
                        return response.StatusDescription;
                    }
                }
                catch (Exception)
                {
                    return null;
                }


            }));
        }

        void IMethods.DeleteFile(string filePath)
        {
            try
            {
                // File.Delete does nothing for a missing file; every other error is swallowed as
                // well.
                System.IO.File.Delete(filePath);
            }
            catch
            {

            }
        }

        string IMethods.GetNameFromPath(string filePath)
        {
            try
            {
                return new FileInfo(filePath).Name;
            }
            catch
            {
                return null;
            }
        }

        bool IMethods.DeleteFolder(string filePath)
        {
            try
            {
                // Deletes recursively, contents included, and returns true only if no exception
                // occurred.
                System.IO.Directory.Delete(filePath, true);

                return true;
            }
            catch
            {
                return false;
            }
        }

        bool IMethods.FileExist(string Name)
        {
            try
            {
                return System.IO.File.Exists(Name);
            }
            catch
            {
                return false;
            }
        }

        bool IMethods.SaveStream(byte[] stream, string folder, string filename)
        {
            try
            {

                // A null or empty folder falls back to Pictures/Test under the app's external
                // files directory.
                if (string.IsNullOrEmpty(folder))
                {
                    var docsDir = Android.App.Application.Context.GetExternalFilesDir("");
                    folder = Path.Combine(docsDir.AbsolutePath, "Pictures/Test");
                }

                if (!Directory.Exists(folder))
                {
                    Directory.CreateDirectory(folder);
                }

                // WriteAllBytes replaces any existing file of the same name.
                System.IO.File.WriteAllBytes(Path.Combine(folder, filename), stream);

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Opens filePath directly, or joined to folder when one is given, and copies the file into
        /// memory in 16 KB chunks. A 40,000-byte file is read as 16384, 16384 and 7232 bytes. A
        /// missing file or any read error returns null.
        /// </summary>
        byte[] IMethods.GetStream(string filePath, string folder = null)
        {
            try
            {
                Stream oStream = null;

                if (string.IsNullOrEmpty(folder))
                {
                    oStream = System.IO.File.Open(filePath, FileMode.Open);
                }
                else
                {
                    oStream = System.IO.File.Open(System.IO.Path.Combine(folder, filePath), FileMode.Open);
                }

                var bytes = new byte[16384];

                int bytesRead;
                using (oStream)
                using (var ms = new MemoryStream())
                {
                    // The loop keeps only the bytesRead returned by each call, because a read may
                    // fill less than the buffer.
                    while ((bytesRead = oStream.Read(bytes, 0, bytes.Length)) > 0)
                    {
                        ms.Write(bytes, 0, bytesRead);
                    }

                    return ms.ToArray();
                }
            }
            catch
            {
                return null;
            }
        }

        public void Close_App()
        {
            try
            {
                //Xamarin.Forms.Forms.Context allows for a variety of Platform specific functions that need context to run. 
                ((Activity)Xamarin.Forms.Forms.Context).Finish();
            }
            catch
            {
                // Reached when the Forms context is null or is not an Activity; the process is
                // then ended directly.
                try
                {
                    Android.OS.Process.KillProcess(Android.OS.Process.MyPid());
                    System.Environment.Exit(0);
                }
                catch { }
            }
        }
    }
}
