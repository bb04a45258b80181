using System.Collections.Generic;

namespace TalroRen
{
    /// <summary>
    /// Server settings persisted as JSON under paramSerialized. A renamed property is read back
    /// with its default value.
    /// </summary>
    public class Parameters
    {
        public List<Esiti> resultsDef { get; set; }
        public int autoSync { get; set; }// (Integer) 1 si 0 non effettuare la sincronizzazione automatica 
        public int tracking { get; set; }//(Integer) 1 si 0 non effettuare il tracciamento dopo il click su esito 
        public int deleteResults { get; set; }//(Integer) 1 si 0 non cancellare i risultati quando si cancella la lista delle consegne
        public int mandatoryidDeliveries { get; set; }//(Integer) 1 si 0 non effettuare il login
        public int GPSAccuracy { get; set; }
        /// <summary>
        /// Seconds, as getGPS passes it to TimeSpan.FromSeconds.
        /// </summary>
        public int GPSTimeout { get; set; }
        public string FTPServer { get; set; }
        public string FTPPort { get; set; }
        public string FTPuser { get; set; }
        public string FTPPassword { get; set; }
        public string FTPPath { get; set; }
    }
}
