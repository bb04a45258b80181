using TalroRen.LIB.Web;

namespace TalroRen
{
    /// <summary>
    /// The FTP connection of the session: its kind and its settings, taken from the server
    /// parameters at login.
    /// </summary>
    public class FtpService
    {
        public FtpType Type { get; private set; }
        public FtpData Data { get; private set; }

        public FtpService(FtpType type, FtpData data)
        {
            Type = type;
            Data = data;
        }
    }
}
