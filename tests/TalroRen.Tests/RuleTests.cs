/*
 * RuleTests calls library code directly: the login time window, unwrapping of server replies and
 * TimeoutHandler over HeldReply, an inner handler that records the token it receives and answers
 * after a delay. SessionRuleTests launches the app and runs every step on its main thread with
 * Phone.Run, first setting the static state on VELLENO (pending outcomes, photo and signature
 * lists, view models, FTP parameters), then calling the code and reading that state back. Await
 * and Push wait on the returned tasks with the shared Timeout, so a hang fails the test instead of
 * blocking. FTP failures are made with a closed loopback port or a wrong password.
 */
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using Android.StandIn;
using Newtonsoft.Json;
using TalroRen.LIB;
using TalroRen.LIB.Web;
using TalroRen.Views.Login;
using Xamarin.Forms;
using Xunit;

namespace TalroRen.Tests
{
    /// <summary>Rules that need no running app: the login time window, the server reply, request timeouts.</summary>
    public class RuleTests
    {
        [Fact]
        public void CheckOrario_AcceptsFromLastUpToTheLimitOnly()
        {
            var lib = new TalroRenLib();
            // The window runs from the second argument for the number of minutes in the third:
            // 13:20:00 plus 70 minutes is 14:30:00, which is accepted while 14:30:01 and 13:19:59
            // are not; a limit of 0 accepts only the same time, and input not in six-digit form is
            // rejected.
            Assert.True(lib.checkOrario("132000", "132000", 0));
            Assert.True(lib.checkOrario("143000", "132000", 70));
            Assert.False(lib.checkOrario("143001", "132000", 70));
            Assert.False(lib.checkOrario("131959", "132000", 70));
            Assert.False(lib.checkOrario("1430", "132000", 70));
            Assert.False(lib.checkOrario("143000", "13:20:00", 70));
        }

        [Fact]
        public async Task CheckAndDeserialize_StripsTheServerWrapperElseGivesDefault()
        {
            var json = new STDJson();
            HttpResponseMessage Reply(string body) => new HttpResponseMessage { Content = new StringContent(body) };

            // The fields sit inside a fromServer object; a body without that wrapper, or truncated
            // JSON, gives null rather than throwing.
            var init = await json.CheckAndDeserialize<Init>(Reply("{\"fromServer\":{\"msg\":\"OK\",\"login\":\"valid\",\"date\":\"20250310\"}}"));
            Assert.Equal(("OK", "valid", "20250310"), (init.msg, init.login, init.date));
            Assert.Null(await json.CheckAndDeserialize<Result>(Reply("{}")));
            Assert.Null(await json.CheckAndDeserialize<Result>(Reply("{\"fromServer\":{\"sendResults\":\"OK\"")));
        }

        [Fact]
        public async Task TimeoutHandler_ReportsItsOwnExpiryAsTimeout()
        {
            // The inner handler answers only after 15 seconds, so the 100 ms set on the request
            // wins over the one-minute default and surfaces as TimeoutException, not as
            // cancellation.
            var handler = new TimeoutHandler { DefaultTimeout = TimeSpan.FromMinutes(1), InnerHandler = new HeldReply(TimeSpan.FromSeconds(15)) };
            using var invoker = new HttpMessageInvoker(handler);

            var request = new HttpRequestMessage(HttpMethod.Get, "http://127.0.0.1/");
            request.SetTimeout(TimeSpan.FromMilliseconds(100));
            await Assert.ThrowsAsync<TimeoutException>(() => invoker.SendAsync(request, CancellationToken.None));

            // A request with no timeout of its own falls back to DefaultTimeout.
            handler.DefaultTimeout = TimeSpan.FromMilliseconds(100);
            await Assert.ThrowsAsync<TimeoutException>(() => invoker.SendAsync(new HttpRequestMessage(HttpMethod.Get, "http://127.0.0.1/"), CancellationToken.None));
        }

