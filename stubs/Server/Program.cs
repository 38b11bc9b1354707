// Stand-in for the app's backend web API (not available here): an ASP.NET Core minimal API with
// exactly the endpoints the app calls (GaldeVia/src/Helpers/ApiManager.cs, same verbs and
// query parameters), the places search that the PlacesSearchBar replacement asks, and
// api/State?vacateID= to read back what the app posted. Its state is seeded from data.json
// (dates there are day offsets from today) and held in memory while it runs.
// No SMS or mail service can be had here: each SMS and mail it "sends" is written as one file to
// the outbox folder (environment variable GALDEVIA_OUTBOX, else "outbox" under the content root)
// and announced with one line on standard output.
// Run: dotnet run --project stubs/Server --urls http://127.0.0.1:58732
using System.Collections.Concurrent;
using System.Net;
using System.Text.Encodings.Web;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.StaticFiles;

var builder = WebApplication.CreateBuilder(args);
builder.Services.ConfigureHttpJsonOptions(o =>
{
    o.SerializerOptions.PropertyNamingPolicy = null;
    o.SerializerOptions.Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping;
});
var app = builder.Build();

var seed = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json")))!;
var filesFolder = Path.Combine(AppContext.BaseDirectory, "files");
var outbox = Environment.GetEnvironmentVariable("GALDEVIA_OUTBOX") ?? Path.Combine(app.Environment.ContentRootPath, "outbox");
var codes = new ConcurrentDictionary<string, string>();   // mobile -> code last sent
var tokens = new ConcurrentDictionary<Guid, string>();    // token -> mobile it was given to
var kept = new JsonObject();                               // vacate ID -> what the app posted
var gate = new object();
var random = new Random();
var states = new Dictionary<string, string> { ["VIC"] = "Victoria", ["NSW"] = "New South Wales", ["QLD"] = "Queensland", ["SA"] = "South Australia", ["WA"] = "Western Australia", ["TAS"] = "Tasmania", ["ACT"] = "Australian Capital Territory", ["NT"] = "Northern Territory" };

string Q(HttpRequest r, string name) => r.Query[name].ToString();
IResult Null() => Results.Content("null", "application/json");
JsonNode? Tenant(string mobile) => seed["Tenants"]!.AsArray().FirstOrDefault(t => (string?)t!["Mobile"] == mobile);
JsonNode? Agent(string agentID) => seed["Agents"]!.AsArray().FirstOrDefault(a => string.Equals((string?)a!["AgentID"], agentID, StringComparison.OrdinalIgnoreCase));
string Day(JsonNode? offset) => DateTime.Today.AddDays((int)offset!).ToString("yyyy-MM-dd'T'00:00:00");

// The bond as Models/Bond.cs reads it: "XDaysFromToday" becomes the date "XDate", and the
// agent's office details are added.
JsonObject? Bond(JsonNode tenant)
{
    if (tenant["Bond"] is not JsonObject seeded)
        return null;
    var bond = new JsonObject();
    foreach (var (key, value) in seeded)
        bond[key.EndsWith("DaysFromToday") ? key[..^"DaysFromToday".Length] + "Date" : key] = key.EndsWith("DaysFromToday") ? Day(value) : value?.DeepClone();
    foreach (var (key, value) in Agent((string)seeded["AgentID"]!)!.AsObject())
        if (key != "Companies")
            bond[key] = value?.DeepClone();
    return bond;
}

// Company lists as Models/ServiceProvider.cs reads them, CompanyType as its number.
JsonArray Providers(params JsonNode?[] lists)
{
    var providers = new JsonArray();
    foreach (var provider in lists.Where(l => l != null).SelectMany(l => l!.AsArray()))
    {
        var copy = provider!.DeepClone();
        copy["CompanyType"] = (int)Enum.Parse<CompanyType>((string)copy["CompanyType"]!);
        providers.Add(copy);
    }
    return providers;
}

JsonObject Kept(int vacateID) => (JsonObject)(kept[vacateID.ToString()] ??= new JsonObject { ["VacateID"] = vacateID, ["Activity"] = new JsonArray() });

