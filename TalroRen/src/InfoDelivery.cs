/*
 * Models delivery-session info read with Newtonsoft. InfoDelivery holds a list of Info records,
 * and header builds a two-line string from driver, transporter, plate, zone and idDeliveries that
 * is kept out of JSON.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace TalroRen
{
    public class InfoDelivery
    {
        public List<Info> info;
    }
    public class Info
    {
        public string zone { get; set; }
        public string idDeliveries { get; set; }
        public string plate { get; set; }
        public string driver { get; set; }
        public string transporter { get; set; }
        public string km { get; set; }

        [JsonIgnore]
        public string header
        {
            get
            {
                return driver + " - " + transporter + "\n" + plate + " - " + zone + " - " + idDeliveries;
            }
        }
    }
}
