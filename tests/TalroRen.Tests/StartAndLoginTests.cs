using System.Net;
using System.Net.Sockets;
using Android.StandIn;
using Xunit;

namespace TalroRen.Tests
{
    public class StartAndLoginTests : AppTest
    {
        public StartAndLoginTests(Servers servers) : base(servers) { }

        [Fact]
        public void StartOpensLoginThenRestoresTodaysLogin()
        {
            Launch();
            // The first launch has no saved login, so it opens on the login page.
            Assert.StartsWith("Loginpage", Phone.Screen());
            Login();
            Phone.End();

            // The login made above is still for today, so this launch goes straight to the home
            // page.
            Launch();
            See("Homepage");
            See("Da consegnare: 4");
        }

        [Fact]
        public void AnExpiredLoginEmptiesTheMediaFolderUnlessPhotosArePending()
        {
            Launch();
            Login();
            var photo = Path.Combine(Phone.DeviceDir, "files/Pictures/Test/old.jpg");
            // One byte is enough, because the test only checks whether the file exists.
            File.WriteAllBytes(photo, new byte[] { 1 });
            Phone.Run(() =>
            {
                // Writing yesterday's date in yyyyMMdd form makes the saved login a day old for
                // the next launch.
                VELLENO.lastDate = DateTime.Now.AddDays(-1).ToString("yyyyMMdd");
                VELLENO.SerializeObject(new List<string> { photo }, "pathList");
            });
            Phone.End();

            Launch();
            Assert.StartsWith("Loginpage", Phone.Screen());
            // The photo is still in the serialized path list, so the old login is dropped but the
            // file is kept.
            Assert.True(File.Exists(photo));
            Phone.Run(() => VELLENO.pathListSerialized = null);
            Phone.End();

            // With the path list cleared, the same old login now also deletes the photo.
            Launch();
            Assert.StartsWith("Loginpage", Phone.Screen());
            Assert.False(File.Exists(photo));
        }

        [Fact]
        public void LoginChecksItsFieldsAndTheServersAnswers()
        {
            Launch();
            Phone.Tap("Login");
            See("Inserire il codice tessera");
            Phone.Answer(true);

            Phone.Type("Codice tessera", "10a1");
            Phone.Type("Codice borderaux", "B100");
            Phone.Tap("Login");
            See("deve essere numerico");
            Phone.Answer(true);

            // Only the card code is changed here; "B100" from the step before is still in its
            // field.
            Phone.Type("Codice tessera", "999");
            Phone.Tap("Login");
            See("Autista non riconosciuto");
            Phone.Answer(true);

            Phone.Type("Codice tessera", "1001");
            Phone.Type("Codice borderaux", "B999");
            Phone.Tap("Login");
            See("Codice borderaux errato");
            Phone.Answer(true);

            Phone.Type("Codice borderaux", "B100");
            Phone.Tap("Login");
            See("Homepage");
        }

        [Fact]
        public void ALoginPastItsLimitIsEndedAsASlowConnection()
        {
            // Port 0 lets the system pick a free port. Nothing reads from this listener, so
            // requests to it get no answer.
            var silent = new TcpListener(IPAddress.Loopback, 0);
            silent.Start();
            // The old value is saved so the finally block can restore it for later tests.
            var api = Environment.GetEnvironmentVariable("TALROREN_API_URL");
            try
            {
                // A server that does not answer: the request is cut before the login's limit.
                Environment.SetEnvironmentVariable("TALROREN_API_URL", $"http://127.0.0.1:{((IPEndPoint)silent.LocalEndpoint).Port}/");
                Launch();
                Phone.Type("Codice tessera", "1001");
                Phone.Type("Codice borderaux", "B100");
                Phone.Tap("Login");
                See("Impossibile contattare il server");
                Phone.Answer(true);
            }
            finally
            {
                Environment.SetEnvironmentVariable("TALROREN_API_URL", api);
                silent.Stop();
            }

            // A server that answers each request late, yet within its cut: four of them run past the limit.
            using (new OwnServer(Servers, "--delay 4"))
            {
                // The fields typed above are still filled, so this tap sends the same valid login
                // again.
                Phone.Tap("Login");
                See("Connessione lenta");
                Phone.Answer(true);
                Assert.StartsWith("Loginpage", Phone.Screen());
                // The login was cut short, so no borderaux is stored.
                Assert.False(Phone.Run(() => VELLENO.borderauxSet));
            }
        }
    }
}
