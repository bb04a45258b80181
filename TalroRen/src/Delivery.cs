/*
 * Defines the JSON-mapped delivery model that Newtonsoft reads from the server and VELLENO stores
 * under the "deliv" key. Delivery wraps a list of Deliveries, and each Deliveries holds an
 * address, coordinates, a hex color and a list of DDT documents. DDT carries shipment figures as
 * strings (weight, cash) or ints (boxes), plus the fields that JsonProperty maps to the server's
 * results* names. Computed properties build display labels, pick a Color from hex strings and join
 * file names with VELLENO.Folder. The flags salvato, dainviare and esitato are read and set by
 * VELLENO.UpdateList as a document moves from a saved outcome to a completed one.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using Xamarin.Forms;

namespace TalroRen
{
    public class Delivery
    {
        /// <summary>
        /// GetDeliveries treats a response whose list is null as a wrong borderaux code and reports
        /// that, rather than a connection problem.
        /// </summary>
        public List<Deliveries> delivery { get; set; }
    }

    public class Deliveries
    {
        public Deliveries()
        {
            esitato = false;
        }
        public string id { get; set; }
        public string description { get; set; }
        public string city { get; set; }
        public string address { get; set; }
        public string lon { get; set; }
        public string lonEO { get; set; }
        public string lat { get; set; }
        public string latNS { get; set; }
        public string color { get; set; }
        public List<DDT> document { get; set; }

        /// <summary>
        /// A null part concatenates as empty, so address "Via Roma 1" with a null city gives "Via
        /// Roma 1, ".
        /// </summary>
        public string FullAddress
        {
            get
            {
                return address + ", " + city;
            }
        }        

        /// <summary>
        /// UpdateList sets this to true and then resets it to false if any document is neither
        /// already esitato nor dainviare, so it stays true only when every document is done.
        /// </summary>
        public bool esitato { get; set; }
        public bool contieneSalvati { get; set; }

        /// <summary>
        /// A null color gives default(Color). Otherwise the string is parsed as hex, for example
        /// "#FF0000".
        /// </summary>
        public Color colore
        {
            get
            {
                if (color == null) { return default(Color); }
                return Color.FromHex(color);
            }
        }
    }

    public class DDT
    {
        public DDT()
        {
            esitato = false;
            salvato = false;
            dainviare = false;
        }
        public string id { get; set; }
        public string date { get; set; }
        public string number { get; set; }
        public string weight { get; set; }
        /// <summary>
        /// Unlike weight and cash, boxes is an int. UpdateList parses those two strings with the
        /// invariant culture, so a decimal point is expected, as in "12.5".
        /// </summary>
        public int boxes { get; set; }
        public string cash { get; set; }
        public string customerid { get; set; }
        public string customerDescription { get; set; }
        public string color { get; set; }

        public string getDate
        {
            get
            {
                // date is expected as yyyyMMdd. If it is missing or parsing fails, parsedDate stays
                // DateTime.MinValue and shows as 01/01/0001. The escaped slashes keep "/" whatever
                // the culture's separator.
                DateTime.TryParseExact(date, "yyyyMMdd", CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out DateTime parsedDate);
                return "Data:  " + parsedDate.ToString("dd\\/MM\\/yyyy");
            }
        }

        /// <summary>
        /// These get* properties prefix fixed labels for display, so number "123" gives "Ddt:  123"
        /// and weight "12.5" gives "Peso:  12.5 KG ".
        /// </summary>
        public string getNumber
        {
            get
            {
                return "Ddt:  " + number;
            }
        }

        public string getWeight
        {
            get
            {
                return "Peso:  " + weight + " KG ";
            }
        }

        public string getBoxes
        {
            get
            {
                return "Colli:  " + boxes.ToString();
            }
        }
        
        public string getCash
        {
            get
            {
                return "Contrassegno:  " + cash + " € ";
            }
        }

        /// <summary>
        /// customerDescription "Rossi" with number "45" gives "Rossi Ddt 45".
        /// </summary>
        public string Name
        {
            get
            {
                return customerDescription + " Ddt " + number;
            }
        }

        /// <summary>
        /// boxes 3, cash "10" and weight "2.5" give " 3 Colli   10€   2.5 KG".
        /// </summary>
        public string Detail
        {
            get
            {
                return " " + boxes.ToString() + " Colli   " + cash + "€   " + weight + " KG";
            }
        }

        /// <summary>
        /// UpdateList sets salvato when it stores an outcome for this document alone. A later
        /// client-wide call then keeps that stored outcome and does not overwrite it.
        /// </summary>
        public bool salvato { get; set; }
        /// <summary>
        /// In a client-wide UpdateList, only documents with dainviare true are completed and added
        /// to the totals.
        /// </summary>
        public bool dainviare { get; set; }
        public bool esitato { get; set; }
        public bool checkedbyserver { get; set; }
        public string colorEsito { get; set; }

        /// <summary>
        /// colorEsito wins over color. With color "#FFFFFF" and colorEsito "#00FF00" the result is
        /// green, and when both are null the result is default(Color).
        /// </summary>
        public Color colore
        {
            get
            {
                if (color == null && colorEsito == null) { return default(Color); }
                if (colorEsito == null) { return Color.FromHex(color); }
                return Color.FromHex(colorEsito);
            }
        }

        /// <summary>
        /// These JsonProperty names apply both when reading server data and when the list is
        /// re-serialized into delivSerialized, so the stored JSON uses the server's results* keys.
        /// </summary>
        [JsonProperty("resultsDefid")]
        public string idEsito { get; set; }
        [JsonProperty("resultsDef2id")]
        public string idSottoesito { get; set; }
        public string esito { get; set; }
        [JsonProperty("resultsNote")]
        public string note { get; set; }
        [JsonProperty("resultsMedia")]
        public string foto { get; set; }
        /// <summary>
        /// Returns "" until both VELLENO.Folder and foto are non-empty. Otherwise Path.Combine
        /// joins them, so folder "pics" with foto "a.jpg" gives "pics/a.jpg" on a '/' platform.
        /// </summary>
        public string fotoPath
        {
            get
            {
                if (string.IsNullOrEmpty(VELLENO.Folder) || string.IsNullOrEmpty(foto))
                {
                    return "";
                }
                return System.IO.Path.Combine(VELLENO.Folder, foto);
            }
        }
        [JsonProperty("resultsSignature")]
        public string chifirma { get; set; }
        [JsonProperty("resultsMedia2")]
        public string signature { get; set; }
        /// <summary>
        /// Uses the same rule as fotoPath, applied to the signature file name that UpdateList
        /// copies from the view model.
        /// </summary>
        public string signaturePath
        {
            get
            {
                if (string.IsNullOrEmpty(VELLENO.Folder) || string.IsNullOrEmpty(signature))
                {
                    return "";
                }
                return System.IO.Path.Combine(VELLENO.Folder, signature);
            }
        }
        [JsonProperty("resultsDate")]
        public string data { get; set; }
        [JsonProperty("resultsTime")]
        public string ora { get; set; }

        /// <summary>
        /// data (yyyyMMdd) and ora (HHmmss) are joined with a space and parsed together. A null or
        /// malformed part makes ParseExact throw, and the getter then returns null. Unlike getDate,
        /// the unescaped '/' in the output format becomes the current culture's date separator.
        /// </summary>
        public string time
        {
            get
            {
                try
                {
                    var tempo = DateTime.ParseExact(data + " " + ora, "yyyyMMdd HHmmss", CultureInfo.InvariantCulture);
                    return tempo.ToString("dd/MM/yyyy HH:mm:ss");
                }
                catch
                {
                    return null;
                }
            }
        }
    }
}
