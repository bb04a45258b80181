/*
 * Uploads a byte array to an FTP server as one binary file, and is registered as the Forms
 * dependency for IAppFtpService. The target URI is built from the connection data, the bytes are
 * written to the request stream, and the server's reply code decides which Outcome is returned.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using TalroRen;
using TalroRen.LIB.Web;

[assembly: Xamarin.Forms.Dependency(typeof(TalroRen.Droid.FtpServiceImplementation))]
namespace TalroRen.Droid
{
    public class FtpServiceImplementation : IAppFtpService
    {
        /// <summary>
        /// Errors are returned inside the Outcome instead of being thrown to the caller.
        /// </summary>
        public async Task<Outcome<FtpStates, FtpException>> SendFileViaFtp(FtpData data, string fileName, byte[] file)
        {
            var username = data.Username;
            var password = data.Password;
            var server = data.Server;
            var serverFolder = data.ServerFolder;

            try
            {
                if (!server.StartsWith("ftp://"))
                {
                    server = "ftp://" + server;
                }
                var request = (FtpWebRequest)WebRequest.Create(string.IsNullOrEmpty(serverFolder) ? $"{server}:{data.Port}/{fileName}" : $"{server}:{data.Port}/{serverFolder}/{fileName}");

                // With no proxy, the request goes straight to the server. Passive mode has the
                // client open the data connection.
                request.Proxy = null;
                request.Method = WebRequestMethods.Ftp.UploadFile;
                request.Credentials = new NetworkCredential(username, password);
                request.UseBinary = true;
                request.UsePassive = true;
                request.ContentLength = file.Length;
                // The stream is disposed before GetResponseAsync, which ends the data transfer so
                // the server can send its final reply.
                using (var requestStream = request.GetRequestStream())
                {
                    requestStream.Write(file, 0, file.Length);
                }
                using (var response = (FtpWebResponse)await request.GetResponseAsync())
                {
                    var code = response.StatusCode;
                    // Any 2xx code counts as sent; FTP completion replies such as 226 or 250 fall
                    // in this range.
                    if ((int)code >= 200 && (int)code <= 299)
                        return new Outcome<FtpStates, FtpException>(FtpStates.Send);
                    else
                        return new Outcome<FtpStates, FtpException>(new FtpException(FtpException.Types.Message, response.StatusCode.ToString() + " - " + response.StatusDescription));
                }
            }
            catch (Exception ex)
            {
                // Every failure, including a null server or file, becomes a message outcome.
                return new Outcome<FtpStates, FtpException>(new FtpException(FtpException.Types.Message, ex.Message));
            }
        }
    }
}
