/*
 * Holds the string fields of a server init response, which VELLENO persists and restores as JSON
 * under the "init" key.
 */
namespace TalroRen
{
    public class Init
    {
        public string msg { get; set; }
        public string date { get; set; }
        public string time { get; set; }
        public string license { get; set; }
        public string driver { get; set; }
        public string plate { get; set; }
        public string zone { get; set; }
        public string login { get; set; }
    }
}
