/*
 * Drives the launched app through Phone from Home into a client's stop, records outcomes, photos,
 * notes and signatures, and checks the device's media folder, the fixture's result log and its FTP
 * folder. The helpers OpenClient, OpenDocument, ChooseOutcome and Record each wait on a caption
 * with See before returning, so they must be called in screen order: OpenClient from Home,
 * OpenDocument from a client's document list. Sent outcomes are read through Result, which polls
 * the fixture's printed lines, and Until, which fails with "no" plus a description once the shared
 * Timeout passes. Send failures come from pointing TALROREN_API_URL at a loopback port with
 * nothing listening, restored in finally so later tests reach the real server.
 */
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using Android.StandIn;
using Xunit;

namespace TalroRen.Tests
{
    /// <summary>
    /// Recording a stop's outcome (document detail, outcome, photo, note, signature) and sending it
    /// to the company server and the FTP folder, also later from Utility and at logout.
    /// The server keeps what it receives for the whole run and lists those documents as done, so
    /// the tests that send use list B200, each its own client or document.
    /// </summary>
    public class OutcomeTests : AppTest
    {
        public OutcomeTests(Servers servers) : base(servers) { }

        /// <summary>The device's media folder, where photos and signatures are kept.</summary>
        static string Media => Path.Combine(Phone.DeviceDir, "files", "Pictures", "Test");

        [Fact]
        public void DetailSavesTheDocumentsOutcomeAndAsksBeforeLeavingUnsaved()
        {
            Launch();
            Login();
            OpenClient("Farmacia Esposito");
            OpenDocument("1506");
            // Saving before any outcome is chosen raises a prompt; answering it leaves the detail
            // page open, which the following ChooseOutcome needs.
            Phone.Tap("Salva");
            See("esitare il documento prima di salvare");
            Phone.Answer(true);

            ChooseOutcome();
            // Going back with an unsaved outcome asks first; choosing the exit button discards it,
            // so the reopened document shows no outcome line.
            Phone.Back();
            See("Uscire senza salvare?");
            Assert.Equal(("Salva", "Esci"), (Phone.Alert.Accept, Phone.Alert.Cancel));
            Phone.Tap("Esci");
            See("Ddtpage");
            OpenDocument("1506");
            Assert.DoesNotContain("Esito:", Phone.Screen());

            ChooseOutcome();
            Phone.Tap("Salva");
            See("Ddtpage");
            OpenDocument("1506");
            See("Esito: Consegnato - Regolare");
            // OpenClient starts from Home, so this back button must lead there before the next
            // document can be opened.
            Phone.Tap("Indietro");
            OpenClient("Farmacia Esposito");

            OpenDocument("1507");
            ChooseOutcome();
            // On the unsaved-changes prompt, the save button saves the outcome, just as the page's
            // own save button does.
            Phone.Back();
            Phone.Tap("Salva");
            See("Ddtpage");
            OpenDocument("1507");
            See("Esito: Consegnato - Regolare");
        }

        [Fact]
        public void OutcomeAndSubOutcomeComeBackToTheStop()
        {
            Launch();
            Login();
            OpenClient("Farmacia Esposito");
            // The outcome is chosen on the stop's panel without opening a document: the outcome
            // list first, then that outcome's sub-outcomes, after which the panel stays on screen.
            Phone.Tap("Esito");
            See("Non consegnato");
            Phone.Tap("Consegnato");
            See("Sottoesiti: Consegnato");
            Phone.Tap("Regolare");
            See("Esito: Consegnato - Regolare");
            Assert.StartsWith("Ddtpage", Phone.Screen());
            Phone.Back();
            See("Clientpage");
        }

