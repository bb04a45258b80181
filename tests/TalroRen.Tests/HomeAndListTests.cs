using Android.StandIn;
using Xamarin.Forms;
using Xunit;

namespace TalroRen.Tests
{
    public class HomeAndListTests : AppTest
    {
        public HomeAndListTests(Servers servers) : base(servers) { }

        /// <summary>
        /// The clients with coordinates, in screen order; the fourth client, Ferramenta Ricci, has
        /// none and gets no pin.
        /// </summary>
        static readonly string[] Mapped = { "Alimentari Rossi", "Bar Sport di Colombo", "Farmacia Esposito" };

        [Fact]
        public void AScannedCardIdFillsTheFieldOnlyWhenNumeric()
        {
            Launch();
            Phone.Tap("barcode.png");
            See("Barcodepage");
            // The scanned 001001 is offered as read, then written to the field without its leading
            // zeros, as 1001.
            Phone.Scan("001001");
            See("Scansione: Tessera acquisita, procedi? 001001");
            Phone.Tap("Procedi");
            See("entry: Codice tessera = 1001");

            Phone.Tap("barcode.png");
            See("Barcodepage");
            Phone.Scan("10A1");
            See("procedi? 10A1");
            Phone.Tap("Procedi");
            // A code with a letter is refused with an alert; once it is answered the scanner is
            // still open, so the next scan needs no tap on barcode.png.
            See("Il codice deve essere numerico, non può contenere lettere.");
            Phone.Answer(true);
            Phone.Scan("002002");
            See("procedi? 002002");
            Phone.Tap("Procedi");
            See("entry: Codice tessera = 2002");

            // Two frames read before the first result reaches the main thread ask once; a code too
            // long for a login is still written, for the login to refuse.
            Phone.Tap("barcode.png");
            // The page is taken outside Run and the scanner found in it inside, on the app's
            // thread, where both Show calls run before the first result is handled.
            var page = Phone.TopPage;
            Phone.Run(() =>
            {
                var scanner = ((AbsoluteLayout)page.FindByName("barcode_view")).Children.OfType<ZXing.Net.Mobile.Forms.ZXingScannerView>().First();
                scanner.Show("0012345678901234567890");
                scanner.Show("0012345678901234567890");
            });
            Phone.Tap("Procedi");
            // The two leading zeros are dropped and the remaining twenty digits are written as
            // they are.
            See("entry: Codice tessera = 12345678901234567890");
            // No alert is left, so the second frame raised no second question.
            Assert.Null(Phone.Alert);
        }

        [Fact]
        public void HomeShowsTheTotalsOfTheList()
        {
            Launch();
            Login();
            var lines = Lines();
            // Lines are read once, right after Login saw the first total; Consegnate is 0 as no
            // result has been sent.
            foreach (var total in new[] { "Da consegnare: 4", "Peso: 125.25 KG", "Colli: 17", "Contrassegno: 207.5 €", "Km totali: 124", "Consegnate: 0" })
                Assert.Contains("label: " + total, lines);
        }

        [Fact]
        public void TheClientListSearchesReloadsAndRefreshesWhenTheTimerAsks()
        {
            // A private server, as this test posts results that would otherwise change the shared
            // server's data for later tests.
            using var server = new OwnServer(Servers);
            Launch();
            Login();
            Phone.Tap("Da consegnare: 4");
            See("Clientpage");
            // Each row is given by its first cell, in the order the list shows them.
            Assert.Equal(new[] { "Alimentari Rossi", "Bar Sport di Colombo", "Farmacia Esposito", "Ferramenta Ricci" }, Named("row"));
            // The search matches a client's name regardless of case, and its address too: via
            // italia finds Farmacia Esposito.
            Phone.Type("Cerca cliente o indirizzo", "sport");
            Assert.Equal(new[] { "Bar Sport di Colombo" }, Named("row"));
            Phone.Type("Cerca cliente o indirizzo", "via italia");
            Assert.Equal(new[] { "Farmacia Esposito" }, Named("row"));
            // Clearing the search shows every client again before the reload.
            Phone.Type("Cerca cliente o indirizzo", "");

            // The server got a result for a whole stop meanwhile: the reload drops that client.
            server.Post("C101", "D10101", "D10102");
            Phone.Tap("Aggiorna");
            // The newline ties the row to the Clienti label, so Bar Sport di Colombo must be the
            // first row.
            See("label: Clienti\nrow: Bar Sport di Colombo");
            Phone.Tap("Indietro");
            See("Da consegnare: 3");

            // Reopened, the list is downloaded again only once the status timer asked for it.
            server.Post("C102", "D10201", "D10202", "D10203");
            Phone.Tap("Da consegnare: 3");
            // A one-second wait that must fail: the list shown is still the cached one.
            Assert.False(Phone.WaitFor("label: Clienti\nrow: Farmacia Esposito", TimeSpan.FromSeconds(1)));
            Phone.Tap("Indietro");
            // Five minutes on the clock let the status timer run; its warning icon is awaited
            // before the list is reopened.
            Phone.Elapse(TimeSpan.FromMinutes(5));
            See("image: warning.png");
            Phone.Tap("Da consegnare: 3");
            See("label: Clienti\nrow: Farmacia Esposito");
        }