int VacateOf(string? token)
{
    var tenant = Guid.TryParse(token, out var guid) && tokens.TryGetValue(guid, out var mobile) ? Tenant(mobile) : null;
    return (int?)tenant?["Bond"]?["VacateID"] ?? 0;
}

void Send(string kind, string to, string extension, string contents, string summary)
{
    Directory.CreateDirectory(outbox);
    var file = Path.Combine(outbox, $"{kind}-{to}-{DateTime.Now:yyyyMMddHHmmssfff}.{extension}");
    File.WriteAllText(file, contents);
    Console.WriteLine($"{kind.ToUpper()} to {to}: {summary} ({file})");
}

// The change-of-address email, built from the query parameters of GetCOAEmailHtml and
// SendCOAEmail; labels and numbers are comma lists matched by position.
string CoaEmail(HttpRequest r)
{
    string E(string name) => WebUtility.HtmlEncode(Q(r, name));
    string Row(string label, string value) => value.Trim(' ', ',') == "" ? "" : $"<tr><td><b>{WebUtility.HtmlEncode(label)}</b></td><td>{value}</td></tr>";
    var labels = Q(r, "identificationLabel").Split(',');
    var numbers = Q(r, "customerNumber").Split(',');
    var rows = string.Concat(labels.Select((label, i) => Row(label, WebUtility.HtmlEncode(i < numbers.Length ? numbers[i] : ""))));
    return "<html><body style=\"font-family: Arial; font-size: 10pt;\">"
        + $"<p>Dear {E("organisationName")},</p><p>Please update the address you hold for {E("fullName")}.</p><table>"
        + Row("Name", E("fullName")) + Row("Date of birth", E("dateOfBirth")) + rows
        + Row("Services", E("services").Replace(",", ", "))
        + Row("Old address", $"{E("oldAddress")}, {E("oldSuburb")} {E("oldState")} {E("oldPostcode")}")
        + Row("New address", $"{E("newAddress")}, {E("newSuburb")} {E("NewState")} {E("newPostcode")}")
        + Row("Moving in", E("moveInDate")) + Row("Email", E("userEmail")) + Row("Mobile", E("mobile"))
        + $"</table><p>Kind regards,<br/>{E("fullName")}</p></body></html>";
}

app.MapGet("api/Account/RequestCode", (HttpRequest r) =>
{
    var mobile = Q(r, "Mobile");
    var code = random.Next(10000).ToString("0000");
    codes[mobile] = code;
    var text = $"Your Move Me Out verification code is {code}";
    Send("sms", mobile, "txt", text, text);
    return Results.Json(true);
});

// The tenant's user with a new token, or null for a wrong code or a mobile with no tenant.
app.MapGet("api/Account/ValidateCode", (HttpRequest r) =>
{
    var mobile = Q(r, "Mobile");
    var tenant = Tenant(mobile);
    if (!codes.TryGetValue(mobile, out var code) || code != Q(r, "Code") || tenant == null)
        return Null();
    codes.TryRemove(mobile, out _);
    var token = Guid.NewGuid();
    tokens[token] = mobile;
    var user = tenant["User"]!.DeepClone().AsObject();
    user["Mobile"] = mobile;
    user["Token"] = token.ToString();
    if (Bond(tenant) is JsonObject bond)
    {
        user["VacateID"] = bond["VacateID"]!.DeepClone();
        foreach (var (key, from) in new[] { ("MoveOutDate", "MoveOutDate"), ("VacateDate", "VacateDate"), ("InspectionDate", "InspectionDate"), ("KeyDate", "KeyReturnDate") })
            user[key] = bond[from]?.DeepClone();
    }
    return Results.Json(user);
});

app.MapPost("api/Bond/GetBondInformation", (HttpRequest r) => Tenant(Q(r, "Mobile")) is JsonNode tenant && Bond(tenant) is JsonObject bond ? Results.Json(bond) : Null());

app.MapPost("api/Company/GetAgentCompanies", (HttpRequest r) => Results.Json(Providers(Agent(Q(r, "AgentID"))?["Companies"]?[Q(r, "State")])));

app.MapPost("api/Company/GetDefaultCompaniesWithoutExclusions", (HttpRequest r) => Results.Json(Providers(seed["DefaultCompanies"]!["ALL"], seed["DefaultCompanies"]![Q(r, "State")])));

