/*
 * Acts as the app's static hub: it holds the current page, services, view models and session
 * objects such as init, param, infoDeliv, deliv and package. Each session object has a string
 * property backed by Application.Current.Properties. SerializeObject writes JSON into these
 * properties and DeserializeObject reads them back into the static fields, so the values can
 * outlive the in-memory objects. GetDeliveries and RefreshList fetch lists through IMSWEB using
 * IdUser and infoDeliv.info[0].idDeliveries, so infoDeliv must be loaded with at least one entry
 * first. UpdateList applies an outcome from an Esitaview_viewModel to documents and moves totals
 * on home_viewModel. SendEsitiAndPictures uploads photo and signature files and then posts the
 * pending package.
 */
using Newtonsoft.Json;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using Rg.Plugins.Popup.Pages;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using TalroRen.LIB.Web;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace TalroRen
{   
    public static class VELLENO
    {           

        public enum Page 
        {
            Home,           
            Login,
            Client,
            DDT,
            DetailDDT,
            Utility,
            Client_esitati,
            DDT_esitati,
            DetailDDT_esitati,
            Barcode,
            Info,
            NULL
        }

        /// <summary>
        /// NULL is the starting value and means no page has been recorded yet.
        /// </summary>
        public static Page curPage = Page.NULL;

        public static PopupPage popup;

        public static int ScreenHeight { get; set; }
        public static int ScreenWidth { get; set; }

        /// <summary>
        /// IMSWEB and IMSLIB must be assigned before GetDeliveries, RefreshList, PreparePackagePost
        /// or SendPictures run, because those calls dereference them without checks.
        /// </summary>
        public static VellenoWeb IMSWEB;
        public static TalroRenLib IMSLIB;

        public static FtpService FtpService; 

        /// <summary>
        /// UpdateList dereferences this without a null check in its client-wide mode.
        /// PreparePackagePost and SendPictures skip their counter updates when it is null.
        /// </summary>
        public static Homepage_viewModel home_viewModel;
        public static Statusiconview_ViewModel statusicon_viewModel = new Statusiconview_ViewModel();

        /// <summary>
        /// GetDeliveries checks this right after its request. HandleTimeout resets it to false once
        /// the session is cleared.
        /// </summary>
        public static bool hasTimedOut = false;
        public static bool offline = false;

        public static Init init;

        private static string _initSerialized;
        /// <summary>
        /// The getter reads only from Application.Current.Properties, not from the private field. A
        /// missing key, a stored null or an empty string all read as null, because Convert.ToString
        /// of null gives "". The setter stores null as a real entry, which then reads back as null.
        /// </summary>
        public static string initSerialized
        {
            get
            {
                if (Application.Current.Properties.ContainsKey("initSerialized"))
                {
                    var initSerializedString = Convert.ToString(Application.Current.Properties["initSerialized"]);
                    if (!string.IsNullOrEmpty(initSerializedString))
                    {                        
                        return initSerializedString;
                    }
                }
                return null;
            }
            set
            {
                _initSerialized = value;
                Application.Current.Properties["initSerialized"] = _initSerialized;
            }
        }

        /// <summary>
        /// getGPS reads GPSAccuracy and GPSTimeout from here. If param is null, the resulting
        /// exception is caught there and reported as a GPS error message.
        /// </summary>
        public static Parameters param;

        private static string _paramSerialized;
        public static string paramSerialized
        {
            get
            {
                if (Application.Current.Properties.ContainsKey("paramSerialized"))
                {
                    var paramSerializedString = Convert.ToString(Application.Current.Properties["paramSerialized"]);
                    if (!string.IsNullOrEmpty(paramSerializedString)) { return paramSerializedString; }
                }
                return null;
            }
            set
            {
                _paramSerialized = value;
                Application.Current.Properties["paramSerialized"] = _paramSerialized;
            }
        }

        /// <summary>
        /// GetDeliveries and RefreshList index info[0], so an empty or null list throws in both.
        /// </summary>
        public static InfoDelivery infoDeliv;

        private static string _infoDelivSerialized;
        public static string infoDelivSerialized
        {
            get
            {
                if (Application.Current.Properties.ContainsKey("infoDelivSerialized"))
                {
                    var infoDelivSerializedString = Convert.ToString(Application.Current.Properties["infoDelivSerialized"]);
                    if (!string.IsNullOrEmpty(infoDelivSerializedString)) { return infoDelivSerializedString; }
                }
                return null;
            }
            set
            {
                _infoDelivSerialized = value;
                Application.Current.Properties["infoDelivSerialized"] = _infoDelivSerialized;
            }
        }

        public static Result result;

        public static Delivery deliv;
        private static string _delivSerialized;
        public static string delivSerialized
        {
            get
            {
                if (Application.Current.Properties.ContainsKey("delivSerialized"))
                {
                    var delivSerializedString = Convert.ToString(Application.Current.Properties["delivSerialized"]);
                    if (!string.IsNullOrEmpty(delivSerializedString)) { return delivSerializedString; }
                }
                return null;
            }
            set
            {
                _delivSerialized = value;
                Application.Current.Properties["delivSerialized"] = _delivSerialized;
            }
        }

        private static string _packageSerialized;
        /// <summary>
        /// PreparePackagePost sets this to null after a successful send. After that,
        /// DeserializeObject("package") finds null and leaves the in-memory list unchanged.
        /// </summary>
        public static string packageSerialized
        {
            get
            {
                if (Application.Current.Properties.ContainsKey("packageSerialized"))
                {
                    var packageSerializedString = Convert.ToString(Application.Current.Properties["packageSerialized"]);
                    if (!string.IsNullOrEmpty(packageSerializedString)) { return packageSerializedString; }
                }
                return null;
            }
            set
            {
                _packageSerialized = value;
                Application.Current.Properties["packageSerialized"] = _packageSerialized;
            }
        }

        /// <summary>
        /// Holds pending outcomes. SendEsitiAndPictures posts it only when it is non-empty, and a
        /// successful post clears this same list object in place.
        /// </summary>
        public static List<Esito> package = new List<Esito>();

        /// <summary>
        /// SendEsitiAndPictures resets this to false after every run, whether or not the sends
        /// succeeded.
        /// </summary>
        public static bool isTimeToRefresh = false;

        /// <summary>
        /// Holds paths for SendPictures to upload. DeserializeObject replaces a blank stored value
        /// with an empty list, so the field is non-null after that call.
        /// </summary>
        public static List<string> pathList;

        private static string _pathListSerialized;
        /// <summary>
        /// Unlike the getters above, this returns the stored string as is, including "".
        /// DeserializeObject therefore tests IsNullOrWhiteSpace rather than null.
        /// </summary>
        public static string pathListSerialized
        {
            get
            {
                if (Application.Current.Properties.ContainsKey("pathList"))
                {
                    return Convert.ToString(Application.Current.Properties["pathList"]);
                }
                return null;
            }
            set
            {
                _pathListSerialized = value;
                Application.Current.Properties["pathList"] = _pathListSerialized;
            }
        }
       /// <summary>
       /// This is passed together with pathList to IMSWEB.PostViaFtp, and DeserializeObject gives
       /// it an empty dictionary when nothing is stored.
       /// </summary>
       public static Dictionary<string,string> signatureList;

        private static string _signatureListSerialized;
        public static string signatureListSerialized
        {
            get
            {
                if (Application.Current.Properties.ContainsKey("signatureList"))
                {
                    return Convert.ToString(Application.Current.Properties["signatureList"]);
                }
                return null;
            }
            set
            {
                _signatureListSerialized = value;
                Application.Current.Properties["signatureList"] = _signatureListSerialized;
            }
        }

        private static string _lastDate;
        /// <summary>
        /// Reads and writes the raw stored string under "lastDate", with null only when the key is
        /// absent. lastTime below follows the same rule.
        /// </summary>
        public static string lastDate
        {
            get
            {
                if (Application.Current.Properties.ContainsKey("lastDate"))
                {
                    return Convert.ToString(Application.Current.Properties["lastDate"]);
                }
                return null;
            }
            set
            {
                _lastDate = value;
                Application.Current.Properties["lastDate"] = _lastDate;
            }
        }

        private static string _lastTime;
        public static string lastTime
        {
            get
            {
                if (Application.Current.Properties.ContainsKey("lastTime"))
                {
                    return Convert.ToString(Application.Current.Properties["lastTime"]);
                }
                return null;
            }
            set
            {
                _lastTime = value;
                Application.Current.Properties["lastTime"] = _lastTime;
            }
        }

        public static Esito package_temp;

        private static string _folder;
        /// <summary>
        /// The setter ignores null, so once a folder is stored it cannot be cleared through this
        /// property. Until it is set, DDT.fotoPath and signaturePath return "".
        /// </summary>
        public static string Folder
        {
            get
            {
                if (Application.Current.Properties.ContainsKey("folder"))
                {
                    return Convert.ToString(Application.Current.Properties["folder"]);
                }
                return null;
            }
            set
            {
                if (value != null)
                {
                    _folder = value;
                    Application.Current.Properties["folder"] = _folder;
                }
            }
        }

        private static int _iduser_loginValidation;
        /// <summary>
        /// The setter ignores 0 and the getter returns 0 when the key is absent. So 0 both means
        /// "not set" and cannot be written over an existing value.
        /// </summary>
        public static int iduser_loginValidation {
            get
            {
                if (Application.Current.Properties.ContainsKey("iduser_loginValidation"))
                {
                    return Convert.ToInt32(Application.Current.Properties["iduser_loginValidation"]);
                }
                return 0;
            }
            set
            {
                if (value != 0)
                {
                    _iduser_loginValidation = value;
                    Application.Current.Properties["iduser_loginValidation"] = _iduser_loginValidation;
                }
            }
        }

        private static int _IdUser;
        /// <summary>
        /// Unlike iduser_loginValidation, this setter accepts 0. HandleTimeout relies on that to
        /// log out, and idSet then reads false.
        /// </summary>
        public static int IdUser
        {
            get
            {
                if (Application.Current.Properties.ContainsKey("IdUser"))
                {
                    return Convert.ToInt32(Application.Current.Properties["IdUser"]);                    
                }
                return 0;
            }
            set
            {
                _IdUser = value;
                Application.Current.Properties["IdUser"] = _IdUser;
            }
        }

        public static bool idSet
        {
            get
            {
                if(IdUser == 0)
                {
                    return false;
                }
                return true;
            }
        }

        private static string _borderaux_loginValidation;
        /// <summary>
        /// The setter ignores null, so a stored value survives a null assignment.
        /// </summary>
        public static string borderaux_loginValidation {
            get
            {
                if (Application.Current.Properties.ContainsKey("borderaux_loginValidation"))
                {
                    return Convert.ToString(Application.Current.Properties["borderaux_loginValidation"]);                    
                }
                return null;
            }
            set
            {
                if (value != null)
                {
                    _borderaux_loginValidation = value;
                    Application.Current.Properties["borderaux_loginValidation"] = _borderaux_loginValidation;
                }
            }
        }

        private static string _borderaux;
        /// <summary>
        /// The setter accepts null, which HandleTimeout uses to clear the code so that borderauxSet
        /// reads false.
        /// </summary>
        public static string Borderaux
        {
            get
            {
                if (Application.Current.Properties.ContainsKey("Borderaux"))
                {
                    // A stored null (a cleared session) stays null, so borderauxSet is false.
                    return Application.Current.Properties["Borderaux"]?.ToString();
                }
                return null;
            }
            set
            {
                _borderaux = value;
                Application.Current.Properties["Borderaux"] = _borderaux;
            }
        }

        public static bool borderauxSet
        {
            get
            {
                if (Borderaux == null)
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Returns null on success or on timeout, and otherwise a message for the user. hasTimedOut
        /// is checked before deliv, so a timeout clears the session through HandleTimeout, which
        /// shows its own alert, instead of returning a message here.
        /// </summary>
        public static async Task<string> GetDeliveries()
        {
            deliv = await IMSWEB.PreparePackagePost<Delivery>(IdUser, infoDeliv.info[0].idDeliveries, "getDeliveries");
            if (hasTimedOut)
            {
                HandleTimeout();
                return null;
            }
            if(deliv == null)
            {
                // A null deliv means the request produced no object at all, so the message points
                // to connectivity.
                return "Login effettuato con successo, ma al momento non è possibile effettuare il download delle consegne. Controllare di essere connessi ad internet ed aggiornare.";
            }else if(deliv.delivery == null)
            {
                // The response parsed but carried no list, so the message points to the borderaux
                // code instead.
                return "Impossibile caricare le consenge. Controllare di aver inserito il giusto codice borderaux";
            }
            // IMSLIB checks the new list before it is persisted under "deliv".
            IMSLIB.checkBorderau(deliv.delivery);            
            SerializeObject(deliv, "deliv");
            return null;
        }

        /// <summary>
        /// The alert is not awaited, so the fields below are cleared while it is still showing.
        /// Only the in-memory objects and the IdUser and Borderaux entries are reset. The
        /// initSerialized, paramSerialized, infoDelivSerialized and delivSerialized entries stay in
        /// Properties.
        /// </summary>
        public static void HandleTimeout()
        {
            App.Current.MainPage.DisplayAlert("Connessione lenta", "Il login sta impiegando più tempo del previsto.Controllare di avere campo a sufficienza e riprovare.", "OK");
            IdUser = 0;
            Borderaux = null;
            init = null;
            param = null;
            infoDeliv = null;
            deliv = null;            
            hasTimedOut = false;
        }

        /// <summary>
        /// type selects the target property, and obj must also have the matching runtime type or
        /// nothing is stored. "newDeliv" and unknown keys do nothing. For example,
        /// SerializeObject(deliv, "deliv") writes deliv's JSON into delivSerialized.
        /// </summary>
        public static void SerializeObject(object obj, string type)
        {
            switch (type)
            {
                case "init":                    
                    if (obj is Init)
                    {
                        initSerialized = JsonConvert.SerializeObject(obj);
                    }
                    break;
                case "param":                    
                    if (obj is Parameters)
                    {
                        paramSerialized = JsonConvert.SerializeObject(obj);
                    }
                    break;
                case "infoDeliv":                    
                    if (obj is InfoDelivery)
                    {
                        infoDelivSerialized = JsonConvert.SerializeObject(obj);
                    }
                    break;
                case "deliv":                   
                    if (obj is Delivery)
                    {
                        delivSerialized = JsonConvert.SerializeObject(obj);
                    }
                    break;
                case "newDeliv":
                    break;
                case "package":
                    if (obj is List<Esito>)
                    {
                        packageSerialized = JsonConvert.SerializeObject(obj);
                    }
                    break;
                case "pathList":
                    if (obj is List<string>)
                    {
                        pathListSerialized = JsonConvert.SerializeObject(obj);
                    }
                    break;
                case "signatureList":
                    if (obj is Dictionary<string, string>)
                    {
                        signatureListSerialized = JsonConvert.SerializeObject(obj);
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// For init through package, a null stored string leaves the static field unchanged.
        /// pathList and signatureList instead get fresh empty collections, so both are non-null
        /// afterwards. Invalid JSON makes Newtonsoft throw out of this method.
        /// </summary>
        public static void DeserializeObject(string type)
        {
            switch (type)
            {
                case "init":
                    if (initSerialized != null)
                    {
                        init = JsonConvert.DeserializeObject<Init>(initSerialized);
                    }
                    break;
                case "param":
                    if (paramSerialized != null)
                    {
                        param = JsonConvert.DeserializeObject<Parameters>(paramSerialized);
                    }
                    break;
                case "infoDeliv":
                    if (infoDelivSerialized != null)
                    {
                        infoDeliv = JsonConvert.DeserializeObject<InfoDelivery>(infoDelivSerialized);
                    }
                    break;
                case "deliv":
                    if (delivSerialized != null)
                    {
                        deliv = JsonConvert.DeserializeObject<Delivery>(delivSerialized);
                    }
                    break;
                case "newDeliv":
                    break;
                case "package":
                    if (packageSerialized != null)
                    {
                        package = JsonConvert.DeserializeObject<List<Esito>>(packageSerialized);
                    }
                    break;
                case "pathList":
                    if (!string.IsNullOrWhiteSpace(pathListSerialized))
                    {
                        pathList = JsonConvert.DeserializeObject<List<string>>(pathListSerialized);
                    }
                    else
                    {
                        pathList = new List<string>();
                    }
                    break;
                case "signatureList":
                    if (!string.IsNullOrWhiteSpace(signatureListSerialized))
                    {
                        signatureList = JsonConvert.DeserializeObject<Dictionary<string, string>>(signatureListSerialized);
                    }
                    else
                    {
                        signatureList = new Dictionary<string, string>();
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// The parameter package shadows the static field, so Clear acts on the list passed in.
        /// That is the static list when SendEsitiAndPictures calls this. Only a sendResults value
        /// of exactly "OK" clears the list, nulls the stored copy and zeroes EsitiDaInviare; any
        /// other result keeps the list for the next attempt.
        /// </summary>
        public static async Task PreparePackagePost(int idUser=0, string borderaux=null, string action = null, List<Esito> package = null)
        {            
            result = await IMSWEB.PreparePackagePost<Result>(idUser, borderaux, "sendResults", package);
            if (result != null && result.sendResults.Equals("OK"))
            {
                package.Clear();
                packageSerialized = null;
                if(home_viewModel != null) { home_viewModel.EsitiDaInviare = 0; }                
            }
        }

        /// <summary>
        /// With idDocumento null, this completes the whole client: documents not yet esitato and
        /// marked dainviare get the outcome, date, time and signature and move into the Esitate
        /// totals. With an idDocumento, it only stores the outcome on the matching document and
        /// touches no totals or esitato flags.
        /// </summary>
        public static void UpdateList(Esitaview_viewModel viewModel,Deliveries Cliente, string idDocumento=null)
        {
            if (idDocumento == null)
            {
                // The totals are copied into locals, changed per document and written back once
                // after the loop.
                double spedizioni_peso = home_viewModel.Spedizioni_peso;
                int spedizioni_colli = home_viewModel.Spedizioni_colli;
                double spedizioni_contrassegno = home_viewModel.Spedizioni_contrassegno;

                double esitate_peso = home_viewModel.Esitate_peso;
                int esitate_colli = home_viewModel.Esitate_colli;
                double esitate_contrassegno = home_viewModel.Esitate_contrassegno;

                Cliente.esitato = true;

                foreach (var doc in Cliente.document)
                {
                    if (!doc.esitato)
                    {
                        if (doc.dainviare)
                        {
                            // A document saved earlier keeps its stored outcome; the date, time,
                            // signer and signature file name are set for every document.
                            if (!doc.salvato)
                            {
                                doc.colorEsito = viewModel.coloreElemento;
                                doc.salvato = true;
                                doc.idEsito = viewModel.idEsito;
                                doc.idSottoesito = viewModel.idSottoesito;
                                doc.esito = viewModel.esito;
                                doc.note = viewModel.note;
                                doc.foto = viewModel.foto;
                            }
                            doc.data = viewModel.data;
                            doc.ora = viewModel.ora;
                            doc.chifirma = viewModel.chifirma;
                            doc.signature = viewModel.nameSignatureFile;
                            doc.esitato = true;
                            // Parsing uses the invariant culture, so a null weight or cash counts
                            // as 0 and a non-numeric string throws FormatException. For example,
                            // weight "10", boxes 2 and cash "50" move 10, 2 and 50 from the
                            // Spedizioni totals to the Esitate totals.
                            spedizioni_peso -= Convert.ToDouble(doc.weight, CultureInfo.InvariantCulture);
                            spedizioni_colli -= doc.boxes;
                            spedizioni_contrassegno -= Convert.ToDouble(doc.cash, CultureInfo.InvariantCulture);
                            esitate_peso += Convert.ToDouble(doc.weight, CultureInfo.InvariantCulture);
                            esitate_colli += doc.boxes;
                            esitate_contrassegno += Convert.ToDouble(doc.cash, CultureInfo.InvariantCulture);

                            // Each completed document counts once toward EsitiDaInviare, and a
                            // successful PreparePackagePost resets this to 0.
                            home_viewModel.EsitiDaInviare += 1;
                        }
                        else
                        {
                            Cliente.esitato = false;
                        }
                    }
                }
                // With documents A (dainviare) and B (not dainviare), A still moves its totals,
                // but the client stays not esitato and these two counters do not change.
                if (Cliente.esitato)
                {
                    home_viewModel.Spedizioni_daConsegnare -= 1;
                    home_viewModel.Esitate_consegnate += 1;
                }


                home_viewModel.Spedizioni_peso = spedizioni_peso;
                home_viewModel.Spedizioni_colli = spedizioni_colli;
                home_viewModel.Spedizioni_contrassegno = spedizioni_contrassegno;

                home_viewModel.Esitate_peso = esitate_peso;
                home_viewModel.Esitate_colli = esitate_colli;
                home_viewModel.Esitate_contrassegno = esitate_contrassegno;
            }
            else
            {
                // Every document whose id matches is updated, not only the first one. Date, time
                // and signature are filled in later by the client-wide call.
                foreach (var doc in Cliente.document)
                {
                    if (doc.id.Equals(idDocumento))
                    {
                        doc.salvato = true;
                        doc.colorEsito = viewModel.coloreElemento;
                        doc.idEsito = viewModel.idEsito;
                        doc.idSottoesito = viewModel.idSottoesito;
                        doc.esito = viewModel.esito;
                        doc.note = viewModel.note;
                        doc.foto = viewModel.foto;
                    }
                }
            }         
        }

        /// <summary>
        /// On success the latitude goes into coord[0] and the longitude into coord[1], so coord
        /// needs at least two elements. GPSTimeout is taken as seconds, so 30 means a 30 s wait.
        /// The result is "OK", "null gps", or a user message when anything throws, including when
        /// param is null.
        /// </summary>
        public static async Task<string> getGPS(double[] coord)
        {
            try
            {
                var locator = CrossGeolocator.Current;                
                locator.DesiredAccuracy = param.GPSAccuracy;
                var position = await locator.GetPositionAsync(TimeSpan.FromSeconds(param.GPSTimeout));

                if (position != null)
                {                    
                    coord[0] = position.Latitude;
                    coord[1] = position.Longitude;
                    return "OK";
                }
                return "null gps";
            }
            catch (Exception)
            {
                return "Il documento è stato esitato, ma è stato riscontrato errore con il sensore GPS. In caso fosse spento, attivarlo.";
            }
        }

        public static async Task<bool> RefreshList()
        {
            // needAwait false starts the picture upload without waiting for it. Pending outcomes
            // are still posted before the new list is requested.
            await SendEsitiAndPictures(IdUser, infoDeliv.info[0].idDeliveries, false);

            var newDeliv = await IMSWEB.PreparePackagePost<Delivery>(IdUser, infoDeliv.info[0].idDeliveries, "getDeliveries");
            
            // A failed download returns false and leaves deliv and its stored copy unchanged.
            if (newDeliv == null) { return false; }

            // checkListe receives both the current and the new list. It is deliv, not newDeliv,
            // that is persisted afterwards.
            bool listsChecked = IMSLIB.checkListe(deliv, newDeliv);
            SerializeObject(deliv, "deliv");

            return listsChecked;
        }

        public static async Task<bool> SendPictures()
        {
            // The upload runs when at least one collection is non-null. With neither present there
            // is nothing to send, and the method reports success.
            if (pathList != null || signatureList != null)
            {
                var imagesSent = await IMSWEB.PostViaFtp(pathList,signatureList);
                if(imagesSent && home_viewModel != null)
                {
                    home_viewModel.FotoDaInviare = 0;
                }
                return imagesSent;
            }
            return true;
        }

        public static async Task SendEsitiAndPictures(int user, string borderaux, bool needAwait)
        {
            if (needAwait)
            {
                await SendPictures();
            }
            else
            {                
                // The returned task is neither awaited nor stored, so the upload can overlap the
                // outcome post below and its exceptions are not observed here.
                Task.Factory.StartNew(async () =>
                {                    
                    await SendPictures();
                });                
            }

            if (package != null && package.Count > 0)
            {
                await PreparePackagePost(user, borderaux, "sendResults", package);
            }

            isTimeToRefresh = false;
        }

        /// <summary>
        /// Each permission is requested in turn and its result is discarded, so a denial does not
        /// stop the later requests.
        /// </summary>
        public static async Task CheckPermissions()
        {
            await CheckPermission<Permissions.LocationWhenInUse>(new Permissions.LocationWhenInUse());
            await CheckPermission<Permissions.LocationAlways>(new Permissions.LocationAlways());

            await CheckPermission<Permissions.StorageRead>(new Permissions.StorageRead());
            await CheckPermission<Permissions.StorageWrite>(new Permissions.StorageWrite());

            await CheckPermission<Permissions.Camera>(new Permissions.Camera());
        }

        /// <summary>
        /// The user is asked only when the current status is not Granted. The method returns true
        /// only if the final status is Granted.
        /// </summary>
        public static async Task<bool> CheckPermission<T>(T permission)
            where T : Permissions.BasePermission
        {
            var status = await permission.CheckStatusAsync();

            if (status != PermissionStatus.Granted)
            {
                status = await permission.RequestAsync();
            }

            return status == PermissionStatus.Granted;
        }

        /// <summary>
        /// Any exception is swallowed, including one from a missing IMethods implementation, so a
        /// failed check never interrupts the caller. The store is opened only if the user answers
        /// "Sì".
        /// </summary>
        public static async Task CheckVersion()
        {
            try
            {
                if (!await DependencyService.Get<IMethods>().IsUsingLastVersion())
                {
                    bool userAnswer = await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Nuova Versione", "Una nuova versione dell'app è disponibile. Aggiornare ora?", "Sì", "No");
                    if (userAnswer)
                    {
                        await DependencyService.Get<IMethods>().CheckOnStore();
                    }
                }
            }
            catch (Exception)
            {
                
            }            
        }
    }
}
