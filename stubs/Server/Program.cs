// Stands in for the company server of the TalroRen app: the web API the app posts to
// (api/talroren/api.php) and the store page the app reads its latest version from.
//
// Usage: Server [PORT] [--port N] [--data FILE] [--ftp-host HOST] [--ftp-port N] [--ftp-user USER]
//               [--ftp-password PASS] [--ftp-path PATH] [--store-version VERSION] [--delay SECONDS]
// It listens on 127.0.0.1 only (default port 5080) and reads data.json beside the program unless
// --data names another file; --delay makes it answer each API request that many seconds late, as
// a slow connection does. Results received are kept in memory while it runs.

using System.Globalization;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Net;

int port = 5080;
string dataPath = Path.Combine(AppContext.BaseDirectory, "data.json");
string ftpHost = null, ftpUser = null, ftpPassword = null, ftpPath = null, storeVersion = null;
int? ftpPort = null;
double delay = 0;

for (int i = 0; i < args.Length; i++)
{
    string a = args[i];
    string Next() => i + 1 < args.Length ? args[++i] : throw new ArgumentException("missing value after " + a);
    try
    {
        switch (a)
        {
            case "--port": port = int.Parse(Next(), CultureInfo.InvariantCulture); break;
            case "--data": dataPath = Path.GetFullPath(Next()); break;
            case "--ftp-host": ftpHost = Next(); break;
            case "--ftp-port": ftpPort = int.Parse(Next(), CultureInfo.InvariantCulture); break;
            case "--ftp-user": ftpUser = Next(); break;
            case "--ftp-password": ftpPassword = Next(); break;
            case "--ftp-path": ftpPath = Next(); break;
            case "--store-version": storeVersion = Next(); break;
            case "--delay": delay = double.Parse(Next(), CultureInfo.InvariantCulture); break;
            default:
                if (i == 0 && int.TryParse(a, NumberStyles.None, CultureInfo.InvariantCulture, out int p)) { port = p; break; }
                throw new ArgumentException("unknown argument " + a);
        }
    }
    catch (Exception e) when (e is ArgumentException || e is FormatException || e is OverflowException)
    {
        Console.Error.WriteLine(e.Message);
        Console.Error.WriteLine("usage: Server [PORT] [--port N] [--data FILE] [--ftp-host HOST] [--ftp-port N] [--ftp-user USER] [--ftp-password PASS] [--ftp-path PATH] [--store-version VERSION] [--delay SECONDS]");
        return 2;
    }
}

Data data = JsonSerializer.Deserialize<Data>(File.ReadAllText(dataPath));
if (ftpHost != null) data.ftp.host = ftpHost;
if (ftpPort != null) data.ftp.port = ftpPort.Value;
if (ftpUser != null) data.ftp.user = ftpUser;
if (ftpPassword != null) data.ftp.password = ftpPassword;
if (ftpPath != null) data.ftp.path = ftpPath;
if (storeVersion != null) data.store.version = storeVersion;

// Results received, by list code and document id; the latest one for a document wins.
var results = new Dictionary<(string list, string document), Esito>();

var builder = WebApplication.CreateBuilder();
builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
var app = builder.Build();

