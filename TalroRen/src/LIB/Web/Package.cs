using System.Collections.Generic;

namespace TalroRen.LIB.Web.InviaLog
{
    /// <summary>
    /// Body of every request to the web service, posted as JSON in the form field "fromDevice".
    /// The property names are the service's field names, so they must not change.
    /// </summary>
    public class Package
    {
        public string token { get; set; }
        public int idUser { get; set; }
        public string action { get; set; }
        /// <summary>
        /// The delivery list code (borderaux).
        /// </summary>
        public string idDeliveries { get; set; }
        /// <summary>
        /// The outcomes to store; only sendResults carries them, other actions leave it null.
        /// </summary>
        public List<Esito> results { get; set; }
    }
}