        [Fact]
        public void AClientsDocumentsComeWithTheStopsOutcomePanel()
        {
            Launch();
            Login();
            Phone.Tap("Da consegnare: 4");
            Phone.Tap("Alimentari Rossi");
            See("Ddtpage");
            Assert.Contains("label: Via Padova 45, Milano", Lines());
            Assert.Equal(new[] { "Alimentari Rossi Ddt 1501", "Alimentari Rossi Ddt 1502" }, Named("row"));
            // The labels of the stop's outcome panel; Salva is not among them at first.
            var panel = new[] { "Esito", "Foto", "Note", "Firma", "Invia" }.Select(c => "label: " + c).ToList();
            Assert.All(panel, cell => Assert.Contains(cell, Lines()));
            Assert.DoesNotContain("label: Salva", Lines());

            Phone.Tap("Esita");
            // Esita hides the panel, leaving none of its labels; a second tap brings them all
            // back.
            Assert.Empty(panel.Intersect(Lines()));
            Phone.Tap("Esita");
            Assert.All(panel, cell => Assert.Contains(cell, Lines()));
        }

        [Fact]
        public void TheMapShowsTheListASubsetOrOneClientWithItsFilters()
        {
            using var server = new OwnServer(Servers);
            // Results for Alimentari Rossi are posted before launch, so the list already counts
            // three open clients.
            server.Post("C101", "D10101", "D10102");
            Launch();
            Login();
            string[] open = { "Bar Sport di Colombo", "Farmacia Esposito" };

            // From Home: every client with coordinates, and the outcome filters.
            Phone.Tap("Mappa");
            See("Mappage");
            Assert.Equal(Mapped, Named("pin"));
            // Opened from Home, the map has no Tutte button.
            Assert.DoesNotContain("button: Tutte", Lines());
            Phone.Tap("Esitate");
            Assert.Equal(new[] { "Alimentari Rossi" }, Named("pin"));
            Phone.Tap("Non esitate");
            Assert.Equal(open, Named("pin"));
            // Tapping the active filter again clears it.
            Phone.Tap("Non esitate");
            Assert.Equal(Mapped, Named("pin"));
            Phone.Back();

            // From the client list: the clients listed, and "Tutte" for all of them.
            Phone.Tap("Da consegnare: 3");
            Phone.Tap("Mappa");
            See("Mappage");
            // Opened from the client list, the map pins only the listed, open clients until Tutte
            // is tapped.
            Assert.Equal(open, Named("pin"));
            Phone.Tap("Tutte");
            Assert.Equal(Mapped, Named("pin"));
            Phone.Back();

            // From a document: its client, unless it has no coordinates.
            Phone.Tap("Ferramenta Ricci");
            Phone.Tap("Ferramenta Ricci Ddt 1508");
            Phone.Tap("Mappa");
            // Ferramenta Ricci has no coordinates, so an alert shows instead of the map; after it,
            // two Backs return to the client list.
            See("Attenzione: Non sono state inserite coordinate per questo cliente.");
            Phone.Answer(true);
            Phone.Back();
            Phone.Back();
            Phone.Tap("Bar Sport di Colombo");
            Phone.Tap("Bar Sport di Colombo Ddt 1503");
            Phone.Tap("Mappa");
            See("Mappage");
            Assert.Equal(new[] { "Bar Sport di Colombo" }, Named("pin"));
        }