        [Fact]
        public void PhotoIsTakenViewedRetakenAndDeleted()
        {
            Launch();
            Login();
            OpenClient("Farmacia Esposito");
            Phone.Tap("Foto");
            See("Foto: Immagine inserita con successo");
            // Assert.Single also fails if any other jpg is already in the media folder, so these
            // photo checks rely on it starting empty.
            var first = Assert.Single(Directory.GetFiles(Media, "*.jpg"));
            Assert.StartsWith("D10301.D10302_", Path.GetFileName(first));

            // Leaving the camera page through back.png must keep the existing photo untouched.
            Phone.Tap("Foto");
            See("Camerapage");
            Phone.Tap("back.png");
            See("Ddtpage");
            Assert.Equal(first, Assert.Single(Directory.GetFiles(Media, "*.jpg")));

            Phone.Tap("Foto");
            See("Camerapage");
            // The time is taken before the new shot, so a later write time together with a single
            // file shows the photo was replaced, not added.
            var retaken = DateTime.UtcNow;
            Phone.Tap("add_picture.png");
            See("Foto: Immagine inserita con successo");
            Assert.True(File.GetLastWriteTimeUtc(Assert.Single(Directory.GetFiles(Media, "*.jpg"))) > retaken);

            Phone.Tap("Foto");
            See("Camerapage");
            // Deleting asks for confirmation, then removes the file and the panel's photo line.
            Phone.Tap("garbage");
            See("Sei sicuro di voler eliminare questa foto?");
            Phone.Answer(true);
            See("Ddtpage");
            Assert.Empty(Directory.GetFiles(Media, "*.jpg"));
            Assert.DoesNotContain("Foto: Immagine", Phone.Screen());
        }

        [Fact]
        public void NoteIsKeptUntilItIsEmptied()
        {
            Launch();
            Login();
            OpenClient("Farmacia Esposito");
            Phone.Tap("Note");
            Phone.Type("Inserisci testo qui..", "Consegnare sul retro");
            Phone.Tap("Salva");
            See("Note: Note inserite con successo");

            Phone.Tap("Note");
            // Reopening shows the saved text in the input, rendered by Screen as placeholder =
            // value.
            See("Inserisci testo qui.. = Consegnare sul retro");
            // Text of spaces only, closed with Chiudi, removes the note, so whitespace counts as
            // empty.
            Phone.Type("Inserisci testo qui..", "  ");
            Phone.Tap("Chiudi");
            See("Ddtpage");
            Assert.DoesNotContain("Note: Note inserite", Phone.Screen());
        }

        [Fact]
        public void DrawnSignatureNeedsTheSignersNameAndIsSavedAsPng()
        {
            Launch();
            Login();
            OpenClient("Farmacia Esposito");
            Phone.Tap("Firma");
            // Saving a drawn signature with no signer name prompts and writes no png.
            Phone.Sign();
            Phone.Tap("Salva");
            See("Inserire il nome del firmatario.");
            Phone.Answer(true);
            Assert.Empty(Directory.GetFiles(Media, "*.png"));

            Phone.Type("Inserisci il nome del firmatario..", "Anna Esposito");
            Phone.Tap("Salva");
            See("Firma: Firma inserita con successo.");
            var file = Assert.Single(Directory.GetFiles(Media, "*.png"));
            Assert.StartsWith("D10301.D10302_", Path.GetFileName(file));
            // The first four bytes are the start of the PNG file signature, so the content is PNG
            // and not only the extension.
            Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, File.ReadAllBytes(file).Take(4));
        }

        [Fact]
        public void SendingTheStopPostsEachDocumentUploadsPhotoAndSignatureAndMovesTheTotals()
        {
            // Set before Launch; both result lines below must carry exactly these coordinates as
            // lat and lon.
            Environment.SetEnvironmentVariable("DEVICE_LOCATION", "45.4953,9.2186");
            Launch();
            Login("1002", "B200");
            // Home counters are read before sending, so afterwards one more delivered and one
            // fewer to deliver can be checked.
            int done = Number("Consegnate"), toDo = Number("Da consegnare");
            OpenClient("Panificio Greco");
            var files = Record("Scaricare dal retro", "Paolo Greco");
            Phone.Tap("Invia");
            See("Inoltrare l'esito inserito?");
            Phone.Tap("OK");

            See("Clientpage");
            Assert.DoesNotContain("Panificio Greco", Phone.Screen());
            // One send posts a line for every document of the stop, each with outcome 1/11, an
            // 8-digit date, a 6-digit time, the note, the signer and multipleResults yes.
            foreach (var document in new[] { "D20101", "D20102" })
                Assert.Matches($"client C201 document {document} outcome 1/11 date \\d{{8}} time \\d{{6}} lat 45.4953 lon 9.2186 signature \"Paolo Greco\" note \"Scaricare dal retro\" multipleResults yes",
                    Result(document));
            // Uploads finish after the screen has already returned, so the FTP folder is polled.
            Until(() => files.All(f => File.Exists(Path.Combine(Servers.FtpDir, f))), "photo and signature on the FTP server");

            Phone.Back();
            See($"Consegnate: {done + 1}");
            See($"Da consegnare: {toDo - 1}");
            // The pending counts on Home clear asynchronously, hence the polling.
            Until(() => !Phone.Screen().Contains("da inviare"), "pending counts cleared");
        }

