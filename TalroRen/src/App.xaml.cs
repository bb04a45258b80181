/*
 * Chooses the app's first page and keeps it in step with the static state held in VELLENO. The
 * constructor sets theme colours, then asks CHECK_ValidData, which creates the web and library
 * helpers if needed, restores serialized lists and data, and returns a login or home page. That
 * choice depends on the stored user id and on CHECK_ValidLoginDate. OnStart starts analytics, a
 * repeating refresh timer, permission and version checks and then the media folder path. OnResume
 * either flags a refresh or rebuilds the main page through the same check.
 */
using System;
using System.Collections.Generic;
using TalroRen.Views.Login;
using TalroRen.LIB.Web;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TalroRen.Views;
using Xamarin.Essentials;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;

namespace TalroRen
{
	public partial class App : Application
    {
        const bool TRACK_ERROR = true;


        public App ()
		{
			InitializeComponent();
            InitializeTheme();

            // VELLENO.Folder is assigned only at the end of OnStart, which runs after this
            // constructor. If Folder is still null here, the daily folder deletion inside
            // CHECK_ValidData is skipped.
            MainPage = CHECK_ValidData();
        }

        /// <summary>
        /// Because this is async void, the media folder path is set only after both awaited checks
        /// finish, while the page chosen in the constructor is already showing.
        /// </summary>
        protected async override void OnStart ()
		{
            // Handle when your app starts
            AppCenter.Start("ios=<ios-app-secret>;" + "android=<android-app-secret>", typeof(Analytics), typeof(Crashes));

            // Fires every 300 seconds and keeps repeating because the callback returns true. The
            // null check covers the time before the status icon view model exists, and the alert
            // test means a tick does nothing while the alert is already shown.
            Device.StartTimer(TimeSpan.FromSeconds(300), () => {
                if (VELLENO.statusicon_viewModel != null && !VELLENO.statusicon_viewModel.Imagealert_IsVisible)
                {
                    VELLENO.statusicon_viewModel.Imagealert_IsVisible = true;
                    VELLENO.statusicon_viewModel.Imageok_IsVisible = false;
                    VELLENO.isTimeToRefresh = true;
                }
                return true; //return false = single fire
            });

            //CHECK PERMISSION
            await VELLENO.CheckPermissions();

            //CHECK VERSION
            await VELLENO.CheckVersion();

            //CARTELLA DI ARCHIVIAZIONE DEI FILE MULTIMEDIALI
            VELLENO.Folder = DependencyService.Get<IAppFileManager>().GetMediaFolderPath();
            
        }

        protected override void OnSleep()
        {
        }
        protected override void OnResume()
        {
            // Handle when your app resumes
            if (VELLENO.init != null && VELLENO.param != null && VELLENO.infoDeliv != null && VELLENO.deliv != null && CHECK_ValidLoginDate())
            {
                // Session and data are still valid, so the current page is kept and only a refresh
                // is requested.
                VELLENO.isTimeToRefresh = true;
            }
            else
            {
                // Leaving the Info page in place means resuming there never rebuilds the
                // navigation stack, even when the session has expired.
                if (VELLENO.curPage == VELLENO.Page.Info) return;

                MainPage = CHECK_ValidData();
            }
        }

        public static void CloseApp()
        {
            // Both handled platforms make the same call; on any other platform nothing happens.
            switch (Device.OS)
            {
                case TargetPlatform.Android:
                    // android
                    DependencyService.Get<IMethods>().Close_App();
                    break;
                case TargetPlatform.iOS:
                    // ios
                    DependencyService.Get<IMethods>().Close_App();
                    break;
            }
        }