        [Fact]
        public void ACompletedStopShowsItsDocumentsWithPhotoAndSignature()
        {
            using var server = new OwnServer(Servers);
            // The device's position, as latitude and longitude.
            Environment.SetEnvironmentVariable("DEVICE_LOCATION", "45.4953,9.2186");
            Launch();
            Login();
            Phone.Tap("Da consegnare: 4");
            Phone.Tap("Alimentari Rossi");
            // The outcome takes two choices; the panel then shows them joined.
            Phone.Tap("Esito");
            Phone.Tap("Consegnato");
            Phone.Tap("Regolare");
            See("Consegnato - Regolare");
            Phone.Tap("Foto");
            See("Foto: Immagine inserita con successo");
            // The signature needs the signer's name and a drawn signature before Salva.
            Phone.Tap("Firma");
            Phone.Type("Inserisci il nome del firmatario..", "Mario Rossi");
            Phone.Sign();
            Phone.Tap("Salva");
            See("Firma: Firma inserita con successo.");
            // Sending asks for confirmation and, once confirmed, returns to the client list.
            Phone.Tap("Invia");
            See("Inoltrare l'esito inserito?");
            Phone.Answer(true);
            See("Clientpage");
            Phone.Tap("Indietro");

            // Home now counts one delivered client; this total opens the pages of stops that have
            // an outcome.
            Phone.Tap("Consegnate: 1");
            See("Clientpage_esitate");
            Assert.Equal(new[] { "Alimentari Rossi" }, Named("row"));
            Phone.Tap("Alimentari Rossi");
            See("Ddtpage_esitate");
            Assert.Equal(new[] { "Alimentari Rossi Ddt 1501", "Alimentari Rossi Ddt 1502" }, Named("row"));
            Phone.Tap("Alimentari Rossi Ddt 1501");
            See("Detailpage_esitate");
            Assert.Contains("label: Mario Rossi", Lines());
            Phone.Tap("Clicca per visualizzare la foto.");
            See("Camerapage");
            // A picture with some bytes shows the stored photo was read back; the same holds for
            // the signature below.
            Assert.True(PictureBytes() > 0);
            Phone.Back();
            Phone.Tap("Clicca per visualizzare la firma.");
            See("Firmaesitatepage");
            Assert.True(PictureBytes() > 0);
        }

        [Fact]
        public void InfoShowsTheVersionAndOpensMailHelpAndWeb()
        {
            Launch();
            Phone.Tap("Info");
            See("label: Versione: 1.0.6");
            Phone.Tap("Mail Support");
            Phone.Tap("Help");
            Phone.Tap("Web");
            // Phone.Opened lists the addresses opened, in tap order: the mail one, then help, then
            // the web site.
            Assert.Equal(new[] { "mailto:support@vendor.example", "https://help.vendor.example/manual", "https://www.vendor.example" }, Phone.Opened);
            Phone.Tap("Indietro");
            See("Loginpage");
        }

        [Fact]
        public void CloseEndsTheAppAndKeepsTheLogin()
        {
            Launch();
            Login();
            // The handler is added before Chiudi is tapped so the end cannot be missed, and
            // removed in finally so the static event keeps no handler into later tests.
            using var ended = new ManualResetEventSlim();
            Action onEnded = ended.Set;
            Phone.Ended += onEnded;
            try
            {
                Phone.Tap("Chiudi");
                Assert.True(ended.Wait(Timeout));
            }
            finally
            {
                Phone.Ended -= onEnded;
            }
            Assert.False(Phone.IsRunning);
            Assert.Empty(Phone.Errors);

            // Relaunched with the same device directory, the app opens Homepage straight away: the
            // login survived the end.
            Launch();
            See("Homepage");
            See("Da consegnare: 4");
        }

        [Fact]
        public void TheTimerRaisesTheAlertIconUntilItIsAcknowledged()
        {
            Launch();
            Login();
            // Before the timer runs, the status icon is ok.png.
            Assert.Contains("image: ok.png", Lines());
            Assert.DoesNotContain("image: warning.png", Lines());
            Phone.Elapse(TimeSpan.FromMinutes(5));
            See("image: warning.png");
            Assert.DoesNotContain("image: ok.png", Lines());
            // Tapping the warning shows the alert; answering it acknowledges the update and brings
            // back ok.png.
            Phone.Tap("warning.png");
            See("Attenzione: Lista aggiornata.");
            Phone.Answer(true);
            See("image: ok.png");
            Assert.DoesNotContain("image: warning.png", Lines());
        }

        [Fact]
        public void ResumeRefreshesAValidSessionAndSendsAnExpiredOneToLogin()
        {
            using var server = new OwnServer(Servers);
            Launch();
            Login();
            // Posted after login, so Home still shows 4 until Sleep and Resume refresh it.
            server.Post("C101", "D10101", "D10102");
            Phone.Sleep();
            Phone.Resume();
            Phone.Tap("Da consegnare: 4");
            See("label: Clienti\nrow: Bar Sport di Colombo");
            Phone.Tap("Indietro");
            See("Da consegnare: 3");

            // The next day the login is no longer valid: Info stays on screen, Home goes to login.
            Phone.Run(() => VELLENO.lastDate = DateTime.Now.AddDays(-1).ToString("yyyyMMdd"));
            Phone.Tap("Info");
            See("Infopage");
            Phone.Sleep();
            Phone.Resume();
            // Resumed on Infopage, the app stays there; only on Homepage does resume send an
            // expired login to Loginpage.
            Assert.StartsWith("Infopage", Phone.Screen());
            Phone.Tap("Indietro");
            See("Homepage");
            Phone.Sleep();
            Phone.Resume();
            See("Loginpage");
        }