        [Fact]
        public void WithoutGpsTheUserIsToldAndTheSavedDocumentIsSentAnyway()
        {
            Launch();
            Login("1002", "B200");
            OpenClient("Trattoria da Gino");
            OpenDocument("2303");
            ChooseOutcome();
            Phone.Tap("Salva");
            See("Ddtpage");
            // Lines already logged are counted so the check below looks only at lines added by
            // this send.
            int sent = Servers.Results().Length;
            Phone.Tap("Invia");
            Phone.Tap("OK");
            // With no location available the app shows a GPS error, yet still sends.
            See("errore con il sensore GPS");
            Phone.Answer(true);

            // Only the saved document is posted, with lat 0 lon 0 and multipleResults no; the
            // unsaved one gets no new line.
            Assert.Matches("client C202 document D20201 outcome 1/11 .* lat 0 lon 0 .* multipleResults no", Result("D20201"));
            Assert.DoesNotContain(Servers.Results().Skip(sent), l => l.Contains("document D20202 "));
        }

        [Fact]
        public void UtilitySendsTheOutcomesAndPhotosAFailedSendLeft()
        {
            Environment.SetEnvironmentVariable("DEVICE_LOCATION", "45.6945,9.6821");
            Launch();
            Login("1002", "B200");
            OpenClient("Cartoleria Marino");
            var files = Record(null, "Luca Marino");
            // The company server is out of reach and the FTP server refuses the photo (a folder
            // holds its name).
            var api = Environment.GetEnvironmentVariable("TALROREN_API_URL");
            // A folder with the photo's file name in the FTP folder makes that upload fail; it is
            // deleted in finally.
            var blocked = Directory.CreateDirectory(Path.Combine(Servers.FtpDir, files[0]));
            try
            {
                // No listener on this port, so every API call fails while the variable is set.
                Environment.SetEnvironmentVariable("TALROREN_API_URL", $"http://127.0.0.1:{ClosedPort()}/");
                Phone.Tap("Invia");
                Phone.Tap("OK");
                See("Clientpage");
                Phone.Back();
                // The failed send leaves both outcomes and both files, photo and signature,
                // counted as pending.
                See("Esiti da inviare: 2");
                See("Foto da inviare: 2");
                Phone.Tap("settings.png");
                See("Attenzione! Ci sono esiti non inviati");
                See("Attenzione! Ci sono foto non inviate");
                // The photo resend fails while the blocking folder is still there.
                Phone.Tap("Invia foto");
                See("Errore di invio. Riprovare più tardi!");
            }
            finally
            {
                Environment.SetEnvironmentVariable("TALROREN_API_URL", api);
                blocked.Delete();
            }
            // Nothing for this client may have reached the server before Utility resends.
            Assert.DoesNotContain(Servers.Results(), l => l.Contains("client C203 "));

            // With the URL restored, Utility posts both queued outcomes, each with the signer.
            Phone.Tap("Invia esiti");
            See("Richieste pendenti inviate con successo!");
            Assert.Contains("signature \"Luca Marino\"", Result("D20301"));
            Assert.Contains("signature \"Luca Marino\"", Result("D20302"));

            Phone.Tap("Invia foto");
            // The second photo resend, made after the blocking folder is removed, must land both
            // files.
            Until(() => files.All(f => File.Exists(Path.Combine(Servers.FtpDir, f))), "photo and signature on the FTP server");
            Until(() => !Phone.Screen().Contains("Ci sono foto non inviate"), "photos reported as sent");
            Assert.DoesNotContain("Errore di invio", Phone.Screen());
        }