app.MapPost("/api/talroren/api.php", async (HttpRequest request) =>
{
    await Task.Delay(TimeSpan.FromSeconds(delay));
    Package package;
    try
    {
        if (!request.HasFormContentType) return Results.BadRequest();
        var form = await request.ReadFormAsync();
        string json = form["fromDevice"];
        if (string.IsNullOrEmpty(json)) return Results.BadRequest();
        package = JsonSerializer.Deserialize<Package>(json, new JsonSerializerOptions { NumberHandling = JsonNumberHandling.AllowReadingFromString });
        if (package == null) return Results.BadRequest();
    }
    catch (Exception e) when (e is JsonException || e is InvalidDataException || e is IOException)
    {
        return Results.BadRequest();
    }

    string[] actions = { "init", "getParameters", "getInfo", "getDeliveries", "sendResults" };
    if (!actions.Contains(package.action)) return Results.BadRequest();

    Driver driver = data.drivers.FirstOrDefault(d => d.id == package.idUser);
    if (driver == null && package.action != "init") return Results.StatusCode(403);
    DeliveryList list = data.lists.FirstOrDefault(l => l.code == package.idDeliveries);

    object reply;
    switch (package.action)
    {
        case "init":
            var now = DateTime.Now;
            reply = driver == null
                ? (object)new { msg = "Autista non riconosciuto: controllare il numero della tessera.", login = "invalid" }
                : new { msg = "OK", date = now.ToString("yyyyMMdd"), time = now.ToString("HHmmss"), driver.license, driver = driver.name, driver.plate, driver.zone, login = "valid" };
            break;

        case "getParameters":
            var p = data.parameters;
            var f = data.ftp;
            reply = new
            {
                p.resultsDef, p.autoSync, p.tracking, p.deleteResults, p.mandatoryidDeliveries, p.GPSAccuracy, p.GPSTimeout,
                FTPServer = f.host,
                FTPPort = f.port.ToString(CultureInfo.InvariantCulture),
                FTPuser = f.user,
                FTPPassword = f.password,
                FTPPath = f.path
            };
            break;

        case "getInfo":
            reply = new
            {
                info = list != null && list.driver == driver.id
                    ? new[] { new { driver.zone, idDeliveries = list.code, driver.plate, driver = driver.name, driver.transporter, list.km } }
                    : new object[0]
            };
            break;

        case "getDeliveries":
            lock (results)
                reply = new { delivery = list?.clients.Select(c => DeliveryReply(list, c)).ToList() };
            break;

        default: // sendResults
            var sent = package.results ?? new List<Esito>();
            bool ok = list != null && sent.Count > 0
                && sent.All(r => list.clients.Any(c => c.document.Any(d => d.id == r.documentid)));
            if (ok)
            {
                lock (results)
                {
                    foreach (var r in sent)
                    {
                        results[(list.code, r.documentid)] = r;
                        Console.WriteLine(FormattableString.Invariant(
                            $"result: list {list.code} driver {driver.id} client {r.deliveryid} document {r.documentid} outcome {r.resultsDefid}/{r.resultsDef2id} date {r.date} time {r.time} lat {r.lat} lon {r.lon} signature \"{r.signature}\" note \"{r.note}\" multipleResults {(r.multipleResults ? "yes" : "no")}"));
                    }
                }
            }
            reply = new { sendResults = ok ? "OK" : "KO" };
            break;
    }
    return Results.Text("{\"fromServer\":" + JsonSerializer.Serialize(reply) + "}", "application/json");

    // A client of the list as the app reads it; documents the server holds a result for come
    // checked, with that result in the fields the app reads. The caller holds the results lock.
    object DeliveryReply(DeliveryList l, Client c) => new
    {
        c.id, c.description, c.city, c.address, c.lon, c.lonEO, c.lat, c.latNS, c.color,
        document = c.document.Select(d =>
        {
            results.TryGetValue((l.code, d.id), out Esito r);
            return new
            {
                d.id, d.date, d.number, d.weight, d.boxes, d.cash,
                customerid = c.id, customerDescription = c.description, d.color,
                checkedbyserver = r != null,
                resultsDefid = r?.resultsDefid, resultsDef2id = r?.resultsDef2id, resultsNote = r?.note,
                resultsSignature = r?.signature, resultsDate = r?.date, resultsTime = r?.time
            };
        }).ToList()
    };
});

app.MapGet("/store/apps/details", (string id) =>
    id == data.store.package
        ? Results.Content("<html><body><div>Current Version</div><span><div><span>" + WebUtility.HtmlEncode(data.store.version) + "</span></div></span></body></html>", "text/html")
        : Results.NotFound());

app.Run("http://127.0.0.1:" + port.ToString(CultureInfo.InvariantCulture));
return 0;

// What the app posts (TalroRen.LIB.Web.InviaLog.Package) and each result in it (TalroRen.Esito).
class Package
{
    public string token { get; set; }
    public int idUser { get; set; }
    public string action { get; set; }
    public string idDeliveries { get; set; }
    public List<Esito> results { get; set; }
}

class Esito
{
    public string deliveryid { get; set; }
    public string documentid { get; set; }
    public string date { get; set; }
    public string time { get; set; }
    public double lat { get; set; }
    public double lon { get; set; }
    public string signature { get; set; }
    public string resultsDefid { get; set; }
    public string resultsDef2id { get; set; }
    public string note { get; set; }
    public bool multipleResults { get; set; }
}

// data.json
class Data
{
    public Store store { get; set; }
    public Ftp ftp { get; set; }
    public Settings parameters { get; set; }
    public List<Driver> drivers { get; set; }
    public List<DeliveryList> lists { get; set; }
}

class Store { public string package { get; set; } public string version { get; set; } }

class Ftp
{
    public string host { get; set; }
    public int port { get; set; }
    public string user { get; set; }
    public string password { get; set; }
    public string path { get; set; }
}

class Settings
{
    public List<Outcome> resultsDef { get; set; }
    public int autoSync { get; set; }
    public int tracking { get; set; }
    public int deleteResults { get; set; }
    public int mandatoryidDeliveries { get; set; }
    public int GPSAccuracy { get; set; }
    public int GPSTimeout { get; set; }
}

// An outcome (TalroRen.Esiti); sub-outcomes have no resultsDef2 of their own.
class Outcome
{
    public string id { get; set; }
    public string description { get; set; }
    public string color { get; set; }
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public List<Outcome> resultsDef2 { get; set; }
}

class Driver
{
    public int id { get; set; }
    public string name { get; set; }
    public string plate { get; set; }
    public string zone { get; set; }
    public string license { get; set; }
    public string transporter { get; set; }
}

class DeliveryList
{
    public string code { get; set; }
    public int driver { get; set; }
    public string km { get; set; }
    public List<Client> clients { get; set; }
}

class Client
{
    public string id { get; set; }
    public string description { get; set; }
    public string city { get; set; }
    public string address { get; set; }
    public string lat { get; set; }
    public string lon { get; set; }
    public string latNS { get; set; }
    public string lonEO { get; set; }
    public string color { get; set; }
    public List<Document> document { get; set; }
}

class Document
{
    public string id { get; set; }
    public string date { get; set; }
    public string number { get; set; }
    public string weight { get; set; }
    public int boxes { get; set; }
    public string cash { get; set; }
    public string color { get; set; }
}
