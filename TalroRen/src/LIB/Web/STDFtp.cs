/*
 * Uploads a list of local image files over FTP through the platform IMethods service, with
 * credentials that FtpData copies from VELLENO.param. Files that do not exist are skipped. Each
 * existing file is read into bytes and sent under its file name, with .jpg added when the name
 * lacks it. On the first failed upload VELLENO.pathList is serialized and false is returned; after
 * a full pass the pending path list is reset.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace TalroRen.LIB.Web
{
    public class STDFtp
    {
        /// <summary>
        /// A new FtpData is made on each call, so changes to VELLENO.param take effect on the next
        /// batch.
        /// </summary>
        FtpData data;

        public STDFtp()
        {
        }

        public async Task<Boolean> SendFilesByFTP(List<string> originFile)
        {
            data = new FtpData();
            foreach (var file in originFile)
            {
                if (DependencyService.Get<IMethods>().FileExist(file))
                {
                    byte[] fileByte = DependencyService.Get<IMethods>().GetStream(file);
                    string nomeFile = DependencyService.Get<IMethods>().GetNameFromPath(file);
                    // This is a Contains check, not EndsWith: a name like a.jpg.tmp is left as it
                    // is, while photo becomes photo.jpg.
                    if (!nomeFile.Contains(".jpg"))
                    {
                        nomeFile = nomeFile + ".jpg";
                    }

                    // Stops at the first failure, so the later files in the list are not
                    // attempted.
                    if (!(await DependencyService.Get<IMethods>().SendFileViaFtp(data.Username, data.Password, fileByte, data.Server, data.ServerFolder, data.Port, nomeFile)))
                    {
                        VELLENO.SerializeObject(VELLENO.pathList, "pathList");
                        return false;
                    }
                }
            }

            // Also reached for an empty list, or when every file was missing; the pending paths
            // are still cleared.
            VELLENO.pathListSerialized = null;
            VELLENO.pathList = new List<string>();
            return true;
        }
    }

    /// <summary>
    /// FTP connection settings, copied from VELLENO.param when the object is created; later
    /// changes to param are not picked up.
    /// </summary>
    public class FtpData
    {
        #region Variables
        private string _username;
        private string _password;
        private string _server;
        private string _serverFolder;
        private string _port;
        #endregion

        #region Properties
        public string Username
        {
            get
            {
                return _username;
            }

            set
            {
                _username = value;
            }
        }


        public string Password
        {
            get
            {
                return _password;
            }

            set
            {
                _password = value;
            }
        }

        public string Server
        {
            get
            {
                return _server;
            }

            set
            {
                _server = value;
            }
        }

        public string ServerFolder
        {
            get
            {
                return _serverFolder;
            }

            set
            {
                _serverFolder = value;
            }
        }

        public string Port
        {
            get
            {
                return _port;
            }

            set
            {
                _port = value;
            }
        }

        #endregion

        #region Constructor
        public FtpData()
        {
            Username = VELLENO.param.FTPuser;
            Password = VELLENO.param.FTPPassword;
            Server = VELLENO.param.FTPServer;
            ServerFolder = VELLENO.param.FTPPath;
            Port = VELLENO.param.FTPPort;
        }

        public FtpData(string username, string password, string server, string serverFolder, int port)
        {
            Username = username;
            Password = password;
            Server = server;
            ServerFolder = serverFolder;
            // The port is kept as a string, which is what IMethods.SendFileViaFtp takes, so 21
            // becomes "21".
            Port = port.ToString();
        }
        #endregion
    }
}
