/*
 * Declares the platform service contracts for files, FTP uploads, closing the app and
 * store-version checks, together with small enums. The upload code resolves IMethods through
 * DependencyService.
 */
using TalroRen.LIB.Web;
using Newtonsoft.Json;

using System;
using Xamarin.Forms;

namespace TalroRen
{
    public interface IMethods
    {
        void Close_App();

        bool FileExist(String Name);

        void DeleteFile(string filePath);

        bool DeleteFolder(string filePath);

        bool SaveStream(byte[] stream, String folder, String filename);

        /// <summary>
        /// The upload code calls this with only a full path, so folder stays null.
        /// </summary>
        byte[] GetStream(String Name, String folder = null);

        /// <summary>
        /// The uploaders send each file to the server under this name.
        /// </summary>
        string GetNameFromPath(String filePath);

        string GetFolderFromPath(String filePath);

        /// <summary>
        /// The port arrives as a string and the result is only a bool, with no error detail, unlike
        /// IAppFtpService.
        /// </summary>
        System.Threading.Tasks.Task<bool> SendFileViaFtp(string username, string password, byte[] file, string server, string serverFolder, string port, string fileName);

        System.Threading.Tasks.Task<bool> IsUsingLastVersion();

        System.Threading.Tasks.Task CheckOnStore();
    }

    public interface IAppFileManager
    {
        string GetMediaFolderPath();
    }

    public enum FtpType
    {
        Ftp, Sftp
    }

    public interface IAppFtpService
    {
        System.Threading.Tasks.Task<Outcome<FtpStates, FtpException>> SendFileViaFtp(FtpData data, string fileName, byte[] file);
    }

    public enum FtpStates
    {
        Added, Ready, Send, ErrorSend, FileNotFound, Success
    }

    public enum OutcomeEvents
    {
        success, error
    }

    public enum ReturnType
    {
        Avanti, Cerca, Login, Invia, Fatto
    }
}
