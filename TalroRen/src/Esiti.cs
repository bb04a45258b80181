using System.Collections.Generic;

namespace TalroRen
{
    /// <summary>
    /// An outcome the driver can choose, from the server parameters (resultsDef). Outcomes hold
    /// their sub-outcomes in resultsDef2; a sub-outcome has none.
    /// </summary>
    public class Esiti
    {
        public string id { get; set; }
        public string description { get; set; }
        /// <summary>
        /// Hex colour, e.g. "#FF4CAF50".
        /// </summary>
        public string color { get; set; }
        public List<Esiti> resultsDef2 { get; set; }
    }
}
