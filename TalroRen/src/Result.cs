namespace TalroRen
{
    /// <summary>
    /// Reply to sendResults; only "OK" means the outcomes were stored.
    /// </summary>
    public class Result
    {
        public string sendResults { get; set; }
    }
}