        public static Page CHECK_ValidData()
        {
            if (VELLENO.IMSWEB == null) VELLENO.IMSWEB = new VellenoWeb();

            // IMSLIB must exist before CHECK_ValidLoginDate runs below, since that method calls
            // checkOrario on it.
            if (VELLENO.IMSLIB == null)
            {
                VELLENO.IMSLIB = new TalroRenLib();
            }

            // Each collection is either restored or set to a new empty instance, so pathList.Count
            // below never sees a null list.
            if (!string.IsNullOrWhiteSpace(VELLENO.packageSerialized))
            {
                VELLENO.DeserializeObject("package");
            }
            else
            {
                VELLENO.package = new List<Esito>();
            }
            if (!string.IsNullOrWhiteSpace(VELLENO.pathListSerialized))
            {
                VELLENO.DeserializeObject("pathList");
            }
            else
            {
                VELLENO.pathList = new List<string>();
            }
            if (!string.IsNullOrWhiteSpace(VELLENO.signatureListSerialized))
            {
                VELLENO.DeserializeObject("signatureList");
            }
            else
            {
                VELLENO.signatureList = new Dictionary<string, string>();
            }

            VELLENO.package_temp = new Esito();

            // Sends the user to login when no user id is stored, the id differs from the one
            // validated at login, or the login date or time window has lapsed.
            if (VELLENO.IdUser == 0 || VELLENO.IdUser != VELLENO.iduser_loginValidation || !CHECK_ValidLoginDate())
            {
                // Clearing these makes OnResume's four-way null check fail, so a later resume also
                // comes back through this method.
                VELLENO.init = null;
                VELLENO.param = null;
                VELLENO.infoDeliv = null;
                VELLENO.deliv = null;

                // Media files are wiped only when no file paths are pending, the folder is known
                // and the login is not from today's valid window. A mismatched user id with a
                // still-valid date keeps the files.
                if (VELLENO.pathList.Count == 0 && VELLENO.Folder != null && !CHECK_ValidLoginDate()) //ogni giorno cancello tutti i file all'accesso
                {
                    DependencyService.Get<IMethods>().DeleteFolder(VELLENO.Folder);
                    VELLENO.pathList = new List<string>();
                    VELLENO.pathListSerialized = null;
                }

                return new NavigationPage(new Loginpage());
            }
            if (VELLENO.init != null && VELLENO.param != null && VELLENO.infoDeliv != null && VELLENO.deliv != null)
            {
                return new NavigationPage(new Homepage()); 
            }
            else
            {
                // The objects are not in memory but all four serialized forms are, so each missing
                // one is rebuilt before the home page is shown.
                if (VELLENO.initSerialized != null && VELLENO.paramSerialized != null && VELLENO.infoDelivSerialized != null && VELLENO.delivSerialized != null)
                {
                    //prendo i dati serializzati come objects 
                    if (VELLENO.init == null) VELLENO.DeserializeObject("init");
                    if (VELLENO.param == null) VELLENO.DeserializeObject("param");
                    if (VELLENO.infoDeliv == null) VELLENO.DeserializeObject("infoDeliv");
                    if (VELLENO.deliv == null) VELLENO.DeserializeObject("deliv");

                    // Built from the just-restored parameters, so param has to be deserialized
                    // before this line runs.
                    VELLENO.FtpService = new FtpService(FtpType.Ftp, new FtpData(VELLENO.param.FTPuser, VELLENO.param.FTPPassword, VELLENO.param.FTPServer, VELLENO.param.FTPPath, Convert.ToInt32(VELLENO.param.FTPPort)));

                    //ask refresh on first tab for prevent everytime event over return to homepage
                    VELLENO.isTimeToRefresh = true;

                    return new NavigationPage(new Homepage());
                }
                else
                {
                    // Unlike the invalid-login branch, these become empty objects rather than
                    // null.
                    VELLENO.init = new Init();
                    VELLENO.param = new Parameters();
                    VELLENO.infoDeliv = new InfoDelivery();
                    VELLENO.deliv = new Delivery();

                    if (VELLENO.pathList.Count == 0 && VELLENO.Folder != null && !CHECK_ValidLoginDate()) //ogni giorno cancello tutti i file all'accesso
                    {
                        DependencyService.Get<IMethods>().DeleteFolder(VELLENO.Folder);
                        VELLENO.pathList = new List<string>();
                        VELLENO.pathListSerialized = null;
                    }

                    return new NavigationPage(new Loginpage());
                }
            }
        }

        /// <summary>
        /// verifica che il login sia dello stesso giorno e che l'orario rientri nell'intervallo consentito
        /// </summary>
        /// <returns></returns>
        public static bool CHECK_ValidLoginDate()
        {
            DateTime myDate = DateTime.Now;

            // lastDate must equal today's yyyyMMdd string, so a login saved just before midnight
            // fails just after it. The current HHmmss time, lastTime and 720 are then passed to
            // checkOrario.
            if (VELLENO.lastDate == null || VELLENO.lastTime == null || VELLENO.lastDate != myDate.ToString("yyyyMMdd") || !VELLENO.IMSLIB.checkOrario(myDate.ToString("HHmmss"), VELLENO.lastTime, 720))
            {
                return false;
            }

            return true;
        }


        void WarningButton_Clicked(object sender, EventArgs e)
        {
        }


        /// <summary>
        /// Colours are stored as ARGB hex strings, not Color values. The leading FF is fully opaque
        /// and CC is partly transparent.
        /// </summary>
        void InitializeTheme()
        {

            // For getting Color in code behind or handler
            this.Resources["blueColor"] = "#FF4167e1";
            this.Resources["grayColor"] = "#FFc8c8c8";
            this.Resources["lightGrayColor"] = "#CCd3d3d3";
        }
    }
    
}
