// Stand-in for the payment gateway's dev host, which can't be reached from here. It serves the two
// calls the Card On File Processor makes, over HTTPS on 127.0.0.1:9467:
//   POST /pay/v2/auth/token  TokenRequest JSON -> {"AccessToken": ...} for the client id and secret
//                            it was started with, else 401.
//   POST /pay/v2/tokens      CreateTokenRequest JSON with "Authorization: Bearer <issued token>" and
//                            the Melvetix-Platform-Key it was started with (else 401); checks the
//                            card and gives one token per card number, or 400 with the reason.
// Start: dotnet run -- --client-id ID --secret SECRET --apk APK --cert server.pem --key server.key
using System.Collections.Concurrent;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text.Json;

var builder = WebApplication.CreateBuilder(args);
var settings = builder.Configuration;
string clientId = settings["client-id"], secret = settings["secret"], apk = settings["apk"];
var certificate = X509Certificate2.CreateFromPemFile(settings["cert"], settings["key"]);
builder.WebHost.ConfigureKestrel(k => k.Listen(IPAddress.Loopback, 9467, l => l.UseHttps(certificate)));
builder.Logging.ClearProviders();
var app = builder.Build();

var issued = new ConcurrentDictionary<string, bool>();
var cardTokens = new ConcurrentDictionary<string, string>();
string NewToken() => Convert.ToHexString(RandomNumberGenerator.GetBytes(16));

app.MapPost("/pay/v2/auth/token", async (HttpRequest request) =>
{
    var body = await JsonDocument.ParseAsync(request.Body);
    if (Text(body.RootElement, "ClientID") != clientId || Text(body.RootElement, "Secret") != secret)
        return Results.Unauthorized();
    string token = NewToken();
    issued[token] = true;
    return Results.Json(new Dictionary<string, string> { ["AccessToken"] = token });
});

app.MapPost("/pay/v2/tokens", async (HttpRequest request) =>
{
    string authorization = request.Headers.Authorization.ToString();
    if (!authorization.StartsWith("Bearer ") || !issued.ContainsKey(authorization.Substring(7))
        || request.Headers["Melvetix-Platform-Key"].ToString() != apk)
        return Results.Unauthorized();

    var body = await JsonDocument.ParseAsync(request.Body);
    if (!body.RootElement.TryGetProperty("manual_card_data", out var card) || card.ValueKind != JsonValueKind.Object)
        return Refuse("manual_card_data is required");
    string number = Text(card, "CardNumber") ?? "";
    int month = Number(card, "ExpirationMonth"), year = Number(card, "ExpirationYear");

    if (number.Length < 13 || number.Length > 19 || !number.All(char.IsAsciiDigit))
        return Refuse("CardNumber must be 13 to 19 digits");
    if (!PassesLuhn(number))
        return Refuse("CardNumber fails the check digit");
    if (month < 1 || month > 12)
        return Refuse("ExpirationMonth must be 1 to 12");
    var today = DateTime.UtcNow;
    if (year < 0 || year > 99 || (2000 + year) * 12 + month < today.Year * 12 + today.Month)
        return Refuse("The card has expired");

    string token = cardTokens.GetOrAdd(number, _ => NewToken());
    return Results.Json(new Dictionary<string, string> { ["ResponseCode"] = "00", ["ResponseText"] = "Approved", ["Token"] = token });
});

app.Run();

static IResult Refuse(string reason) =>
    Results.Json(new Dictionary<string, string> { ["ResponseCode"] = "12", ["ResponseText"] = reason }, statusCode: 400);

static string Text(JsonElement element, string name) =>
    element.TryGetProperty(name, out var value) && value.ValueKind == JsonValueKind.String ? value.GetString() : null;

static int Number(JsonElement element, string name) =>
    element.TryGetProperty(name, out var value) && value.ValueKind == JsonValueKind.Number && value.TryGetInt32(out int n) ? n : -1;

static bool PassesLuhn(string digits)
{
    int sum = 0;
    for (int i = 0; i < digits.Length; i++)
    {
        int d = digits[digits.Length - 1 - i] - '0';
        if (i % 2 == 1) d = d * 2 > 9 ? d * 2 - 9 : d * 2;
        sum += d;
    }
    return sum % 10 == 0;
}