        [Fact]
        public void LogoutSendsWhatIsPendingThenShowsLogin()
        {
            Environment.SetEnvironmentVariable("DEVICE_LOCATION", "45.6497,9.6059");
            Launch();
            Login("1002", "B200");
            OpenClient("Trattoria da Gino");
            OpenDocument("2304");
            ChooseOutcome();
            Phone.Tap("Salva");
            See("Ddtpage");
            var api = Environment.GetEnvironmentVariable("TALROREN_API_URL");
            try
            {
                Environment.SetEnvironmentVariable("TALROREN_API_URL", $"http://127.0.0.1:{ClosedPort()}/");
                Phone.Tap("Invia");
                Phone.Tap("OK");
                // The failed send ends asynchronously; leaving before the busy indicator clears
                // would race it.
                Until(() => !Phone.Screen().Contains("busy"), "end of the send");
                Phone.Tap("Indietro");
                See("Esiti da inviare: 1");
            }
            finally
            {
                Environment.SetEnvironmentVariable("TALROREN_API_URL", api);
            }
            // The failed send must not have posted the document.
            Assert.DoesNotContain(Servers.Results(), l => l.Contains("document D20202 "));

            // Logout posts what is still pending before the login page shows, with the location
            // set at the start of the test.
            Phone.Tap("Logout");
            See("Sei sicuro di voler effettuare il logout?");
            Phone.Tap("Si");
            See("Loginpage");
            Assert.Matches("client C202 document D20202 outcome 1/11 .* lat 45.6497 lon 9.6059 ", Result("D20202"));
        }

        /// <summary>From Home, opens the client's documents.</summary>
        static void OpenClient(string client)
        {
            // Da consegnare lists the clients still to deliver, so a client whose stop is fully
            // sent can no longer be opened this way.
            Phone.Tap("Da consegnare");
            See(client);
            Phone.Tap(client);
            See("Ddtpage");
        }

        /// <summary>From the documents of a client, opens the one with the number.</summary>
        static void OpenDocument(string number)
        {
            See("Ddt " + number);
            Phone.Tap("Ddt " + number);
            See("Detailpage");
        }

        /// <summary>
        /// Picks Consegnato then Regolare on whichever page shows the Esito button (document detail
        /// or stop panel) and waits for the label, so the caller can save or send next.
        /// </summary>
        static void ChooseOutcome()
        {
            Phone.Tap("Esito");
            See("Non consegnato");
            Phone.Tap("Consegnato");
            See("Regolare");
            Phone.Tap("Regolare");
            See("Esito: Consegnato - Regolare");
        }

        /// <summary>
        /// On the stop's panel: outcome Consegnato - Regolare, a photo, the note (if any) and a
        /// signature; returns the names of the photo and signature files.
        /// </summary>
        static string[] Record(string note, string signer)
        {
            ChooseOutcome();
            Phone.Tap("Foto");
            See("Foto: Immagine inserita con successo");
            if (note != null)
            {
                Phone.Tap("Note");
                Phone.Type("Inserisci testo qui..", note);
                Phone.Tap("Salva");
                See("Note: Note inserite con successo");
            }
            Phone.Tap("Firma");
            Phone.Sign();
            Phone.Type("Inserisci il nome del firmatario..", signer);
            Phone.Tap("Salva");
            See("Firma: Firma inserita con successo.");
            // Single throws if the media folder holds more than one jpg or png, so Record needs it
            // empty; only file names are returned, as they appear in the FTP folder.
            return new[] { Directory.GetFiles(Media, "*.jpg").Single(), Directory.GetFiles(Media, "*.png").Single() }
                .Select(Path.GetFileName).ToArray();
        }

        /// <summary>The server's result line for the document, once it is printed.</summary>
        string Result(string document)
        {
            string line = null;
            // LastOrDefault takes the newest line, so a resend wins over an earlier one; the
            // spaces around the id keep D20201 from also matching D202010.
            Until(() => (line = Servers.Results().LastOrDefault(l => l.Contains($" document {document} "))) != null, "result of " + document);
            return line;
        }

        /// <summary>The number after the caption on Home, e.g. 3 for "Consegnate: 3".</summary>
        static int Number(string caption)
        {
            // If the caption is missing, Groups[1].Value is empty and int.Parse throws
            // FormatException instead of returning 0.
            return int.Parse(Regex.Match(Phone.Screen(), Regex.Escape(caption) + @": (\d+)").Groups[1].Value);
        }

        static void Until(Func<bool> condition, string what)
        {
            // SpinUntil re-evaluates the condition until it is true or Timeout elapses; false
            // fails the test with "no " followed by the description.
            Assert.True(SpinWait.SpinUntil(condition, Timeout), "no " + what);
        }

        static int ClosedPort()
        {
            // Port 0 lets the system choose a free port; stopping the listener leaves nothing
            // bound there, so connecting to it is refused.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
