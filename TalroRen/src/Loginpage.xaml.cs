using System;
using System.Threading.Tasks;
using TalroRen.LIB.Web;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TalroRen.Views.Login
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Loginpage : ContentPage
    {
        /// <summary>
        /// Seconds a whole login (init, parameters, info and deliveries) may take before the
        /// watchdog marks it as timed out. STDJson cuts each of the four requests at 5 s, so the
        /// limit stays below 20 s, or a slow server that still answers could never reach it.
        /// </summary>
        const int LoginTimeoutSeconds = 10;

        public Page_viewModel viewModel;

        /// <summary>
        /// True while a login runs; a second tap or keyboard action is ignored meanwhile, and the
        /// watchdog only acts on a login still running.
        /// </summary>
        bool loginRunning;
        /// <summary>
        /// Number of the current login attempt, so the watchdog of an earlier attempt cannot mark
        /// a later one.
        /// </summary>
        int loginAttempt;

        public Loginpage()
        {
            InitializeComponent();

            // Set before the bars are built, since Topbarview and Bottombarview read it.
            VELLENO.curPage = VELLENO.Page.Login;

            viewModel = new Page_viewModel();
            BindingContext = viewModel;

            // The top bar shows the driver's data, so it is built only for a valid login, as on
            // Infopage; otherwise the bar is hidden.
            if (VELLENO.init != null && VELLENO.init.login == "valid" && VELLENO.infoDeliv != null && VELLENO.infoDeliv.info != null && VELLENO.infoDeliv.info.Count > 0)
            {
                Topbarview topbar = new Topbarview();
                topbar.HorizontalOptions = LayoutOptions.FillAndExpand;
                Statusiconview statusicon = new Statusiconview(VELLENO.statusicon_viewModel);
                statusicon.HorizontalOptions = LayoutOptions.EndAndExpand;
                mainTop.Children.Add(topbar);
                mainTop.Children.Add(statusicon);
            }
            else
            {
                mainTop.IsVisible = false;
            }

            Bottombarview bottombar = new Bottombarview(VELLENO.curPage, null);
            bottom_bar.Children.Add(bottombar);

            // The scanner writes the card id it reads back into the card id field.
            barcode.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(async () =>
                {
                    barcode.Opacity = 0.4;
                    barcode.FadeTo(1, 250);
                    await Navigation.PushSingleAsync(new Barcodepage(tessera));
                }),
                NumberOfTapsRequired = 1
            });
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            VELLENO.curPage = VELLENO.Page.Login;
            (bottom_bar.Children[0] as Bottombarview).ResetWhenAppearing();
        }

        private void tessera_Completed(object sender, EventArgs e)
        {
            borderaux.Focus();
        }

        private async void borderaux_Completed(object sender, EventArgs e)
        {
            await Login();
        }

        private async void Login_Clicked(object sender, EventArgs e)
        {
            await Login();
        }

        /// <summary>
        /// Checks the two fields, asks the server for init, parameters and info, stores the session
        /// and downloads the deliveries; Home replaces this page unless the list code is wrong.
        /// </summary>
        private async Task Login()
        {
            if (loginRunning)
                return;

            string idText = tessera.Text?.Trim();
            string borderauxText = borderaux.Text?.Trim();

            if (string.IsNullOrEmpty(idText) || string.IsNullOrEmpty(borderauxText))
            {
                await DisplayAlert("Attenzione", "Inserire il codice tessera e il codice borderaux.", "OK");
                return;
            }

            if (VELLENO.IMSLIB == null) VELLENO.IMSLIB = new TalroRenLib();
            // Logout drops the web client, so a login after a logout creates it again.
            if (VELLENO.IMSWEB == null) VELLENO.IMSWEB = new VellenoWeb();

            if (!VELLENO.IMSLIB.isNumeric(idText))
            {
                await DisplayAlert("Attenzione", "Il codice tessera deve essere numerico, non può contenere lettere.", "OK");
                return;
            }
            if (!int.TryParse(idText, out int idUser))
            {
                await DisplayAlert("Attenzione", "Codice tessera non valido.", "OK");
                return;
            }

            loginRunning = true;
            viewModel.IsBusy = true;
            viewModel.Page_IsEnabled = false;
            viewModel.Page_Opacity = 0.5;
            try
            {
                await RunLogin(idUser, borderauxText);
            }
            finally
            {
                loginRunning = false;
                viewModel.IsBusy = false;
                viewModel.Page_IsEnabled = true;
                viewModel.Page_Opacity = 1;
            }
        }

        private async Task RunLogin(int idUser, string borderauxText)
        {
            // Watchdog: when this attempt is still running after the limit, hasTimedOut is set and
            // the next check after an await ends the login through HandleTimeout.
            VELLENO.hasTimedOut = false;
            int attempt = ++loginAttempt;
            Device.StartTimer(TimeSpan.FromSeconds(LoginTimeoutSeconds), () =>
            {
                if (loginRunning && attempt == loginAttempt)
                    VELLENO.hasTimedOut = true;
                return false;
            });

            Init init = await VELLENO.IMSWEB.PreparePackagePost<Init>(idUser, borderauxText, "init");
            if (TimedOut()) return;
            if (init == null)
            {
                await NoConnection();
                return;
            }
            if (init.login != "valid")
            {
                await DisplayAlert("Attenzione", string.IsNullOrEmpty(init.msg) ? "Login non valido." : init.msg, "OK");
                return;
            }

            Parameters param = await VELLENO.IMSWEB.PreparePackagePost<Parameters>(idUser, borderauxText, "getParameters");
            if (TimedOut()) return;
            if (param == null)
            {
                await NoConnection();
                return;
            }

            InfoDelivery infoDeliv = await VELLENO.IMSWEB.PreparePackagePost<InfoDelivery>(idUser, borderauxText, "getInfo");
            if (TimedOut()) return;
            if (infoDeliv == null)
            {
                await NoConnection();
                return;
            }
            if (infoDeliv.info == null || infoDeliv.info.Count == 0)
            {
                await DisplayAlert("Attenzione", "Codice borderaux errato. Controllare il codice inserito e riprovare.", "OK");
                return;
            }

            VELLENO.IdUser = idUser;
            VELLENO.iduser_loginValidation = idUser;
            VELLENO.Borderaux = borderauxText;
            VELLENO.borderaux_loginValidation = borderauxText;
            // The server's date and time start the 12-hour validity of this login.
            VELLENO.lastDate = init.date;
            VELLENO.lastTime = init.time;

            VELLENO.init = init;
            VELLENO.param = param;
            VELLENO.infoDeliv = infoDeliv;
            VELLENO.SerializeObject(init, "init");
            VELLENO.SerializeObject(param, "param");
            VELLENO.SerializeObject(infoDeliv, "infoDeliv");

            int.TryParse(param.FTPPort, out int ftpPort);
            VELLENO.FtpService = new FtpService(FtpType.Ftp, new FtpData(param.FTPuser, param.FTPPassword, param.FTPServer, param.FTPPath, ftpPort));

            string message = await VELLENO.GetDeliveries();
            if (TimedOut()) return;
            // GetDeliveries answers null both when the list is loaded and when it ran into the
            // watchdog; in the second case it has already alerted and cleared the session.
            if (message == null && VELLENO.deliv == null)
                return;

            if (message != null)
            {
                await DisplayAlert("Attenzione", message, "OK");
                // No list for this code: the driver stays here.
                if (message.StartsWith("Impossibile caricare le consenge"))
                    return;
            }

            loginRunning = false;
            Application.Current.MainPage = new NavigationPage(new Homepage());
        }

        /// <summary>
        /// After each await: a login past its limit is ended by HandleTimeout, which alerts the
        /// driver and clears the session.
        /// </summary>
        private bool TimedOut()
        {
            if (VELLENO.hasTimedOut)
            {
                VELLENO.HandleTimeout();
                return true;
            }
            return false;
        }

        private Task NoConnection()
        {
            return DisplayAlert("Errore", "Impossibile contattare il server. Controllare di essere connessi ad internet e riprovare.", "OK");
        }
    }
}