        [Fact]
        public async Task TimeoutHandler_LeavesTheCallersCancellationAndAnInfiniteTimeoutAlone()
        {
            var held = new HeldReply(TimeSpan.FromSeconds(15));
            using var invoker = new HttpMessageInvoker(new TimeoutHandler { InnerHandler = held });
            var request = new HttpRequestMessage(HttpMethod.Get, "http://127.0.0.1/");
            // The caller's token fires at 100 ms, before the 10-second request timeout, so its
            // cancellation must come through as OperationCanceledException (ThrowsAnyAsync also
            // accepts subclasses) and not be turned into a timeout.
            request.SetTimeout(TimeSpan.FromSeconds(10));
            using var caller = new CancellationTokenSource(TimeSpan.FromMilliseconds(100));
            await Assert.ThrowsAnyAsync<OperationCanceledException>(() => invoker.SendAsync(request, caller.Token));

            var quick = new HeldReply(TimeSpan.FromMilliseconds(200));
            using var infinite = new HttpMessageInvoker(new TimeoutHandler { DefaultTimeout = TimeSpan.FromMilliseconds(1), InnerHandler = quick });
            request = new HttpRequestMessage(HttpMethod.Get, "http://127.0.0.1/");
            // An infinite request timeout overrides even a 1 ms default; the 200 ms reply arrives,
            // and the inner handler receives the caller's token itself, as CancellationToken
            // equality compares the source.
            request.SetTimeout(System.Threading.Timeout.InfiniteTimeSpan);
            using var own = new CancellationTokenSource();
            var response = await infinite.SendAsync(request, own.Token);
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            Assert.Equal(own.Token, quick.Token);
        }

        /// <summary>The network below the handler: it answers after the delay unless its token is cancelled first.</summary>
        sealed class HeldReply : HttpMessageHandler
        {
            readonly TimeSpan delay;
            public CancellationToken Token;

            public HeldReply(TimeSpan delay) { this.delay = delay; }

            protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                // Kept so a test can compare it with the token the caller passed.
                Token = cancellationToken;
                // Task.Delay throws TaskCanceledException as soon as the token is cancelled, so a
                // timeout ends the wait early.
                await Task.Delay(delay, cancellationToken);
                return new HttpResponseMessage(HttpStatusCode.OK);
            }
        }
    }

    /// <summary>Rules on the session state, the device's files and navigation, run on the app's main thread.</summary>
    public class SessionRuleTests : AppTest
    {
        public SessionRuleTests(Servers servers) : base(servers) { }

        /// <summary>
        /// Weight and cash are strings that the library parses, written here with a dot as decimal
        /// separator.
        /// </summary>
        static DDT Doc(string id, string weight, int boxes, string cash) =>
            new DDT { id = id, number = id, date = "20250310", weight = weight, boxes = boxes, cash = cash };

        static Deliveries Client(string id, params DDT[] docs) =>
            new Deliveries { id = id, description = "Cliente " + id, document = docs.ToList() };

        static T Await<T>(Func<Task<T>> start)
        {
            // Phone.Run returns the task started on the main thread; Result rethrows a failure
            // wrapped in AggregateException.
            var task = Phone.Run(start);
            Assert.True(task.Wait(Timeout), "still running");
            return task.Result;
        }

        [Fact]
        public void CountTotals_SplitsTheListIntoDeliveredAndToDeliver()
        {
            Launch();
            var vm = Phone.Run(() =>
            {
                // Two queued outcomes, one photo and two signatures give the pending counts 2 and
                // 3 checked below.
                VELLENO.package = new List<Esito> { new Esito(), new Esito() };
                VELLENO.pathList = new List<string> { "a.jpg" };
                VELLENO.signatureList = new Dictionary<string, string> { ["s1.png"] = "", ["s2.png"] = "" };
                VELLENO.infoDeliv = new InfoDelivery { info = new List<Info> { new Info { km = "124.5" } } };
                var done = Client("C1", Doc("D1", "12.5", 2, "30"));
                done.esitato = done.document[0].esitato = true;
                var open = Client("C2", Doc("D2", "1.25", 1, "0.5"), Doc("D3", "10.75", 3, null));
                open.document[0].esitato = true;
                var deliv = new Delivery { delivery = new List<Deliveries> { done, open, new Deliveries { id = "C3" } } };

                var model = new Homepage_viewModel();
                var culture = CultureInfo.CurrentCulture;
                // Under it-IT a dot is not the decimal separator, so the totals below come out
                // right only if the library parses these strings independently of the current
                // culture; the culture is restored in finally.
                CultureInfo.CurrentCulture = new CultureInfo("it-IT");
                try { new TalroRenLib().countTotals(deliv, model); }
                finally { CultureInfo.CurrentCulture = culture; }
                return model;
            });

            // To deliver: clients C2 and C3, C3 having no documents; only the open D3 counts,
            // 10.75 kg and 3 boxes, and its null cash adds 0. Delivered: client C1, while weight
            // adds D1 and the closed D2 of C2, 12.5 + 1.25 = 13.75, boxes 2 + 1 = 3, cash 30 + 0.5
            // = 30.5.
            Assert.Equal((2, 10.75, 3, 0.0), (vm.Spedizioni_daConsegnare, vm.Spedizioni_peso, vm.Spedizioni_colli, vm.Spedizioni_contrassegno));
            Assert.Equal((1, 13.75, 3, 30.5), (vm.Esitate_consegnate, vm.Esitate_peso, vm.Esitate_colli, vm.Esitate_contrassegno));
            Assert.Equal((2, 3, 124.5), (vm.EsitiDaInviare, vm.FotoDaInviare, vm.Spedizioni_totKm));
        }

        [Fact]
        public void CheckListe_MergesTheFreshListIntoTheLocalOne()
        {
            Launch();
            Phone.Run(() =>
            {
                VELLENO.home_viewModel = new Homepage_viewModel();
                // The server copy is the same list serialized, then given a new document D4 for
                // C1, D3 marked checked by the server and a new client C3.
                var old = new Delivery { delivery = new List<Deliveries> { Client("C1", Doc("D1", "12.5", 2, "30"), Doc("D2", "8", 1, "0")), Client("C2", Doc("D3", "3.5", 1, "42")) } };
                var fresh = JsonConvert.SerializeObject(old);
                var local = old.delivery[0].document[0];
                local.salvato = local.esitato = true;
                local.esito = "Consegnato - Regolare";

                var server = JsonConvert.DeserializeObject<Delivery>(fresh);
                server.delivery[0].document.Add(Doc("D4", "5", 1, "0"));
                server.delivery[1].document[0].checkedbyserver = true;
                server.delivery.Add(Client("C3", Doc("D5", "2", 1, "0")));
                fresh = JsonConvert.SerializeObject(server);
                var lib = new TalroRenLib();

                // True means the merge changed the local list; the saved D1 object is kept as it
                // is and new items are appended after the existing ones.
                Assert.True(lib.checkListe(old, JsonConvert.DeserializeObject<Delivery>(fresh)));
                Assert.True(local.salvato && local.esitato && local.esito == "Consegnato - Regolare");
                Assert.Equal(new[] { "D1", "D2", "D4" }, old.delivery[0].document.Select(d => d.id));
                // C1 stays open because D2 and D4 are open, while the server's check closes both
                // D3 and its client.
                Assert.False(old.delivery[0].esitato);
                Assert.True(old.delivery[1].esitato && old.delivery[1].document[0].esitato);
                Assert.Equal(new[] { "C1", "C2", "C3" }, old.delivery.Select(c => c.id));
                var home = VELLENO.home_viewModel;
                // Totals are recomputed: to deliver are C1 and C3 with 8 + 5 + 2 = 15 kg and 3
                // boxes; delivered is C2, with D1 and D3 giving 12.5 + 3.5 = 16 kg and 30 + 42 =
                // 72 cash.
                Assert.Equal((2, 15.0, 3), (home.Spedizioni_daConsegnare, home.Spedizioni_peso, home.Spedizioni_colli));
                Assert.Equal((1, 16.0, 72.0), (home.Esitate_consegnate, home.Esitate_peso, home.Esitate_contrassegno));

                // Merging the same server list again finds nothing new, returns false and adds no
                // client.
                Assert.False(lib.checkListe(old, JsonConvert.DeserializeObject<Delivery>(fresh)));
                Assert.Equal(3, old.delivery.Count);
            });
        }

        [Fact]
        public void UpdateList_SavesOneDocumentThenClosesTheQueuedOnes()
        {
            Launch();
            Phone.Run(() =>
            {
                var home = VELLENO.home_viewModel = new Homepage_viewModel
                {
                    Spedizioni_daConsegnare = 1, Spedizioni_peso = 24.75, Spedizioni_colli = 4, Spedizioni_contrassegno = 45.5
                };
                var client = Client("C1", Doc("D1", "12.5", 2, "30"), Doc("D2", "8", 1, "0"), Doc("D3", "4.25", 1, "15.5"));
                var (d1, d2, d3) = (client.document[0], client.document[1], client.document[2]);
                var saved = new Esitaview_viewModel
                {
                    idEsito = "2", idSottoesito = "21", Esito_label = "Non consegnato - Assente", coloreElemento = "#FFF44336",
                    note = "citofono guasto", foto = "D1.jpg", data = "20250310", ora = "090000", chifirma = "Primo", nameSignatureFile = "primo.png"
                };

                // With a document id only that document is saved, not closed: the outcome fields
                // are copied, date, time, signer and signature stay null and no totals move.
                VELLENO.UpdateList(saved, client, "D1");
                Assert.True(d1.salvato && !d1.esitato);
                Assert.Equal(("2", "21", "Non consegnato - Assente", "citofono guasto", "D1.jpg", "#FFF44336"),
                    (d1.idEsito, d1.idSottoesito, d1.esito, d1.note, d1.foto, d1.colorEsito));
                Assert.All(new[] { d1.data, d1.ora, d1.chifirma, d1.signature }, Assert.Null);
                Assert.False(d2.salvato);
                Assert.Equal((1, 24.75, 0.0, 0), (home.Spedizioni_daConsegnare, home.Spedizioni_peso, home.Esitate_peso, home.EsitiDaInviare));

                var sent = new Esitaview_viewModel
                {
                    idEsito = "1", idSottoesito = "11", Esito_label = "Consegnato - Regolare", coloreElemento = "#FF4CAF50",
                    data = "20250310", ora = "101500", chifirma = "Mario Rossi", nameSignatureFile = "firma_C1.png", signature = "iVBORw0KGgo="
                };
                d1.dainviare = d2.dainviare = true;
                // Without an id every document flagged dainviare is closed: D1 keeps its saved
                // outcome and note but gets the date, time, signer and signature file name, while
                // D2 takes the new outcome; signature takes nameSignatureFile, not the image data.
                VELLENO.UpdateList(sent, client);
                Assert.True(d1.esitato && d2.esitato && !d3.esitato && !client.esitato);
                Assert.Equal(("2", "Non consegnato - Assente", "citofono guasto"), (d1.idEsito, d1.esito, d1.note));
                Assert.Equal(("20250310", "101500", "Mario Rossi", "firma_C1.png"), (d1.data, d1.ora, d1.chifirma, d1.signature));
                Assert.Equal(("1", "11", "Consegnato - Regolare", "#FF4CAF50", "firma_C1.png"), (d2.idEsito, d2.idSottoesito, d2.esito, d2.colorEsito, d2.signature));
                // D1 and D2 move 12.5 + 8 = 20.5 kg, 3 boxes and 30 cash to delivered, leaving
                // 4.25, 1 and 15.5; the client still counts as to deliver because D3 is open, and
                // one outcome is queued per document.
                Assert.Equal((1, 0, 4.25, 1, 15.5), (home.Spedizioni_daConsegnare, home.Esitate_consegnate, home.Spedizioni_peso, home.Spedizioni_colli, home.Spedizioni_contrassegno));
                Assert.Equal((20.5, 3, 30.0, 2), (home.Esitate_peso, home.Esitate_colli, home.Esitate_contrassegno, home.EsitiDaInviare));

                d3.dainviare = true;
                // D3 closes the client, so every total moves across (24.75 kg, 4 boxes, 45.5 cash)
                // and the queue reaches 3.
                VELLENO.UpdateList(sent, client);
                Assert.True(d3.esitato && client.esitato);
                Assert.Equal((0, 1, 0.0, 0, 0.0), (home.Spedizioni_daConsegnare, home.Esitate_consegnate, home.Spedizioni_peso, home.Spedizioni_colli, home.Spedizioni_contrassegno));
                Assert.Equal((24.75, 4, 45.5, 3), (home.Esitate_peso, home.Esitate_colli, home.Esitate_contrassegno, home.EsitiDaInviare));
            });
        }

        /// <summary>FTP settings as getParameters gives them, for the fixture's server or another port.</summary>
        void UseFtp(int port, string password = Servers.FtpPassword)
        {
            // Replaces the parameters on the main thread; an empty FTPPath puts uploads in the
            // root of the fixture's FTP folder, where the tests look for them.
            Phone.Run(() => VELLENO.param = new Parameters
            {
                FTPServer = "127.0.0.1", FTPPort = port.ToString(), FTPuser = Servers.FtpUser, FTPPassword = password, FTPPath = ""
            });
        }

        static int ClosedPort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        static string Media()
        {
            var folder = Path.Combine(Phone.DeviceDir, "files", "Pictures", "Test");
            // Created because a freshly launched device may not have the folder yet.
            Directory.CreateDirectory(folder);
            return folder;
        }

        [Fact]
        public void SendFilesByFTP_KeepsThePhotosOnAFailureAndClearsThemOnceSent()
        {
            Launch();
            var id = Guid.NewGuid().ToString("N");
            var folder = Media();
            // One path has no extension and one file never exists, to check both cases of the
            // upload.
            var photo = Path.Combine(folder, id + "_a");
            var jpg = Path.Combine(folder, id + "_b.jpg");
            File.WriteAllBytes(photo, new byte[] { 1, 2, 3 });
            File.WriteAllBytes(jpg, new byte[] { 4, 5 });
            var photos = new List<string> { photo, Path.Combine(folder, id + "_missing.jpg"), jpg };
            Phone.Run(() => VELLENO.pathList = photos.ToList());

            UseFtp(ClosedPort());
            // A refused connection returns false and leaves the list, and its serialized copy,
            // exactly as they were.
            Assert.False(Await(() => new STDFtp().SendFilesByFTP(VELLENO.pathList)));
            Assert.Equal(photos, Phone.Run(() => VELLENO.pathList));
            Assert.Equal(JsonConvert.SerializeObject(photos), Phone.Run(() => VELLENO.pathListSerialized));

            UseFtp(Servers.FtpPort);
            // The path without extension is uploaded with .jpg appended and the missing file is
            // skipped, so exactly two files arrive; the list and its serialized copy are then
            // cleared.
            Assert.True(Await(() => new STDFtp().SendFilesByFTP(VELLENO.pathList)));
            Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(Path.Combine(Servers.FtpDir, id + "_a.jpg")));
            Assert.Equal(new byte[] { 4, 5 }, File.ReadAllBytes(Path.Combine(Servers.FtpDir, id + "_b.jpg")));
            Assert.Equal(2, Directory.GetFiles(Servers.FtpDir, id + "*").Length);
            Assert.Empty(Phone.Run(() => VELLENO.pathList));
            Assert.True(string.IsNullOrEmpty(Phone.Run(() => VELLENO.pathListSerialized)));
        }

        [Fact]
        public void PostViaFtp_KeepsTheSignaturesOnAFailureAndWritesBackMissingFilesToSendThem()
        {
            Launch();
            var name = Guid.NewGuid().ToString("N") + "_firma.png";
            var signature = Path.Combine(Media(), name);
            var png = new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 };
            // Each signature's path is mapped to its image as base64.
            Phone.Run(() => VELLENO.signatureList = new Dictionary<string, string> { [signature] = Convert.ToBase64String(png) });
            var stored = JsonConvert.SerializeObject(new Dictionary<string, string> { [signature] = Convert.ToBase64String(png) });

            UseFtp(Servers.FtpPort, "wrong");
            // A rejected login returns false and keeps the signature and its serialized copy.
            Assert.False(Await(() => VELLENO.IMSWEB.PostViaFtp(new List<string>(), VELLENO.signatureList)));
            Assert.Single(Phone.Run(() => VELLENO.signatureList));
            Assert.Equal(stored, Phone.Run(() => VELLENO.signatureListSerialized));
            // The file is removed so the next call has to write it back from the base64 data
            // before uploading.
            File.Delete(signature);

            UseFtp(Servers.FtpPort);
            Assert.True(Await(() => VELLENO.IMSWEB.PostViaFtp(VELLENO.pathList, VELLENO.signatureList)));
            Assert.Equal(png, File.ReadAllBytes(signature));
            Assert.Equal(png, File.ReadAllBytes(Path.Combine(Servers.FtpDir, name)));
            Assert.Empty(Phone.Run(() => VELLENO.signatureList));
            Assert.True(string.IsNullOrEmpty(Phone.Run(() => VELLENO.signatureListSerialized)));
        }

        [Fact]
        public void PushSingleAsync_PushesUnlessTheTopPageHasTheSameType()
        {
            Launch();
            var nav = Phone.Run(() => Application.Current.MainPage.Navigation);
            // Returns the stack size after the push, to show whether a page was added.
            int Push(Func<Xamarin.Forms.Page> page)
            {
                Assert.True(Phone.Run(() => nav.PushSingleAsync(page())).Wait(Timeout));
                return Phone.Run(() => nav.NavigationStack.Count);
            }

            // The launched app's top page is already a Loginpage, so pushing another adds nothing,
            // and neither does a NavigationPage whose root is a Loginpage.
            Assert.Equal(1, Push(() => new Loginpage()));
            Assert.Equal(1, Push(() => new NavigationPage(new Loginpage())));
            // A wrapped Infopage is pushed; a plain Infopage is then skipped, and a Loginpage is
            // added as the page itself, not wrapped.
            Assert.Equal(2, Push(() => new NavigationPage(new Infopage())));
            Assert.Equal(2, Push(() => new Infopage()));
            Assert.Equal(3, Push(() => new Loginpage()));
            Assert.IsType<Loginpage>(Phone.Run(() => nav.NavigationStack[2]));

            // The modal push looks at the top of the modal stack.
            for (int i = 0; i < 2; i++)
                Assert.True(Phone.Run(() => nav.PushModalSingleAsync(new Infopage())).Wait(Timeout));
            // Two pushes of the same modal type leave a single modal page.
            Assert.Equal(1, Phone.Run(() => nav.ModalStack.Count));
        }
    }
}