        [Fact]
        public void OnlyANewerStoreVersionOffersTheStore()
        {
            Launch();
            Login();
            // The shared server offers no newer version, so no alert shows.
            Assert.Null(Phone.Alert);

            // A relaunch against a server reporting 9.9.9 offers the store, and Sì opens the app's
            // market page.
            using (new OwnServer(Servers, "--store-version 9.9.9"))
            {
                Launch();
                See("Nuova Versione: Una nuova versione dell'app è disponibile. Aggiornare ora? [Sì] [No]");
                Phone.Tap("Sì");
                Assert.Equal(new[] { "market://details?id=com.talroren.app" }, Phone.Opened);
            }

            // A store page that shows no version tells of no newer one.
            using (new OwnServer(Servers, "--store-version \"\""))
            {
                // IsUsingLastVersion is called through DependencyService on the app's thread;
                // Run's task is waited for with the timeout and must give true.
                var current = Phone.Run(() => DependencyService.Get<IMethods>().IsUsingLastVersion());
                Assert.True(current.Wait(Timeout) && current.Result);
            }
        }

        [Fact]
        public void RefusedPermissionsAndAMissingCameraAreToldWhereTheyAreNeeded()
        {
            // Everything refused at the start does not stop the app.
            Environment.SetEnvironmentVariable("DEVICE_DENY", "LocationWhenInUse,LocationAlways,StorageRead,StorageWrite,Camera");
            Launch();
            Environment.SetEnvironmentVariable("DEVICE_DENY", "LocationWhenInUse,Camera");
            Login();
            Phone.Tap("Mappa");
            // The map needs location, which is still refused.
            See("Permesso GPS: Controllare i permessi GPS per aprire la mappa.");
            Phone.Answer(true);

            Phone.Tap("Da consegnare: 4");
            Phone.Tap("Alimentari Rossi");
            Phone.Tap("Foto");
            See("Permesso negato: Hai negato a questa app di accedere alla fotocamera.");
            Phone.Answer(true);
            // The camera is allowed now, but storage writes are refused, and the photo needs those
            // too.
            Environment.SetEnvironmentVariable("DEVICE_DENY", "StorageWrite");
            Phone.Tap("Foto");
            See("Permesso negato: Hai negato a questa app di usare la memoria del dispositivo.");
            Phone.Answer(true);
            Environment.SetEnvironmentVariable("DEVICE_DENY", null);
            // Nothing is refused, but the camera is off: the app reports it cannot start the
            // camera and stays on Ddtpage.
            Environment.SetEnvironmentVariable("DEVICE_CAMERA", "off");
            Phone.Tap("Foto");
            See("Errore: Impossibile avviare la fotocamera");
            Phone.Answer(true);
            Assert.StartsWith("Ddtpage", Phone.Screen());
        }

        /// <summary>
        /// The screen split into lines, with empty ones dropped.
        /// </summary>
        static string[] Lines() => Phone.Screen().Split('\n', StringSplitOptions.RemoveEmptyEntries);

        /// <summary>The first text of each line of that kind (a row's first cell text, a pin's label).</summary>
        static string[] Named(string kind) =>
            Lines().Where(l => l.StartsWith(kind + ": ")).Select(l => l.Substring(kind.Length + 2).Split(" | ")[0]).ToArray();

        /// <summary>The size of the picture the top page shows from a file (its stream image).</summary>
        static long PictureBytes()
        {
            // The page is taken before Run; inside it the page's logical tree is searched for the
            // one Image with a stream source, Single failing on none or several, and that stream's
            // length is returned.
            var page = Phone.TopPage;
            return Phone.Run(() =>
            {
                var source = Elements(page).OfType<Image>().Select(i => i.Source).OfType<StreamImageSource>().Single();
                using var stream = source.Stream(CancellationToken.None).Result;
                return stream.Length;
            });
        }

        /// <summary>
        /// The element first, then each logical child's subtree in turn, depth first.
        /// </summary>
        static IEnumerable<Element> Elements(Element element) =>
            ((IElementController)element).LogicalChildren.SelectMany(Elements).Prepend(element);
    }
}