app.MapPost("api/Checklist/GetChecklist", () => Results.Json(seed["Checklist"]));

app.MapGet("api/Checklist/GetCleaningVideos", () =>
{
    var videos = seed["CleaningVideos"]!.DeepClone().AsArray();
    foreach (var video in videos)
        video!["Category"] = (int)Enum.Parse<CleaningCategory>((string)video["Category"]!);
    return Results.Json(videos);
});

// The vacate's agent messages (Models/Message.cs), sent by the tenant's listing agent.
app.MapPost("api/Bond/GetMessages", (HttpRequest r) =>
{
    var messages = new JsonArray();
    var bond = seed["Tenants"]!.AsArray().Select(t => Bond(t!)).FirstOrDefault(b => b != null && b["VacateID"]!.ToString() == Q(r, "VacateID"));
    foreach (var seeded in seed["Messages"]![Q(r, "VacateID")]?.AsArray() ?? new JsonArray())
    {
        var message = seeded!.DeepClone().AsObject();
        message["SentTime"] = DateTime.UtcNow.AddHours(-(int)message["SentHoursAgo"]!);
        message.Remove("SentHoursAgo");
        var name = ((string?)bond?["ListingAgentFullName"] ?? "").Split(' ', 2);
        message["Contact"] = new JsonObject
        {
            ["FirstName"] = name[0], ["LastName"] = name.Length > 1 ? name[1] : "", ["CompanyName"] = bond?["AgentName"]?.DeepClone(),
            ["MobilePhone"] = bond?["ListingAgentMobile"]?.DeepClone(), ["WorkPhone"] = bond?["AgentOfficePhone"]?.DeepClone(),
            ["Email"] = bond?["ListingAgentEmail"]?.DeepClone(), ["Website"] = bond?["Website"]?.DeepClone(),
            ["Address"] = bond?["AgentOfficeAddress"]?.DeepClone(), ["ImageUrl"] = bond?["ListingAgentImageURL"]?.DeepClone(), ["ContactType"] = "AGENT"
        };
        messages.Add(message);
    }
    return Results.Json(messages);
});

// The caller strips the quotes, so the link is answered as a JSON string; the file is served
// below.
app.MapPost("api/Bond/GetAzureFileAttachmentLink", (HttpRequest r) => Results.Json($"{r.Scheme}://{r.Host}/files/{Uri.EscapeDataString(Q(r, "AzureFilename"))}"));

app.MapGet("files/{name}", (string name) =>
{
    var file = Path.Combine(filesFolder, name);
    if (!File.Exists(file))
        return Results.NotFound();
    return Results.File(file, new FileExtensionContentTypeProvider().TryGetContentType(file, out var type) ? type : "application/octet-stream");
});

foreach (var (endpoint, key) in new[] { ("SaveUserServices", "Services"), ("SaveUserChecklist", "Checklist"), ("SaveUserSettings", "Settings"), ("SaveUserServiceProviders", "ServiceProviders") })
{
    app.MapPost("api/User/" + endpoint, async (HttpRequest r) =>
    {
        var body = await JsonNode.ParseAsync(r.Body);
        lock (gate)
        {
            var vacate = Kept(int.Parse(Q(r, "vacateID")));
            vacate["ProspectID"] = int.Parse(Q(r, "prospectID"));
            vacate[key] = body;
        }
        return Results.Json(true);
    });
}

// Activity comes without a vacate ID: it is kept under the vacate of the tenant the Token header
// was given to (0 for a token this run did not give out).
app.MapPost("api/User/SaveUserActivity", async (HttpRequest r) =>
{
    var activity = (await JsonNode.ParseAsync(r.Body))!.AsObject();
    lock (gate)
    {
        var list = Kept(VacateOf(r.Headers["Token"]))["Activity"]!.AsArray();
        activity["ID"] = list.Count + 1;
        activity["UserID"] = r.Headers["Token"].ToString();
        activity["DateAddedUTC"] = DateTime.UtcNow;
        list.Add(activity);
    }
    return Results.Json(true);
});

app.MapGet("api/Email/GetCOAEmailHtml", (HttpRequest r) => Results.Content(CoaEmail(r), "text/html"));

