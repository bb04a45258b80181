using Android.StandIn;
using Xunit;

namespace TalroRen.Tests
{
    public class StartAndLoginTests : AppTest
    {
        public StartAndLoginTests(Servers servers) : base(servers) { }

        [Fact]
        public void J1_StartOpensLoginThenRestoresTodaysLogin()
        {
            Launch();
            Assert.StartsWith("Loginpage", Phone.Screen());
            Login();
            Phone.End();

            Launch();
            See("Homepage");
            See("Da consegnare: 4");
        }

        [Fact]
        public void J2_LoginChecksItsFieldsAndTheServersAnswers()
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
    }
}
