using TalroRen.LIB.Web.InviaLog;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TalroRen.LIB.Web
{
    /// <summary>
    /// Result of a call to the web service: the outcome code plus the deserialized content, which
    /// stays default when the outcome is not OK.
    /// </summary>
    public class PostResult<T>
    {
        #region PROPERTIES

        /// <summary>
        /// esito della post
        /// </summary>
        public EsitiPost esito { get; set; }

        /// <summary>
        /// contenuto della post
        /// </summary>
        public T content { get; set; }

        #endregion PROPERTIES

        #region CONSTRUCTOR

        #endregion CONSTRUCTOR

        #region OVERRIDES

        /// <summary>
        /// Maps the outcome to a user-facing message; any outcome without a case here, such as
        /// ErrorPostStatusCode or CheckAndDeserializeError, gives an empty string.
        /// </summary>
        public override string ToString()
        {
            String s = "";
            switch (esito)
            {
                case EsitiPost.OK:
                    s = "OK"; break;
                case EsitiPost.Timeout:
                    s = "Il server sta impiegando più tempo del previsto a rispondere, probabilmente a causa di una connessione lenta. Riprovare."; break;
                case EsitiPost.InvalidParameters:
                    s = "Errore interno, riprovare. Se il problema persiste, contattare l'amministratore"; break;
                default:
                    break;
            }
            return s;
        }

        #endregion OVERRIDES

        #region METHODS

        #endregion METHODS
    }

    /// <summary>
    /// Entry point for the app's web calls: JSON posts to the service and photo upload over FTP.
    /// </summary>
    public class VellenoWeb
    {
        #region Variables

        STDFtp Ftp;
        STDJson Json;
        
        #endregion Variables

        #region Constructor

        public VellenoWeb()
        {
            Json = new STDJson();
            Ftp = new STDFtp();
        }

        #endregion Constructor

        #region PREPARA PACKAGE

        /// <summary>
        /// controllo sui parametri obbligatori in comune a tutte le chiamate, e creazione del pacchetto
        /// </summary>
        /// <param name="idUser"></param>
        /// <param name="borderau"></param>
        /// <param name="action"></param>
        /// <param name="package"></param>
        /// <returns></returns>
        private Package PreparePackage(int idUser = 0, string borderau = null, string action = null, List<Esito> package = null)
        {
            // A missing or non-positive user id or a null action makes the package invalid;
            // callers turn a null return into InvalidParameters.
            if (idUser <= 0) return null;
            if (action == null) return null;

            return new Package
            {
                token = "YOUR_API_TOKEN",
                idUser = idUser,
                action = action,
                idDeliveries = borderau,
                results = package
            };
        }

        #endregion PREPARA PACKAGE

        #region TEST METHOD

        private string ApiUrl
        {
            get
            {
                return Environment.GetEnvironmentVariable("TALROREN_API_URL") ?? "https://api.example/";
            }
        }

        private string ApiUrlPost
        {
            get
            {
                return "api/talroren/api.php";
            }
        }

        private String API_TRK_URL_POST
        {
            get
            {
                return ApiUrl + ApiUrlPost;
            }
        }

        #endregion TEST METHOD

        #region GET URL

        private String GetUrlPost()
        {
            return API_TRK_URL_POST;
        }

        #endregion GET URL

        #region METODI WEB

        public async Task<T> ProvaPost<T>(int idUser)
        {
            var result = new PostResult<T>();

            // A user id that is not positive makes PreparePackage return null on this path.
            var package = PreparePackage(idUser, action: "init");
            // Only the content is returned, so the caller sees default(T) and cannot tell which
            // outcome occurred.
            if (package == null) { result.esito = EsitiPost.InvalidParameters; return result.content; }

            var url = GetUrlPost();
            if (url == null) { result.esito = EsitiPost.InvalidParameters; return result.content; }

            // The package is posted as the form field "fromDevice"; the service reads the JSON
            // under that name.
            result = await Json.SendJson<T>(url, package, result, "fromDevice");

            return result.content;
        }

        /// <summary>
        /// Posts a batch of delivery outcomes under the given action; returns default(T) on any
        /// failure, so a null result for a reference type means the call did not succeed.
        /// </summary>
        public async Task<T> PreparePackagePost<T>(int idUser = 0, string borderau = null, string action = null,
            List<Esito> package = null)
        {
            var result = new PostResult<T>();

            //controlli sui parametri e creazione pacchetto
            var packageObj = PreparePackage(idUser, borderau, action, package);
            if (packageObj == null) { result.esito = EsitiPost.InvalidParameters; return result.content; }

            var url = GetUrlPost();
            if (url == null) { result.esito = EsitiPost.InvalidParameters; return result.content; }

            result = await Json.SendJson<T>(url, packageObj, result, "fromDevice");
            
            return result.content;
        }

        /// <summary>
        /// Sends the photos, then each signature (key: file path, value: base64 PNG) under its own
        /// file name. When all are sent the signature list is cleared; on a failure it is saved
        /// for a retry and false is returned. Either collection may be null.
        /// </summary>
        public async Task<Boolean> PostViaFtp(List<string> filePath, Dictionary<string, string> signatureList)
        {
            // FtpData reads its credentials from VELLENO.param when it is constructed, so the
            // parameters have to be loaded before an upload.
            if (VELLENO.param == null)
                VELLENO.DeserializeObject("param");

            if (filePath != null && !await Ftp.SendFilesByFTP(filePath)) return false;
            if (signatureList == null) return true;

            var methods = Xamarin.Forms.DependencyService.Get<IMethods>();
            var data = new FtpData();
            foreach (var signature in signatureList)
            {
                string name = methods.GetNameFromPath(signature.Key);
                // A file deleted since (e.g. by the daily cleanup) is written back from its base64.
                if (!methods.FileExist(signature.Key))
                    methods.SaveStream(Convert.FromBase64String(signature.Value), methods.GetFolderFromPath(signature.Key), name);

                if (!await methods.SendFileViaFtp(data.Username, data.Password, methods.GetStream(signature.Key), data.Server, data.ServerFolder, data.Port, name))
                {
                    VELLENO.SerializeObject(VELLENO.signatureList, "signatureList");
                    return false;
                }
            }
            VELLENO.signatureList.Clear();
            VELLENO.signatureListSerialized = null;
            return true;
        }


        #endregion METODI WEB
    }
}
