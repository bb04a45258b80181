using System;

namespace TalroRen
{
    /// <summary>
    /// A failed FTP upload, returned inside an Outcome rather than thrown.
    /// </summary>
    public class FtpException : Exception
    {
        public enum Types
        {
            /// <summary>
            /// The message says what went wrong.
            /// </summary>
            Message
        }

        public Types Type { get; private set; }

        public FtpException(Types type, string message) : base(message)
        {
            Type = type;
        }
    }
}