app.MapPost("api/Email/SendCOAEmail", (HttpRequest r) =>
{
    var html = CoaEmail(r);
    var subject = $"Change of address: {Q(r, "fullName")}";
    Send("mail", Q(r, "organisationEmail"), "html", $"To: {Q(r, "organisationEmail")}\nSubject: {subject}\n\n{html}", subject);
    if (bool.TryParse(Q(r, "sendCopy"), out var copy) && copy)
        Send("mail", Q(r, "userEmail"), "html", $"To: {Q(r, "userEmail")}\nSubject: Copy of {subject}\n\n{html}", "Copy of " + subject);
    return Results.Json(true);
});

// Everything kept for the vacate, and the outbox's file names.
app.MapGet("api/State", (HttpRequest r) =>
{
    lock (gate)
    {
        var state = Kept(int.Parse(Q(r, "vacateID"))).DeepClone().AsObject();
        state["Outbox"] = new JsonArray((Directory.Exists(outbox) ? Directory.GetFiles(outbox) : []).Select(Path.GetFileName).Order().Select(f => (JsonNode?)f).ToArray());
        return Results.Json(state);
    }
});

// Places search in the shape of the Google Places answers that Models/PlaceDetails.cs reads.
app.MapGet("api/Places/Autocomplete", (HttpRequest r) =>
{
    var found = seed["Addresses"]!.AsArray().Where(a => FullAddress(a!).Contains(Q(r, "input"), StringComparison.OrdinalIgnoreCase))
        .Select(a => new { description = FullAddress(a!), place_id = (string?)a!["PlaceId"] }).ToList();
    return Results.Json(new { predictions = found, status = found.Count > 0 ? "OK" : "ZERO_RESULTS" });
});

app.MapGet("api/Places/Details", (HttpRequest r) =>
{
    var a = seed["Addresses"]!.AsArray().FirstOrDefault(x => (string?)x!["PlaceId"] == Q(r, "placeid"));
    if (a == null)
        return Results.Json(new { html_attributions = Array.Empty<object>(), status = "NOT_FOUND" });
    object Part(string? longName, string? shortName, string type) => new { long_name = longName, short_name = shortName, types = new[] { type } };
    var state = (string)a["State"]!;
    var parts = new[] { Part((string?)a["Number"], (string?)a["Number"], "street_number"), Part((string?)a["Street"], (string?)a["Street"], "route"),
        Part((string?)a["Suburb"], (string?)a["Suburb"], "locality"), Part(states[state], state, "administrative_area_level_1"),
        Part((string?)a["Postcode"], (string?)a["Postcode"], "postal_code"), Part("Australia", "AU", "country") };
    return Results.Json(new { html_attributions = Array.Empty<object>(), result = new { address_components = parts, formatted_address = FullAddress(a), place_id = (string?)a["PlaceId"] }, status = "OK" });
});

app.Run();

static string FullAddress(JsonNode a) => $"{a["Number"]} {a["Street"]}, {a["Suburb"]} {a["State"]} {a["Postcode"]}, Australia";

// The app's enums (Models/Enums.cs CompanyType, Data/CleaningCategory.cs): data.json names the
// members, the app is sent their numbers.
enum CompanyType { PrepareCleaner = -10, PrepareTrade = -9, PrepareOther = -8, PrepareChecklist = -7, Default = 0, CarpetCleaning = 2, PestControl, CleaningCompany, Gardening, Handyman, Boxes, Trailer, Removalist, Plasterer, RubbishRemoval, Painter, Electrician, Plumber, Glazier, PoolService, GasBottle, TileCleaner, OvenCleaner, WindowCleaner, Vehicle = 30, Power = 100, Phone, Internet, Gas, PayTV, Water, Mail = 110, GovernmentService = 120, LocalCouncil, Bank = 130, Superannuation, HealthInsurance = 140, LifeInsurance, VehicleInsurance, HouseInsurance, PetInsurance, HealthProviders = 150, RoadsideAssist = 160, Ambulance, OtherMembership }
enum CleaningCategory { Default, General, Entry, Living, Kitchen, Bedrooms, Bathrooms, Toilet, Laundry, Outdoor, Garden, PoolSpa }
