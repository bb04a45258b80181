namespace TalroRen
{
    /// <summary>
    /// One document's outcome as sent to the server with sendResults. Queued outcomes are
    /// persisted as JSON under packageSerialized, so the property names must not change.
    /// </summary>
    public class Esito
    {
        /// <summary>
        /// Id of the client stop (Deliveries.id).
        /// </summary>
        public string deliveryid { get; set; }
        public string documentid { get; set; }
        /// <summary>
        /// yyyyMMdd
        /// </summary>
        public string date { get; set; }
        /// <summary>
        /// HHmmss
        /// </summary>
        public string time { get; set; }
        /// <summary>
        /// GPS position when the outcome was sent; 0,0 when no fix was taken.
        /// </summary>
        public double lat { get; set; }
        public double lon { get; set; }
        /// <summary>
        /// Name of the person who signed.
        /// </summary>
        public string signature { get; set; }
        public string resultsDefid { get; set; }
        public string resultsDef2id { get; set; }
        public string note { get; set; }
        /// <summary>
        /// True when the outcome was given to the whole stop at once rather than saved for this
        /// document alone.
        /// </summary>
        public bool multipleResults { get; set; }
    }
}
